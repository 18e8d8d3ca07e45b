/*
 * Shows this scenario the first time the magnet ability is picked up, and makes magnet the
 * infinite ability when the scenario starts. The handler added in Start removes itself after that
 * first match. Destroying the object unsubscribes it and runs OnComplete.
 */
using UnityEngine;

public class MagnetTutorialScenario : TutorialScenario {
    void OnFireEvent(TutorialEvent tutorialEvent)
    {
        if(tutorialEvent == TutorialEvent.TakeMagnetAbility)
        {
            Tutorial.Show(this);
            Tutorial.Instance.tutorialEventHandlers.Remove(OnFireEvent);
        }
    }

    public void Start()
    {
        if(Tutorial.Instance)
            Tutorial.Instance.tutorialEventHandlers.Add(OnFireEvent);
    }

    void OnDestroy()
    {
        if (Tutorial.Instance)
            Tutorial.Instance.tutorialEventHandlers.Remove(OnFireEvent);
        OnComplete();
    }

    protected override void OnScenarioStart()
    {
        if (GameScript.Instance)
            GameScript.Instance.abilitiesController.InfiniteAbility = EAbility.Magnet;
    }

}
