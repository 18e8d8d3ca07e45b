/*
 * Pad pusher that can be switched on and off: isPushingEnabled gates both OnHit and AddForce, and
 * the lamps renderer shows the state. Pushing follows the same pad sequence as
 * PusherSimpleSkinned. With ballOnly, only ball-layer colliders are pushed; a ball is redirected
 * to its BallBehavior rigidbody, and the launch velocity is scaled by UnstableModifierFromPercent.
 * Enable sweeps the pad area so a body already resting there is launched. ResetMe and Load stop
 * any running push and restore the initial or saved enabled state.
 */
using System;
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(SphereCollider))]
public class PusherSkinned : Pusher
{
	public Rigidbody pad;

	public MeshRenderer lamps;

	public Material lampsOn;

	public Material lampsOff;

	private Vector3 padStartPos;

	private Quaternion padStartRot;

	private Vector3 padPos;

	private Quaternion padRot;

	private bool isPushing;

	private SphereCollider sphereCollider;

	public float pushTime = 0.2f;

	public float bouncePercent = 0.3f;

	public float bounceMinLen = 0.1f;

	public float springSpeed = 4f;

	public bool ballOnly = true;

	public bool isPushingEnabled = true;

	private FloatSmooth forceModifier = new FloatSmooth(4f);

	/// <summary>
	/// Inspector value captured in Awake; ResetMe returns to it.
	/// </summary>
	private bool isPushingEnabledAtStart = true;

	protected override void Awake()
	{
		base.Awake();
		isPushingEnabledAtStart = isPushingEnabled;
		SetMaterial();
		forceModifier.speed = springSpeed;
		if (!pad.collider.enabled || !base.collider.enabled)
		{
			Debug.LogWarning("Both colliders need to be activated when calling IgnoreCollision" + Environment.NewLine + "Pad: " + pad.collider.gameObject.Hierarchy() + " is active: " + pad.collider.gameObject.activeInHierarchy + " enabled: " + pad.collider.enabled + Environment.NewLine + "Collider: " + base.collider.gameObject.Hierarchy() + " is active: " + base.collider.gameObject.activeInHierarchy + " enabled: " + base.collider.enabled + Environment.NewLine + "Enabling boths");
			pad.collider.enabled = true;
			base.collider.enabled = true;
		}
		Physics.IgnoreCollision(pad.collider, base.collider);
		padPos = (padStartPos = pad.transform.localPosition);
		padRot = (padStartRot = pad.transform.localRotation);
		// Its radius sizes the sweep in Enable.
		sphereCollider = GetComponent<SphereCollider>();
	}

	/// <summary>
	/// Coroutines stop before Enable, so a push that Enable starts on a body sitting on the pad
	/// keeps running.
	/// </summary>
	protected override void ResetMe()
	{
		StopAllCoroutines();
		isPushing = false;
		forceModifier.target = 1f;
		if (isPushingEnabledAtStart)
		{
			Enable();
		}
		else
		{
			Disable();
		}
		base.ResetMe();
	}

	protected override void Save(ResetableObjectState s)
	{
		base.Save(s);
		// Load reads this bool right after base.Load, so both must keep the same order.
		s.SaveBool(isPushingEnabled);
	}

	protected override void Load(ResetableObjectState s)
	{
		base.Load(s);
		bool pushingEnabled = s.LoadBool();
		// Stopping the coroutine and clearing isPushing hands the pad back to FixedUpdate, and
		// target 1 springs it from padPos to rest.
		StopAllCoroutines();
		isPushing = false;
		forceModifier.target = 1f;
		if (pushingEnabled)
		{
			Enable();
		}
		else
		{
			Disable();
		}
	}

	public void Enable()
	{
		isPushingEnabled = true;
		SetMaterial();
		// The sweep starts one radius below the centre along this object's up and travels one
		// radius. For example, radius 0.5 at the origin sweeps from (0,-0.5,0) to (0,0,0). The
		// radius is the collider's unscaled value.
		Vector3 up = base.transform.rotation * Vector3.up;
		float radius = sphereCollider.radius;
		RaycastHit[] hits = Physics.SphereCastAll(new Ray(base.transform.position - up * radius, up), sphereCollider.radius, radius);
		for (int i = 0; i < hits.Length; i++)
		{
			RaycastHit raycastHit = hits[i];
			// Hits on the pad, on colliders without a rigidbody, and on this object's own children
			// are skipped.
			if (raycastHit.rigidbody != pad && raycastHit.rigidbody != null && !raycastHit.rigidbody.gameObject.IsChildOf(base.gameObject))
			{
				OnHit(raycastHit.collider);
			}
		}
	}

	public void Disable()
	{
		isPushingEnabled = false;
		SetMaterial();
	}

	public void Invert()
	{
		if (isPushingEnabled)
		{
			Disable();
		}
		else
		{
			Enable();
		}
	}

	/// <summary>
	/// A missing lamps or material reference only logs a warning and leaves the material as it is.
	/// FixedUpdate calls this every step, so the lamps follow isPushingEnabled even when it is set
	/// directly.
	/// </summary>
	public void SetMaterial()
	{
		if (lamps == null)
		{
			Debug.LogWarning("lamps == null");
		}
		else if (lampsOn == null)
		{
			Debug.LogWarning("lampsOn == null");
		}
		else if (lampsOff == null)
		{
			Debug.LogWarning("lampsOff == null");
		}
		else if (isPushingEnabled)
		{
			lamps.material = lampsOn;
		}
		else
		{
			lamps.material = lampsOff;
		}
	}

	protected override void OnHit(Collider other)
	{
		if (!isPushingEnabled)
		{
			return;
		}
		if ((bool)other.attachedRigidbody && other.attachedRigidbody.isKinematic)
		{
			return;
		}
		// With ballOnly false, any non-kinematic collider is pushed; the pad stops colliding with
		// it before the pad moves into it.
		if (LayerManager.IsBall(other.gameObject) || !ballOnly)
		{
			Physics.IgnoreCollision(other, pad.collider);
			if (other.attachedRigidbody != null)
			{
				AddForce(other.attachedRigidbody, other.attachedRigidbody.velocity);
			}
		}
	}

	private void FixedUpdate()
	{
		float fixedDeltaTime = Time.fixedDeltaTime;
		SetMaterial();
		forceModifier.Update(fixedDeltaTime);
		if (!isPushing)
		{
			Transform parent = pad.transform.parent;
			pad.MovePosition(parent.TransformPoint(Vector3.Slerp(padPos, padStartPos, forceModifier.value)));
			pad.MoveRotation(parent.rotation * Quaternion.Slerp(padRot, padStartRot, forceModifier.value));
			if (forceModifier.isFinishedNow)
			{
				float num = (padPos - padStartPos).magnitude * bouncePercent;
				if (num > bounceMinLen)
				{
					if (forceModifier.target == 0f)
					{
						forceModifier.target = 1f;
						return;
					}
					forceModifier.target = 0f;
					// Bounces here go along the parent's local left, since padPos is in parent
					// space.
					padPos = padStartPos + Vector3.left * num;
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
		if (!isPushingEnabled)
		{
			return;
		}
		PlayPushSound();
		// A ball's collider can sit below its BallBehavior; the push then goes to that behaviour's
		// rigidbody, and the ball is marked as having used a device this roll.
		bool isBall = LayerManager.IsBall(body.gameObject);
		if (isBall)
		{
			BallBehavior ball = body.gameObject.GetComponentInParents<BallBehavior>();
			if (ball != null)
			{
				body = ball.rigidbody;
				ball.UsedDevicesOnThisRoll = true;
			}
		}
		// Non-ball bodies are lifted a fixed 0.4 above the pad; balls use their sphere radius.
		float height = 0.4f;
		if (isBall)
		{
			SphereCollider sphere = body.GetComponent<SphereCollider>();
			if (sphere != null)
			{
				height = sphere.radius;
			}
		}
		Vector3 start = pad.transform.position + pad.transform.TransformDirection(Vector3.up) * height;
		body.MovePosition(start);
		Vector3 end = base.transform.position + finalPoint;
		Vector3 velocity;
		if (useParabola)
		{
			velocity = MathUtils.GetParabolaVelocity(start, end, body.mass, body.drag, parabolaHeightPercent);
		}
		else
		{
			Vector3 delta = end - start;
			velocity = delta.normalized * pushVelocity;
		}
		float modifier = 1f;
		// A zero launch velocity skips the modifier and stays zero.
		if (velocity.magnitude > float.Epsilon)
		{
			modifier = UnstableModifierFromPercent(startVelocity, velocity);
		}
		velocity *= modifier;
		forceModifier.target = 0f;
		forceModifier.value = 0f;
		isPushing = true;
		StartCoroutine(PushCoroutine(body, velocity));
	}

	private IEnumerator PushCoroutine(Rigidbody body, Vector3 velocity)
	{
		body.velocity = velocity;
		// With the default pushTime of 0.2 and a 0.02 step, this gives 10 steps.
		int iterations = Mathf.Max(2, Mathf.CeilToInt(pushTime / Time.fixedDeltaTime));
		for (int i = 0; i < iterations; i++)
		{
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
		padPos = pad.transform.localPosition;
		padRot = pad.transform.localRotation;
		forceModifier.target = 1f;
		isPushing = false;
	}
}
