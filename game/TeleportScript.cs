/*
 * Handles the entry end of a teleport. OnTriggerEnter accepts a ball-layer rigidbody that is not
 * already teleporting, flags it on BallBehavior, makes it kinematic and tells the destination
 * through OnTeleportBegun. Update then moves the ball in two phases of scaled time. At the end it
 * broadcasts OnTeleportEnded, after which the destination releases the ball.
 */
using UnityEngine;

public class TeleportScript : MonoBehaviour {
    
    public TeleportOutScript destination;

    public float teleportTime = 1f;
    public float teleportSuckTotalTime = .3f;
    public Vector3 holeOffset = Vector3.down;
    public AudioClip enterSound;

    GameObject teleportedBall;
    Vector3 teleportSuckStartPos;
    float teleportStartTime;

    void Update() {
        if(teleportedBall != null) {
            // With teleportSuckTotalTime 0.3 and teleportTime 1: at 0.15 s the ball is halfway
            // into the hole. At 0.8 s it is hidden halfway between hole and exit, and after 1.3 s
            // the teleport ends.
            float t = Time.time - teleportStartTime;
            if(t < teleportSuckTotalTime) {
                float p = (Time.time - teleportStartTime) / teleportSuckTotalTime;
                Vector3 endPoint = transform.position + holeOffset;
                teleportedBall.transform.position = Vector3.Lerp(teleportSuckStartPos, endPoint, Mathf.Clamp01(p));
            } else {
                float p = (t - teleportSuckTotalTime) / teleportTime;
                if(p <= 1f) {
                    Vector3 currentPos = Vector3.Lerp(transform.position + holeOffset, destination.exitPosition(), p);
                    teleportedBall.transform.position = currentPos;
                    // The ball is deactivated during travel; TeleportOutScript reactivates it on
                    // release.
                    if(teleportedBall.gameObject.activeInHierarchy) teleportedBall.gameObject.SetActive(false);
                } else {
                    EndTeleport();
                }
            }
        }
    }

    private void OnDrawGizmos() {
        Gizmos.DrawIcon(transform.position, "teleportIn_icon.psd");
    }

    private void OnDrawGizmosSelected() {
        if(destination != null) {
            Gizmos.color = Color.green;
            Gizmos.DrawLine(transform.position, destination.transform.position);
            Gizmos.DrawIcon(transform.position, "teleportOut_icon.psd");
        }
    }

    void OnTriggerEnter(Collider other) {
        if(!enabled) {
            return;
        }

        if(destination == null) {
            Debug.LogWarning("destination is null");
            return;
        }

        // Colliders without a rigidbody and non-ball objects are ignored. IsTeleporting stops a
        // second entry from restarting a running teleport.
        if(other.attachedRigidbody == null) return;
        if(!LayerManager.IsBall(other.attachedRigidbody.gameObject)) return;
        BallBehavior b = other.attachedRigidbody.gameObject.GetComponentInParents<BallBehavior>();
        if(b.IsTeleporting) return;

        b.BeginTeleport(destination, transform.position + holeOffset);

        BeginTeleport(b.gameObject);
    }

    void BeginTeleport(GameObject ball) {
        AudioClip sound = enterSound;
        if(sound == null) sound = TierSoundBank.Clip(EGameSound.TeleportExit);
        if(audio != null && sound != null) audio.PlayOneShot(sound, AudioListener.volume);
        teleportedBall = ball;
        teleportSuckStartPos = ball.transform.position;
        teleportStartTime = Time.time;
        teleportedBall.rigidbody.isKinematic = true;
        // BroadcastMessage reaches the destination object and its children.
        destination.BroadcastMessage("OnTeleportBegun", teleportedBall);
    }

    private void EndTeleport() {
        destination.BroadcastMessage("OnTeleportEnded", teleportedBall);
        // Clearing the reference stops Update from moving the ball.
        teleportedBall = null;
    }
}
