using UnityEngine;

public class glow_alpha : MonoBehaviour {
	
	// Use this for initialization
	void Start () 
	{
		
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Alpha rises from 0 to 0.5 and back, a full cycle taking one second.
		renderer.material.SetColor("_TintColor", new Color(1, 1, 1, Mathf.PingPong(Time.time, 0.5f)));
	}
}
