/*
 * Slows and sinks non-trigger rigidbodies inside its box trigger. On each trigger enter and stay,
 * OnTrigger measures how deep the body is with WaterPhysics.DipPercent, adding a Buoyancy
 * component if absent. It reports that depth to a ball's BallBehavior, calls GameScript's
 * OnWaterDie once a ball is fully under, and applies CalcultateVelocity as a velocity change. The
 * remaining getters expose the box geometry.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
internal class Quicksand : MonoBehaviour
{
	private BoxCollider box;

	public float dipSpeed = 0.1f;

	public float maxVelocity = 1f;

	public float upAngle = 30f;

	public float slowing = 0.9f;

	public float floatPower = 80f;

	public float upwardsForce = 1f;

	private void Awake()
	{
		box = GetComponent<BoxCollider>();
	}

	private void OnTriggerEnter(Collider col)
	{
		// Trigger colliders of other objects are ignored in both callbacks.
		if (col.isTrigger)
		{
			return;
		}
		OnTrigger(col);
	}

	private void OnTriggerStay(Collider col)
	{
		if (!col.isTrigger)
		{
			OnTrigger(col);
		}
	}

	private void OnTrigger(Collider col)
	{
		Rigidbody attachedRigidbody = col.attachedRigidbody;
		if (attachedRigidbody == null)
		{
			return;
		}
		Buoyancy buoyancy = attachedRigidbody.gameObject.GetOrAddComponent<Buoyancy>();
		WaterPhysics.DipPercent(attachedRigidbody, box, out var dipPercent, out var dipPercentSphere, buoyancy);
		if (LayerManager.IsBall(attachedRigidbody.gameObject))
		{
			BallBehavior ballBehavior = attachedRigidbody.gameObject.GetComponent<BallBehavior>();
			if (ballBehavior != null)
			{
				ballBehavior.OnStayInQuicksand(dipPercentSphere);
			}
			if (dipPercentSphere >= 1f)
			{
				GameScript.Instance.OnWaterDie();
			}
		}
		Vector3 force = CalcultateVelocity(attachedRigidbody.velocity, dipPercentSphere);
		attachedRigidbody.AddForce(force, ForceMode.VelocityChange);
	}

	/// <summary>
	/// A fall faster than dipSpeed is cancelled down to dipSpeed, then drag, a constant pull and a
	/// lift from horizontal speed are added per fixed step. Example: velocity (2,-3,0), dip 0.5,
	/// default fields and a 0.02 step give reversedFall (0,2.9,0) plus (-0.9,0.9,0) * 0.02, which
	/// is (-0.018, 2.918, 0).
	/// </summary>
	public Vector3 CalcultateVelocity(Vector3 velocity, float dipPercent)
	{
		Vector3 horizontal = new Vector3(velocity.x, 0f, velocity.z);
		Vector3 vertical = new Vector3(0f, velocity.y, 0f);
		Vector3 reversedFall = Vector3.zero;
		Vector3 drag = -horizontal * slowing * dipPercent;
		Vector3 pull = dipSpeed * Vector3.down;
		Vector3 lift = horizontal.magnitude * Vector3.up * upwardsForce * dipPercent;
		if (vertical.y < -dipSpeed)
		{
			vertical.y = Mathf.Abs(vertical.y) - dipSpeed;
			reversedFall = vertical;
		}
		return reversedFall + (drag + pull + lift) * Time.fixedDeltaTime;
	}

	public Vector3 GetBoxCenter()
	{
		return box.center;
	}

	public Transform GetTransform()
	{
		return box.transform;
	}

	public Vector3 GetExtent()
	{
		// Uses localScale only, so scale inherited from parents is not included.
		return new Vector3(0.5f * box.size.x * box.transform.localScale.x, 0.5f * box.size.y * box.transform.localScale.y, 0.5f * box.size.z * box.transform.localScale.z);
	}
}
