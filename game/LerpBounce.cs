/*
 * Moves the object back and forth between its start position plus delta and minus delta, taking
 * time seconds per leg.
 */
using UnityEngine;

public class LerpBounce : MonoBehaviour {
	public Vector3 delta;
	public float time;

	Vector3 position;
	Transform selfTransform;
	float currentTime;
	bool up;
	Vector3 upPosition;
	Vector3 downPosition;
	void Start ()
	{
		selfTransform = transform;
		position = selfTransform.position;
		currentTime = 0;
		up = false;
		upPosition = position + delta;
		downPosition = position - delta;
	}
	
	void Update ()
	{
		selfTransform.position = up? Vector3.Lerp (downPosition, upPosition, currentTime / time): Vector3.Lerp (upPosition, downPosition, currentTime / time);
		
		currentTime += Time.deltaTime;
		if (currentTime < time)
		{
			return;
		}
		// Subtracting time rather than zeroing keeps the overshoot; for example, with time 1 and
		// currentTime 1.02, the next leg starts at 0.02.
		currentTime -= time;
		up = !up;
	}
}
