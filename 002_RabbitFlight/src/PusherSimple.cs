using System.Collections;
using UnityEngine;

public class PusherSimple : MonoBehaviour
{
	public bool isRelativeToRotation;

	private AudioSource audioSourcePush;

	/// <summary>
	/// Target point; local offset when isRelativeToPosition is set, otherwise a world position.
	/// </summary>
	public Vector3 finalPoint = Vector3.left;

	public bool useParabola = true;

	public float parabolaHeightPercent = 0.5f;

	public float pushVelocity = 5f;

	public float addVelocityDelay = 0.1f;

	public bool isRelativeToPosition = true;

	private void OnCollisionEnter(Collision collision)
	{
		OnHit(collision.collider);
	}

	private void OnTriggerEnter(Collider other)
	{
		OnHit(other);
	}

	protected virtual void Awake()
	{
		audioSourcePush = GameObjectExtensions.GetOrAddComponent<AudioSource>(base.gameObject);
		audioSourcePush.loop = false;
		audioSourcePush.playOnAwake = false;
	}

	/// <summary>
	/// Keeps the body's velocity from the moment of contact, then pushes after the delay; the
	/// stored value reaches AddForce as startVelocity.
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
			Vector3 vector = TransformFinalPoint(finalPoint);
			Vector3 velocity;
			if (useParabola)
			{
				velocity = GetParabolaVelocity(body.transform.position, vector, body.mass, body.drag, parabolaHeightPercent);
			}
			else
			{
				// Straight launch: the speed is always pushVelocity, whatever the distance to the
				// target.
				Vector3 vector2 = vector - body.transform.position;
				velocity = vector2.normalized * pushVelocity;
			}
			body.velocity = velocity;
		}
	}

	/// <summary>
	/// Passing AudioListener.volume scales the shot once more on top of the listener's own volume.
	/// </summary>
	protected void PlayPushSound()
	{
		if (audioSourcePush != null)
		{
			audioSourcePush.PlayOneShot(audioSourcePush.clip, AudioListener.volume);
		}
	}

	/// <summary>
	/// Only when relative to position: with rotation the point goes through the full transform,
	/// including scale; without it, it is just offset by the pad position.
	/// </summary>
	public Vector3 TransformFinalPoint(Vector3 finalPoint)
	{
		Vector3 result = finalPoint;
		if (isRelativeToPosition)
		{
			if (isRelativeToRotation)
			{
				result = base.transform.TransformPoint(result);
			}
			else
			{
				result = base.transform.position + result;
			}
		}
		return result;
	}

	/// <summary>
	/// Inverse of TransformFinalPoint under the same two flags, so a point round-trips between
	/// world and stored form.
	/// </summary>
	public Vector3 InverseTransformFinalPoint(Vector3 finalPoint)
	{
		Vector3 result = finalPoint;
		if (isRelativeToPosition)
		{
			if (isRelativeToRotation)
			{
				result = base.transform.InverseTransformPoint(result);
			}
			else
			{
				result = -base.transform.position + result;
			}
		}
		return result;
	}

	protected virtual void OnHit(Collider other)
	{
		// Kinematic bodies are never pushed; setting their velocity would have no effect.
		if ((bool)other.attachedRigidbody && other.attachedRigidbody.isKinematic)
		{
			return;
		}
		if (other.attachedRigidbody != null)
		{
			StartCoroutine(AddForceCoroutine(other.attachedRigidbody, addVelocityDelay));
		}
	}

	/// <summary>
	/// Arc whose apex lies heightPercent times the straight distance above the higher end. Mass and
	/// drag are not used. Example: flat distance 10, percent 0.5, gravity -9.81: rise 5, time up =
	/// time down ≈ 1.01 s, total ≈ 2.02 s.
	/// </summary>
	protected static Vector3 GetParabolaVelocity(Vector3 start, Vector3 finish, float mass, float drag, float parabolaHeightPercent)
	{
		Vector3 vector = finish - start;
		Vector3 vector2 = vector;
		vector2.y = 0f;
		float num = vector.magnitude * parabolaHeightPercent;
		float num2 = num;
		float num3 = num;
		if (start.y < finish.y)
		{
			num2 += Mathf.Abs(finish.y - start.y);
		}
		else
		{
			num3 += Mathf.Abs(finish.y - start.y);
		}
		// Fall time from rest over a height h is sqrt(2h/g); Abs keeps the result valid because
		// gravity.y is negative.
		float num4 = Mathf.Sqrt(Mathf.Abs(num2 * 2f / Physics.gravity.y));
		float num5 = Mathf.Sqrt(Mathf.Abs(num3 * 2f / Physics.gravity.y));
		float num6 = num4 + num5;
		float num7 = Mathf.Abs(Physics.gravity.y);
		// Equals sqrt(2*g*rise), the upward speed that just reaches the apex: (2h + g*t^2)/(2t)
		// with t = sqrt(2h/g). A zero rise gives zero time and a division by zero.
		float num8 = (num2 * 2f + num7 * num4 * num4) / (num4 * 2f);
		// The horizontal part covers the flat distance over the whole flight time at a constant
		// rate.
		return Vector3.up * num8 + vector2 / num6;
	}
}
