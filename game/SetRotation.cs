using UnityEngine;

/// <summary>
/// Set rotation to keep absolute rotation. This script is need if position rotation is using.
/// </summary>
[AddComponentMenu("Utils/Set Rotation")]
class SetRotation : MonoBehaviour
{
	public Vector3 eulerAngles = Vector3.zero;
	
	/// <summary>
	/// Reapplied in all three update phases, so the world rotation stays fixed whatever turns the
	/// parent.
	/// </summary>
	void Update() {
		transform.eulerAngles = eulerAngles;
	}
	
	void FixedUpdate() {
		transform.eulerAngles = eulerAngles;
	}
	
	void LateUpdate() {
		transform.eulerAngles = eulerAngles;
	}
}
