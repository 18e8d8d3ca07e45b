/*
 * Holds an inspector-assigned mesh and material, with no behaviour of its own.
 */
using UnityEngine;

[ExecuteInEditMode()]
public class CameraCollider : MonoBehaviour {
	
	public Mesh mesh;
	
	public Material material;
	
	
	 
}
