/*
 * Defines shop data: ShopItem entries kept in skin, extra and ability lists on a ShopItemDatabase
 * component, each priced by CostPerAmount tiers. An item's price, lock and purchase state come
 * from Persistence and Profile according to its ShopItemType. Passive abilities are priced by
 * their upgrade level. The component also finds items by identifier or ability and builds
 * identifier and translation listings.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using System.Linq;

[System.Serializable]
public class CofferKeyAndCount
{
	public ERank keyType;
	public int count;
}

[System.Serializable]
public class ShopItem
{
	public string uniqueIdentifier;
	public Texture2D icon;

	public ShopSkinData skinData;

	/// <summary>
	/// Index 0 is the base cost; for passive abilities, index N is the cost at upgrade level N.
	/// </summary>
	public List<CostPerAmount> costsPerAmounts = new List<CostPerAmount>();
	public List<CofferKeyAndCount> keys = new List<CofferKeyAndCount>();
	public bool enabled = true;
	
	public int collectionItemTier;
	public int collectionItemIndex;
	public int collectionItemLockLevel;
	
	public EAbility ability;

	public ShopItemDatabase.ShopItemType type;
	public GameObject prefabContent;

	/// <summary>
	/// Skins take their soft price from Profile with amount 1 and no hard cost. Passive abilities
	/// use costsPerAmounts[level]. With three tiers, level 2 returns tier 2, while level 3 logs a
	/// warning and returns tier 0. Level 0 and all other types return the base cost.
	/// </summary>
	public CostPerAmount CurrentCost
	{
		get
		{
			if (type == ShopItemDatabase.ShopItemType.Skin)
			{
				return new CostPerAmount(1, Profile.GetSkinPrice(uniqueIdentifier).price, 0);
			}
			
			int level = 0;
			if (type == ShopItemDatabase.ShopItemType.PassiveAbility)
			{
				level = Persistence.GetShopItemLevel(uniqueIdentifier, AppConfig.NUM_ITEM_LEVELS);
			}
			if (level == 0)
				return BaseCost;
			
			if (level < costsPerAmounts.Count)
				return costsPerAmounts[level];
			
			Debug.LogWarning("incorrect item level - " + level + " of " + costsPerAmounts.Count + " on " + uniqueIdentifier);
			return BaseCost;
		}
	}
	
	/// <summary>
	/// Collection items stay locked until level collectionItemLockLevel of tier collectionItemTier
	/// is played; types without a branch never lock.
	/// </summary>
	public bool isLocked()
	{
		if (type == ShopItemDatabase.ShopItemType.Skin)
		{
			return this.skinData.IsLocked(uniqueIdentifier);
		}
		else if (type == ShopItemDatabase.ShopItemType.ActivatedAbility)
		{
			return Persistence.AbilityIsLocked(ability);
		}
		else if (type == ShopItemDatabase.ShopItemType.CollectionItem)
		{
			return !Persistence.IsLevelPlayed(collectionItemTier, collectionItemLockLevel);
		}
		
		return false;
	}

	/// <summary>
	/// Adds a zero-cost entry when the list is empty, so reading a cost can change costsPerAmounts.
	/// </summary>
	CostPerAmount BaseCost
	{
		get 
		{
			if (costsPerAmounts.Count == 0) costsPerAmounts.Add (new CostPerAmount ());
			return costsPerAmounts [0];
		}
	}

	/// <summary>
	/// Coins, activated abilities and keys never count as fully purchased; passive abilities are
	/// checked against all upgrade levels.
	/// </summary>
	internal bool IsFullyPurchased()
	{
		switch (type)
		{
			case ShopItemDatabase.ShopItemType.BuyCoins: return false;
			case ShopItemDatabase.ShopItemType.ActivatedAbility: return false;
			case ShopItemDatabase.ShopItemType.Skin: return Persistence.IsShopItemPurchased(uniqueIdentifier);
			case ShopItemDatabase.ShopItemType.CollectionItem: return Persistence.IsShopItemPurchased(uniqueIdentifier);
			case ShopItemDatabase.ShopItemType.Key: return false;
			case ShopItemDatabase.ShopItemType.PassiveAbility: return Persistence.IsPowerPurchased(uniqueIdentifier, AppConfig.NUM_ITEM_LEVELS);
		}
		return false;
	}
}

[System.Serializable]
public class CostPerAmount
{
	public float costSoft;
	public float costHard;
	public float amount;
	
	public CostPerAmount ()
	{
	}
	
	public CostPerAmount (float amount, float costSoft, float costHard)
	{
		this.costSoft = costSoft;
		this.costHard = costHard;
		this.amount = amount;
	}
	
	public CostPerAmount (CostPerAmount other)
	{
		this.costSoft = other.costSoft;
		this.costHard = other.costHard;
		this.amount = other.amount;
	}
	
	public float Cost
	{
		get
		{
			// A hard-only price is reported as costHard * 1000, so costHard 2 with costSoft 0
			// gives 2000. Any nonzero soft cost is returned and the hard cost is ignored.
			if (costHard > 0 && costSoft == 0)
			{
				return costHard * 1000;
			}
			return costSoft;
		}
	}
	
	public bool IsHard
	{
		get
		{
			return false;
		}
	}

	/// <summary>
	/// Each entry is copied into a new CostPerAmount, so editing the copies leaves src unchanged.
	/// </summary>
	public static List<CostPerAmount> Copy (List<CostPerAmount> src)
	{
		List<CostPerAmount> dst = new List<CostPerAmount> ();
		
		int length = src.Count;
		for (int i = 0; i < length; ++i)
		{
			dst.Add (new CostPerAmount (src [i]));
		}
		return dst;
	}
}

public class ShopItemDatabase : MonoBehaviour
{
	public enum ShopItemType
	{
		Skin,
		BuyCoins,
		ActivatedAbility,
		PassiveAbility,
		CollectionItem,
		Key
	};

	public List<ShopItem> skins = new List<ShopItem>();
	public List<ShopItem> extras = new List<ShopItem>();
	public List<ShopItem> abilities = new List<ShopItem>();

	public ShopItem FindSkinByID (string id)
	{
		return skins.FirstOrDefault (item => item.uniqueIdentifier == id);
	}

	/// <summary>
	/// Joins non-empty identifiers with commas and drops the final comma. Empty ones are logged by
	/// position and skipped, so ids a, empty, b give "a,b".
	/// </summary>
	public static string GetUniqueIdentifierList(List<ShopItem> shopItems)
	{
		var sb = new StringBuilder();
		int itemCount = 0;
		foreach (ShopItem curItem in shopItems)
		{
			if (curItem.uniqueIdentifier.Length > 0)
			{
				sb.Append(curItem.uniqueIdentifier);
				sb.Append(",");
			}
			else
			{
				Debug.Log("A unique identifier has not been set for item " + itemCount);
			}
			itemCount++;
		}
		if (sb.Length > 0)
			sb.Remove(sb.Length-1, 1);
		return sb.ToString();
	}

	public ShopItem GetAbility(EAbility ability)
	{
		return abilities.FirstOrDefault(i => i.ability == ability);
	}

	[ContextMenu ("Dump Translation Ids")]
	public void DumpTranslationIds ()
	{
		var sb = new System.Text.StringBuilder ();
		DumpTranslationIds (sb, skins);
		DumpTranslationIds (sb, extras);
		DumpTranslationIds (sb, abilities);
		Debug.Log (sb.ToString ());
	}

	void DumpTranslationIds (System.Text.StringBuilder sb, IEnumerable<ShopItem> list)
	{
		foreach (var item in list)
		{
			Translation.DumpTranslationIdsForItem (sb, item.uniqueIdentifier);
		}
	}

	void DumpTranslationIds (System.Text.StringBuilder sb, IEnumerable<string> list)
	{
		foreach (var item in list)
		{
			Translation.DumpTranslationIdsForItem (sb, item);
		}
	}
}
