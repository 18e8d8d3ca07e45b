/*
 * At Start, sets the material colour of this object's renderer and of its direct children's
 * renderers to color; grandchildren are not visited.
 */
using UnityEngine;

public class InstanceColorScript : MonoBehaviour {
	public Color color;
	Color prevColor;
	// Use this for initialization
	void Start () {
		ApplyColor();
	}
	
	void ApplyColor ()
	{
		if (this.gameObject.renderer)
		{
			this.gameObject.renderer.material.color = color;
		}
		foreach (Transform child in this.gameObject.transform)
		{
			if (child.gameObject.renderer)
			{
				child.gameObject.renderer.material.color = color;
			}
		}
	}
	
	void OnDrawGizmos ()
	{
	}
}
