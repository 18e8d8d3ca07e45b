/*
 * A concrete step that, on entry, drives every TutorialActionParams component on its own
 * GameObject. Each one's RelatedAction is first initialised with those params and then activated,
 * in component order.
 */
using UnityEngine;

public class Step : TutorialStep
{
    [SerializeField]
    TutorialActionParams[] registeredParams;

    protected override void OnEnter()
    {
        registeredParams = GetComponents<TutorialActionParams>();
        if (registeredParams == null)
            return;

        foreach (var actionParams in registeredParams)
        {
            var relatedAction = actionParams.RelatedAction;
            if (relatedAction != null)
            {
                relatedAction.Init(actionParams);
                relatedAction.Activate();
            }
            else
            {
                // Params whose action cannot be found are logged and skipped; the rest still run.
                Debug.Log("Related action is null for " + actionParams.gameObject.Hierarchy() + " type " + actionParams.GetType().Name);
            }
        }
    }

    protected override void OnExit()
    {
    }
}
