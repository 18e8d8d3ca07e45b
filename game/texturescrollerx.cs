using UnityEngine;

public class texturescrollerx : MonoBehaviour {
	

	private Material material;
	public float speed = 0.1f;
	
	// Use this for initialization
	void Start () 
	{
		// renderer.material already gives a per-renderer instance; assigning it back does not
		// change that.
		material = renderer.material;
		renderer.material = material;
	}
	
	// Update is called once per frame
	void Update () 
	{
		material.SetTextureOffset("_MainTex", new Vector2(Time.timeSinceLevelLoad * speed, 0) );
	}
}
