using UnityEngine;

public class texturescroller : MonoBehaviour 
{
	private Material material;
	public float speed = 0.1f;
	
	// Use this for initialization
	void Start () 
	{
        // A copy of the shared material keeps the scroll from changing other renderers that use
        // the same material.
        material = new Material(renderer.sharedMaterial);
        renderer.material = material;
	}
	
	// Update is called once per frame
	void Update () 
	{
		material.SetTextureOffset("_MainTex", new Vector2(0, Time.timeSinceLevelLoad * speed));
	}
}
