/*
 * Adds speed to a ball, or to any rigidbody when isBallOnly is off, along its current direction on
 * contact, but never past maxSpeed.
 */
using UnityEngine;

[AddComponentMenu("Gameplay/Bumper")]
class Bumper : MonoBehaviour 
{
	public float speedAdd = 0.5f;
	public float maxSpeed = 10f;
	public bool isBallOnly = true;

	void OnCollisionEnter (Collision collision) 
	{
		Rigidbody body = collision.rigidbody;
		if (body == null)
			return;	

		if (isBallOnly && !LayerManager.IsBall(body.gameObject))
			return;
		float curSpeed = body.velocity.magnitude;
		if (curSpeed >= maxSpeed)
			return;
		// Caps the boost: at speed 9.8 with maxSpeed 10 and speedAdd 0.5, the added velocity is
		// 0.2.
		float safeSpeedDelta = Mathf.Min(maxSpeed - curSpeed, speedAdd);
		body.AddForce(body.velocity.normalized * safeSpeedDelta, ForceMode.VelocityChange);
	}
}
