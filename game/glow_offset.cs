using UnityEngine;

public class glow_offset : MonoBehaviour {
	
	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Offset grows without bound, scrolling x at 1 and y at 0.4 units per second.
		renderer.material.mainTextureOffset = new Vector2 (Time.time, Time.time/2.5f);
	}
}
