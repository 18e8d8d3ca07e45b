using UnityEngine;

public class glow_offset_2 : MonoBehaviour {
	
	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Scrolls left at half a texture width per second.
		renderer.material.mainTextureOffset = new Vector2 (-Time.time/2f, 0);
	}
}
