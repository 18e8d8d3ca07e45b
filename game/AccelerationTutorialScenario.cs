/*
 * Waits for the TakeThrustAbility tutorial event, then shows this scenario once and stops
 * listening. When the scenario starts, Thrust becomes the infinite ability. Start registers the
 * handler, and OnDestroy unregisters it and then calls OnComplete.
 */
using UnityEngine;

public class AccelerationTutorialScenario : TutorialScenario
{
    public TutorialTriggerEventFire tutorialTriggerEventFire;

    void OnFireEvent(TutorialEvent tutorialEvent)
    {
        if (tutorialEvent == TutorialEvent.TakeThrustAbility)
        {
            Tutorial.Show(this);
            // Removing the handler after the first match keeps later TakeThrustAbility events from
            // showing the scenario again.
            Tutorial.Instance.tutorialEventHandlers.Remove(OnFireEvent);
        }
    }

    public void Start()
    {
        if (Tutorial.Instance)
        {
            Tutorial.Instance.tutorialEventHandlers.Add(OnFireEvent);
        }
    }

    private void OnDestroy()
    {
        if (Tutorial.Instance)
        {
            Tutorial.Instance.tutorialEventHandlers.Remove(OnFireEvent);
        }
        OnComplete();
    }

    protected override void OnScenarioStart()
    {
        if (GameScript.Instance)
        {
            GameScript.Instance.abilitiesController.InfiniteAbility = EAbility.Thrust;
        }
    }

    protected override void OnComplete()
    {
    }
}
