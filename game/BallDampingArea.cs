/*
 * Trigger volume that sets a damping factor on each Ball-tagged collider while it is inside.
 */
using UnityEngine;

public class BallDampingArea : MonoBehaviour
{
    public float ballDamping = 1; //from 0 (no damping) to 1 (full damping)

    void OnTriggerEnter(Collider other)
    {
        if (other.tag != "Ball")
        {
            return;
        }

        // Sends a tenth of the setting, so 1 gives 0.1; exit sends 0.
        other.SendMessage("SetBallDampingFactor", ballDamping * 0.1f);
    }

    void OnTriggerExit(Collider other)
    {
        if (other.tag != "Ball")
        {
            return;
        }

        other.SendMessage("SetBallDampingFactor", 0f);
    }
}
