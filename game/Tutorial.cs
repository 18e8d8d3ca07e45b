/*
 * Central hub of the tutorial system. A single live Tutorial, reached through Instance, owns the
 * displayer that shows scenarios and a list of event handlers. Game code reports events through
 * FireEvent or the nested Helper, which maps abilities and targets to events and objects; the
 * handlers run first, and then the displayer receives the event. Actions sit in a static registry
 * that is looked up by type, with a scene search as fallback. Destroying the live instance clears
 * the handlers and resets and empties the registry.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[RequireComponent(typeof(TutorialDisplayer))]
public class Tutorial: MonoBehaviour
{
    /// <summary>
    /// Set by the first Tutorial to wake, and cleared only when that same object is destroyed. The
    /// static helpers do nothing while it is null.
    /// </summary>
    public static Tutorial Instance { get; private set; }

    public Camera tutorialCamera;

    public TutorialDisplayer tutorialDisplayer;

    /// <summary>
    /// Scenarios add and remove themselves here. FireEvent calls every handler with each event
    /// before the displayer sees it.
    /// </summary>
    public List<System.Action<TutorialEvent>> tutorialEventHandlers = new List<System.Action<TutorialEvent>>();

    /// <summary>
    /// Static, so registrations outlive any single Tutorial object until the live instance's
    /// OnDestroy clears them.
    /// </summary>
    private static List<ITutorialAction> registeredActions = new List<ITutorialAction>();

    void Awake()
    {
        // A second Tutorial removes only this component, not its GameObject. Its OnDestroy then
        // leaves the live instance's state untouched.
        if (Instance != null)
        {
            Debug.LogWarning("Tutorial already created. Remove new one" + gameObject.Hierarchy());
            Destroy(this);
            return;
        }
        Instance = this;
        tutorialDisplayer = GetComponent<TutorialDisplayer>();
        // With no camera assigned, a Camera on the same object is used if there is one.
        if(!tutorialCamera)
			tutorialCamera = GetComponent<Camera>();
    }

	public static bool AnyMessageShown { get; internal set; }

    /// <summary>
    /// True only when a live instance exists and its displayer reports a tutorial.
    /// </summary>
    public static bool IsActive {
		get {
            if(!Instance)
                return false;
		    return Instance.tutorialDisplayer.HasTutorial;
		}
    }

    public static void ShowTextAndArrow(bool show)
    {
        // Before any action is registered this does nothing. The text action is toggled only once
        // some message has been shown, while the arrow action is toggled on every call.
        if (registeredActions.Count == 0)
            return;

        if(AnyMessageShown)
        {
            var textAction = GetAction<ShowTextTutorialAction>();
            textAction.Show(show);    
        }
        var arrowAction = GetAction<DrawArrowTutorialAction>();
        arrowAction.Show(show);
    }

    public static void Show(TutorialScenario tutorial)
    {
        if (Instance != null)
        {
            Instance.tutorialDisplayer.Show(tutorial);
        }
    }

    public static void FireEvent(TutorialEvent tutorialEvent)
    {
        // Events are dropped entirely while the game is demonstrating, so neither the handlers nor
        // the displayer see them.
        if (GameScript.Instance && GameScript.Instance.IsDemonstrating())
            return;
        if (Instance != null)
        {
            // Iterating a copy lets handlers remove themselves during the call, as the scenarios
            // do after their first matching event.
            foreach (var t in Instance.tutorialEventHandlers.ToArray())
            {
                t.Invoke(tutorialEvent);
            }
            Instance.tutorialDisplayer.FireEvent(tutorialEvent);
        }
    }

    void OnDestroy()
    {
        // Only the live instance tears down shared state, and actions are reset before the
        // registry is emptied.
        if (this == Instance)
        {
            Instance = null;
            tutorialEventHandlers.Clear();
            ResetActions();
            registeredActions.Clear();
        }
    }

	public static T GetAction<T>() where T : MonoBehaviour, ITutorialAction, new()
	{
		// The as-cast is tested with Unity's object truth check, so it matches registered actions
		// of type T that have not been destroyed.
		if(registeredActions.Any(x => (x as T)))
		{
			T alreadyRegistered = registeredActions.First(x => (x as T)) as T;
			return alreadyRegistered;
		}

		// The scene search can find an unregistered action, but the result is not added to the
		// registry, so later calls search again.
		var findAction = FindObjectOfType<T>();
		if(findAction != null)
		{
            Debug.Log("Was searching for action " + typeof(T).Name + " found at " + findAction.gameObject.Hierarchy());
			return findAction;
		}

        Debug.LogWarning("Not registered action");
		return null;
	}

	/// <summary>
	/// At most one action per concrete type is kept; another of the same type is logged and
	/// ignored.
	/// </summary>
	public static void RegisterAction(ITutorialAction action)
    {
        if(registeredActions.Any(x => x.GetType() == action.GetType()))
		{
			Debug.LogWarning ("Tutorial action already registered: " + action); 
            return;
        }
        registeredActions.Add(action);
    }

	public static void ResetActions()
	{
		foreach(var action in registeredActions)
		{
			if(action != null)
				action.Reset();
		}
	}

    public static void UnRegisterAction(ITutorialAction tutorialAction)
    {
        // Removes that exact instance; nothing happens when it is not registered.
        if (registeredActions != null && registeredActions.Contains(tutorialAction))
            registeredActions.Remove(tutorialAction);
    }

    internal static void DestroyAll()
    {
        // Destroys the live tutorial's whole GameObject and also the first scenario object found
        // in the scene, if there is one.
        if(Instance != null)
            Destroy(Instance.gameObject);

        var tut = FindObjectOfType<TutorialScenario>();
        if (tut != null)
            Destroy(tut.gameObject);
    }

	/// <summary>
	/// True when the list holds at least one non-null entry. A null list, an empty list or one
	/// holding only destroyed objects gives false.
	/// </summary>
	public static bool HasNotNull (List<GameObject> targets)
	{
		bool result = false;
		if(targets == null)
			return result;
		foreach(var g in targets)
		{
			if(g != null)
				result = true;
		}
		return result;
	}

	/// <summary>
	/// Returns the first non-null entry in list order, or null for a null, empty or all-null list.
	/// </summary>
	public static GameObject FirstNotNull (List<GameObject> targets)
	{
		if(targets == null)
			return null;
		foreach(var g in targets)
		{
			if(g != null)
				return g;
		}
		return null;
	}

/// <summary>
/// Nested in Tutorial; turns gameplay facts into TutorialEvent values and tutorial targets into
/// scene or GUI objects.
/// </summary>
public class Helper
{
    /// <summary>
    /// Reports that an ability was used. None, Jump and Change fire no event, and any unlisted
    /// value is only logged.
    /// </summary>
    public static void UseAbility(EAbility ability)
    {
		switch(ability)
		{
		case EAbility.None :
			break;
		case EAbility.Jump :
			break;
		case EAbility.Stop :
			Tutorial.FireEvent(TutorialEvent.StopUsed);
			break;
		case EAbility.Thrust :
			Tutorial.FireEvent(TutorialEvent.ThrustUsed);
			break;
		case EAbility.Change :
			break;
		case EAbility.Float :
			Tutorial.FireEvent(TutorialEvent.FloatUsed);
			break;
		case EAbility.Iron :
			Tutorial.FireEvent(TutorialEvent.IronUsed);
			break;
		case EAbility.Magnet :
			Tutorial.FireEvent(TutorialEvent.MagnetUsed);
			break;
		default :
			Debug.LogWarning("Unknown ability in " + ability + " in Tutorial.Helper.Get.UseAbility");
			break;
		}
    }

	/// <summary>
	/// Uses the same mapping for selection, except that selecting None fires NoAbility.
	/// </summary>
	public static void AbilitySelected(EAbility ability)
    {
		switch(ability)
		{
		case EAbility.None :
			Tutorial.FireEvent(TutorialEvent.NoAbility);
			break;
		case EAbility.Jump :
			break;
		case EAbility.Stop :
			Tutorial.FireEvent(TutorialEvent.StopSelected);
			break;
		case EAbility.Thrust :
			Tutorial.FireEvent(TutorialEvent.ThrustSelected);
			break;
		case EAbility.Change :
			break;
		case EAbility.Float :
			Tutorial.FireEvent(TutorialEvent.FloatSelected);
			break;
		case EAbility.Iron :
			Tutorial.FireEvent(TutorialEvent.IronSelected);
			break;
		case EAbility.Magnet :
			Tutorial.FireEvent(TutorialEvent.MagnetSelected);
			break;
		default :
			Debug.LogWarning("Unknown ability in " + ability + " in Tutorial.Helper.Get.AbilitySelected");
			break;
		}
    }

	/// <summary>
	/// Pick-up events are what the ability scenarios wait for before they show themselves.
	/// </summary>
	public static void AbilityPickedUp(EAbility ability)
    {
		switch(ability)
		{
		case EAbility.None :
			break;
		case EAbility.Jump :
			break;
		case EAbility.Stop :
			Tutorial.FireEvent(TutorialEvent.TakeStopAbility);
			break;
		case EAbility.Thrust :
			Tutorial.FireEvent(TutorialEvent.TakeThrustAbility);
			break;
		case EAbility.Change :
			break;
		case EAbility.Float :
			Tutorial.FireEvent(TutorialEvent.TakeFloatAbility);
			break;
		case EAbility.Iron :
			Tutorial.FireEvent(TutorialEvent.TakeIronAbility);
			break;
		case EAbility.Magnet :
			Tutorial.FireEvent(TutorialEvent.TakeMagnetAbility);
			break;
		default :
			Debug.LogWarning("Unknown ability: " + ability + " in Tutorial.Helper.Get.AbilityPickedUp");
			break;
		}
    }

	/// <summary>
	/// Builds a new list for each call. An unknown target, or a game with no hole, gives an empty
	/// list.
	/// </summary>
	public static  List<GameObject> Get(TutorialTarget tutorialTarget)
    {
		var result = new List<GameObject>();
		switch(tutorialTarget)
		{
		case TutorialTarget.Egg :
			result.Add(GameScript.Instance.CurrentBall.gameObject);
			break;

		case TutorialTarget.Hole :
			if(GameScript.Instance.Hole == null)
			{
				return result;
			}
			result.Add(GameScript.Instance.Hole.gameObject);
			break;
		
		case TutorialTarget.HelpThrustButton :
			result.Add(GameScript.Instance.Gui.AbilitiesPanel.GetHelpTargetForTutorial (EAbility.Thrust));
			break;

		case TutorialTarget.HelpIronButton :
			result.Add(GameScript.Instance.Gui.AbilitiesPanel.GetHelpTargetForTutorial(EAbility.Iron));
			break;
		
		case TutorialTarget.HelpFloatButton :
			result.Add(GameScript.Instance.Gui.AbilitiesPanel.GetHelpTargetForTutorial(EAbility.Float));
			break;
		
		case TutorialTarget.HelpStopButton :
			result.Add(GameScript.Instance.Gui.AbilitiesPanel.GetHelpTargetForTutorial(EAbility.Stop));
			break;

		case TutorialTarget.HelpMagnetButton :
			result.Add(GameScript.Instance.Gui.AbilitiesPanel.GetHelpTargetForTutorial(EAbility.Magnet));
			break;

		case TutorialTarget.HelpAbilityButton :
			result.Add(GameScript.Instance.Gui.AbilitiesPanel.GetHelpTargetForTutorial(EAbility.None));
			break;

		case TutorialTarget.OpenAbilityPanelButton :
			result.Add(GameScript.Instance.Gui.AbilitiesPanel.GetTargetForTutorial(EAbility.None));
			break;

		// Ability-button targets add two entries: the panel's button target first, then its help
		// target, so FirstNotNull prefers the button.
		case TutorialTarget.ThrustAbilityButton :
			result.Add(GameScript.Instance.Gui.AbilitiesPanel.GetTargetForTutorial(EAbility.Thrust));
			result.Add(GameScript.Instance.Gui.AbilitiesPanel.GetHelpTargetForTutorial(EAbility.Thrust));
			break;

		case TutorialTarget.IronEggAbilityButton :
			result.Add(GameScript.Instance.Gui.AbilitiesPanel.GetTargetForTutorial(EAbility.Iron));
			result.Add(GameScript.Instance.Gui.AbilitiesPanel.GetHelpTargetForTutorial(EAbility.Iron));
			break;

		case TutorialTarget.FloatingEggAbilityButton :
			result.Add(GameScript.Instance.Gui.AbilitiesPanel.GetTargetForTutorial(EAbility.Float));
			result.Add(GameScript.Instance.Gui.AbilitiesPanel.GetHelpTargetForTutorial(EAbility.Float));
			break;

		case TutorialTarget.StopAbilityButton :
			result.Add(GameScript.Instance.Gui.AbilitiesPanel.GetTargetForTutorial(EAbility.Stop));
			result.Add(GameScript.Instance.Gui.AbilitiesPanel.GetHelpTargetForTutorial(EAbility.Stop));
			break;
			
		case TutorialTarget.MagnetAbilityButton :
			result.Add(GameScript.Instance.Gui.AbilitiesPanel.GetTargetForTutorial(EAbility.Magnet));
			result.Add(GameScript.Instance.Gui.AbilitiesPanel.GetHelpTargetForTutorial(EAbility.Magnet));
			break;

		default :
			Debug.LogWarning("Unknown target: " + tutorialTarget);
			break;
		}

		return result;

    }
}

}
