/*
 * A one-dimensional spring that moves Value toward Target through Update calls. Once it comes
 * within 0.01 it snaps and raises Finished.
 */
using UnityEngine;

[System.Serializable]
public class Spring
{
	public event System.Action Finished;

	public float From { get; private set; }

	float current;
	float target;
	float velocity;
	
	public float stiffness = 30;
	public float damping = 0.5f;

	public Spring() {}

	public Spring(float _stiffness, float _damping) {
		stiffness = _stiffness;
		damping = _damping;
	}
	
	public void Reset(float from = 0, float to = 1) {
		From = from;
		current = from;
		target = to;
		velocity = 0;
	}
	
	public void Update(float dt) {
		// Inside 0.01 the method returns before doing anything, so Finished is raised only on the
		// step that crosses into the band, or by an explicit Finish call.
		float x = current - target;
		
		// Jump!
		if (System.Math.Abs(x) < 0.01f)
			return;
			
		float f = -stiffness * x;
		// The force is added without dt and damping applies per call. With stiffness 30, damping
		// 0.5 and x = 1, velocity becomes -15, then current moves by -15 * dt.
		velocity += f;
		velocity *= 1.0f - damping;
		current += velocity * dt;

		// Finish?
		if (System.Math.Abs(current - target) < 0.01f)
			Finish();
	}
	
	public float Value {
		get {
			return current;
		}
	}
	
	public float Target {
		get {
			return target;
		}
		
		set {
			target = value;
		}
	}
	
	public float Strain {
		get {
			// Strain adds the remaining distance and the speed, so it is zero only at rest on
			// target.
			return Mathf.Abs(Target - Value) + Mathf.Abs(velocity);
		}
	}

	/// <summary>
	/// Aborts animation
	/// </summary>
	public void Finish() {
		// Snapping to the target and zeroing velocity keeps a later Update from moving the value
		// again.
		current = target;
		velocity = 0;
		FireFinished();
	}

	protected virtual void FireFinished() {
		if (Finished != null)
			Finished();
	}
}
