/*
 * Launches rigidbodies that touch this object toward a target point. Collisions and trigger
 * entries both go to OnHit, which ignores kinematic bodies and starts a coroutine that waits
 * addVelocityDelay seconds. AddForce then replaces the body's velocity, aimed along a parabola or
 * straight at pushVelocity. TransformFinalPoint turns finalPoint into world space according to the
 * two relative flags, and InverseTransformFinalPoint reverses that mapping.
 */
using System.Collections;
using UnityEngine;

public class PusherSimple : MonoBehaviour
{
	public bool isRelativeToRotation;

	private AudioSource audioSourcePush;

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

	private IEnumerator AddForceCoroutine(Rigidbody body, float time)
	{
		// The velocity at contact is read before the wait and passed on as startVelocity;
		// overrides receive it.
		Vector3 speed = body.velocity;
		yield return new WaitForSeconds(time);
		AddForce(body, speed);
	}

	protected virtual void AddForce(Rigidbody body, Vector3 startVelocity)
	{
		PlayPushSound();
		// The body can be destroyed during the delay; Unity's null comparison catches that, and
		// the sound still plays.
		if (body != null)
		{
			Vector3 gFinalPoint = TransformFinalPoint(finalPoint);
			Vector3 velocity;
			if (useParabola)
			{
				velocity = GetParabolaVelocity(body.transform.position, gFinalPoint, body.mass, body.drag, parabolaHeightPercent);
			}
			else
			{
				Vector3 delta = gFinalPoint - body.transform.position;
				velocity = delta.normalized * pushVelocity;
			}
			body.velocity = velocity;
		}
	}

	protected void PlayPushSound()
	{
		if (audioSourcePush != null)
		{
			audioSourcePush.PlayOneShot(audioSourcePush.clip, AudioListener.volume);
		}
	}

	/// <summary>
	/// With both flags, finalPoint is local to this transform, including rotation and scale. With
	/// only isRelativeToPosition it is a world-axis offset, e.g. position (10,0,0) and finalPoint
	/// (-1,0,0) give (9,0,0). Without isRelativeToPosition it is an absolute world point.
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
	/// Vertical speed makes the body rise heightUp to an apex and fall heightDown to finish;
	/// horizontal speed covers the XZ distance in that total time. Example with gravity -9.81:
	/// start (0,0,0), finish (4,0,3) and percent 0.5 give both heights 2.5, t1 = t2 ≈ 0.714 and t ≈
	/// 1.428, returning about (2.80, 7.00, 2.10).
	/// </summary>
	protected static Vector3 GetParabolaVelocity(Vector3 start, Vector3 finish, float mass, float drag, float parabolaHeightPercent)
	{
		Vector3 delta = finish - start;
		Vector3 deltaXZ = delta;
		deltaXZ.y = 0f;
		float minHeight = delta.magnitude * parabolaHeightPercent;
		float heightUp = minHeight;
		float heightDown = minHeight;
		if (start.y < finish.y)
		{
			heightUp += Mathf.Abs(finish.y - start.y);
		}
		else
		{
			heightDown += Mathf.Abs(finish.y - start.y);
		}
		float t1 = Mathf.Sqrt(Mathf.Abs(heightUp * 2f / Physics.gravity.y));
		float t2 = Mathf.Sqrt(Mathf.Abs(heightDown * 2f / Physics.gravity.y));
		float t = t1 + t2;
		float g = Mathf.Abs(Physics.gravity.y);
		// This equals sqrt(2 * g * heightUp), since g * t1 * t1 is 2 * heightUp.
		float velocityY = (heightUp * 2f + g * t1 * t1) / (t1 * 2f);
		return Vector3.up * velocityY + deltaXZ / t;
	}
}
