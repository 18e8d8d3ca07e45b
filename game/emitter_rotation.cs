/*
 * Spins this object around its z axis every frame by a step built from speed.
 */
using UnityEngine;

public class emitter_rotation : MonoBehaviour
{
	public float speed;
	
	private 		float rotation;

	void Start () 
	{
	}
	void Update () 
	{
		this.transform.Rotate (new Vector3 (0,0,transform.rotation.z+speed));
		if(rotation >= 360f)
			rotation = 0f;
	}
	
}
