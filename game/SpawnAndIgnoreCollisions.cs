using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Spawn prefab as child and ignore collisions with parent and child together
/// </summary>
[AddComponentMenu("Utils/Spawn And Ignore Collisions")]
class SpawnAndIgnoreCollisions : MonoBehaviour
{
	public GameObject prefab;

	/// <summary>
	/// Runs in Awake, so the child exists before any Start. The prefab must be set.
	/// </summary>
	void Awake() {
		var child = Instantiate(prefab) as GameObject;
		child.transform.parent = transform;
		child.transform.localPosition = Vector3.zero;
		child.transform.localRotation = Quaternion.identity;

		// Both hierarchies go in one list, so every non-trigger collider ignores every other,
		// parent-to-parent and child-to-child pairs included.
		IgnoreCollisions(child, gameObject);
	}

	/// <summary>
	/// Copy velocity from GameObject's rigidbodies to all childs
	/// </summary>
	void CopyVelocity(Rigidbody rigidbody, GameObject gameObject) {
		var vel = rigidbody.velocity;
		Debug.Log(vel);
		var rigidbodies = gameObject.GetComponentsInChildren<Rigidbody>();
		foreach (var rb in rigidbodies) {
			// VelocityChange adds vel to each body regardless of its mass.
			rb.AddForce(vel, ForceMode.VelocityChange);
		}
	}

	void IgnoreCollisions(params GameObject[] gameObjects) {
		// Collect all colliders
		var colls = new LinkedList<Collider>();
		foreach (var go in gameObjects) {
			foreach (var coll in go.GetComponentsInChildren<Collider>()) {
				// Triggers stay out of the list.
				if (coll.isTrigger)
					continue;
				colls.AddLast(coll);
			}
		}

		// Ignore collisions between all
		foreach (var collA in colls)
			foreach (var collB in colls)
				if (collA != collB)
					Physics.IgnoreCollision(collA, collB);
	}
}
