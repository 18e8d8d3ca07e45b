/*
 * Stores the player's progress in Unity PlayerPrefs behind static methods: each level's score
 * status and star count, feathers, tier and level locks, soft and hard currency, keys, abilities,
 * achievements, collections, shop purchases, and various timers and flags. Level status and soft
 * money are saved with an MD5 hash over the value, a salt block and the device identifier; on each
 * read the hash is recomputed and the entry is reset when it does not match. Star counts are a
 * cache kept beside each level status and rewritten whenever that status is saved or verified, so
 * lock checks and totals read stars without parsing JSON. Purchases, money changes and unlocks end
 * with FireChanged so OnChanged listeners can refresh. The static constructor builds the suit
 * thresholds from DataScript.Tiers, so that data must exist before the class is first used.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using Social.Facebook;
using Statistics;

public class Persistence
{
    const string PREFS_TIMES_BEFORE_SHOPATTRACT = "timesBeforeShopAttract";

    const string PREFS_SEEN_INTRO = "seenIntro";

    const string PREFS_EQUIPSKIN = "equippedSkin";

    const string PREFS_MONEY = "featherHash";
    const string PREFS_HARD_MONEY = "itemsHash";
    const string PREFS_KEY = "key_";
    const string PREFS_SHOPITEM_PURCHASE = "shopItemUnlocked";
    const string PREFS_TIER_UNLOCK_SHOWN = "tierUnlockShowm";
    const string PREFS_TIER_UNLOCKED = "tierUnlocked";
    /// <summary>
    /// Format for star keys: the tier in decimal followed by the level in lowercase hex, so tier 2,
    /// level 10 gives "st2a".
    /// </summary>
    const string PREFS_STARS_0_1 = "st{0}{1:x}";
    const string PREFS_LEVELSTATUS = "levelStatus";
    const string PREFS_NEWSLETTER_SUBSCRIBED = "newsLetterSubscribed";
    const string PREFS_UNLOCKED_FEATHERS = "unlockedFeathers";
    const string PREFS_TOTAL_UNLOCKED_FEATHERS = "numUnlockedFeathers";
    const string PREFS_SUIT_PART_PENDING = "featherSuitPartPending";
    const string PREFS_NEW_VERSION = "NewVersion";
    const string PREFS_IS_MIGRATED = "IsMigrated";

    const string PREFS_ABILITY = "ability";
    const string PREFS_ABILITY_OBTRUDE = "abil_obtrude";
    const string PREFS_ACHIEVEMENT = "achie";
    const string PREFS_COLLECTION = "collection";
    const string PREFS_COMICS = "comics_";
    const string PREFS_WAYPOINT = "wayPoint_";
    const string MINIGAME_PREFIX = "minigame_";
    const string ADVERTISEMENT_LAST_TIME = "advertisermentLastTime";
    const string ADVENTIZE_LAST_TIME = "adventizeLastTime";
    const string INSTALL_TIME = "installTime";
    const string REVIEW_TIME = "reviewTime";

    const string LAST_PASSED_LEVEL = "lastPassedLevel";
    const string LAST_PASSED_TIER = "lastPassedTier";

    /// <summary>
    /// Number of items in each tier's collection; CollectionComplete and UnlockAllLevels walk item
    /// indexes 0 to 4.
    /// </summary>
    const int COLLECTION_COUNT = 5;

    /// <summary>
    /// Raised through FireChanged after purchases, money changes, tier unlocks, equipping a skin,
    /// UnlockAllLevels and EraseAll; most other setters write without raising it.
    /// </summary>
    public static event System.Action OnChanged;

    /// <summary>
    /// Filled once by DeviceIdentifier and kept for the life of the process; EraseAll does not
    /// clear it.
    /// </summary>
    static string cachedDeviceIdentifier;

    /// <summary>
    /// Produces the 32-character lowercase hex MD5 that signs stored values. The buffer is sized
    /// for the input bytes, the five-byte block from ApplyFeather and the UTF-8 device identifier.
    /// Because the identifier is part of the hashed bytes, a value saved on one device fails
    /// verification on another. Callers pass salt 5 for score status and 17 for money.
    /// </summary>
    static string GetMd5Hash(string input, byte salt)
    {
        UTF8Encoding utfe = new UTF8Encoding();
        Byte[] inBytes = utfe.GetBytes(input);
        byte[] additional = ApplyFeather(salt);
        Byte[] idBytes = utfe.GetBytes(DeviceIdentifier);

        Byte[] unitedBytes = new byte[inBytes.Length + additional.Length + idBytes.Length];
        for (int i = 0; i < inBytes.Length; i++)
        {
            unitedBytes[i] = inBytes[i];
        }

        for (int i = 0; i < additional.Length; i++)
        {
            unitedBytes[inBytes.Length + i] = additional[i];
        }
        for (int i = 0; i < idBytes.Length; i++)
        {
            unitedBytes[inBytes.Length + i] = idBytes[i];
        }
        MD5CryptoServiceProvider md = new MD5CryptoServiceProvider();
        Byte[] outBytes = md.ComputeHash(unitedBytes);

        string retStr = string.Empty;
        for (int i = 0; i < outBytes.Length; i++)
        {
            // Each byte becomes two hex digits; PadLeft(2) keeps a byte such as 0x0A as "0a"
            // rather than "a", so 16 MD5 bytes always give 32 characters.
            retStr += Convert.ToString(outBytes[i], 16).PadLeft(2, '0');
        }
        return retStr.PadLeft(32, '0');
    }

    /// <summary>
    /// Gets the Android ID from a static Java call on first use and caches it. A null or empty
    /// result is not kept, so the Java call repeats on the next read. Needs an Android runtime, and
    /// every hash from GetMd5Hash depends on this value.
    /// </summary>
    static string DeviceIdentifier
    {
        get
        {
            if (string.IsNullOrEmpty(cachedDeviceIdentifier))
            {
                using (var jo = new AndroidJavaClass("com.eggpunch2.utils.UDID"))
                {
                    cachedDeviceIdentifier = jo.CallStatic<string>("getAndroidId");
                }
            }
            return cachedDeviceIdentifier;
        }
    }

    /// <summary>
    /// The comparison ignores case, so an upper-case stored hash still matches the lowercase output
    /// of GetMd5Hash.
    /// </summary>
    static bool VerifyMd5Hash(string input, string hash, byte salt)
    {
        // Hash the input.
        string hashOfInput = GetMd5Hash(input, salt);

        // Create a StringComparer an compare the hashes.
        StringComparer comparer = StringComparer.OrdinalIgnoreCase;

        return (comparer.Equals(hashOfInput, hash));
    }

    /// <summary>
    /// Adds the cached star counts for levels 0 to NUM_LEVELS(tier)-1. Only the star keys are read;
    /// the hashed status is not parsed.
    /// </summary>
    public static int CountStars(int tier)
    {
        int count = 0;
        for (int level = 0; level < AppConfig.NUM_LEVELS(tier); level++)
        {
            count += Persistence.GetStars(tier, level);
        }
        return count;
    }

    /// <summary>
    /// Returns the same value as GetStars.
    /// </summary>
    public static int Medals(int tier, int level)
    {
        return GetStars(tier, level);
    }

    /// <summary>
    /// A level's entry is JSON, an underscore, then a 32-character hash. Example: a 50-character
    /// entry gives the first 17 characters as JSON (length minus 33 drops the underscore and hash)
    /// and the last 32 as the hash. When the hash matches, stars are recomputed from the score, and
    /// a cached star count that differs is rewritten. A missing entry returns an empty status and
    /// writes nothing.
    /// </summary>
    public static ScoreStatus GetScoreStatus(int tier, int level)
    {
        string json = PlayerPrefs.GetString(GetStatusKey(tier, level));
        if (String.IsNullOrEmpty(json))
        {
            return new ScoreStatus(null);
        }
        string jsonPart = json.Substring(0, json.Length - 33);
        string md5Part = json.Substring(json.Length - 32);
        if (VerifyMd5Hash(jsonPart, md5Part, 5))
        {
            ScoreStatus status = new ScoreStatus(jsonPart);
            int realStars = status.Stars(Profile.GetPointsForAllStars(tier, level));
            int storedStars = Persistence.GetStars(tier, level);
            if (storedStars != realStars)
            {
                Debug.LogWarning("Stars do not match " + realStars + " " + storedStars + " on " + tier + " " + level);
                SetStars(tier, level, realStars);
            }
            return status;
        }
        else
        {
            // When the hash does not match, the entry is replaced with an empty status. That also
            // rewrites its star count, so the level's progress is lost.
            Debug.LogWarning(string.Format("Md5Hash incorrect on {0}-{1} \n{2}\n{3}", tier, level, md5Part, Persistence.GetMd5Hash(jsonPart, 5))); // hax protection
            ScoreStatus status = new ScoreStatus(null);
            SetScoreStatus(tier, level, status);
            return status;
        }
    }

    /// <summary>
    /// Writes JSON, "_" and the hash, the layout that GetScoreStatus splits, then refreshes the
    /// star cache from the score. Star keys change only here and in the repair inside
    /// GetScoreStatus.
    /// </summary>
    public static void SetScoreStatus(int tierIndex, int levelIndex, ScoreStatus status)
    {
        string json = status.ToJSON();
        string md5Hash = GetMd5Hash(json, 5);
        PlayerPrefs.SetString(GetStatusKey(tierIndex, levelIndex), json + "_" + md5Hash);
        // current status
        SetStars(tierIndex, levelIndex, status.Stars(Profile.GetPointsForAllStars(tierIndex, levelIndex)));
    }

    /// <summary>
    /// Reads the cached star count; an unset key gives 0.
    /// </summary>
    public static int GetStars(int tier, int level)
    {
        return PlayerPrefs.GetInt(GetStarsKey(tier, level), 0);
    }

    private static void SetStars(int tier, int level, int stars)
    {
        PlayerPrefs.SetInt(GetStarsKey(tier, level), stars);
    }

    static string GetStarsKey(int tierIndex, int levelIndex)
    {
        return string.Format(PREFS_STARS_0_1, tierIndex, levelIndex);
    }

    /// <summary>
    /// Feather counts at which a new suit part becomes available, built in the static constructor;
    /// the last entry is the total feather count across all tiers.
    /// </summary>
    public static readonly int[] SUIT_PART_THRESHOLDS;

    /// <summary>
    /// The Unix epoch in UTC, the base for every time stored as whole seconds in PlayerPrefs.
    /// </summary>
    public static readonly DateTime UTC_START;

    /// <summary>
    /// Decodes the stored JSON array; its numbers come back as doubles and are cast to int. A
    /// missing value, or one that is not an array, gives an empty list.
    /// </summary>
    public static List<int> GetUnlockedFeathers()
    {
        string unlockedFeathers = PlayerPrefs.GetString(PREFS_UNLOCKED_FEATHERS);
        List<int> retList = new List<int>();
        ArrayList array = MiniJSON.jsonDecode(unlockedFeathers) as ArrayList;
        if (array != null)
        {
            foreach (double dbl in array)
            {
                retList.Add((int)dbl);
            }
        }
        return retList;
    }

    /// <summary>
    /// A count written by UpdateUnlockedFeathers together with the list; 0 when unset.
    /// </summary>
    public static int GetTotalUnlockedFeathers()
    {
        return PlayerPrefs.GetInt(PREFS_TOTAL_UNLOCKED_FEATHERS);
    }

    /// <summary>
    /// Decided on the first read and then frozen: 1 when no feathers were unlocked at that moment,
    /// so a player who already had feathers reads false from then on.
    /// </summary>
    public static bool IsNewVersion
    {
        get
        {
            if (!PlayerPrefs.HasKey(PREFS_NEW_VERSION))
            {
                PlayerPrefs.SetInt(PREFS_NEW_VERSION, GetTotalUnlockedFeathers() == 0 ? 1 : 0);
            }
            return PlayerPrefs.GetInt(PREFS_NEW_VERSION) == 1;
        }
    }

    /// <summary>
    /// Also frozen on the first read, with the opposite test: true when feathers already existed
    /// then. If both are first read before any feather is saved, IsNewVersion is true and
    /// IsMigrated is false.
    /// </summary>
    public static bool IsMigrated
    {
        get
        {
            if (!PlayerPrefs.HasKey(PREFS_IS_MIGRATED))
            {
                PlayerPrefs.SetInt(PREFS_IS_MIGRATED, GetTotalUnlockedFeathers() != 0 ? 1 : 0);
            }
            return PlayerPrefs.GetInt(PREFS_IS_MIGRATED) == 1;
        }

    }

    /// <summary>
    /// Adds feather ids to the stored list and skips ids already there, including repeats within
    /// collectedFeathers itself.
    /// </summary>
    public static void UpdateUnlockedFeathers(List<int> collectedFeathers)
    {
        List<int> unlockedFeathers = GetUnlockedFeathers();
        int numFeathersBefore = unlockedFeathers.Count;
        foreach (var collectedFeather in collectedFeathers)
        {

            if (!unlockedFeathers.Contains(collectedFeather))
            {
                unlockedFeathers.Add(collectedFeather);
            }
        }
        int numFeathersAfter = unlockedFeathers.Count;
        // Check if any sufficient level of unlocked feathers was reached
        foreach (var suitPartThreshold in SUIT_PART_THRESHOLDS)
        {
            // A threshold counts only when this call crosses it. Going from 24 to 26 feathers
            // passes 25 and sets the pending flag; an unchanged count sets nothing. The flag is
            // not cleared here.
            if (numFeathersBefore < suitPartThreshold && numFeathersAfter >= suitPartThreshold)
            {
                // There's a new suit PART for the player to wear!
                SetFeatherSuitPartPending(true);
            }
        }

        // The list and its count are written together, so GetTotalUnlockedFeathers matches the
        // list length.
        string feathersString = MiniJSON.jsonEncode(new ArrayList(unlockedFeathers));
        PlayerPrefs.SetString(PREFS_UNLOCKED_FEATHERS, feathersString);
        PlayerPrefs.SetInt(PREFS_TOTAL_UNLOCKED_FEATHERS, unlockedFeathers.Count);
    }

    #region tier locking

    /// <summary>
    /// Returns the index just before the first tier that is locked by order or by stars, or the
    /// last index when no tier is locked. Tier 0 fails both lock checks, so the result is at least
    /// 0.
    /// </summary>
    public static int TierLastOpen()
    {
        for (int i = 0; i < AppConfig.NUM_TIERS; i++)
        {
            if (Persistence.IsTierLockedByOrder(i))
            {
                return i - 1;
            }
            if (Persistence.IsTierLockedByStars(i))
            {
                return i - 1;
            }
        }
        return AppConfig.NUM_TIERS - 1;
    }

    #region tier lock per 120 stars
    /// <summary>
    /// The star lock applies only when AppConfig.IS_PAID is set, and only to tiers above 0 that
    /// were not bought. A tier stays locked while TotalStars is at or below its threshold: with a
    /// threshold of 120, 120 stars still lock it and 121 unlock it.
    /// </summary>
    public static bool IsTierLockedByStars(int tierIndex)
    {
        if (!AppConfig.IS_PAID)
        {
            return false;
        }
        if (!IsTierLockedByStarsAtStart(tierIndex))
        {
            return false;
        }
        if (TierUnlockBought(tierIndex))
        {
            return false;
        }
        int startStars = Profile.NumberOfStarToUnlockTier(tierIndex);
        return (Persistence.TotalStars <= startStars);
    }

    /// <summary>
    /// True for every tier above 0 when IS_PAID is set; false in every other case.
    /// </summary>
    public static bool IsTierLockedByStarsAtStart(int tier)
    {
        if (tier <= 0)
        {
            return false;
        }
        if (!AppConfig.IS_PAID)
        {
            return false;
        }
        return true;
    }

    #endregion

    /// <summary>
    /// With IS_PAID, a tier opens once the last level of the previous tier has a score above 0.
    /// Without it, every tier above 0 waits on the last level of tier 0. Each check reads the
    /// hashed status through IsLevelPlayed, which can rewrite or reset that status.
    /// </summary>
    public static bool IsTierLockedByOrder(int tier)
    {
        if (tier == 0)
        {
            return false;
        }
        if (AppConfig.IS_PAID)
        {
            DataScript.TierInfo tierInfo = DataScript.Tiers[tier - 1];
            if (!IsLevelPlayed(tier - 1, tierInfo.levels.Count - 1))
            {
                return true;
            }
        }
        else
        {
            DataScript.TierInfo tierInfo = DataScript.Tiers[0];
            if (!IsLevelPlayed(0, tierInfo.levels.Count - 1))
            {
                return true;
            }
        }
        return false;
    }
    #endregion

    #region tier unlock buy

    /// <summary>
    /// Used for 120 stars to unlock locked tiers
    /// </summary>
    /// <param name="tier"></param>
    /// <returns></returns>
    public static bool TierUnlockBought(int tier)
    {
        // Without IS_PAID, and for tier 0, a tier always counts as bought. The key is the tier
        // number followed by the suffix, as in "2tierUnlocked".
        if (!AppConfig.IS_PAID)
        {
            return true;
        }
        if (tier == 0)
        {
            return true;
        }
        return PlayerPrefs.GetInt(tier + PREFS_TIER_UNLOCKED, 0) > 0;
    }

    /// <summary>
    /// Sets the bought flag, saves PlayerPrefs at once and notifies listeners; this also ends the
    /// star lock in IsTierLockedByStars.
    /// </summary>
    public static void BuyTierUnlock(int tier)
    {
        PlayerPrefs.SetInt(tier + PREFS_TIER_UNLOCKED, 1);
        PlayerPrefs.Save();
        FireChanged();
    }

    #endregion

    /// <summary>
    /// Returns -1 when the tier is locked by order. Otherwise returns the first level with no
    /// score, or the last level's index when every level is played, so a fully played tier still
    /// gives a usable index.
    /// </summary>
    public static int GetFirstUnplayedLevel(int tierIndex)
    {
        if (IsTierLockedByOrder(tierIndex))
        {
            return -1;
        }
        DataScript.TierInfo tierInfo = DataScript.Tiers[tierIndex];
        for (int i = 0; i < tierInfo.levels.Count; i++)
        {
            if (!IsLevelPlayed(tierIndex, i))
            {
                // special case: First level of premium tier must not be locked if previous tier is completed.
                if ((i == 0) &&
                    !AppConfig.IS_PAID &&
                    (tierIndex != 0))
                {
                    // When tier 0's last level is unplayed, -1 is returned, and IsLevelLocked then
                    // treats every level of this tier as locked.
                    if (IsLevelPlayed(0, DataScript.Tiers[0].levels.Count - 1))
                    {
                        return 0;
                    }
                    else
                    {
                        return -1;
                    }
                }
                return i;
            }
        }
        return tierInfo.levels.Count - 1;
    }

    /// <summary>
    /// Walks tiers and levels in order, ignoring all locks, to find the first level without a
    /// score. When everything is played it returns the last level of the last tier.
    /// </summary>
    public static LevelAndTier GetFirstUnplayed()
    {

        for (int tierIndex = 0; tierIndex < DataScript.Tiers.Count; tierIndex++)
        {

            DataScript.TierInfo tierInfo = DataScript.Tiers[tierIndex];
            for (int i = 0; i < tierInfo.levels.Count; i++)
            {
                if (!IsLevelPlayed(tierIndex, i))
                {
                    return new LevelAndTier(tierIndex, i);
                }
            }
        }
        var lastTier = DataScript.Tiers.Count - 1;

        return new LevelAndTier(lastTier, DataScript.Tiers[lastTier].levels.Count - 1);
    }

    /// <summary>
    /// Deletes every PlayerPrefs key, hashed money and status included, then notifies listeners.
    /// IsNewVersion and IsMigrated are recomputed on their next read.
    /// </summary>
    public static void EraseAll()
    {
        PlayerPrefs.DeleteAll();
        FireChanged();
    }

    /// <summary>
    /// A level counts as played when its saved score is above 0. Because this goes through
    /// GetScoreStatus, a call can rewrite the star cache or reset an entry whose hash fails.
    /// </summary>
    public static bool IsLevelPlayed(int tierIndex, int levelIndex)
    {
        var status = Persistence.GetScoreStatus(tierIndex, levelIndex);
        return status.score > 0;
    }

    /// <summary>
    /// Locked until the tier's last level is played. A tier index out of range throws inside the
    /// try, is logged, and counts as locked.
    /// </summary>
    public static bool IsMiniGameLocked(int tierIndex)
    {
        try
        {
            var tier = DataScript.Tiers[tierIndex];
            return !IsLevelPlayed(tierIndex, tier.levels.Count - 1);
        }
        catch (Exception ex)
        {
            Debug.LogWarning("DataScript Is Not Created for tier: " + tierIndex + "\n" + ex.Message);
        }
        return true;
    }

    /// <summary>
    /// Checks run in order. Tier 0 level 0 is always open; then the order lock, the star lock and
    /// the purchase are checked; last, levels are open up to the first unplayed one. Example: with
    /// levels 0 to 2 played, GetFirstUnplayedLevel gives 3, so levels 0 to 3 are open and 4 is
    /// locked. A result of -1 locks every level.
    /// </summary>
    public static bool IsLevelLocked(int tier, int level)
    {
        if (tier == 0 && level == 0)
        {
            return false;
        }
        if (IsTierLockedByOrder(tier))
        {
            return true;
        }
        if (IsTierLockedByStars(tier))
        {
            return true;
        }
        if (!TierUnlockBought(tier))
        {
            return true;
        }
        return level > GetFirstUnplayedLevel(tier);
    }

    /// <summary>
    /// Uses its own key, separate from the played flags behind IsComicsPlayed; an unset key reads
    /// as locked.
    /// </summary>
    public static bool IsComicsLocked(EComics comics)
    {
        return PlayerPrefs.GetInt("comicsLocked" + ((int)comics).ToString(), 0) == 0;
    }

    public static void SetComicsLocked(EComics comics, int value)
    {
        // The clamp keeps the stored value at 0 or 1; 1 reads as unlocked in IsComicsLocked.
        value = Mathf.Clamp(value, 0, 1);
        PlayerPrefs.SetInt("comicsLocked" + ((int)comics).ToString(), value);
    }

    /// <summary>
    /// The key is the tier number followed by the suffix, as in "3tierUnlockShowm".
    /// </summary>
    public static bool HasTierUnlockBeenShown(int tierIndex) { return PlayerPrefs.GetInt(tierIndex + PREFS_TIER_UNLOCK_SHOWN, 0) != 0; }
    public static void MarkTierUnlockHasBeenShown(int tierIndex) { PlayerPrefs.SetInt(tierIndex + PREFS_TIER_UNLOCK_SHOWN, 1); }

    /// <summary>
    /// Grants the whole game. It buys each tier, gives each level the score for three stars (which
    /// also sets its star cache), raises every achievement to float.MaxValue, picks up every
    /// collection item, and sets music volume to 0 and sound volume to 1. Each BuyTierUnlock
    /// notifies listeners, so OnChanged fires once per tier and once more at the end.
    /// </summary>
    public static void UnlockAllLevels()
    {
        for (int tier = 0; tier < DataScript.Tiers.Count; tier++)
        {
            BuyTierUnlock(tier);
            for (int i = 0; i < AppConfig.NUM_LEVELS(tier); i++)
            {
                ScoreStatus status = new ScoreStatus(null);
                status.score = Profile.GetPointsForStar(tier, i, 3);
                SetScoreStatus(tier, i, status);
            }
        }
        var values = Enum.GetValues(typeof(EAchievement));
        foreach (EAchievement em in values)
        {
            // SetAchievementValue stores only increases, so float.MaxValue cannot be lowered by
            // later updates.
            SetAchievementValue(em, float.MaxValue);
        }

        for (int tier = 0; tier < DataScript.Tiers.Count; tier++)
        {
            for (int i = 0; i < COLLECTION_COUNT; i++)
            {
                // Each call adds 1 to an item's count even if it was already picked. Position
                // stays -1, so no level positions are recorded.
                PickupCollectionItem(tier, i, true);
            }
        }
        MusicVolume = 0;
        SoundVolume = 1;
        FireChanged();
    }

    /// <summary>
    /// Marks only these six comics as played.
    /// </summary>
    public static void ReadAllComics()
    {
        SetComicsPlayed(EComics.Start, true);
        SetComicsPlayed(EComics.Finish, true);
        SetComicsPlayed(EComics.Yard, true);
        SetComicsPlayed(EComics.Park, true);
        SetComicsPlayed(EComics.Roof, true);
        SetComicsPlayed(EComics.Beach, true);
    }

    // returns the new star status for the popup
    public static ScoreStatus ImproveLevelStats(int tierIndex, int levelIndex, int score, bool passedInOneHit)
    {

        // Stored before any other step, so the last finished level changes even when the score
        // does not improve.
        LastFinished = new LevelAndTier(tierIndex, levelIndex);

        // post to Facebook profile
        if (!AppConfig.IS_PAID &&                       // for non payed version
            (tierIndex == 0) &&                         // if tier is '0' (locked by default)
            (levelIndex == DataScript.Tiers[tierIndex].levels.Count - 1))
        {
            // the one after the last level
            FacebookProfile.PostOpenGraph_OpenLocation(1);
        }
        // A level-up is counted on every completion, whether or not the score improved.
        Analytics.LevelUp();


        ScoreStatus status = Persistence.GetScoreStatus(tierIndex, levelIndex);

        // Keeps the best score and makes passedInOneHit sticky: once true, it stays true after a
        // later run without it. Example: a stored 800 and a new 650 keep 800.
        status.score = Math.Max(score, status.score);
        status.passedInOneHit |= passedInOneHit;

        // Saving rehashes the status and updates the star cache, which feeds TotalStars and the
        // star locks.
        Persistence.SetScoreStatus(tierIndex, levelIndex, status);
        return status;
    }

    /// <summary>
    /// Adds the cached stars of all tiers; every read walks every level again.
    /// </summary>
    public static int TotalStars
    {
        get
        {
            int stars = 0;
            for (int tier = 0; tier < DataScript.Tiers.Count; tier++)
            {
                stars += Persistence.CountStars(tier);
            }
            return stars;
        }
    }

    /// <summary>
    /// Counts tiers that have at least one star, not individual levels.
    /// </summary>
    public static int TotalPassedLevels
    {
        get
        {
            int num = 0;
            for (int tier = 0; tier < DataScript.Tiers.Count; tier++)
            {
                if (Persistence.CountStars(tier) > 0)
                {
                    num++;
                }
            }
            return num;
        }
    }

    /// <summary>
    /// rebuld the preview items by subscribing to the event
    /// </summary>
    public static void FireChanged()
    {
        if (OnChanged != null)
        {
            OnChanged();
        }
    }


    ///////////////////////////////////////////////////////////////////////
    //
    // DANGEROUS AREA START
    //



    // looks for the level name made of name and number up to maxLevels, includive
    public static int GetShopItemLevel(string id, int maxLevels)
    {
        // The highest purchased level suffix wins, and gaps are allowed. With "X1" and "X3" bought
        // and maxLevels 3, the result is 3; with none bought it is 0. Suffix 0 is never checked.
        int level = 0;
        for (int i = 1; i <= maxLevels; i++)
        {
            if (IsShopItemPurchased(id + i))
            {
                level = Math.Max(i, level);
            }
        }
        return level;
    }

    /// <summary>
    /// Three stars per level across all levels.
    /// </summary>
    public static int GetMaxStarsValue()
    {
        return DataScript.AllLevels.Count * 3;
    }

    /// <summary>
    /// DANGEROUS: Store ONLY positive values.
    /// </summary>
    /// <returns></returns>
    public static int GetMoney()
    {
        // The stored value is the first 16 hash characters, the decimal amount, then the last 16
        // hash characters. An unset value returns the starting money without saving it.
        string val = PlayerPrefs.GetString(PREFS_MONEY);
        if (String.IsNullOrEmpty(val))
        {
            return Profile.StartMoney;
        }
        // Example: 250 is stored as 35 characters. Substring(16, 35 - 32) takes "250", and the two
        // 16-character ends join back into the 32-character hash.
        string jsonPart = val.Substring(16, val.Length - 32);
        string md5Part = val.Substring(0, 16) + val.Substring(val.Length - 16);
        if (VerifyMd5Hash(jsonPart, md5Part, 17))
        {
            try
            {
                // A value whose hash matches but that does not parse as an int gives 0 and is not
                // rewritten.
                int money = int.Parse(jsonPart);
                return money;
            }
            catch (System.Exception)
            {
                return 0;
            }
        }
        else
        {
            // When the hash does not match, the balance is reset to 0 without raising OnChanged.
            SetMoney(0, false);
            return 0;
        }
    }

    /// <summary>
    /// Notifies listeners after saving.
    /// </summary>
    public static void SetMoney(float value)
    {
        SetMoney(value, true);
    }

    public static void SetMoney(float v, bool raiseChanged)
    {
        // The cast truncates toward zero: 9.9 stores 9 and -2.7 stores -2. The result is hashed
        // and written as it is.
        int val = (int)v;
        string valString = val.ToString();
        string md5Hash = GetMd5Hash(valString, 17);

        // The hash is split around the value so GetMoney can cut the value out at fixed offsets,
        // whatever its length.
        PlayerPrefs.SetString(PREFS_MONEY, md5Hash.Substring(0, 16) + valString + md5Hash.Substring(16));

        if (raiseChanged)
        {
            FireChanged();
        }
    }

    /// <summary>
    /// Increads (or decreases) gold
    /// </summary>
    /// <param name="value"></param>
    public static void AddMoney(float value)
    {
        // Reads the hashed balance, adds the amount and writes it back; a negative amount spends.
        SetMoney(GetMoney() + value);
    }

    //----------------------------------------------------------------
    //
    // -------------- Diamonds (hard coins)
    //
    //----------------------------------------------------------------

    public static int GetHardMoney()
    {
        // Diamonds are a plain int with no hash; the default is 0.
        return PlayerPrefs.GetInt(PREFS_HARD_MONEY, 0);
    }

    public static void AddHardMoney(float amount)
    {
        // A zero amount writes nothing and raises no event. FloorToInt rounds down, so 2.7 adds 2
        // and -0.5 removes 1.
        if (amount != 0)
        {
            PlayerPrefs.SetInt(PREFS_HARD_MONEY, GetHardMoney() + Mathf.FloorToInt(amount));
            FireChanged();
        }
    }

    //
    // v
    // v
    // v Dangerous Area END
    //
    ///////////////////////////////////////////////////////////////////////

    public static int GetKeysCount(ERank keytype)
    {
        // Keys are counted per rank under "key_" plus the enum name; an unset count reads 0.
        return PlayerPrefs.GetInt(KeyCode(keytype));
    }

    public static void AddKey(ERank keyType, int keyCount = 1)
    {
        // The count is stored as given, so a negative keyCount subtracts.
        PlayerPrefs.SetInt(KeyCode(keyType), GetKeysCount(keyType) + keyCount);
    }

    static string KeyCode(ERank keyType)
    {
        return PREFS_KEY + keyType;
    }

    public static int GetAbilityUsesLeft(EAbility ability)
    {
        // The default of -1 for an unset key means locked; 0 or more is the number of uses left.
        return PlayerPrefs.GetInt(AbilityKey(ability), -1);
    }

    public static bool TutorialPassed(string id)
    {
        return PlayerPrefs.GetInt(TutorialKey(id), 0) > 0;
    }

    public static float MusicVolume
    {
        get
        {
            // Both volumes default to 1 when unset.
            return PlayerPrefs.GetFloat("musicVolume", 1);
        }
        set
        {
            PlayerPrefs.SetFloat("musicVolume", value);
        }
    }

    public static float SoundVolume
    {
        get
        {
            return PlayerPrefs.GetFloat("soundVolume", 1);
        }
        set
        {
            PlayerPrefs.SetFloat("soundVolume", value);
        }
    }

    public static bool FlashEnabled
    {
        get
        {
            // Flash defaults to enabled.
            return PlayerPrefs.GetInt("flashEnabled", 1) > 0;
        }
        set
        {
            PlayerPrefs.SetInt("flashEnabled", value ? 1 : 0);
        }
    }

    public static int MiniGamesPlayLastDay
    {
        get
        {
            return PlayerPrefs.GetInt("minigamesplayedlastday");
        }
        set
        {
            PlayerPrefs.SetInt("minigamesplayedlastday", value);
        }
    }

    public static void TutorialPass(string id)
    {
        PlayerPrefs.SetInt(TutorialKey(id), 1);
    }

    static string TutorialKey(string id)
    {
        return "Tutorial" + id;
    }

    public static void SpendAbility(EAbility ability)
    {
        // Spending from 0 stores -1, which AbilityIsLocked reads as locked. Spending on a locked
        // ability also stores -1, because AddAbility starts from 0.
        AddAbility(ability, -1);
    }

    public static bool AbilityIsLocked(EAbility ability)
    {
        return GetAbilityUsesLeft(ability) < 0;
    }

    /// <summary>
    /// Picks evenly among abilities whose stored count is 0 or more. Random.Range with int
    /// arguments excludes the upper bound, so the index stays inside the list.
    /// </summary>
    public static EAbility RandomUnlockedAbility()
    {
        var values = Enum.GetValues(typeof(EAbility));
        List<EAbility> unlockedAbilties = new List<EAbility>();
        foreach (EAbility ability in values)
        {
            if (!Persistence.AbilityIsLocked(ability))
            {
                unlockedAbilties.Add(ability);
            }
        }
        // With no ability unlocked, Thrust is returned even though it is locked at that point.
        if (unlockedAbilties.Count == 0)
        {
            // no unlocked abilities
            return EAbility.Thrust;
        }
        int index = UnityEngine.Random.Range(0, unlockedAbilties.Count);
        return unlockedAbilties[index];
    }

    public static void UnlockAbility(EAbility ability)
    {
        // Sets exactly 1 use, replacing any larger count.
        PlayerPrefs.SetInt(AbilityKey(ability), 1);
    }

    public static void LockAbility(EAbility ability)
    {
        PlayerPrefs.SetInt(AbilityKey(ability), -1);
    }

    /// <summary>
    /// A locked ability counts as 0, so adding any positive count also unlocks it. Example: locked
    /// plus 3 stores 3; 2 plus -1 stores 1.
    /// </summary>
    public static void AddAbility(EAbility ability, int count)
    {
        string key = AbilityKey(ability);
        int value = GetAbilityUsesLeft(ability);
        if (value < 0)
        {
            value = 0;
        }
        Debug.Log("Persistence.SetAbility(" + ability + ", " + (value + count) + ");");
        PlayerPrefs.SetInt(key, value + count);
    }

    /// <summary>
    /// Saved value at achievenment
    /// </summary>
    /// <param name="achie"></param>
    /// <returns></returns>
    internal static float AchievementValue(EAchievement achie)
    {
        // An unset achievement reads 0.
        return PlayerPrefs.GetFloat(AchievementKey(achie), 0);
    }

    /// <summary>
    /// Only raises the stored value; an equal or lower value is ignored and returns false. A raise
    /// is saved at once with PlayerPrefs.Save.
    /// </summary>
    internal static bool SetAchievementValue(EAchievement achie, float updatedValue)
    {
        if (AchievementValue(achie) >= updatedValue)
        {
            return false;
        }
        PlayerPrefs.SetFloat(AchievementKey(achie), updatedValue);
        PlayerPrefs.Save();
        return true;
    }

    /// <summary>
    /// Adds Achievement.Level for every achievement except None and Idle, so the result counts
    /// achieved levels rather than achievements.
    /// </summary>
    internal static int AchievedAchievementsCount()
    {
        int achieved = 0;
        var all = Enum.GetValues(typeof(EAchievement));
        foreach (EAchievement em in all)
        {
            if (em == EAchievement.None || em == EAchievement.Idle)
            {
                continue;
            }
            int level = Achievement.Level(em);
            achieved += level;
        }
        return achieved;
    }

    static string AchievementKey(EAchievement achie)
    {
        return PREFS_ACHIEVEMENT + achie;
    }

    #region Collections

    /// <summary>
    /// An item count of -1 means never picked. The first pickup goes from -1 to 1 and each later
    /// pickup adds 1. An undo (isPickedUp false) subtracts 1 only while the count is above 0, so
    /// undone items stay at 0, not -1. When position is 0 or more, it is also added once to the
    /// space-separated list kept per levelNumber. The method ends with PlayerPrefs.Save every time.
    /// </summary>
    public static void PickupCollectionItem(int tier, int item, bool isPickedUp = true
        , int position = -1, int levelNumber = 0)
    {
        string itemKey = CollectionsKeyItem(tier, item);
        int itemAmount = PlayerPrefs.GetInt(itemKey, -1);
        if (itemAmount == -1 && isPickedUp)
        {
            PlayerPrefs.SetInt(itemKey, 1);
        }
        else if (isPickedUp)
        {
            PlayerPrefs.SetInt(itemKey, itemAmount + 1);
        }
        else if (itemAmount > 0)
        {
            PlayerPrefs.SetInt(itemKey, itemAmount - 1);
        }

        if (isPickedUp && position >= 0)
        {
            List<int> list = CollectionItemPickedAt(levelNumber);
            bool contains = list.Contains(position);
            if (!contains)
            {
                string positionKey = CollectionItemKeyPosition(levelNumber);
                string positions =
                    PlayerPrefs.GetString(positionKey, string.Empty);
                if (string.IsNullOrEmpty(positions))
                {
                    positions = position.ToString(CultureInfo.InvariantCulture);
                }
                else
                {
                    positions = positions + " " + position.ToString(CultureInfo.InvariantCulture);
                }
                PlayerPrefs.SetString(positionKey, positions);
            }
        }
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Complete only when all five items have a count above 0; both -1 and 0 fail.
    /// </summary>
    public static bool CollectionComplete(int tier)
    {
        for (int i = 0; i < COLLECTION_COUNT; i++)
        {
            if (CollectionItemAmount(tier, i) <= 0)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Returns -1 for an item that was never picked.
    /// </summary>
    public static int CollectionItemAmount(int tier, int item)
    {
        string itemKey = CollectionsKeyItem(tier, item);

        return PlayerPrefs.GetInt(itemKey, -1);
    }

    /// <summary>
    /// Sets the character at index to '0' when it exists. An index of -1, or one past the end,
    /// leaves the string as it is, but it is written back either way, so an unset key becomes an
    /// empty string.
    /// </summary>
    public static void KeyPartOnUndoPickup(string id, int index)
    {
        string keyPartPrefsKey = KeyPartPrefsKey(id);
        StringBuilder b = new StringBuilder(PlayerPrefs.GetString(keyPartPrefsKey, string.Empty));
        if (index != -1 && b.Length > index)
        {
            b[index] = '0';
        }
        PlayerPrefs.SetString(keyPartPrefsKey, b.ToString());
    }

    /// <summary>
    /// Key-part progress is a string with one '0' or '1' per part. An index of -1, or one at or
    /// beyond totalCount, is logged and ignored with allCollected false. Otherwise the string is
    /// padded with '0' up to totalCount and the part is set: on an empty entry, index 1 of 3 gives
    /// "010". allCollected is true only when every character is '1', including any characters past
    /// totalCount left from an earlier, longer string.
    /// </summary>
    public static void KeyPartOnPickup(string id, int index, int totalCount, out bool allCollected)
    {
        string keyPartPrefsKey = KeyPartPrefsKey(id);
        StringBuilder b = new StringBuilder(PlayerPrefs.GetString(keyPartPrefsKey, string.Empty));
        if (index == -1)
        {
            Debug.LogWarning("IGNORING unassigned key part " + id + " with index " + index + " on scene " + Application.loadedLevelName);
            allCollected = false;
            return;
        }
        if (index >= totalCount)
        {
            Debug.LogWarning("ERROR in key part index, index = " + index + " max = " + totalCount + " key = " + id);
            allCollected = false;
            return;
        }

        while (b.Length < totalCount)
        {
            b.Append("0");
        }
        b[index] = '1';
        bool notCollected = false;
        for (int i = 0; i < b.Length; i++)
        {
            if (b[i] != '1')
            {
                notCollected = true;
            }
        }
        PlayerPrefs.SetString(keyPartPrefsKey, b.ToString());
        allCollected = !notCollected;
    }

    /// <summary>
    /// An unset or empty entry counts as not collected; otherwise every character must be '1'.
    /// </summary>
    public static bool KeyPartsAllPicked(string id)
    {
        string keyPartPrefsKey = KeyPartPrefsKey(id);
        string status = PlayerPrefs.GetString(keyPartPrefsKey, null);
        if (status == null || status.Length == 0)
        {
            return false;
        }
        for (int i = 0; i < status.Length; i++)
        {
            if (status[i] != '1')
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// An index out of range, including any index on an empty entry, reads as not picked.
    /// </summary>
    public static bool KeyPartIsPicked(string id, int index)
    {
        string keyPartPrefsKey = KeyPartPrefsKey(id);
        var list = PlayerPrefs.GetString(keyPartPrefsKey, null);
        if (list == null)
        {
            // case when player didn't find all parts and pressed "New Game" 
            // (after the Special case with Kongregate login) or "Play Level" from journal.
            return false;
        }
        if (index < 0 || index >= list.Length)
        {
            return false;
        }
        return list[index] == '1';
    }

    /// <summary>
    /// Removes the entry, so KeyPartIsPicked and KeyPartsAllPicked read false for every part
    /// afterwards.
    /// </summary>
    public static void ClearKeyParts(string id)
    {
        PlayerPrefs.DeleteKey(KeyPartPrefsKey(id));
    }

    static string KeyPartPrefsKey(string id)
    {
        return "keyPart_" + id;
    }

    public static bool CollectionItemPicked(int tier, int item)
    {
        return CollectionItemAmount(tier, item) > 0;
    }

    /// <summary>
    /// Parses the space-separated positions written by PickupCollectionItem; an unset key gives an
    /// empty list.
    /// </summary>
    public static List<int> CollectionItemPickedAt(int levelNumber)
    {
        string keyPosition = CollectionItemKeyPosition(levelNumber);
        string positions = PlayerPrefs.GetString(keyPosition, string.Empty);
        if (string.IsNullOrEmpty(positions))
        {
            return new List<int>();
        }
        var arr = positions.Split(new char[] { ' ' },
            StringSplitOptions.RemoveEmptyEntries);
        var ret = new List<int>();
        foreach (string pos in arr)
        {
            ret.Add(Convert.ToInt32(pos));
        }
        return ret;
    }

    /// <summary>
    /// Positions are keyed by levelNumber alone, not by tier.
    /// </summary>
    static string CollectionItemKeyPosition(int levelNumber)
    {
        return string.Format("collectionItems_{0}_positions", levelNumber);
    }

    static string CollectionsKey(int tier)
    {
        return PREFS_COLLECTION + tier;
    }

    /// <summary>
    /// Item count key, as in "collection2_4" for tier 2, item 4.
    /// </summary>
    static string CollectionsKeyItem(int tier, int item)
    {
        return PREFS_COLLECTION + tier + "_" + item;
    }

    #endregion

    /// <summary>
    /// Reads the same key that PurchasePower writes through PurchaseShopItem: the identifier, level
    /// and suffix joined, as in "Shield2shopItemUnlocked".
    /// </summary>
    public static bool IsPowerPurchased(string identifier, int level)
    {
        return PlayerPrefs.GetInt(identifier + level + PREFS_SHOPITEM_PURCHASE, 0) != 0;
    }

    /// <summary>
    /// "skinDefault", the fallback of EquippedSkin, always counts as owned without any key.
    /// </summary>
    public static bool IsShopItemPurchased(string identifier)
    {
        if (identifier == "skinDefault")
        {
            return true;
        }
        return PlayerPrefs.GetInt(identifier + PREFS_SHOPITEM_PURCHASE, 0) != 0;
    }

    /// <summary>
    /// Marks levels 0 through level as purchased and every higher level up to NUM_ITEM_LEVELS as
    /// not purchased, so lowering the level removes the ones above it. Each of these calls raises
    /// OnChanged.
    /// </summary>
    public static void PurchasePower(string identifier, int level, bool raiseChanged = true)
    {
        for (int i = 0; i <= AppConfig.NUM_ITEM_LEVELS; i++)
        {
            if (i <= level)
            {
                PurchaseShopItem(identifier + i, true);
            }
            else
            {
                UnpurchaseShopItem(identifier + i);
            }
        }
    }

    public static void PurchaseShopItem(string identifier, bool raiseChanged = true)
    {
        PlayerPrefs.SetInt(identifier + PREFS_SHOPITEM_PURCHASE, 1);
        if (raiseChanged)
        {
            FireChanged();
        }
    }

    public static void UnpurchaseShopItem(string identifier)
    {
        PlayerPrefs.SetInt(identifier + PREFS_SHOPITEM_PURCHASE, 0);
        FireChanged();
    }

    /// <summary>
    /// Compares against EquippedSkin, so with nothing equipped only "skinDefault" matches.
    /// </summary>
    public static bool IsSkinEquipped(string identifier)
    {
        return String.Compare(EquippedSkin(), identifier) == 0;
    }

    public static void EquipSkin(string identifier)
    {
        PlayerPrefs.SetString(PREFS_EQUIPSKIN, identifier);
        FireChanged();
    }

    public static string EquippedSkin()
    {
        string skin = PlayerPrefs.GetString(PREFS_EQUIPSKIN, "skinDefault");
        return skin;
    }

    /// <summary>
    /// Status key, as in "1:4levelStatus" for tier 1, level 4.
    /// </summary>
    static string GetStatusKey(int tierIndex, int levelIndex)
    {
        return tierIndex + ":" + levelIndex + PREFS_LEVELSTATUS;
    }

    public static bool HasNewsLetterBeenSubscribed()
    {
        return PlayerPrefs.GetInt(PREFS_NEWSLETTER_SUBSCRIBED, 0) != 0;
    }

    /// <summary>
    /// True when any feather id of the level is missing from the unlocked list; a level with no
    /// feathers gives false.
    /// </summary>
    public static bool AnyUniqueFeathersLeftInLevel(int tier, int level)
    {
        DataScript.LevelInfo levelInfo = DataScript.GetLevelInfo(tier, level);
        var unlockedFeathers = Persistence.GetUnlockedFeathers();
        foreach (int featherId in levelInfo.featherIds)
        {
            if (!unlockedFeathers.Contains(featherId))
            {
                return true;
            }
        }
        return false;
    }

    public static void SetNewsLetterHasBeenSubscribed()
    {
        PlayerPrefs.SetInt(PREFS_NEWSLETTER_SUBSCRIBED, 1);
    }

    public static void SetIntroHasBeenSeen()
    {
        PlayerPrefs.SetInt(PREFS_SEEN_INTRO, 1);
    }

    public static bool HasIntroBeenSeen()
    {
        return PlayerPrefs.GetInt(PREFS_SEEN_INTRO, 0) != 0;
    }

    public static bool IsNewFeatherSuitPartPending()
    {
        return PlayerPrefs.GetInt(PREFS_SUIT_PART_PENDING, 0) != 0;
    }

    public static void SetFeatherSuitPartPending(bool value)
    {
        PlayerPrefs.SetInt(PREFS_SUIT_PART_PENDING, value ? 1 : 0);
    }

    public static int GetTimesLeftBeforeShopAttract()
    {
        return PlayerPrefs.GetInt(PREFS_TIMES_BEFORE_SHOPATTRACT, 0);
    }

    public static void SetTimesLeftBeforeShopAttract(int value)
    {
        PlayerPrefs.SetInt(PREFS_TIMES_BEFORE_SHOPATTRACT, value);
    }

    public static bool IsComicsPlayed(EComics comics)
    {
        return PlayerPrefs.GetInt(PREFS_COMICS + comics, 0) != 0;
    }

    public static void SetComicsPlayed(EComics comics, bool value = true)
    {
        PlayerPrefs.SetInt(PREFS_COMICS + comics, value ? 1 : 0);
    }

    /// <summary>
    /// Waypoint flags are scoped to the tier and level of the current scene. With no current scene,
    /// a warning is logged and the waypoint reads as not passed.
    /// </summary>
    public static bool IsWaypointPassed(int index)
    {
        if (SceneManager.Instance.CurrentScene != null)
        {
            int level = SceneManager.Instance.CurrentScene.levelIndex;
            int tier = SceneManager.Instance.CurrentScene.tierIndex;
            return PlayerPrefs.GetInt(WaypointString(tier, level, index), 0) != 0;
        }
        else
        {
            Debug.LogWarning("Current level is null in directorScript");
            return false;
        }
    }

    static string WaypointString(int tier, int level, int index)
    {
        return string.Format("{0}_{1}_{2}_{3}", PREFS_WAYPOINT,
            tier, level, index);
    }

    /// <summary>
    /// With no current scene, nothing is written.
    /// </summary>
    public static void SetWaypointPassed(int index, bool passed = true)
    {
        if (SceneManager.Instance.CurrentScene != null)
        {
            int level = SceneManager.Instance.CurrentScene.levelIndex;
            int tier = SceneManager.Instance.CurrentScene.tierIndex;
            PlayerPrefs.SetInt(WaypointString(tier, level, index), passed ? 1 : 0);
        }
    }

    /// <summary>
    /// If return 0, suit is not available. Otherwise, number of parts
    /// (feathers) still to find/unlock is 4 - N
    /// </summary>
    /// <returns></returns>
    public static int GetNumFeatherSuitParts()
    {
        // Returns how many thresholds have been reached, counting from the first. With thresholds
        // 25, 100, 250 and a total of 300, 120 feathers give 2 and 300 give 4.
        int feathers = GetTotalUnlockedFeathers();
        for (int i = 0; i < SUIT_PART_THRESHOLDS.Length; i++)
        {
            if (feathers < SUIT_PART_THRESHOLDS[i])
            {
                return i;
            }
        }
        return SUIT_PART_THRESHOLDS.Length;
    }

    /// <summary>
    /// Runs before any Persistence member is first used, so DataScript.Tiers must be available
    /// then. The last threshold is the sum of featherCount over all tiers.
    /// </summary>
    static Persistence()
    {
        UTC_START = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        int num = 0;
        foreach (var tier in DataScript.Tiers)
        {
            num += tier.featherCount;
        }
        SUIT_PART_THRESHOLDS = new int[] { 25, 100, 250, num };
    }

    /// <summary>
    /// Builds the five-byte block that GetMd5Hash adds to each hash, with the salt at index 2.
    /// </summary>
    static byte[] ApplyFeather(byte feather)
    {
        byte[] retVal = new byte[] { 0x38, 0x2B, feather, 0x02, 0xC7 };
        return retVal;
    }

    static string AbilityKey(EAbility ability)
    {
        return PREFS_ABILITY + ability;
    }

    /// <summary>
    /// Compares the cost with the current balance. When there is enough, it deducts the cost
    /// rounded down with FloorToInt and notifies listeners through SetMoney.
    /// </summary>
    internal static bool TakeMoneyIfEnough(CostPerAmount costPerAmount)
    {
        if (costPerAmount.Cost <= GetMoney())
        {
            AddMoney(-Mathf.FloorToInt(costPerAmount.Cost));
            return true;
        }
        return false;
    }

    internal static int GetPowerupLevel(EPowerup ePowerup)
    {
        // Speed always reports level 3 without reading purchases; other powerups use the highest
        // purchased level under the enum's name.
        if (ePowerup == EPowerup.Speed)
        {
            return 3;
        }
        return Persistence.GetShopItemLevel(ePowerup.ToString(), AppConfig.NUM_ITEM_LEVELS);
    }

    /// <summary>
    /// 0 - skiing, 1 - dropping
    /// </summary>
    /// <param name="miniGameNumber"></param>
    /// <returns></returns>
    public static float GetBestScoreForMiniGame(int miniGameNumber, int resultType = 0)
    {
        // An unset score reads 1, and IsMiniGamePlayed counts only values above 1 as played. The
        // key is "minigame_", the result type, "_", then the game number.
        return PlayerPrefs.GetFloat(MINIGAME_PREFIX + resultType + "_" + miniGameNumber, 1);
    }

    public static void SetBestScoreForMiniGame(int miniGameNumber, float highScore, int resultType = 0)
    {
        // Stores only improvements; a score equal to or below the current best is ignored.
        if (GetBestScoreForMiniGame(miniGameNumber, resultType) < highScore)
        {
            PlayerPrefs.SetFloat(MINIGAME_PREFIX + resultType + "_" + miniGameNumber, highScore);
        }
    }

    //------------------------------------
    //
    // Exponea Related
    //
    //------------------------------------

    public static bool IsConfigUsed
    {
        get
        {
            // Set only by CurrentConfigUsed; the default of -1 reads false.
            return PlayerPrefs.GetInt("ConfigUsed", -1) > 0;
        }
    }

    /// <summary>
    /// Walks every level and counts those with a score above 0; each check goes through
    /// GetScoreStatus.
    /// </summary>
    public static int CountOfPlayedLevels
    {
        get
        {
            int num = 0;
            foreach (var lvl in DataScript.AllLevels)
            {
                int tier = lvl.tierIndex;
                int level = lvl.levelIndex;
                num += IsLevelPlayed(tier, level) ? 1 : 0;
            }
            return num;
        }
    }

    /// <summary>
    /// Any stored value other than -1 counts as invited; the setter saves at once.
    /// </summary>
    public static bool IsFriendInvited
    {
        get
        {
            return PlayerPrefs.GetInt("FriendInvited", -1) != -1;
        }
        set
        {
            if (value)
            {
                PlayerPrefs.SetInt("FriendInvited", 1);
            }
            else
            {
                PlayerPrefs.SetInt("FriendInvited", -1);
            }
            PlayerPrefs.Save();
        }
    }

    public static int DailyBonusCounter
    {
        get
        {
            return PlayerPrefs.GetInt("DailyBonusCounter", 0);
        }
        set
        {
            PlayerPrefs.SetInt("DailyBonusCounter", value);
            PlayerPrefs.Save();
        }
    }

    public static long DailyBonusLastDate
    {
        get
        {
            // Stored as an invariant-culture string because PlayerPrefs holds only 32-bit ints; an
            // unset key reads "0".
            return Convert.ToInt64(PlayerPrefs.GetString("DailyBonusLastDate", "0"));
        }
        set
        {
            PlayerPrefs.SetString("DailyBonusLastDate", value.ToString(CultureInfo.InvariantCulture));
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Seconds from the stored time to now, rounded up. With nothing stored the base is the epoch,
    /// which gives a very large value.
    /// </summary>
    public static int SecondsAfterLastAdvertisement
    {
        get
        {
            return Mathf.CeilToInt((float)(System.DateTime.Now - LastAdvertisementTime).TotalSeconds);
        }
    }

    public static int SecondsAfterLastAdventize
    {
        get
        {
            return Mathf.CeilToInt((float)(System.DateTime.Now - LastAdventizeTime).TotalSeconds);
        }
    }

    /// <summary>
    /// Rounded down to whole hours.
    /// </summary>
    public static int HoursAfterInstall
    {
        get
        {
            return Mathf.FloorToInt((float)(System.DateTime.Now - InstallTime).TotalHours);
        }
    }

    public static int SecondsAfterInstall
    {
        get
        {
            return Mathf.FloorToInt((float)(System.DateTime.Now - InstallTime).TotalSeconds);
        }
    }

    public static int SecondsSinceLastReviewRequest
    {
        get
        {
            return Mathf.FloorToInt((float)(System.DateTime.Now - ReviewRequestTime).TotalSeconds);
        }
    }

    /// <summary>
    /// Stored as whole seconds since UTC_START in a 32-bit int. The setter writes only when no
    /// value exists yet, so the first request time is kept.
    /// </summary>
    public static DateTime ReviewRequestTime
    {
        get
        {
            return UTC_START + System.TimeSpan.FromSeconds(PlayerPrefs.GetInt(REVIEW_TIME, 0));
        }
        set
        {
            if (!PlayerPrefs.HasKey(REVIEW_TIME))
            {
                PlayerPrefs.SetInt(REVIEW_TIME, Mathf.CeilToInt((float)(value - UTC_START).TotalSeconds));
            }
        }
    }

    /// <summary>
    /// The first write wins here too; later assignments leave the stored install time unchanged.
    /// </summary>
    public static DateTime InstallTime
    {
        get
        {
            return UTC_START + System.TimeSpan.FromSeconds(PlayerPrefs.GetInt(INSTALL_TIME, 0));
        }
        set
        {
            if (!PlayerPrefs.HasKey(INSTALL_TIME))
            {
                PlayerPrefs.SetInt(INSTALL_TIME, Mathf.CeilToInt((float)(value - UTC_START).TotalSeconds));
            }
        }
    }

    /// <summary>
    /// Unset values read as tier 0, level 0.
    /// </summary>
    public static LevelAndTier LastFinished
    {
        get
        {
            return new LevelAndTier()
            {
                level = PlayerPrefs.GetInt(LAST_PASSED_LEVEL, 0),
                tier = PlayerPrefs.GetInt(LAST_PASSED_TIER, 0)
            };
        }
        set
        {
            PlayerPrefs.SetInt(LAST_PASSED_LEVEL, value.level);
            PlayerPrefs.SetInt(LAST_PASSED_TIER, value.tier);
        }
    }

    /// <summary>
    /// Unlike the install and review times, this setter overwrites on every call, rounding up to
    /// the next whole second.
    /// </summary>
    public static DateTime LastAdvertisementTime
    {
        get
        {
            return UTC_START + System.TimeSpan.FromSeconds(PlayerPrefs.GetInt(ADVERTISEMENT_LAST_TIME, 0));
        }
        set
        {
            PlayerPrefs.SetInt(ADVERTISEMENT_LAST_TIME,
                Mathf.CeilToInt((float)(value - UTC_START).TotalSeconds));
        }
    }

    public static DateTime LastAdventizeTime
    {
        get
        {
            return UTC_START + System.TimeSpan.FromSeconds(PlayerPrefs.GetInt(ADVENTIZE_LAST_TIME, 0));
        }
        set
        {
            PlayerPrefs.SetInt(ADVENTIZE_LAST_TIME, Mathf.CeilToInt((float)(value - UTC_START).TotalSeconds));
        }
    }

    /// <summary>
    /// The total is reset to 0 on the first read on a new UTC day of the year; the stored default
    /// of -1 forces that reset on the very first read. The setter writes only the total, so read
    /// the total before adding to it.
    /// </summary>
    public static int MiniGameRewardTotalForToday
    {
        get
        {
            const string MINIGAME_LAST_PLAYED_DAY = "MiniGameLastPlayedDay"; 
            const string MINIGAME_REWARD_TOTAL_FOR_TODAY = "MiniGameRewardTotalForToday"; 

            int lastPlayedDay = PlayerPrefs.GetInt(MINIGAME_LAST_PLAYED_DAY, -1);
            int today = DateTime.UtcNow.DayOfYear;
            if (lastPlayedDay != today)
            {
                PlayerPrefs.SetInt(MINIGAME_LAST_PLAYED_DAY, today);
                PlayerPrefs.SetInt(MINIGAME_REWARD_TOTAL_FOR_TODAY, 0);
            }
            return PlayerPrefs.GetInt(MINIGAME_REWARD_TOTAL_FOR_TODAY, 0);
        }
        set
        {
            PlayerPrefs.SetInt("MiniGameRewardTotalForToday", value);
        }
    }

    /// <summary>
    /// Saves at once.
    /// </summary>
    public static void ReviewedAfterLevels(int levels)
    {
        PlayerPrefs.SetInt("ReviewedAfter", levels);
        PlayerPrefs.Save();
    }

    public static int GetReviewedAfterLevels()
    {
        return PlayerPrefs.GetInt("ReviewedAfter", 0);
    }

    /// <summary>
    /// Sets the flag read by IsConfigUsed and saves it at once.
    /// </summary>
    public static void CurrentConfigUsed(bool used)
    {
        PlayerPrefs.SetInt("ConfigUsed", 1);
        PlayerPrefs.Save();
    }

    static string AbilityObtrudeKey(EAbility ability)
    {
        return PREFS_ABILITY_OBTRUDE + ability;
    }

    internal static int AbilityHelpObtrudeCount(EAbility eAbility)
    {
        return PlayerPrefs.GetInt(AbilityObtrudeKey(eAbility), 0);
    }

    /// <summary>
    /// Decreases by one but not below 0; an unset count stays 0 and is then written.
    /// </summary>
    internal static void AbilityHelpObtrudeCountDecrease(EAbility eAbility)
    {
        int v = AbilityHelpObtrudeCount(eAbility);
        if (v > 0)
        {
            v--;
        }
        SetAbilityObtrudeCount(eAbility, v);
    }

    internal static void SetAbilityObtrudeCount(EAbility eAbility, int count)
    {
        PlayerPrefs.SetInt(AbilityObtrudeKey(eAbility), count);
    }

    /// <summary>
    /// A mini game counts as played when its best score for result type 0 is above the default of
    /// 1.
    /// </summary>
    internal static bool IsMiniGamePlayed(int currentTier)
    {
        return GetBestScoreForMiniGame(currentTier) > 1;
    }
}
