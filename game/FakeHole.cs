using UnityEngine;

/// <summary>
/// The level's goal: a trigger at the hole (tagged "Hole") that wins the level when the ball falls in.
/// The rabbit in it greets the player while the intro flyby holds on the hole.
/// </summary>
public class FakeHole : MonoBehaviour
{
    /// <summary>
    /// Where the camera looks once the ball is in.
    /// </summary>
    public Transform victoryInterestPoint;

    [SerializeField]
    private Animation rabbit;

    /// <summary>
    /// How long the rabbit's greeting lasts: the length of its clip, 0 without a rabbit.
    /// </summary>
    public float ApproximateRabbitTime()
    {
        if (rabbit == null || rabbit.clip == null)
        {
            return 0f;
        }
        return rabbit.clip.length;
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.attachedRigidbody == null)
        {
            return;
        }
        GameObject ball = other.attachedRigidbody.gameObject;
        if (!LayerManager.IsBall(ball))
        {
            return;
        }
        // A level is won once; the ball rolling out and back in does not win it again.
        if (GameScript.Instance.IsVictory())
        {
            return;
        }
        GameScript.Instance.BallInHole(ball);
    }
}
