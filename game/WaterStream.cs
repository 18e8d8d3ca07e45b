using UnityEngine;

/// <summary>
/// A current in a trigger volume: bodies inside it are carried along streamVelocity while it is
/// enabled. A StateDisplayer switches it on and off as one of its looks.
/// </summary>
[RequireComponent(typeof(Collider))]
public class WaterStream : ICustomStateSwitcher {
	/// <summary>
	/// Velocity of the current, in this object's axes.
	/// </summary>
	public Vector3 streamVelocity = Vector3.forward;

	/// <summary>
	/// Share of the missing speed a body gains per second, e.g. 2 gives a fifth of it in 0.1 s.
	/// </summary>
	public float strength = 2f;

	public bool isEnabled = true;

	[SerializeField]
	private bool onEnabled = true;
	[SerializeField]
	private bool offEnabled = false;

	public bool IsEnabled() {
		return isEnabled;
	}

	/// <summary>
	/// Velocity after one physics step in the current: the part along the current grows toward its
	/// speed; a body already faster along it, and the other parts, are left alone.
	/// </summary>
	public Vector3 ModifyVelocity(Vector3 velocity) {
		Vector3 stream = transform.TransformDirection(streamVelocity);
		float speed = stream.magnitude;
		if (speed <= 0f) {
			return velocity;
		}
		Vector3 direction = stream / speed;
		float along = Vector3.Dot(velocity, direction);
		if (along >= speed) {
			return velocity;
		}
		return velocity + direction * (speed - along) * Mathf.Clamp01(strength * Time.fixedDeltaTime);
	}

	void OnTriggerStay(Collider other) {
		if (!isEnabled || other.isTrigger) {
			return;
		}
		Rigidbody body = other.attachedRigidbody;
		if (body == null || body.isKinematic) {
			return;
		}
		body.velocity = ModifyVelocity(body.velocity);
	}

	public override void SetEnablePercent(float percent) {
		isEnabled = percent > 0.5f ? onEnabled : offEnabled;
	}

	public override void SaveState(bool isOn) {
		if (isOn) {
			onEnabled = isEnabled;
		} else {
			offEnabled = isEnabled;
		}
	}

	public override bool StatesAreIdentical() {
		return onEnabled == offEnabled;
	}
}
