/*
 * Pushes rigidbodies at once and animates a separate pad rigidbody with the push. OnHit stops the
 * body from colliding with the pad. AddForce moves the body onto the pad and computes the launch
 * velocity, and PushCoroutine keeps the pad pressed against the body for pushTime. After that,
 * FixedUpdate springs the pad back to rest with shrinking bounces; the shared isPushing flag keeps
 * FixedUpdate off the pad while the coroutine drives it.
 */
using System;
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(SphereCollider))]
public class PusherSimpleSkinned : PusherSimple
{
	public Rigidbody pad;

	private Vector3 padStartPos;

	private Quaternion padStartRot;

	private Vector3 padPos;

	private Quaternion padRot;

	private bool isPushing;

	public float pushTime = 0.15f;

	public float bouncePercent = 0.3f;

	public float bounceMinLen = 0.1f;

	public float springSpeed = 4f;

	private FloatSmooth forceModifier = new FloatSmooth(4f);

	protected override void Awake()
	{
		base.Awake();
		forceModifier.speed = springSpeed;
		// IgnoreCollision requires both colliders to be enabled, so a disabled one is logged and
		// switched on first.
		if (!pad.collider.enabled || !base.collider.enabled)
		{
			Debug.LogWarning("Both colliders need to be activated when calling IgnoreCollision" + Environment.NewLine + "Pad: " + pad.collider.gameObject.Hierarchy() + " is active: " + pad.collider.gameObject.activeInHierarchy + " enabled: " + pad.collider.enabled + Environment.NewLine + "Collider: " + base.collider.gameObject.Hierarchy() + " is active: " + base.collider.gameObject.activeInHierarchy + " enabled: " + base.collider.enabled + Environment.NewLine + "Enabling boths");
			pad.collider.enabled = true;
			base.collider.enabled = true;
		}
		Physics.IgnoreCollision(pad.collider, base.collider);
		// The rest pose is kept in the parent's local space, so it stays valid when the pusher
		// moves.
		padPos = (padStartPos = pad.transform.localPosition);
		padRot = (padStartRot = pad.transform.localRotation);
	}

	protected override void OnHit(Collider other)
	{
		Physics.IgnoreCollision(other, pad.collider);
		// The push is immediate, and kinematic bodies are not filtered out here.
		if (other.attachedRigidbody != null)
		{
			AddForce(other.attachedRigidbody, other.attachedRigidbody.velocity);
		}
	}

	private void FixedUpdate()
	{
		float fixedDeltaTime = Time.fixedDeltaTime;
		forceModifier.Update(fixedDeltaTime);
		if (!isPushing)
		{
			Transform parent = pad.transform.parent;
			// forceModifier.value blends from the released pose padPos (0) to the rest pose (1).
			pad.MovePosition(parent.TransformPoint(Vector3.Slerp(padPos, padStartPos, forceModifier.value)));
			pad.MoveRotation(parent.rotation * Quaternion.Slerp(padRot, padStartRot, forceModifier.value));
			if (forceModifier.isFinishedNow)
			{
				// Each time forceModifier reports isFinishedNow, a bounce of bouncePercent of the
				// last offset starts if it exceeds bounceMinLen. Example: released 1.0 from rest
				// with bouncePercent 0.3, the pad returns, swings up 0.3 and returns again; the
				// next bounce of 0.09 is below 0.1, so the pad settles.
				float num = (padPos - padStartPos).magnitude * bouncePercent;
				if (num > bounceMinLen)
				{
					if (forceModifier.target == 0f)
					{
						forceModifier.target = 1f;
						return;
					}
					forceModifier.target = 0f;
					padPos = padStartPos + Vector3.up * num;
					padRot = padStartRot;
				}
				else if (forceModifier.target == 1f)
				{
					padPos = padStartPos;
				}
				else
				{
					forceModifier.target = 1f;
				}
			}
		}
	}

	protected override void AddForce(Rigidbody body, Vector3 startVelocity)
	{
		PlayPushSound();
		if (body == null)
		{
			return;
		}
		// The lift above the pad is the body's vertical distance to it, or its sphere radius when
		// it has one, applied along the pad's up axis.
		float height = Mathf.Abs(pad.transform.position.y - body.position.y);
		SphereCollider sphere = body.GetComponent<SphereCollider>();
		if (sphere != null)
		{
			height = sphere.radius;
		}
		Vector3 start = pad.transform.position + pad.transform.TransformDirection(Vector3.up) * height;
		body.MovePosition(start);
		// finalPoint is added as a world-axis offset; the relative flags are not consulted here.
		Vector3 end = base.transform.position + finalPoint;
		Vector3 velocity;
		if (useParabola)
		{
			velocity = GetParabolaVelocity(start, end, body.mass, body.drag, parabolaHeightPercent);
		}
		else
		{
			Vector3 delta = end - start;
			velocity = delta.normalized * pushVelocity;
		}
		// Value 0 with target 0 holds the blend at padPos until PushCoroutine stores a new padPos
		// and sets target 1.
		forceModifier.target = 0f;
		forceModifier.value = 0f;
		isPushing = true;
		StartCoroutine(PushCoroutine(body, velocity));
	}

	private IEnumerator PushCoroutine(Rigidbody body, Vector3 velocity)
	{
		body.velocity = velocity;
		// At least two fixed steps, e.g. pushTime 0.15 with a 0.02 step gives ceil(7.5) = 8.
		int iterations = Mathf.Max(2, Mathf.CeilToInt(pushTime / Time.fixedDeltaTime));
		for (int i = 0; i < iterations; i++)
		{
			// Casting from 5 units behind the pad toward the body, against the body's collider
			// alone, finds the body's surface facing the pad, and the pad is placed there.
			Vector3 offset = (body.position - pad.transform.position).normalized;
			Vector3 start = pad.transform.position - offset * 5f;
			RaycastHit hitInfo;
			if (body.collider != null && body.collider.Raycast(new Ray(start, offset), out hitInfo, 1000f))
			{
				pad.MovePosition(hitInfo.point);
				pad.MoveRotation(Quaternion.LookRotation(velocity, pad.transform.parent.TransformDirection(Vector3.left)) * Quaternion.Euler(90f, 0f, 0f) * Quaternion.Euler(0f, -90f, 0f));
			}
			else
			{
				pad.MovePosition(body.transform.position);
				pad.MoveRotation(Quaternion.LookRotation(velocity, pad.transform.parent.TransformDirection(Vector3.left)) * Quaternion.Euler(90f, 0f, 0f) * Quaternion.Euler(0f, -90f, 0f));
			}
			yield return new WaitForFixedUpdate();
		}
		// The pad's final pose becomes the start of the spring-back.
		padPos = pad.transform.localPosition;
		padRot = pad.transform.localRotation;
		forceModifier.target = 1f;
		isPushing = false;
	}
}
