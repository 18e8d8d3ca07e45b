using UnityEngine;

/// <summary>
/// A zone of the level that tells the tutorial when the ball enters and leaves it (e.g. the
/// stretch where the thrust should be used).
/// </summary>
public class TutorialTriggerEventFire : MonoBehaviour
{
    public TutorialEvent enterEvent = TutorialEvent.EnterPowerUpZone;
    public TutorialEvent exitEvent = TutorialEvent.LeavingPowerUpZone;

    void OnTriggerEnter(Collider other)
    {
        if (!LayerManager.IsBall(other.gameObject))
            return;
        Tutorial.FireEvent(enterEvent);
    }

    void OnTriggerExit(Collider other)
    {
        if (!LayerManager.IsBall(other.gameObject))
            return;
        Tutorial.FireEvent(exitEvent);
    }
}
