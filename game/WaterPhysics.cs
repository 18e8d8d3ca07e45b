using UnityEngine;

/// <summary>
/// A body of water: a trigger box whose top face is the surface. Bodies in it float up with
/// Buoyancy and are slowed; the ball sinks until its lifebuoy is pumped up, and without one it
/// drowns once dipped to its death depth. The static part measures how deep a body is in such a
/// box (Quicksand and the trajectory preview use it too).
/// </summary>
[RequireComponent(typeof(BoxCollider))]
class WaterPhysics : MonoBehaviour {
	/// <summary>
	/// Lift of a fully dipped body in its weights: 2 holds a body half under the surface.
	/// </summary>
	public float floatPower = 2f;

	/// <summary>
	/// Up and down push of the waves in weights of the body, and their frequency in cycles per
	/// second.
	/// </summary>
	public float waveHeight = 0.2f;
	public float waveFrequency = 0.5f;

	private BoxCollider box;

	void Awake() {
		box = GetComponent<BoxCollider>();
	}

	/// <summary>
	/// Every entry of the ball counts as a bounce on the water.
	/// </summary>
	void OnTriggerEnter(Collider col) {
		if (col.isTrigger || col.attachedRigidbody == null) {
			return;
		}
		if (LayerManager.IsBall(col.attachedRigidbody.gameObject)) {
			GameScript.Instance.OnWaterBounce();
		}
	}

	void OnTriggerStay(Collider col) {
		if (col.isTrigger) {
			return;
		}
		Rigidbody body = col.attachedRigidbody;
		if (body == null) {
			return;
		}
		Buoyancy buoyancy = body.gameObject.GetOrAddComponent<Buoyancy>();
		float dipPercent;
		float dipPercentSphere;
		DipPercent(body, box, out dipPercent, out dipPercentSphere, buoyancy);

		if (LayerManager.IsBall(body.gameObject)) {
			BallBehavior ball = body.gameObject.GetComponent<BallBehavior>();
			if (ball != null) {
				ball.OnStayInWater(dipPercentSphere);
				ball.SetWaterEffectsPos(new Vector3(body.position.x, SurfaceHeight(box), body.position.z));
				if (!ball.IsFloating && dipPercentSphere >= ball.waterDipDeathPercent) {
					GameScript.Instance.OnWaterDie();
				}
				// Until its lifebuoy is pumped up the ball gets no lift: the water only slows it.
				if (!ball.isFloatingNow) {
					buoyancy.ApplyFloatingForce(Vector3.zero, Vector3.zero, dipPercentSphere);
					return;
				}
			}
		}

		Vector3 weight = -Physics.gravity * body.mass;
		Vector3 force = weight * floatPower * dipPercent;
		Vector3 waves = weight * waveHeight * dipPercent * Mathf.Sin(Time.time * waveFrequency * 2f * Mathf.PI);
		buoyancy.ApplyFloatingForce(force, waves, dipPercent);
	}

	/// <summary>
	/// World height of the box's top face.
	/// </summary>
	static float SurfaceHeight(BoxCollider box) {
		return box.transform.TransformPoint(box.center + Vector3.up * box.size.y * 0.5f).y;
	}

	/// <summary>
	/// Half size of the box in world units, from its local scale (as Quicksand.GetExtent).
	/// </summary>
	static Vector3 Extent(BoxCollider box) {
		return Vector3.Scale(box.size * 0.5f, box.transform.localScale);
	}

	/// <summary>
	/// How deep the body is in the box: dipPercent for its colliders' bounds, dipPercentSphere for
	/// the sphere around its mass centre (the ball); 0 above the surface, 1 wholly under it.
	/// </summary>
	public static void DipPercent(Rigidbody body, BoxCollider box, out float dipPercent, out float dipPercentSphere, Buoyancy buoyancy) {
		Vector3 extent = Extent(box);
		Bounds bounds = buoyancy.collector.GetBounds();

		Vector3 boundsCenter = BallCenter(bounds.center, Quaternion.identity, Vector3.zero, box.transform, box.center);
		dipPercent = Mathf.Clamp01((extent.y - (boundsCenter.y - bounds.extents.y)) / (2f * bounds.extents.y));

		float radius = Mathf.Max(bounds.extents.x, Mathf.Max(bounds.extents.y, bounds.extents.z));
		Vector3 center = BallCenter(body.position, body.rotation, buoyancy.massCenter, box.transform, box.center);
		dipPercentSphere = DipPercentSphere(center, radius, extent);
	}

	/// <summary>
	/// The point massCenter (in the body's axes) of a body at position and rotation, relative to the
	/// box centre, in the box's axes and in world units as Extent measures them.
	/// </summary>
	public static Vector3 BallCenter(Vector3 position, Quaternion rotation, Vector3 massCenter, Transform boxTransform, Vector3 boxCenter) {
		Vector3 world = position + rotation * massCenter;
		return Vector3.Scale(boxTransform.InverseTransformPoint(world) - boxCenter, boxTransform.localScale);
	}

	/// <summary>
	/// Share of a sphere's height under the top face of a box with the given half size, the centre
	/// taken relative to the box centre. Example: radius 0.5, centre on the surface: 0.5.
	/// </summary>
	public static float DipPercentSphere(Vector3 center, float radius, Vector3 extent) {
		return Mathf.Clamp01((extent.y - (center.y - radius)) / (2f * radius));
	}
}
