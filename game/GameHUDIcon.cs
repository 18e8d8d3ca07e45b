using UnityEngine;

/// <summary>
/// A task icon of the HUD: one picture on a renderer.
/// </summary>
class GameHUDIcon : MonoBehaviour
{
	[SerializeField] protected Renderer icon;

	protected void ShowTexture(Texture texture)
	{
		icon.material.mainTexture = texture;
	}
}
