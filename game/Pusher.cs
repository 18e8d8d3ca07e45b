using System.Collections;
using UnityEngine;

/// <summary>
/// A resettable pad that throws what touches it toward finalPoint, along a parabola or in a
/// straight line. With unstablePercent the throw also answers to how the body came in.
/// </summary>
public class Pusher : ResetableObject
{
	/// <summary>
	/// Target as an offset from this object's position.
	/// </summary>
	public Vector3 finalPoint = Vector3.left;

	public bool useParabola = true;

	public float parabolaHeightPercent = 0.5f;

	public float pushVelocity = 5f;

	public float addVelocityDelay = 0.1f;

	/// <summary>
	/// Share of the incoming speed along the throw that is added to it (or, against it, taken
	/// from it); 0 throws the same way whatever the body's speed.
	/// </summary>
	public float unstablePercent = 0f;

	private AudioSource audioSourcePush;

	private void OnCollisionEnter(Collision collision)
	{
		OnHit(collision.collider);
	}

	private void OnTriggerEnter(Collider other)
	{
		OnHit(other);
	}

	/// <summary>
	/// In Start, since PusherAnimated has an Awake of its own.
	/// </summary>
	private void Start()
	{
		audioSourcePush = base.gameObject.GetOrAddComponent<AudioSource>();
		audioSourcePush.loop = false;
		audioSourcePush.playOnAwake = false;
	}

	/// <summary>
	/// Keeps the body's velocity at contact and throws after the delay.
	/// </summary>
	private IEnumerator AddForceCoroutine(Rigidbody body, float time)
	{
		Vector3 speed = body.velocity;
		yield return new WaitForSeconds(time);
		AddForce(body, speed);
	}

	protected virtual void AddForce(Rigidbody body, Vector3 startVelocity)
	{
		PlayPushSound();
		if (body != null)
		{
			Vector3 end = base.transform.position + finalPoint;
			Vector3 velocity;
			if (useParabola)
			{
				velocity = MathUtils.GetParabolaVelocity(body.position, end, body.mass, body.drag, parabolaHeightPercent);
			}
			else
			{
				velocity = (end - body.position).normalized * pushVelocity;
			}
			if (velocity.magnitude > float.Epsilon)
			{
				velocity *= UnstableModifierFromPercent(startVelocity, velocity);
			}
			body.velocity = velocity;
		}
	}

	/// <summary>
	/// Scale of the throw: 1 plus unstablePercent times the incoming speed along the throw over the
	/// throw's speed, never below 0. Example: percent 0.5, throw 10, body coming in at 4 along it:
	/// 1.2. The throw must not be zero.
	/// </summary>
	protected float UnstableModifierFromPercent(Vector3 startVelocity, Vector3 velocity)
	{
		float along = Vector3.Dot(startVelocity, velocity.normalized) / velocity.magnitude;
		return Mathf.Max(0f, 1f + along * unstablePercent);
	}

	protected void PlayPushSound()
	{
		if (audioSourcePush != null)
		{
			audioSourcePush.PlayOneShot(audioSourcePush.clip, AudioListener.volume);
		}
	}

	/// <summary>
	/// Kinematic bodies are never pushed.
	/// </summary>
	protected virtual void OnHit(Collider other)
	{
		if ((bool)other.attachedRigidbody && other.attachedRigidbody.isKinematic)
		{
			return;
		}
		if (other.attachedRigidbody != null)
		{
			StartCoroutine(AddForceCoroutine(other.attachedRigidbody, addVelocityDelay));
		}
	}
}
