/*
 * A three-axis spring with the same step as Spring, but with no snapping, no finish event, and
 * settable Value and Velocity.
 */
using UnityEngine;

[System.Serializable]
public class VectorSpring
{
	Vector3 current;
	Vector3 target;
	Vector3 velocity;

	public float stiffness = 30;
	public float damping = 0.5f;
	
	public void Reset(Vector3 from, Vector3 to) {
		current = from;
		target = to;
		velocity = Vector3.zero;
	}
	
	/// <summary>
	/// Every call integrates, even at the target, so the value only settles as damping wears the
	/// velocity down.
	/// </summary>
	public void Update(float dt) {
		Vector3 x = current - target;
		Vector3 f = -stiffness * x;
		velocity += f;
		velocity *= 1f - damping;
		current += velocity * dt;
	}
	
	public Vector3 Value {
		get {
			return current;
		}
		set {
			current = value;
		}
	}
	
	public Vector3 Target {
		get {
			return target;
		}
		
		set {
			target = value;
		}
	}
	
	/// <summary>
	/// Unlike Spring.Strain, this measures distance only and ignores velocity.
	/// </summary>
	public float Strain {
		get {
			return (Target - Value).magnitude;
		}
	}

	public Vector3 Velocity {
		get {
			return velocity;
		}
		set {
			velocity = value;
		}
	}
}
