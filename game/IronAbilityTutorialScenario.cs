/*
 * Waits for the iron ability to be picked up, then shows this scenario and makes iron the infinite
 * ability once the scenario starts. Start subscribes a one-shot handler that unsubscribes itself
 * after showing, and OnDestroy unsubscribes it as well.
 */
using UnityEngine;
using System.Linq;

public class IronAbilityTutorialScenario : TutorialScenario
{
	public BreakableWall[] wallToCrush;

	void OnFireEvent(TutorialEvent tutorialEvent)
	{
		if(tutorialEvent == TutorialEvent.TakeIronAbility)
		{
			Tutorial.Show(this);
			Tutorial.Instance.tutorialEventHandlers.Remove(OnFireEvent);
		}
	}

	public void Start()
	{
		Tutorial.Instance.tutorialEventHandlers.Add(OnFireEvent);
		// With no walls assigned in the inspector, it falls back to every BreakableWall in the
		// scene. If there are still none, the object destroys itself, and OnDestroy then removes
		// the handler.
		if (!wallToCrush.Any())
		{
			wallToCrush = FindObjectsOfType<BreakableWall>();
			Debug.LogWarning("Try to find object to crush: " + wallToCrush.Count());
			if (!wallToCrush.Any())
			{
				Debug.LogWarning("No wall to crush! Cant show tutorial. Self destruct");
				Destroy(gameObject);
			}
		}
	}
	
	void OnDestroy ()
	{
		if (Tutorial.Instance)
			Tutorial.Instance.tutorialEventHandlers.Remove(OnFireEvent);
		OnComplete();
	}

	protected override void OnScenarioStart ()
	{
	    if (GameScript.Instance)
            GameScript.Instance.abilitiesController.InfiniteAbility = EAbility.Iron;
    }

	protected override void OnComplete ()
	{
	}
}
