/*
 * Shows this scenario the first time a TakeFloatAbility tutorial event arrives, then removes its
 * handler so it is not shown again. Starting the scenario makes Float the infinite ability.
 * OnDestroy removes the handler in case the event never came.
 */
using UnityEngine;

public class FloatAbilityTutorialScenario : TutorialScenario
{
    private void OnFireEvent(TutorialEvent tutorialEvent)
    {
        if (tutorialEvent == TutorialEvent.TakeFloatAbility)
        {
            Tutorial.Show(this);
            Tutorial.Instance.tutorialEventHandlers.Remove(OnFireEvent);
        }
    }

    public void Start()
    {
        Tutorial.Instance.tutorialEventHandlers.Add(OnFireEvent);
    }

    private void OnDestroy()
    {
        if (Tutorial.Instance != null)
        {
            Tutorial.Instance.tutorialEventHandlers.Remove(OnFireEvent);
        }
    }

    protected override void OnScenarioStart()
    {
        if (GameScript.Instance)
        {
            GameScript.Instance.abilitiesController.InfiniteAbility = EAbility.Float;
        }
    }
}
