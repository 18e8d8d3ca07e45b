/*
 * Base for trigger zones that react to the ball. Entering or staying inside fires the zone once
 * the ball's state matches, and leaving or a state mismatch resets it. isShowing keeps a shown
 * zone from firing again, and with callOnce set, firing disables the collider.
 */
using UnityEngine;

[RequireComponent(typeof(Collider))]
public abstract class GameZone : MonoBehaviour
{
    private Collider objCollider;

    public bool callOnce = true;

    public bool triggerOnAnyState;

    public BallState triggerOnBallState;

    protected bool isShowing;

    void OnEnable()
    {
        objCollider = collider;
        objCollider.isTrigger = true;
    }

    void OnTriggerEnter(Collider other)
    {
        if (!LayerManager.IsBall(other.gameObject))
        {
            return;
        }

        // Trigger stay calls this every physics step, so a shown zone resets as soon as the ball
        // leaves the required state and fires again when the ball re-enters that state.
        if (isShowing && !CheckState())
        {
            ResetState();
            return;
        }
        if (!isShowing && CheckState())
        {
            FireEvent();
        }
    }

    protected virtual void OnTriggerExit(Collider other)
    {
        ResetState();
    }

    protected virtual void OnTriggerStay(Collider other)
    {
        OnTriggerEnter(other);
    }

    public virtual void FireEvent()
    {
        isShowing = true;
        UpdateState();
    }

    protected virtual bool CheckState()
    {
        return triggerOnAnyState || GameScript.Instance.CurrentBall.IsInState(triggerOnBallState);
    }

    protected virtual void ResetState()
    {
        isShowing = false;
    }

    protected void UpdateState()
    {
        if (callOnce)
        {
            objCollider.enabled = false;
        }
    }
}
