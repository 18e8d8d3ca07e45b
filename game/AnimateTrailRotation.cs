/*
 * Spins the object at X, Y and Z times 30 degrees per second. It destroys the object destroyTime
 * seconds after Start; a value of -1 turns this off.
 */
using UnityEngine;

public class AnimateTrailRotation : MonoBehaviour 
{
    public int X;
	public int Y;
	public int Z;
	
	public float destroyTime;
	
	private float timer;
	
	void Start () 
	{
		timer = Time.time;
	}
	
	void Update () 
	{
		if(destroyTime != -1)
			if(Time.time - timer >= destroyTime)
				Destroy(gameObject);
		
		transform.Rotate( new Vector3( (float) X , (float) Y , (float) Z ) * Time.deltaTime * 30);
	}
}
