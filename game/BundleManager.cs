/*
 * Downloads, caches and loads the per-tier asset bundles. Tier 0 ships with the app and every
 * higher tier is external. ShowDownloadRequest and the PlayerPrefs consent key decide whether to
 * prompt, resume downloading or load. ContinueDownloadingBundlesCoroutine fetches missing tiers
 * one by one into local files and records progress in tierProgress.
 * LoadLocalBundleIfNeededCoroutine then opens a finished file through Unity's cache, checked
 * against a CRC that is fetched from the server and kept in PlayerPrefs. Both coroutines run on
 * SceneManager.Instance, share the static state below, and are guarded by the isDownloading and
 * isLoadingFromCache flags.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

internal class BundleManager
{
	/// <summary>
	/// Having this key at all means the user has answered the prompt, and the value 1 means
	/// download is allowed. The methods below repeat the literal string instead of this constant,
	/// so the two must stay identical.
	/// </summary>
	private const string downloadPrefsKey = "__BundleDownloaderAllowDonwload";

	/// <summary>
	/// Gates only the verbose diagnostics; several Debug.Log calls run whether or not it is set.
	/// </summary>
	private static bool LOG = false;

	/// <summary>
	/// Bundles held in memory, keyed by tier. An entry whose value is null counts as absent and is
	/// removed on the next load attempt.
	/// </summary>
	private static Dictionary<int, AssetBundle> bundleForTier = new Dictionary<int, AssetBundle>();

	/// <summary>
	/// Allows only one load coroutine at a time. Every exit after it is set must clear it again, or
	/// later loads are refused for the rest of the session.
	/// </summary>
	private static bool isLoadingFromCache = false;

	/// <summary>
	/// True while ContinueDownloadingBundlesCoroutine runs, so no second download loop is started.
	/// </summary>
	private static bool isDownloading = false;

	/// <summary>
	/// Download fraction per tier, indexed by tier number, where 1 means the local file is
	/// complete. It lives only in memory and starts at 0.
	/// </summary>
	private static List<float> tierProgress;

	private static string cachedLocalPathForTiers = null;

	static BundleManager()
	{
		// The paid build gets 4 slots and the other build gets 5.
		if (AppConfig.IS_PAID)
		{
			tierProgress = new List<float>(new float[4]);
		}
		else
		{
			tierProgress = new List<float>(new float[5]);
		}
	}

	/// <summary>
	/// A forced request either loads the tier, resumes downloading or shows the consent window; an
	/// unforced one prompts only after enough play. The callback runs at once on every branch
	/// except when a download window is shown, which receives the callback instead.
	/// </summary>
	public static void ShowDownloadRequest(int tier, bool forceRequest, Action onFinishAdditional)
	{
        var log = new System.Text.StringBuilder("ShowDownloadRequest(" + tier + "): ");
		if (forceRequest)
		{
			log.Append("forceRequest ");

			// Checked first so that a running download shows its progress window instead of
			// starting a load.
			if (isDownloading)
			{
				SceneManager.ShowBundleIsDownloadingWindow(tier);
				log.Append("isDownloading => ShowBundleIsDownloadingWindow");

				if (onFinishAdditional != null)
				{
					onFinishAdditional();
				}
			}
			else if (AreAllBundlesDonwloaded() || HasLocalBundle(tier))
			{
				log.Append("but AreAllBundlesDonwloaded ");
				SceneManager.Instance.StartCoroutine(LoadLocalBundleIfNeededCoroutine(tier));

				if (onFinishAdditional != null)
				{
					onFinishAdditional();
				}
			}
			else if (IsDonwloadAllowedByUser())
			{
				log.Append("IsDonwloadAllowedByUser ");

				if (!IsInternetReachable())
				{
					SceneManager.ShowNoInternetWindow(null);
					log.Append(" ! IsInternetReachable");
				}
				else
				{
					ContinueDownloadingBundlesIfNeeded();
					log.Append(" IsInternetReachable => ContinueDownloadingBundlesIfNeeded");
				}

				if (onFinishAdditional != null)
				{
					onFinishAdditional();
				}
			}
			else
			{
				log.Append("! isDownloading !AllowedByUser => ShowDownloadWindow");
				// FirstTierNotDownloaded cannot be -1 here, because this branch is reached only
				// when some tier is missing.
				SceneManager.ShowDownloadWindow(FirstTierNotDownloaded(), false, onFinishAdditional);
			}

		}
		else
		{
			log.Append(" !forceRequest ");
			// The user has already answered, so no window is shown; downloading resumes silently
			// if it was allowed and the device is online.
			if (DownloadWasRequested())
			{
				log.Append("DownloadWasRequested ");

				if (IsInternetReachable() && IsDonwloadAllowedByUser())
				{
					log.Append(" => ContinueDownloadingBundlesIfNeeded ");
					ContinueDownloadingBundlesIfNeeded();
				}

				if (onFinishAdditional != null)
				{
					onFinishAdditional();
				}
			}
			else
			{
				log.Append(" !DownloadWasRequested ");
				// For example, with a threshold of 5 and 4 levels played, no window is shown and
				// the callback runs directly.
				if (PlayedEnough() && IsInternetReachable())
				{
					log.Append("levels to show = " + Profile.levelsCountForFirstDownloadRequest + " => ShowDownloadRequestWindow");
					int tierNotDownloaded = FirstTierNotDownloaded();
					// If FirstTierNotDownloaded returns -1, no window is shown and
					// onFinishAdditional is invoked directly on this path.
					if (tierNotDownloaded != -1)
					{
						SceneManager.ShowDownloadWindow(tierNotDownloaded, false, onFinishAdditional);
					}
					else if (onFinishAdditional != null)
					{
						onFinishAdditional();
					}
				}
				else
				{
					log.Append(" PlayedEnough " + PlayedEnough() + " Internet " + IsInternetReachable());
					if (onFinishAdditional != null)
					{
						onFinishAdditional();
					}
				}
			}

		}

		if (LOG)
			Debug.Log(log.ToString());
	}

	private static bool PlayedEnough()
	{
		return Persistence.CountOfPlayedLevels >= Profile.levelsCountForFirstDownloadRequest;
	}

	private static bool IsInternetReachable()
	{
		return Application.internetReachability != NetworkReachability.NotReachable;
	}

	/// <summary>
	/// A progress value below 1 means the file is incomplete, so the downloading window is shown
	/// instead of a load.
	/// </summary>
	public static void LoadBundleIfNeeded(int tier)
	{
		if (tierProgress[tier] < 1f)
		{
			SceneManager.ShowBundleIsDownloadingWindow(tier);
		}
		else
		{
			SceneManager.Instance.StartCoroutine(LoadLocalBundleIfNeededCoroutine(tier));
		}
	}

	/// <summary>
	/// Only ever raises progress to 1. Tiers not found locally keep their current value.
	/// </summary>
	public static void RefreshBundleProgress()
	{
		for (int i = 0; i < AppConfig.NUM_TIERS; i++)
		{
			if (!TierIsExternal(i))
			{
				tierProgress[i] = 1f;
			}
			else if (HasLocalBundle(i))
			{
				tierProgress[i] = 1f;
			}
			else
			{
			}
		}
	}

	/// <summary>
	/// Reuses an in-memory bundle if there is one. Otherwise it gets the CRC, waits for the cache,
	/// and opens the complete local file through LoadFromCacheOrDownload. On failure it deletes the
	/// file and the cache entry, resets progress and shows the download window.
	/// </summary>
	public static IEnumerator LoadLocalBundleIfNeededCoroutine(int tier)
	{
		string wwwPath;
		if (!TierIsExternal(tier))
		{
			yield break;
		}

		if (isLoadingFromCache)
		{
			Debug.LogWarning("Already loading bundle");
			yield break;
		}

		isLoadingFromCache = true;
		if (bundleForTier.ContainsKey(tier))
		{
			if (bundleForTier[tier] == null)
			{
				Debug.Log("loaded bundle for tier " + tier + " is null");
				bundleForTier.Remove(tier);
			}
			else
			{
				LoadExistingBundleUnloadAllOther(tier);
				isLoadingFromCache = false;
				Debug.Log("Already loaded bundle for tier " + tier);
				yield break;
			}
		}


		bool setLoading = false;
		bool errorDownloading = false;

		bool needCrc = true;
		uint crc = 0;
		// A stored CRC lets the load work offline. When the device is online, the CRC is fetched
		// again anyway and overwrites the stored one.
		if (HasCachedCrcForTier(tier))
		{
			crc = CachedCrcForTier(tier);
			needCrc = false;
		}

		// Online: refetch. Offline with a stored CRC: skip this block. Offline without one: poll
		// every 5 s until online, with isLoadingFromCache held the whole time.
		if (IsInternetReachable() || needCrc)
		{
			while (!IsInternetReachable())
			{
				Debug.LogWarning("Does not have crc for tier " + tier + " and can't download it");
				yield return new WaitForSeconds(5f);
			}


			string crcPath = UrlForTierCrc(tier);
			WWW www = new WWW(crcPath);

			// Polls each frame until the request finishes or reports an error.
			while (!www.isDone && string.IsNullOrEmpty(www.error))
			{
				yield return new WaitForEndOfFrame();
			}

			if (!string.IsNullOrEmpty(www.error))
			{
				Debug.LogWarning("Error loading bundle crc: " + www.error);
				isLoadingFromCache = false;
				yield break;
			}

			Debug.Log("Loaded bundle crc = " + www.text);

			if (!uint.TryParse(www.text, out crc))
			{
				Debug.LogWarning("Error parsing bundle crc: " + www.text);
				isLoadingFromCache = false;
				yield break;
			}

			SetCachedCrcForTier(tier, crc);
		}


		wwwPath = UrlForTier(tier);
		// The cache must be ready before IsVersionCached or LoadFromCacheOrDownload can be used.
		while (!Caching.ready)
		{
			yield return new WaitForEndOfFrame();
		}


		// A tier that is neither fully downloaded nor cached cannot be opened. The user gets
		// either the consent window or the progress window.
		if (tierProgress[tier] < 1f && !BundleIsCached(tier))
		{
			if (LOG)
			{
				Debug.LogWarning("tierprogress < 1 = " + tierProgress[tier] + " BundleIsCached(" + tier + ") = " + BundleIsCached(tier));
			}

			if (!IsDonwloadAllowedByUser())
			{
				SceneManager.ShowDownloadWindow(FirstTierNotDownloaded(), false, null);
				isLoadingFromCache = false;
				yield break;
			}

			SceneManager.ShowBundleIsDownloadingWindow(tier);
			isLoadingFromCache = false;
			yield break;
		}

		// setLoading records that the UI block must be undone afterwards.
		SetLoading(true, tier);
		setLoading = true;


		if (LOG)
		{
			Debug.LogWarning("before LoadFromCacheOrDownload " + CachePath(tier) + " " + Profile.BundleVersion + " " + crc);
		}

		WWW bundlew = WWW.LoadFromCacheOrDownload(CachePath(tier), Profile.BundleVersion, crc);
		if (LOG)
		{
			Debug.LogWarning("after LoadFromCacheOrDownload ");
		}

		while (bundlew != null && !bundlew.isDone && string.IsNullOrEmpty(bundlew.error))
		{
			if (LOG)
			{
				Debug.LogWarning("LoadFromCacheOrDownload waiting " + Time.frameCount);
			}
			yield return new WaitForEndOfFrame();
		}

		if (LOG)
		{
			Debug.LogWarning("LoadFromCacheOrDownload completed " + Time.frameCount);
		}

		// On failure, the bad file, its cache entry and any loaded bundle together with its
		// objects are all discarded.
		if (bundlew == null || !string.IsNullOrEmpty(bundlew.error))
		{
			if (bundlew == null)
			{
				Debug.LogWarning("bundle == null");
			}
			else
			{
				Debug.LogWarning("Error loading bundle " + wwwPath + "\n" + bundlew.error);
			}
			errorDownloading = true;
			string wrongBundlePath = LocalPathForTier(tier);
			if (File.Exists(wrongBundlePath))
			{
				Debug.LogWarning("Deleting wrong bundle ");
				File.Delete(wrongBundlePath);

				tierProgress[tier] = 0f;

				Caching.DeleteFromCache(CachePath(tier));

				if (bundleForTier.ContainsKey(tier))
				{
					if (bundleForTier[tier] != null)
					{
						bundleForTier[tier].Unload(true);
					}
					bundleForTier.Remove(tier);
				}
			}
		}
		else
		{
			AssetBundle loaded = bundlew.assetBundle;
			tierProgress[tier] = 1f;

			// The check at the top removed any null entry or returned early, so the tier had no
			// entry when this coroutine began.
			bundleForTier.Add(tier, loaded);

			Debug.Log("Downloaded successfully bundle " + loaded.name);
		}

		if (setLoading)
		{
			SetLoading(false, tier);
		}

		BookmarkManager.UpdateBundleStatus();
		// Cleared before the retry window is shown, so that a new load can start from it.
		isLoadingFromCache = false;

		// Repeats the reset even when the block above found no file, for example when bundlew was
		// null.
		if (errorDownloading)
		{
			tierProgress[tier] = 0f;
			string localPath = LocalPathForTier(tier);
			if (File.Exists(localPath))
			{
				File.Delete(localPath);
			}

			SceneManager.ShowDownloadWindow(tier, true, null);
		}
	}

	/// <summary>
	/// This URL is also the cache key for IsVersionCached and DeleteFromCache, so every caller must
	/// build it the same way.
	/// </summary>
	private static string CachePath(int tier)
	{
		return "file://" + LocalPathForTier(tier);
	}

	internal static void ContinueDownloadingBundlesIfNeeded()
	{
		if (!isDownloading && IsDonwloadAllowedByUser() && !AreAllBundlesDonwloaded())
		{
			SceneManager.Instance.StartCoroutine(ContinueDownloadingBundlesCoroutine());
		}
	}

	/// <summary>
	/// Tier 0 gives 1, and tiers inside the list give their stored value. Higher indices fall back
	/// to HasLocalBundle.
	/// </summary>
	internal static float ProgressFor(int tier)
	{
		if (!TierIsExternal(tier))
		{
			return 1f;
		}

		if (tier > 0 && tier < tierProgress.Count)
		{
			return tierProgress[tier];
		}
		if (HasLocalBundle(tier))
		{
			return 1f;
		}
		else
		{
			return 0f;
		}
	}

	/// <summary>
	/// Either answer creates the key, so DownloadWasRequested becomes true even after a refusal.
	/// </summary>
	internal static void AllowDownload(bool allow)
	{
		PlayerPrefs.SetInt("__BundleDownloaderAllowDonwload", allow ? 1 : 0);
	}

	internal static bool IsDonwloadAllowedByUser()
	{
		if (!PlayerPrefs.HasKey("__BundleDownloaderAllowDonwload"))
		{
			return false;
		}

		return PlayerPrefs.GetInt("__BundleDownloaderAllowDonwload") == 1;
	}

	internal static bool DownloadWasRequested()
	{
		return PlayerPrefs.HasKey("__BundleDownloaderAllowDonwload");
	}

	internal static bool IsDonwloadDeniedByUser()
	{
		if (!PlayerPrefs.HasKey("__BundleDownloaderAllowDonwload"))
		{
			return false;
		}

		return PlayerPrefs.GetInt("__BundleDownloaderAllowDonwload") == 9;
	}

	/// <summary>
	/// For example, tier 2 gives "_bundle_crc_2".
	/// </summary>
	private static string CrcKey(int tier)
	{
		return "_bundle_crc_" + tier;
	}

	private static void SetCachedCrcForTier(int tier, uint crc)
	{
		PlayerPrefs.SetString(CrcKey(tier), crc.ToString());
	}

	/// <summary>
	/// Returns 0 when the stored text does not parse.
	/// </summary>
	private static uint CachedCrcForTier(int tier)
	{
		string crcStr = PlayerPrefs.GetString(CrcKey(tier));
		uint crc = 0;
		uint.TryParse(crcStr, out crc);
		return crc;
	}

	private static bool HasCachedCrcForTier(int tier)
	{
		return PlayerPrefs.HasKey(CrcKey(tier));
	}

	/// <summary>
	/// Falls back to LoadBundleIfNeeded when the stored bundle is null; otherwise it only logs the
	/// main asset name when LOG is set.
	/// </summary>
	private static void LoadExistingBundleUnloadAllOther(int tier)
	{
		if (bundleForTier[tier] == null)
		{
			LoadBundleIfNeeded(tier);
		}

		if (bundleForTier[tier] != null && bundleForTier[tier].mainAsset != null && LOG)
		{
			Debug.Log("LoadExistingBundleUnloadAllOther(" + tier + ") = " + bundleForTier[tier].mainAsset.name);
		}
	}

	/// <summary>
	/// Shows or hides the loading screen labelled with the tier, the fade, the gesture lock and the
	/// UI blocker together. Progress is set to 0.1 in both directions.
	/// </summary>
	private static void SetLoading(bool isLoading, int tier)
	{
		if (SceneManager.Instance != null)
		{
			SceneManager.Instance.SetLoading(isLoading, Text.Tier(tier));
			SceneManager.Instance.SetLoadingProgress(0.1f);
		}

		BackgroundFade.Show(isLoading);
		MainMenuController.SetActiveGesture(!isLoading);
		UIBlocker.SetState(isLoading);
	}

	public static bool TierIsExternal(int tier)
	{
		return tier > 0;
	}

	private static string UrlForTier(int tier)
	{

		// The name is resolved relative to BUNDLE_URL. Without a trailing slash on the base, its
		// last path segment is replaced rather than extended.
		Uri uri = new Uri(new Uri(AppConfig.BUNDLE_URL), BundleName(tier) + ".assetBundle");
		return uri.AbsoluteUri;
	}

	private static string UrlForTierCrc(int tier)
	{
		Uri uri = new Uri(new Uri(AppConfig.BUNDLE_URL), BundleName(tier) + "_crc.txt");
		return uri.AbsoluteUri;
	}

	/// <summary>
	/// The storage directory is looked up from Java once and then kept for the rest of the session.
	/// An empty result is not kept, so it is looked up again next time. Off Android there is no Java
	/// side: the tiers are kept in the data folder.
	/// </summary>
	public static string LocalPathForTiers()
	{
		if (Application.platform != RuntimePlatform.Android)
		{
			return Application.persistentDataPath;
		}

		if (!string.IsNullOrEmpty(cachedLocalPathForTiers))
		{
			return cachedLocalPathForTiers;
		}

		using (AndroidJavaClass diskUtils =
			new AndroidJavaClass("com.eggpunch2.utils.DiskUtils"))
		{
			cachedLocalPathForTiers = diskUtils.CallStatic<string>("getStorageDir");
			return cachedLocalPathForTiers;
		}
	}

	private static string LocalPathForTier(int tier)
	{
		string localPath = LocalPathForTiers();
		return Path.Combine(localPath, BundleName(tier) + ".assetBundle");
	}

	/// <summary>
	/// The warning is logged just before the lookup, which still uses the out-of-range index.
	/// </summary>
	private static string BundleName(int tier)
	{
		if (tier >= DataScript.Tiers.Count)
		{
			Debug.LogWarning("tier " + tier + " >= " + DataScript.Tiers.Count + " DataScript.Tiers.Count");
		}

		return DataScript.Tiers[tier].bundleName;
	}

	/// <summary>
	/// True for tier 0, for a bundle in memory, for one in Unity's cache, or when this session's
	/// progress reached 1.
	/// </summary>
	internal static bool HasLocalBundle(int tier)
	{
		bool tierIsExternal = TierIsExternal(tier);
		return !tierIsExternal || BundleInMemory(tier) || BundleIsCached(tier) || tierProgress[tier] >= 1f;
	}

	/// <summary>
	/// Tier 0 always counts as in memory.
	/// </summary>
	internal static bool BundleInMemory(int tier)
	{
		bool tierIsExternal = TierIsExternal(tier);
		bool dictIncudeKey = bundleForTier.ContainsKey(tier);
		bool bundleIsNotNull = false;
		if (dictIncudeKey)
		{
			bundleIsNotNull = bundleForTier[tier] != null;
		}

		if (LOG)
		{
			Debug.LogWarning("BundleInMemory( " + tier + ") tierIsExternal = " + tierIsExternal +
				" bundleDictContainsKey = " + dictIncudeKey +" bundleIsNotNull = " + bundleIsNotNull);
		}

		if (!tierIsExternal)
		{
			return true;
		}

		return (dictIncudeKey && bundleIsNotNull);
	}

	private static bool BundleIsCached(int tier)
	{
		bool isVersionCached = Caching.IsVersionCached(CachePath(tier), Profile.BundleVersion);
		if (LOG)
		{
			Debug.LogWarning("Caching.IsVersionCached( " + CachePath(tier) + ", " + Profile.BundleVersion + ") = " + isVersionCached);
		}

		return isVersionCached;
	}

	/// <summary>
	/// Walks the tiers in order and downloads one tier at a time into its local file. A tier is
	/// retried until it succeeds, consent is withdrawn, or the disk is full.
	/// </summary>
	private static IEnumerator ContinueDownloadingBundlesCoroutine()
	{
		isDownloading = true;
		for (int t = 0; t < AppConfig.NUM_TIERS; t++)
		{
			if (!TierIsExternal(t))
			{
				tierProgress[t] = 1f;
			}
			else if (HasLocalBundle(t))
			{
				tierProgress[t] = 1f;
			}
			else
			{
				if (tierProgress[t] >= 1f)
				{
					continue;
				}

				if (!IsDonwloadAllowedByUser())
				{
					continue;
				}

				bool downloadedCorrectly = false;
				do
				{
					float internetWaitSecs = 60f;
					// The offline wait grows 60, 120, 240, 480, 960 s, then stays at 960 because
					// the doubling stops once the wait reaches 600.
					while (!IsInternetReachable())
					{
						yield return new WaitForSeconds(internetWaitSecs);
						if (internetWaitSecs < 600f) // 10 mins
						{
							internetWaitSecs *= 2f;
						}
					}

					Downloader downloader = new Downloader(LocalPathForTier(t), UrlForTier(t), t);
					SceneManager.Instance.StartCoroutine(downloader.DownloadIfHasInternet());

					// Copies the downloader's progress every frame. If consent is withdrawn, it
					// stops the downloader and leaves the loop.
					do
					{
						tierProgress[t] = downloader.Progress;
						if (!IsDonwloadAllowedByUser())
						{
							downloader.Stop();
							break;
						}

						yield return new WaitForEndOfFrame();
					}
					while (downloader.isDownloading);

					if (!IsDonwloadAllowedByUser())
					{
						break;
					}

					if (string.IsNullOrEmpty(downloader.lastError) && downloader.Progress >= 1f)
					{
						tierProgress[t] = 1f;
						downloadedCorrectly = true;
					}
					else
					{
						// A disk-space error ends the whole coroutine and clears isDownloading.
						// Any other error is retried after 10 s.
						if (!string.IsNullOrEmpty(downloader.lastError) && downloader.lastError.StartsWith("Not enough free disk space"))
						{
							SceneManager.ShowNoFreeSpaceWindow();
							isDownloading = false;
							yield break;
						}
						yield return new WaitForSeconds(10f);
					}
				}
				while (!downloadedCorrectly && IsDonwloadAllowedByUser());

				// Withdrawn consent ends the loop for every remaining tier.
				if (!IsDonwloadAllowedByUser())
				{
					break;
				}

				bool unpackBundleAfterDownload = false;
				if (downloadedCorrectly && unpackBundleAfterDownload && tierProgress[t] >= 1f)
				{
					yield return SceneManager.Instance.StartCoroutine(LoadLocalBundleIfNeededCoroutine(t));
					UnloadBundle(t);
				}
			}
		}

		isDownloading = false;
	}

	private static void UnloadBundle(int t)
	{
	}

	internal static bool AreAllBundlesDonwloaded()
	{
		for (int t = 0; t < AppConfig.NUM_TIERS; t++)
		{
			if (!HasLocalBundle(t))
			{
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// Returns -1 when every tier is available locally, and callers check for that value.
	/// </summary>
	internal static int FirstTierNotDownloaded()
	{
		for (int t = 0; t < AppConfig.NUM_TIERS; t++)
		{
			if (!HasLocalBundle(t))
			{
				return t;
			}
		}

		return -1;
	}
}
