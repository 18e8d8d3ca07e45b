/*
 * Each LateUpdate, sets the object's rotation to the main camera's rotation combined with
 * additionalRotation; it does nothing if there is no main camera.
 */
using UnityEngine;

[AddComponentMenu("Utils/Look At Camera")]
internal class LookAtCamera : MonoBehaviour {

	public Vector3 additionalRotation = Vector3.zero;

	void LateUpdate ()
	{
		var cam = Camera.main;

		if (cam != null)
		{
			transform.rotation = Quaternion.Euler(additionalRotation) * cam.transform.rotation;
		}


	}
}
