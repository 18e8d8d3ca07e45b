/*
 * Shows or hides this tip as the ball changes state. When the ball is idle within 5.5 units, the
 * tip becomes visible, and aiming or rolling hides it again. Once the tip has been visible, aiming
 * or shooting destroys it if the matching remove flag is set.
 */
using UnityEngine;

public class TutorialTip : TutorialTipShower
{
    private const float VISIBILITY_RADIUS = 5.5f;

    public bool removeAfterAiming = true;

    public bool removeAfterShooting = true;

    private bool wasShown;

    void Start()
    {
        GameScript.Instance.OnBallStateChangedEvent += HandlerBallStateChangedEvent;
    }

    void OnDestroy()
    {
        if (GameScript.Instance)
        {
            GameScript.Instance.OnBallStateChangedEvent -= HandlerBallStateChangedEvent;
        }
    }

    void HandlerBallStateChangedEvent(BallState previous, BallState current)
    {
        switch (current)
        {
            case BallState.Aiming:
                if (wasShown && removeAfterAiming)
                {
                    Destroy(gameObject);
                }
                else
                {
                    // Deactivating the object does not unsubscribe this handler, so an inactive
                    // tip still reacts to the next idle state.
                    gameObject.SetActive(false);
                }
                break;
            case BallState.Idle:
                var distance = GameScript.Instance.CurrentBall.transform.position - transform.position;
                gameObject.SetActive(distance.magnitude < VISIBILITY_RADIUS);
                // wasShown stays true once the tip has been active at any idle moment, even if the
                // ball later stops farther away.
                wasShown |= gameObject.activeSelf;
                break;
            case BallState.Rolling:
                if (wasShown && removeAfterShooting)
                {
                    Destroy(gameObject);
                }
                else
                {
                    gameObject.SetActive(false);
                }
                break;
        }
    }
}
