/*
 * When fired, places a single reusable Shootable at the start transform and shoots it toward
 * toDirection with the configured power. Resetting hides and destroys that ball. With no start
 * transform set, the current ball's transform is used and kept for later firings.
 */
using UnityEngine;

public class PhantomGameZone : GameZone
{
    public Transform fromDirection;

    public Transform toDirection;

    public Shootable ballPrefab;

    private Shootable ball;

    public float power = .8f;

    void Start()
    {
        GameScript.Instance.OnBallShotEvent += OnBallShotEvent;
    }

    private void OnDestroy()
    {
        if (GameScript.Instance)
        {
            GameScript.Instance.OnBallShotEvent -= OnBallShotEvent;
        }
    }

    void OnBallShotEvent(GameScript gameScript)
    {
    }

    public override void FireEvent()
    {
        base.FireEvent();

        Debug.Log("fire event");
        if (fromDirection == null)
        {
            fromDirection = GameScript.Instance.CurrentBall.transform;
        }
        InitBall();
        var direction = toDirection.position - fromDirection.position;
        ball.Shoot(direction, power);
    }

    private void InitBall()
    {
        if (ball == null)
        {
            // Once ResetState's destroy has taken effect, the reference compares equal to null, so
            // the next firing instantiates a fresh ball.
            ball = (Shootable)Instantiate(ballPrefab);
        }
        ball.transform.position = fromDirection.position;
        ball.transform.rotation = fromDirection.rotation;
        ball.gameObject.SetActive(true);
    }

    protected override void ResetState()
    {
        base.ResetState();
        Debug.Log("resetting state");
        if (ball == null)
        {
            return;
        }
        ball.gameObject.SetActive(false);
        Destroy(ball.gameObject);
    }
}
