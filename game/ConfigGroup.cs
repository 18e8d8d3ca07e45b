/*
 * Loads, caches and saves the game's settings group, and fetches the per-item image links used
 * when sharing to Facebook Open Graph. Settings pass as JSON text through ParseConfig into a
 * ConfigGroupSerialized. Parse and Init then write that object to PlayerPrefs under a key built
 * from its name and bundle. The CurrentConfig getter looks first for the cached-key entry, then
 * for a saved entry matching currentConfigName, and finally falls back to the bundled default
 * asset. Open Graph data takes a separate path: LoadFacebookOpenGraphData seeds PlayerPrefs from
 * bundled text, then a coroutine may replace it with a newer remote copy and fills the static
 * lookups read by the Get...ImageUrl helpers.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using LitJson;

using ServerInteraction;

public class ConfigGroup : MonoBehaviour
{
	public	const	string DEFAULT_CONFIG_NAME = "-1";
	public	const	string CACHED_CONFIG_GROUP_KEY = "currentConfigGroup";
	public bool alwaysDefault = false;
	/// <summary>
	/// PlayerPrefs keys for the Open Graph integer version and its raw JSON text; the stored
	/// version decides whether bundled or downloaded content overwrites the stored copy.
	/// </summary>
	static string openGraphVersionKey = "opengraph_version";
	static string openGraphContentKey = "opengraph_content";
	/// <summary>
	/// These lookups stay null until DownloadAndReadOpenGraphConfig parses stored content, and the
	/// getters below return the default image URL while they are null.
	/// </summary>
	public static Dictionary<string, string> imageUrlForCloudLocation = null;
	public static Dictionary<string, string> imageUrlForCollection = null;
	public static Dictionary<string, string> imageUrlForMiniGame = null;
	public static Dictionary<string, string> imageUrlForLevelTier = null;
	public static Dictionary<string, string> imageUrlForSkin = null;
	/// <summary>
	/// Holds PlayerPrefs keys built by GetSavedKey, not bare config names, and SaveToPlayerPrefs
	/// adds each key once.
	/// </summary>
	public List<string> loadedConfigNames = new List<string>();

	/// <summary>
	/// Holds the result that the CurrentConfig getter resolved; null means nothing has been
	/// resolved yet.
	/// </summary>
	ConfigGroupSerialized currentConfig;

	/// <summary>
	/// Used to find a saved named entry when no cached-key entry exists; it is set in the inspector
	/// or by Init with setCurrent.
	/// </summary>
	[SerializeField] string currentConfigName;
	public	ConfigGroupSerialized CurrentConfig
	{
		get {
			// Resolution runs once, so later reads return the stored object even after PlayerPrefs
			// changes.
			if(currentConfig==null)
			{
				if(ExistSavedConfig())
				{
					currentConfig = LoadConfigFromPlayerPrefs();
				}
				else 
				{
					currentConfig = LoadConfig(currentConfigName);
				}
			}
			return currentConfig;
		}
	}

	#region Unity lifecycle
	/// <summary>
	/// DontDestroyOnLoad keeps this component, and the config it holds, alive across scene loads.
	/// </summary>
	void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}
	#endregion Unity lifecycle

	/// <summary>
	/// Empty or invalid text yields null and saves nothing; a valid config is also written to
	/// PlayerPrefs through Init.
	/// </summary>
	public ConfigGroupSerialized Parse(string configSerialized, bool setCurrent = false)
	{
		ConfigGroupSerialized config = ParseConfig(configSerialized);
		if(config!=null)
		{
			Init(config, setCurrent);
		}

		return config;
	}

	/// <summary>
	/// With setCurrent, only currentConfigName changes, so a CurrentConfig that was already
	/// resolved is not replaced.
	/// </summary>
	public void Init(ConfigGroupSerialized config, bool setCurrent = false)
	{
		SaveToPlayerPrefs(config);

		if(setCurrent)
		{
			currentConfigName = config.configName;
			Debug.Log("SET CURRENT CONFIG NAME = "+currentConfigName);
		}
	}


	/// <summary>
	/// Writes to the cached key, which the CurrentConfig getter and AutoLoadConfig check before any
	/// named entry.
	/// </summary>
	public void SaveConfig(ConfigGroupSerialized config)
	{
		string configSerialized = JsonMapper.ToJson(config);

		PlayerPrefs.SetString(GetCachedKey(), configSerialized);
	}

	public void UseConfig()
	{
		Persistence.CurrentConfigUsed (true);
	}

	/// <summary>
	/// When no cached-key entry exists, the bundled default is parsed, saved under its name key and
	/// made current by name.
	/// </summary>
	public void AutoLoadConfig()
	{
		if(ExistSavedConfig())
		{
			Debug.Log("load config from prefs: "+PlayerPrefs.GetString(GetCachedKey(), string.Empty));
			currentConfig = LoadConfigFromPlayerPrefs();
		}
		else 
		{
			Debug.Log("load default config!");
			LoadDefault();
		}
	}
		
	/// <summary>
	/// The separator is added only when missing, then the bundle version and edition follow; for
	/// example, "cdn" or "cdn/" with version 2.1 in a paid build both give "cdn/2.1/full/".
	/// </summary>
	static string CreateOpenGraphBaseUrl(string url)
	{
		return url + (url.Length>0 && url[url.Length-1]=='/' ? string.Empty : "/") + NSMainBundleBinding.getBundleVersion() + "/" + (AppConfig.IS_PAID ? "full/" : "lite/");
	}

	IEnumerator DownloadAndReadOpenGraphConfig(string url)
	{
		string versionUrl = CreateOpenGraphBaseUrl(url) + "OpenGraph_Version.txt";
		string contentUrl = CreateOpenGraphBaseUrl(url) + "OpenGraph_Config.json";
		WWW www_version = new WWW (versionUrl);
		yield return www_version;

		int remote_version = 0;
		if (www_version.error != null) {
			Debug.LogWarning ("Cannot download opengrapf config version file: " + versionUrl);
		} else {
			// A failed parse leaves remote_version at 0, and GetInt returns 0 for a missing key,
			// so only a positive version newer than the stored one starts the content download.
			int.TryParse (www_version.text, out remote_version);
			if (remote_version > PlayerPrefs.GetInt (openGraphVersionKey)) {
				WWW www_content = new WWW (contentUrl);
				yield return www_content;
				if (www_content.error != null) {
					Debug.LogWarning ("Cannot download opengrapf config file from: " + contentUrl);
				} else {
					Debug.Log ("Getting open graph config file from: " + contentUrl);
					// Version and content are stored together only after the content arrives, so a
					// failed content download leaves the earlier pair intact.
					PlayerPrefs.SetInt (openGraphVersionKey, remote_version);
					PlayerPrefs.SetString (openGraphContentKey, www_content.text);
				}
			}
		}
			
		// This runs whatever the network result, so the bundled copy written by
		// LoadFacebookOpenGraphData is still parsed when downloads fail or are not newer.
		Hashtable ht = MiniJSON.jsonDecode(PlayerPrefs.GetString(openGraphContentKey)) as Hashtable;
		if(ht != null)
		{
			imageUrlForCloudLocation = HashtableToDictionary(ht["ImageUrlCloudLocation"] as Hashtable);
			imageUrlForCollection = HashtableToDictionary(ht["ImageUrlCollection"] as Hashtable);
			imageUrlForMiniGame = HashtableToDictionary(ht["ImageUrlMiniGame"] as Hashtable);
			imageUrlForLevelTier = HashtableToDictionary(ht["ImageUrlLevelTier"] as Hashtable);
			imageUrlForSkin = HashtableToDictionary(ht["ImageUrlSkin"] as Hashtable);
		}
	}

	public void LoadFacebookOpenGraphData(string url)
	{
		// Paid builds read the _Full assets and other builds the _Lite ones, matching the full/ or
		// lite/ remote path.
		string versionFile = "FacebookOpenGraph/Version" + (AppConfig.IS_PAID ? "_Full" : "_Lite");
		string contentFile = "FacebookOpenGraph/Config" + (AppConfig.IS_PAID ? "_Full" : "_Lite");
		TextAsset txtVersion = Resources.Load< TextAsset >(versionFile);
		int version = 0;
		int.TryParse (txtVersion.text, out version);
		int resourceVersion = PlayerPrefs.GetInt (openGraphVersionKey);
		// Bundled content replaces the stored copy when its version is equal or higher; for
		// example, bundled 3 overwrites stored 2, but a stored 4 from an earlier download is kept.
		if(version >= resourceVersion)
		{
			TextAsset txtConfig = Resources.Load< TextAsset >(contentFile);
			PlayerPrefs.SetInt (openGraphVersionKey, version);
			PlayerPrefs.SetString(openGraphContentKey, txtConfig.text);
		}
		
		// The coroutine starts after seeding, so it compares the remote version against the value
		// just written.
		StartCoroutine(DownloadAndReadOpenGraphConfig(url));
	}

	/// <summary>
	/// Each value is cast to string, so the JSON maps are expected to hold string values.
	/// </summary>
	Dictionary<string, string> HashtableToDictionary(Hashtable hashTable)
	{
		Dictionary<string, string> dict = new Dictionary<string, string>();
		foreach(string key in hashTable.Keys)
		{
			dict.Add(key, (string)hashTable[key]);
		}
			
		return dict;
	}

	/// <summary>
	/// A saved named entry goes through Parse and is saved again; otherwise the bundled default is
	/// returned without being saved or made current.
	/// </summary>
	ConfigGroupSerialized LoadConfig(string currentGroup, bool setCurrent = false)
	{
		Debug.Log("Load group : "+currentGroup);
		string key = GetSavedKey(currentGroup, AppConfig.GET_BUNDLE_ID);
		Debug.Log("KEY = "+key);
		if(PlayerPrefs.HasKey(key))
		{
			return Parse(PlayerPrefs.GetString(key), setCurrent);
		}
		else 
		{
			return ParseConfig(LoadConfigStringFromResources());
		}
	}

	/// <summary>
	/// Falls back to the bundled default when the cached entry is missing, empty or not valid JSON.
	/// </summary>
	ConfigGroupSerialized LoadConfigFromPlayerPrefs()
	{
		string configSerialized = PlayerPrefs.GetString(GetCachedKey(), string.Empty);
		ConfigGroupSerialized config = ParseConfig(configSerialized);
		if(config == null)
		{
			configSerialized = LoadConfigStringFromResources();
			config = ParseConfig(configSerialized);
		}
		return config;
	}

	static string LoadConfigStringFromResources()
	{
		// For example, bundle id "b" loads the text asset at Configs/b/-1.
		return Resources.Load<TextAsset>( string.Format("Configs/{0}/{1}", AppConfig.GET_BUNDLE_ID, DEFAULT_CONFIG_NAME) ).text;
	}

	/// <summary>
	/// Exceptions from JsonMapper are caught and logged here, so callers only ever see null for bad
	/// input.
	/// </summary>
	ConfigGroupSerialized ParseConfig(string json)
	{
		if (string.IsNullOrEmpty(json))
			return null;
		
		try
		{
			ConfigGroupSerialized config = JsonMapper.ToObject<ConfigGroupSerialized>(json);
			return config;
		}
		catch(Exception e)
		{
			Debug.LogWarning("Json is not valid: " + e.ToString() + "\n\n" + e.StackTrace + "\n\n");
		}
		return null;
	}

	void LoadDefault()
	{
		string configSerialized = LoadConfigStringFromResources();
		Parse(configSerialized, true);
	}

	public bool ExistSavedConfig()
	{
		return PlayerPrefs.HasKey(GetCachedKey());
	}


	public void SaveToPlayerPrefs(ConfigGroupSerialized config)
	{
		// The key uses the config's own targetPackage rather than the running bundle id;
		// PlayerPrefs.Save then writes the prefs to storage right away.
		string key = GetSavedKey(config.configName, config.targetPackage);

		if(!loadedConfigNames.Contains(key))
		{
			loadedConfigNames.Add(key);
		}

		PlayerPrefs.SetString(key, config.Serialize());
		PlayerPrefs.Save();
	}

	public ConfigGroupSerialized LoadByKey(string key, bool setCurrent = false)
	{
		return Parse(PlayerPrefs.GetString(key), setCurrent);
	}

	public static string GetCachedKey()
	{
		// For example, bundle id "b" gives CachedConfigKeycurrentConfigGroup_b.
		return string.Format("CachedConfigKey{0}_{1}", CACHED_CONFIG_GROUP_KEY, AppConfig.GET_BUNDLE_ID);
	}

	public static string GetSavedKey(string name, string bundle)
	{
		// For example, name "-1" and bundle "b" give Config_-1_b.
		return string.Format("Config_{0}_{1}", name, bundle);
	}
	
	/// <summary>
	/// Only tierIndex forms the key, so tier 3 looks up "3" for any levelIndex. This getter and the
	/// four below return the default URL when the lookup is null or lacks the key.
	/// </summary>
	public static string GetLevelImageUrl(int tierIndex, int levelIndex)
	{
		string levelKey = "" + tierIndex;
		return imageUrlForLevelTier != null && imageUrlForLevelTier.ContainsKey (levelKey) ? imageUrlForLevelTier [levelKey] : AppConfig.FACEBOOK_OPEN_GRAPH_DEFAULT_IMAGE_URL;
	}
	
	public static string GetSkinImageUrl(string skinId)
	{
		string levelKey = "" + skinId;
		return imageUrlForSkin != null && imageUrlForSkin.ContainsKey (levelKey) ? imageUrlForSkin [levelKey] : AppConfig.FACEBOOK_OPEN_GRAPH_DEFAULT_IMAGE_URL;
	}
	
	public static string GetCollectionImageUrl(int collectionId)
	{
		string levelKey = "" + collectionId;
		return imageUrlForCollection != null && imageUrlForCollection.ContainsKey (levelKey) ? imageUrlForCollection [levelKey] : AppConfig.FACEBOOK_OPEN_GRAPH_DEFAULT_IMAGE_URL;
	}
	
	public static string GetMiniGameImageUrl(int miniGameId)
	{
		string levelKey = "" + miniGameId;
		return imageUrlForMiniGame != null && imageUrlForMiniGame.ContainsKey (levelKey) ? imageUrlForMiniGame [levelKey] : AppConfig.FACEBOOK_OPEN_GRAPH_DEFAULT_IMAGE_URL;
	}
	
	public static string GetCloudLocationImageUrl(int locationId)
	{
		string levelKey = "" + locationId;
		return imageUrlForCloudLocation != null && imageUrlForCloudLocation.ContainsKey (levelKey) ? imageUrlForCloudLocation [levelKey] : AppConfig.FACEBOOK_OPEN_GRAPH_DEFAULT_IMAGE_URL;
	}

	/// <summary>
	/// Field initializers give the values of a new instance; Serialize and ParseConfig convert it
	/// to and from JSON with LitJson.
	/// </summary>
	[Serializable]
	public class ConfigGroupSerialized
	{
		public string configName = null;
		public string configVersion = null;
		public string targetPackage = AppConfig.GET_BUNDLE_ID;
		public int levelsCountForFirstDownloadRequest = 6;
		public int startMoney = 0;
		public List<int> locationLockStars = new List<int>(){0, 30, 60, 100};
		public Dictionary<string, int> inAppMoney = new Dictionary<string, int>();
		public Dictionary<string, List<CostPerAmount>> abilityPrices = new Dictionary<string, List<CostPerAmount>>();
		public List<SkinLockDesc> skinPrices = new List<SkinLockDesc>();
		public List<int> collectionsReward = new List<int>(){10, 100, 1000, 10000};
		public int miniGamePrice = 400;
		public int superFeatherPoints = 500;
		public List<int> autoCompletionPrice = new List<int>();
		public List<string> unlockLocationInAppID = new List<string>(new string[]{
			"tier16", "tier17", "tier18"
		});

		public List<TierFullDescription> rewardForLevel = new List<TierFullDescription> ();

		public string openGraphUrl = string.Empty;

		public List<DailyBonusReward> dailyBonusReward = new List<DailyBonusReward> ();

		public ConfigGroupSerialized()
		{

		}

		public string Serialize()
		{
			return JsonMapper.ToJson(this);
		}

		/// <summary>
		/// Pairs are sorted by ascending coin amount and the index is clamped to the top; for
		/// example, {"a":100,"b":50} gives "b" for index 0 and "a" for index 7.
		/// </summary>
		public string InappMoneyFromIndex(int index)
		{
			List<KeyValuePair<string, int>> sorted = new List<KeyValuePair<string, int>> ();
			foreach (var pair in inAppMoney) {
				sorted.Add (pair);
			}
			sorted.Sort (ByCoinsCount);

			return sorted[Mathf.Clamp(index, 0, sorted.Count-1)].Key;
		}

		static int ByCoinsCount(KeyValuePair<string, int> first, KeyValuePair<string, int> second)
		{
			return first.Value.CompareTo (second.Value);
		}
	}

	[Serializable]
	public class SkinLockDesc
	{
		public string id;
		public int price;
		public ESkinLockType locktype;
		public EAchievement lockAchievement;
		public int lockAchievementLevel;
		public int lockTier;
		public int lockLevel;

		/// <summary>
		/// uniqueIdentifier is only consulted for key-part locks; None and any unlisted lock type
		/// count as unlocked.
		/// </summary>
		public bool IsLocked(string uniqueIdentifier)
		{
			switch (locktype)
			{
			case ESkinLockType.AchievementUnlocked:
				return Persistence.AchievementValue (lockAchievement) <= lockLevel;
			case ESkinLockType.LevelPassed:
				// lockTier and lockLevel are 1-based here and shifted to 0-based for Persistence,
				// so tier 2 level 5 checks (1, 4).
				return !Persistence.IsLevelPlayed (lockTier-1, lockLevel-1);
			case ESkinLockType.CollectionCompleted:
				return !Persistence.CollectionComplete (lockTier-1);
			case ESkinLockType.KeyPartsCollected:
				return !Persistence.KeyPartsAllPicked (uniqueIdentifier);
			case ESkinLockType.None:
			default:
				return false;
			}
		}
	}

	[Serializable]
	public class DailyBonusReward
	{
		public int coins;

		/// <summary>
		/// Builds a reward holding only the given coin amount.
		/// </summary>
		public static DailyBonusReward Create(int coinReward)
		{
			return new DailyBonusReward () {
				coins = coinReward
			};
		}
	}

}
