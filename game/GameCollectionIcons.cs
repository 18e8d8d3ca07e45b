using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The pictures of the collection items, by tier and item, for the HUD: found and still to find.
/// </summary>
class GameCollectionIcons : MonoBehaviour
{
	[Serializable]
	public class TierIcons
	{
		public List<Texture> collected = new List<Texture>();
		public List<Texture> unCollected = new List<Texture>();
	}

	private static GameCollectionIcons Instance { get; set; }

	[SerializeField] private List<TierIcons> tiers = new List<TierIcons>();

	void Awake()
	{
		Instance = this;
	}

	void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	public static Texture GetCollectedTexture(int tier, int index)
	{
		return Instance.tiers[tier].collected[index];
	}

	public static Texture GetUnCollectedTexture(int tier, int index)
	{
		return Instance.tiers[tier].unCollected[index];
	}
}
