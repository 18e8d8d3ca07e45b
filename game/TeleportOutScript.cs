/*
 * Handles the exit end of a teleport. The entry side broadcasts two messages: OnTeleportBegun
 * points the camera at interestCamera, and OnTeleportEnded stores the ball and starts exitDelay.
 * Update then starts ReleaseTheBall, which reactivates the ball at the exit and launches it on a
 * parabola toward targetPoint. OnTriggerExit ends the teleport state once that ball leaves this
 * trigger.
 */
using UnityEngine;
using System.Collections;

public class TeleportOutScript : MonoBehaviour {

    public Transform interestCamera;

    public float exitDelay = 1f;

    public float parabolaHeightPercent = 0.5f;
    public Vector3 exitOffset = Vector3.up * 0.3f;
    public AudioClip exitSound;

    public Vector3 targetPoint;

    BallBehavior ball;
    BallBehavior lastBall;

    float delayTimer;

    public void OnTriggerExit(Collider other) {
        if(lastBall == null) return;
        if(other.attachedRigidbody == null) return;
        GameObject g = other.attachedRigidbody.gameObject;
        if(g == lastBall.gameObject) {
            lastBall.EndTeleport();
            lastBall = null;
        }
    }

    public void Update() {
        // Counted in scaled time; the release starts on the first frame after the delay runs out.
        if(delayTimer > 0f) {
            delayTimer -= Time.deltaTime;
            return;
        }
        if(ball != null) {
            lastBall = ball;
            StartCoroutine(ReleaseTheBall());
            ball = null;
        }
    }

    public void OnTeleportBegun(GameObject ballObject) {
        GameScript.Instance.GameCamera.InterestPoint = interestCamera;
    }

    public void OnTeleportEnded(GameObject ballObject) {
        ball = ballObject.GetComponent<BallBehavior>();
        delayTimer = exitDelay;
    }

    public IEnumerator ReleaseTheBall() {

        AudioClip sound = exitSound;
        if(sound == null) sound = TierSoundBank.Clip(EGameSound.TeleportExit);

        if(audio != null && sound != null) audio.PlayOneShot(sound, AudioListener.volume);
        
        // Kept because Update clears ball as soon as StartCoroutine returns at the first yield.
        BallBehavior egg = ball;

        ball.ExitTeleport();

        ball.gameObject.SetActive(true);
        ball.transform.position = exitPosition();

        // targetPoint is relative to this object's position.
        Vector3 velocity = MathUtils.GetParabolaVelocity(ball.transform.position, transform.position + targetPoint,
            ball.rigidbody.mass, ball.rigidbody.drag, parabolaHeightPercent);

        GameScript.Instance.GameCamera.InterestPoint = null;
        GameScript.Instance.GameCamera.SetRotationForvard(velocity);

        // The rigidbody becomes dynamic and gets its velocity only after the next fixed step.
        yield return new WaitForFixedUpdate();

        egg.rigidbody.isKinematic = false;
        egg.rigidbody.angularVelocity = Vector3.zero;
        egg.rigidbody.velocity = velocity;
        egg.transform.position = exitPosition();
        egg.EndTeleport();
    }

    internal Vector3 exitPosition() {
        return transform.position + exitOffset;
    }
}
