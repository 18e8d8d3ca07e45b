/*
 * Sways the camera around its starting local position, with sine on x and cosine on y and z,
 * driven by real time since startup.
 */
using UnityEngine;


public class UnsteadyCamera : MonoBehaviour 
{
	private Vector3 orgPos;
	public Vector3 frequency;
	public Vector3 amplitude;
	
	void Start () 
	{
		orgPos = transform.localPosition;
	}
	
	// Update is called once per frame
	void Update () 
	{
		// frequency and amplitude are both scaled by 0.01, so an amplitude of (10,10,10) moves at
		// most 0.1 units per axis.
		var newPos = new Vector3( Mathf.Sin(Time.realtimeSinceStartup * frequency.x * 0.01f) * amplitude.x * 0.01f,
								  Mathf.Cos(Time.realtimeSinceStartup * frequency.y * 0.01f) * amplitude.y * 0.01f,
								  Mathf.Cos(Time.realtimeSinceStartup * frequency.z * 0.01f) * amplitude.z * 0.01f );
		
		transform.localPosition = orgPos + newPos;
	}
}
