using UnityEngine;

// Scrolls the uv coordinate of the renderer
// With multiple renderers it allows smooth scrolling through disjunct size uv parts of a single mesh
// Useful for 2d textures whichs alpha channel movements extend the bounds of themselves
public class GroupTextureScroller : MonoBehaviour 
{
	public float speed = 0.1F;
	public Renderer[] renderers;
	Material material;
	
	void Start() 
	{
		// One shared copy of the first renderer's material keeps all renderers scrolling in step.
		// The array needs at least one renderer.
		material = new Material(renderers[0].material);
		material.name = "test";
		foreach(var rr in renderers)
			rr.material = material; 
	}
	
	void Update()
	{
		// The offset comes from level time rather than accumulating. With speed 0.1, the texture
		// moves one full tile every 10 seconds.
		material.SetTextureOffset("_MainTex", new Vector2(0, Time.timeSinceLevelLoad * speed));
	}
}
