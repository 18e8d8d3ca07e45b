using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's balance, read from the current configuration of the ConfigGroup: start money, prices,
/// star thresholds, rewards and in-app products. Feather points and the bundle cache version are the
/// game's own numbers.
/// </summary>
public static class Profile
{
	/// <summary>
	/// Points for one feather; the n-th feather of one shot is worth n of them.
	/// </summary>
	const int FEATHER_POINTS = 100;

	/// <summary>
	/// The cache version of the downloadable tiers. Their address already carries the app version,
	/// so one number serves every release.
	/// </summary>
	public const int BundleVersion = 1;

	static ConfigGroup configGroup;

	/// <summary>
	/// The ConfigGroup of the running game; one is made when no scene has brought it.
	/// </summary>
	static ConfigGroup Group
	{
		get
		{
			if (configGroup == null)
			{
				configGroup = Object.FindObjectOfType<ConfigGroup>();
				if (configGroup == null)
				{
					configGroup = new GameObject("ConfigGroup").AddComponent<ConfigGroup>();
				}
			}
			return configGroup;
		}
	}

	static ConfigGroup.ConfigGroupSerialized Config
	{
		get { return Group.CurrentConfig; }
	}

	public static int StartMoney
	{
		get { return Config.startMoney; }
	}

	public static int levelsCountForFirstDownloadRequest
	{
		get { return Config.levelsCountForFirstDownloadRequest; }
	}

	/// <summary>
	/// The points for one, two and three stars on a level.
	/// </summary>
	public static int[] GetPointsForAllStars(int tier, int level)
	{
		return Config.rewardForLevel[tier].starForLevel[level].ToArray();
	}

	/// <summary>
	/// The points for the given number of stars, 1 to 3.
	/// </summary>
	public static int GetPointsForStar(int tier, int level, int stars)
	{
		return GetPointsForAllStars(tier, level)[stars - 1];
	}

	/// <summary>
	/// The coins paid for the first, second and third star of a level.
	/// </summary>
	public static int[] GetRewardForLevel(int tier, int level)
	{
		return Config.rewardForLevel[tier].rewardForStarForLevel[level].ToArray();
	}

	/// <summary>
	/// The stars a tier asks for before it opens (the paid edition locks tiers by stars).
	/// </summary>
	public static int NumberOfStarToUnlockTier(int tier)
	{
		return Config.locationLockStars[tier];
	}

	public static int GetScoreForFeather()
	{
		return FEATHER_POINTS;
	}

	/// <summary>
	/// The points for the n-th feather taken in one shot: the second is worth two feathers, the
	/// third three.
	/// </summary>
	public static int GetScoreForNFeather(int n)
	{
		return FEATHER_POINTS * n;
	}

	public static int GetScoreForSuperfeather()
	{
		return Config.superFeatherPoints;
	}

	/// <summary>
	/// The price and lock of a skin; a skin the configuration does not list is free and unlocked.
	/// </summary>
	public static ConfigGroup.SkinLockDesc GetSkinPrice(string skinId)
	{
		foreach (ConfigGroup.SkinLockDesc desc in Config.skinPrices)
		{
			if (desc.id == skinId)
			{
				return desc;
			}
		}
		return new ConfigGroup.SkinLockDesc() { id = skinId };
	}

	/// <summary>
	/// The packs of an ability on sale, cheapest first as configured; none when it is not listed.
	/// </summary>
	public static List<CostPerAmount> GetAbilityPrice(EAbility ability)
	{
		List<CostPerAmount> prices;
		if (Config.abilityPrices.TryGetValue(ability.ToString(), out prices))
		{
			return prices;
		}
		return new List<CostPerAmount>();
	}

	/// <summary>
	/// The coins the autocompletion of a level costs in a tier.
	/// </summary>
	public static int GetPriceForAutocompletion(int tier)
	{
		return Config.autoCompletionPrice[tier];
	}

	/// <summary>
	/// The coins a coin pack gives, by its short in-app id; 0 for any other id.
	/// </summary>
	public static int GetMoneyForInApp(string inAppId)
	{
		int money;
		if (Config.inAppMoney.TryGetValue(inAppId, out money))
		{
			return money;
		}
		return 0;
	}

	/// <summary>
	/// The short id of the coin pack at an index, packs ordered by the coins they give.
	/// </summary>
	public static string GetMoneyInappSortedByCost(int index)
	{
		return Config.InappMoneyFromIndex(index);
	}

	/// <summary>
	/// The short ids of every product: the coin packs, then the tier unlocks.
	/// </summary>
	public static List<string> GetAllInapps()
	{
		List<string> inapps = new List<string>(Config.inAppMoney.Keys);
		foreach (string unlock in Config.unlockLocationInAppID)
		{
			if (!inapps.Contains(unlock))
			{
				inapps.Add(unlock);
			}
		}
		return inapps;
	}

	public static bool IsCurrencyInapp(string inAppId)
	{
		return Config.inAppMoney.ContainsKey(inAppId);
	}

	/// <summary>
	/// The product that unlocks a tier. Tier 0 is always open, so the list starts with tier 1; a tier
	/// without one gives an empty string.
	/// </summary>
	public static string GetUnlockLocationInAppID(int tier)
	{
		List<string> ids = Config.unlockLocationInAppID;
		int index = tier - 1;
		if (index >= 0 && index < ids.Count)
		{
			return ids[index];
		}
		return string.Empty;
	}
}
