/*
 * Tracks tiered achievements. A static constructor builds a threshold table for each achievement.
 * Check compares a new stat value with the stored one and, for each threshold crossed, queues a
 * popup, reports analytics, posts to the social server and awards coins. Stored progress lives in
 * Persistence, which Level, Add and Check all read. Pending popups wait in a static queue that
 * UpdateAchievements drains one entry per call, once no message cloud or achievement window is
 * showing.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using Statistics;

/// <summary>
/// One tier of an achievement: the stat value that must be reached and the coins it awards.
/// </summary>
public class AchievementLevel 
{
    public float value;
    public int coins;
    public string skinToUnlock;
    public string skinToObtain;

    public AchievementLevel(float value, int coins)
    {
        this.value = value;
        this.coins = coins;
    }

    /// <summary>
    /// Orders tiers ascending by threshold value, so after sorting index 0 is the easiest tier.
    /// </summary>
    public static int compareByLevel(AchievementLevel l1, AchievementLevel l2)
    {
        return l1.value.CompareTo(l2.value);
    }
}

public class Achievement {

    /// <summary>
    /// Queued record of one crossed tier that is waiting to be shown in the achievement window.
    /// </summary>
    class AchievementUnlockInfo
    {
        public EAchievement achie;
        public int level;

        public AchievementUnlockInfo(EAchievement achie, int level)
        {
            this.achie = achie;
            this.level = level;
        }
    }

    /// <summary>
    /// Filled by ShowAchievement and emptied by UpdateAchievements in first-in, first-out order.
    /// </summary>
    static Queue<AchievementUnlockInfo> unlockedPending = new Queue<AchievementUnlockInfo>();
	/// <summary>
	/// Tier tables keyed by achievement. An enum value with no case in CreateFromAchievementName
	/// gets no entry, and lookups for it then log an error.
	/// </summary>
	static SortedDictionary<EAchievement, Achievement> achievementsInfo = new SortedDictionary<EAchievement, Achievement>();

    public Texture image;
    List<AchievementLevel> levels = new List<AchievementLevel>();

    /// <summary>
    /// Builds every tier table once, before any static member is first used.
    /// </summary>
    static Achievement()
    {
        CreateFromScratch();
    }

    static void CreateFromScratch()
    {
        // None is skipped, so it never gets a table.
        foreach(EAchievement e in System.Enum.GetValues(typeof(EAchievement)))
        {
			if (e != EAchievement.None)
			{
				CreateFromAchievementName(e);
			}
        }
    }

    /// <summary>
    /// Copies the given tiers, sorts them by threshold and registers them; SortedDictionary.Add
    /// throws if the same achievement is registered twice.
    /// </summary>
    static void AddTemplate(EAchievement achie,params AchievementLevel[] levels)
    {
        Achievement achievement = new Achievement();
        foreach(AchievementLevel level in levels)
        {
            achievement.levels.Add(level);
        }

        // Sorting is what lets Level scan downward and NextLevel scan upward without checking the
        // order themselves.
        achievement.levels.Sort(new System.Comparison<AchievementLevel>(AchievementLevel.compareByLevel));

        achievementsInfo.Add(achie, achievement);
    }


    static void CreateFromAchievementName(EAchievement achie)
    {
        // Every listed achievement gets three tiers with the thresholds shown, and each tier is
        // worth 10 coins.
        switch(achie)
        {
            case EAchievement.LongShot:
                AddTemplate(achie, Coins(118,10), Coins(268,10), Coins(482,10));
                break;

            case EAchievement.TotalDistance:
                AddTemplate(achie, Coins(5350, 10), Coins(26750, 10), Coins(160500, 10));
                break;

            case EAchievement.EpicSpeed:
                AddTemplate(achie, Coins(28, 10), Coins(34, 10), Coins(39, 10));
                break;

            case EAchievement.Rikochet:
                AddTemplate(achie, Coins(5, 10), Coins(10, 10), Coins(15, 10));
                break;

            case EAchievement.Drown:
                AddTemplate(achie, Coins(3, 10), Coins(10, 10), Coins(25, 10));
                break;

            case EAchievement.Skins:
                AddTemplate(achie, Coins(1, 10), Coins(4, 10), Coins(10, 10));
                break;

            case EAchievement.Tricker:
                AddTemplate(achie, Coins(7, 10), Coins(25, 10), Coins(60, 10));
                break;
              
            case EAchievement.Deaths:
                AddTemplate(achie, Coins(10, 10), Coins(50, 10), Coins(150, 10));
                break;

			case EAchievement.WaterBounces:
				AddTemplate(achie, Coins(3,10), Coins(5,10), Coins(8,10));
				break;

            case EAchievement.AirDistance:
				AddTemplate(achie, Coins(107,10), Coins(181,10), Coins(235,10));
                break;

            case EAchievement.FeathersCollected:
				AddTemplate(achie, Coins(60,10), Coins(300,10), Coins(800,10));
                break;
			case EAchievement.OneHitPass:
				AddTemplate(achie, Coins(3,10), Coins(8,10), Coins(15,10));
				break;
			case EAchievement.CollectionItems:
				AddTemplate(achie, Coins(3, 10), Coins(10,10), Coins(30, 10));
				break;
			case EAchievement.LocationsOpen:
				AddTemplate(achie, Coins(12, 10), Coins(24, 10), Coins(36, 10));
				break;
			case EAchievement.None:
			default:
                break;
        }
    }


    /// <summary>
    /// Shorthand for building a tier from a threshold and a coin reward.
    /// </summary>
    static AchievementLevel Coins(float value, int coins)
    {
        return new AchievementLevel(value,coins);
    }

    /// <summary>
    /// Returns how many tiers are reached (0 up to the tier count), or -1 for an achievement
    /// without a table. It scans from the highest tier down and stops at the first threshold not
    /// above the stored value. For LongShot at 300, 482 fails and 268 passes at index 1, so the
    /// result is 2.
    /// </summary>
    public static int Level(EAchievement achie)
    {
		if (!achievementsInfo.ContainsKey(achie))
		{
			Debug.LogError(" Achievement not found " + achie);
			return -1;
		}

        float v = Persistence.AchievementValue(achie);
		AchievementLevel[] l = achievementsInfo[achie].levels.ToArray();

        for(int i = l.Length - 1 ; i >= 0; i--)
        {
            if(l[i].value <= v) return (i + 1);
        }
        return 0;
    }	

    /// <summary>
    /// Returns the highest tier reached, or a new zero tier when none is reached or the achievement
    /// has no table.
    /// </summary>
    public static AchievementLevel GetAchievementLevelInfo(EAchievement achie)
    {
		if (!achievementsInfo.ContainsKey(achie))
		{
			Debug.LogError(" Achievement not found  " + achie);
			return new AchievementLevel(0,0);
		}
        AchievementLevel[] l = achievementsInfo[achie].levels.ToArray();
        int lvl = Achievement.Level(achie);
        if (lvl == 0)
        {
            return new AchievementLevel(0, 0);
        }
        // Level is 1-based, so it is shifted down by one to index the sorted array.
        AchievementLevel levelInfo = l[lvl - 1];
        
        return levelInfo;
    }

    /// <summary>
    /// Raises an achievement's stored value to value and pays out every tier crossed on the way; a
    /// value not above the stored one changes nothing.
    /// </summary>
    public static void Check(EAchievement achie, float value)
    {
		if (!achievementsInfo.ContainsKey(achie))
		{
			Debug.LogError(" Achievement not found  " + achie);
			return;
		}
		Achievement a = achievementsInfo[achie];
        float oldv = Persistence.AchievementValue(achie);
        if (value <= oldv) return;
        AchievementLevel level;
        // n is the zero-based index of the first tier above the old value, and that index is what
        // gets queued, sent to analytics and used for the social achievement id.
        int n = a.NextLevel(oldv, out level);
        // Walks the tiers upward while the new value reaches them. For LongShot going from 100 to
        // 300, tier 0 (118) and tier 1 (268) pay 10 coins each, then 482 ends the loop. When the
        // old value is already past the top threshold, level is null and nothing is paid.
        while ((level != null) && (value >= level.value))
        {
            ShowAchievement(achie, n);
            // Analytics is reported only when a GameScript instance exists; the popup, the social
            // post and the coins do not depend on it.
            if (GameScript.Instance)
            {
                Analytics.GetAchievement((int) achie, n, GameScript.Instance.ActiveLevelInfo.tierIndex,
                    GameScript.Instance.ActiveLevelInfo.levelIndex);
            }
            SocialServerManager.PostAchievement(achie, AppConfig.GamecenterAchievementId(achie, n));
			Persistence.AddMoney(level.coins);
            // Searching from the threshold just paid finds the next higher one.
            n = a.NextLevel(level.value, out level);
        }
        // Stored last, after all payouts, so the new value becomes the baseline for the next call.
        Persistence.SetAchievementValue(achie, value);
    }

    /// <summary>
    /// Finds the first tier whose threshold is strictly above v and returns its index. With none,
    /// level is null and 0 is returned, so callers must test level rather than the index.
    /// </summary>
    int NextLevel(float v, out AchievementLevel level)
    {
        for (int i = 0; i < levels.Count; i++)
        {
            if (levels[i].value > v)
            {
                level = levels[i];
                return i;
            }
        }

        level = null;
        return 0;
    }

    /// <summary>
    /// Adds delta to the stored value and runs the usual tier check on the total; a delta of zero
    /// or less pays nothing, because Check ignores values not above the stored one.
    /// </summary>
    internal static void Add(EAchievement achie, float delta)
    {
        float oldv = Persistence.AchievementValue(achie);        
        Check(achie, oldv + delta);
    }
    
    public static bool IsUnlockedPending()
    {
        return unlockedPending.Count > 0;
    }

    /// <summary>
    /// Shows at most one queued popup per call, and only when no message cloud or achievement
    /// window is active, so popups appear one after another. Without a SceneManager instance
    /// nothing is shown and the queue is left as it is.
    /// </summary>
    public static void UpdateAchievements()
    {
        if (SceneManager.Instance == null)
        {
            Debug.LogWarning("(SceneManager.Instance == null)");
            return;
        }

        if (unlockedPending == null)
        {
            Debug.LogWarning("(unlockedPending == null)");
            return;
        }

        bool acheivementWindowIsOnGui = false;
        if (GameScript.Instance != null)
        {
            acheivementWindowIsOnGui = GameScript.Instance.Gui.IsMessageCloudActive();
        }

        if (!acheivementWindowIsOnGui && !AchievementWindowManager.Instance.IsAchievementWindowActive)
        {
            if (IsUnlockedPending())
            {
                var unlockInfo = unlockedPending.Dequeue();
                AchievementWindowManager.ShowWindow(unlockInfo.achie, unlockInfo.level);
            }
        }
    }

    /// <summary>
    /// Only queues the popup; UpdateAchievements shows it later.
    /// </summary>
    internal static void ShowAchievement(EAchievement achie, int nextLevel)
    {
        unlockedPending.Enqueue(new AchievementUnlockInfo(achie,nextLevel));
    }
}
