/*
 * Turns the game camera when a ball enters this trigger, to a fixed facing yaw or one offset from
 * the ball's travel direction, and sets the camera's smoothing.
 */
using UnityEngine;


[AddComponentMenu("Gameplay/Rotate Camera On Trigger Enter"), RequireComponent (typeof(Collider))]
public class RotateCameraOnTriggerEnter : MonoBehaviour {
	public float angle = 0.0f;
	public bool oneTime = false;
	/// <summary>
	/// Counts entries that passed the ball and pay-to-win checks; with oneTime only the first turns
	/// the camera.
	/// </summary>
	int enterCount = 0;

    [SerializeField]
    private bool isPaytowin;

    [SerializeField]
    private bool relativeToBallVelocity = false;

    private bool setCameraSmoothing = true;
    [SerializeField]
    private float cameraSmoothing = 8f;

	public void OnTriggerEnter(Collider other)
	{
		if(!LayerManager.IsBall( other.gameObject ))
		{
			return;
		}

		if(isPaytowin && !GameScript.Instance.IsPaytowin)
		{
			return;                
		}

		if(oneTime && enterCount > 0)
		{
			return;
		}

		enterCount++;

        float angleToUse = angle;

        if (relativeToBallVelocity)
        {
            // Adds the yaw of the ball's velocity, so angle 0 faces where the ball is heading.
            angleToUse += Quaternion.LookRotation(other.rigidbody.velocity).eulerAngles.y;
        }
        GameScript.Instance.GameCamera.SetRotationForvard( angleToUse, false );

        if (setCameraSmoothing)
        {
              GameScript.Instance.GameCamera.SetSmoothing(cameraSmoothing);
        }

	}
}
