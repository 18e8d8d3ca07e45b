/*
 * Shows this scenario the first time the stop ability is picked up, and makes stop the infinite
 * ability when the scenario starts. The handler added in Start removes itself after that first
 * match, and OnDestroy also unsubscribes it before calling the empty OnComplete.
 */
using UnityEngine;

public class StopTutorialScenario : TutorialScenario
{
	public TutorialTriggerEventFire tutorialTriggerEventFire;

	void OnFireEvent(TutorialEvent tutorialEvent)
	{
		if(tutorialEvent == TutorialEvent.TakeStopAbility)
		{
			Tutorial.Show(this);
		    Tutorial.Instance.tutorialEventHandlers.Remove(OnFireEvent);
		}
	}

	public void Start ()
	{
		if(Tutorial.Instance)
			Tutorial.Instance.tutorialEventHandlers.Add(OnFireEvent);
	}

	void OnDestroy ()
	{
		if(Tutorial.Instance)
			Tutorial.Instance.tutorialEventHandlers.Remove(OnFireEvent);
		OnComplete();
	}

	protected override void OnScenarioStart ()
	{
	    if (GameScript.Instance)
            GameScript.Instance.abilitiesController.InfiniteAbility = EAbility.Stop;
    }

	protected override void OnComplete ()
	{
	}
}
