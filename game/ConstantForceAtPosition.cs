/*
 * Each physics step pushes the rigidbody with a fixed world-space force at a point given in local
 * space.
 */
using UnityEngine;

[AddComponentMenu("Physics/Constant Force At Position")]
class ConstantForceAtPosition : MonoBehaviour
{
	public ForceMode forceMode;
	
	public Vector3 pointLocal = Vector3.zero;
	
	public Vector3 forceGlobal = Vector3.zero;

	void FixedUpdate ()
	{
		rigidbody.AddForceAtPosition(forceGlobal, transform.TransformPoint(pointLocal), forceMode);
	}
}
