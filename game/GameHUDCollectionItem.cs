using UnityEngine;

/// <summary>
/// HUD icon of an item to pick up on the level (the superfeather, the collection item): one picture
/// while it is still to find, another once collected.
/// </summary>
class GameHUDCollectionItem : GameHUDIcon
{
	[SerializeField] private Texture collectedTexture;
	[SerializeField] private Texture unCollectedTexture;

	private bool collected;

	public void Init()
	{
		ShowTexture(collected ? collectedTexture : unCollectedTexture);
	}

	public void Init(Texture collectedTexture, Texture unCollectedTexture)
	{
		this.collectedTexture = collectedTexture;
		this.unCollectedTexture = unCollectedTexture;
		Init();
	}

	public void SetCollected(bool collected)
	{
		this.collected = collected;
		Init();
	}
}
