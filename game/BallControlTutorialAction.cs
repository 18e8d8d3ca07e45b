/*
 * Applies a step's ball-control settings when the tutorial initialises this action. It can clear
 * the ball control's tutorial screen position, and it sets the tutorial shot restriction on or
 * off. The values come from the matching params component; Reset and Activate do nothing.
 */
using UnityEngine;

internal class BallControlTutorialAction : MonoBehaviour, ITutorialAction
{
    public void Reset()
    {
    }

    public void Activate()
    {
    }

    public void Init(TutorialActionParams tutorialActionParams)
    {
        var bcta = tutorialActionParams as BallControlTutorialActionParams;
        Debug.LogWarning("Init " + bcta.clearTrail + " " + bcta.enableShotRestriction);
        if (GameScript.Instance != null)
        {
            var control = GameScript.Instance.BallControl;
            if (control == null)
            {
                Debug.LogWarning("(control == null)");
                return;
            }
            if (bcta.clearTrail)
                control.ClearTutorialScreenPosition();

            // This runs on every Init, so params that leave enableShotRestriction false switch the
            // restriction off.
            control.EnableTutorialShotRestriction(bcta.enableShotRestriction);
        }
        else
        {
            Debug.LogWarning("GameScript.Instance == null");
        }
    }

}

internal class BallControlTutorialActionParams : TutorialActionParams
{
    public bool clearTrail;
    public bool enableShotRestriction;

    public override ITutorialAction RelatedAction
    {
        get { return Tutorial.GetAction<BallControlTutorialAction>(); }
    }
}
