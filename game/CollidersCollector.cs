using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Collects the solid colliders that move with this rigidbody (its own and its children's), so the
/// water can measure how much of the body is under its surface.
/// </summary>
public class CollidersCollector : MonoBehaviour {
	public List<Collider> colliders = new List<Collider>();

	void Awake() {
		Rigidbody body = rigidbody;
		foreach (Collider c in GetComponentsInChildren<Collider>()) {
			if (!c.isTrigger && c.attachedRigidbody == body) {
				colliders.Add(c);
			}
		}
	}

	/// <summary>
	/// World bounds around all the colliders; at the object's position when there are none.
	/// </summary>
	public Bounds GetBounds() {
		if (colliders.Count == 0) {
			return new Bounds(transform.position, Vector3.zero);
		}
		Bounds b = colliders[0].bounds;
		for (int i = 1; i < colliders.Count; i++) {
			b.Encapsulate(colliders[i].bounds);
		}
		return b;
	}
}
