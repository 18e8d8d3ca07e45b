using UnityEngine;

//sets the ShadderColor at runtime

public class ColorToShader : MonoBehaviour 
{
	public Color col;
	
	void Start()
	{
		// renderer.material gives this renderer its own material copy, so renderers sharing the
		// asset stay unchanged.
		renderer.material.SetColor("_TintColor", col);
	}
}
