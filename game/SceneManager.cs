using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Persistent manager of the scenes: which level is being played, loading levels, the main menu (the
/// book), minigames and the ability tutorial reels, the loading bar while a scene or a tier loads, and
/// the modal windows about downloadable tiers and minigames.
/// </summary>
public class SceneManager : MonoBehaviour
{
	public static SceneManager Instance { get; private set; }

	/// <summary>
	/// Whether a finished level flies back into the book on its own picture; the book turns it off
	/// when it has no spread for the game.
	/// </summary>
	public bool enableFlyinEffectInBook = true;

	[SerializeField] private string mainMenuScene = "FlippyBook";
	/// <summary>
	/// The reel of an ability is the scene of this name followed by the ability, e.g. "AbilityTutorialThrust".
	/// </summary>
	[SerializeField] private string abilityTutorialScenePrefix = "AbilityTutorial";

	[SerializeField] private GameObject loadingScreen;
	[SerializeField] private ProgressQuadController loadingBar;
	/// <summary>
	/// The page that covers a level started from the book until it is ready.
	/// </summary>
	[SerializeField] private BookLevelLoader bookLevelLoaderPrefab;

	[SerializeField] private WindowBase windowPrefab;
	[SerializeField] private MessageWindowSetupable messageWindowPrefab;

	/// <summary>
	/// The level being played, or null outside levels.
	/// </summary>
	public DataScript.LevelInfo CurrentScene { get; private set; }

	/// <summary>
	/// The name of the scene the engine has loaded.
	/// </summary>
	public string CurrentLevelName { get { return Application.loadedLevelName; } }

	/// <summary>
	/// True while a scene or a tier's bundle loads (the loading bar is up).
	/// </summary>
	public bool IsLoadingScene { get; private set; }

	void Awake()
	{
		if (Instance != null)
		{
			Destroy(this);
			return;
		}
		Instance = this;
		DontDestroyOnLoad(gameObject);
	}

	void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	public void GotoLevel(int tier, int level)
	{
		DataScript.LevelInfo info = DataScript.GetLevelInfo(tier, level);
		if (bookLevelLoaderPrefab != null && Application.loadedLevelName == mainMenuScene)
		{
			Instantiate(bookLevelLoaderPrefab);
		}
		CurrentScene = info;
		Statistics.Analytics.StartLevel(tier, level);
		StartCoroutine(LoadLevelCoroutine(tier, info.assetName, Text.Level(tier, level).text));
	}

	/// <summary>
	/// A level of a downloadable tier lives in that tier's pack, so the pack is loaded first; without
	/// it (no consent, still downloading, a failed load) the level is not loaded.
	/// </summary>
	IEnumerator LoadLevelCoroutine(int tier, string scene, string title)
	{
		if (BundleManager.TierIsExternal(tier))
		{
			yield return StartCoroutine(BundleManager.LoadLocalBundleIfNeededCoroutine(tier));
			if (!BundleManager.BundleInMemory(tier))
			{
				yield break;
			}
		}
		yield return StartCoroutine(LoadSceneCoroutine(scene, title, true));
	}

	public void LoadMainMenuAsync()
	{
		StartCoroutine(LoadSceneCoroutine(mainMenuScene, Text.Get(EText.MainMenuName), false));
	}

	public void LoadMinigame(int tier)
	{
		DataScript.MiniGameInfo info = DataScript.Tiers[tier].miniGame;
		StartCoroutine(LoadSceneCoroutine(info.assetName, info.title, false));
	}

	/// <summary>
	/// The reel is added to the level being played; the level stays.
	/// </summary>
	public void LoadAbilityTutorialAdditive(EAbility ability)
	{
		Application.LoadLevelAdditive(abilityTutorialScenePrefix + ability);
	}

	IEnumerator LoadSceneCoroutine(string scene, string title, bool isLevel)
	{
		SetLoading(true, title);
		SetLoadingProgress(0f);
		AsyncOperation operation = Application.LoadLevelAsync(scene);
		while (!operation.isDone)
		{
			SetLoadingProgress(operation.progress);
			yield return null;
		}
		SetLoadingProgress(1f);
		if (!isLevel)
		{
			CurrentScene = null;
		}
		SetLoading(false, title);
	}

	public void SetLoading(bool isLoading, string name)
	{
		IsLoadingScene = isLoading;
		loadingScreen.SetActive(isLoading);
		if (isLoading)
		{
			loadingBar.Initialize(name);
		}
	}

	public void SetLoadingProgress(float progress)
	{
		loadingBar.SetProgress(progress);
	}

	public static void SetMenuQuality(bool highQuality)
	{
		QualitySettings.SetQualityLevel(highQuality ? Constants.Quality.MENU_HIGH : Constants.Quality.MENU_LOW);
	}

	#region windows

	/// <summary>
	/// Asks whether to download the tiers that are not on the device, starting with this one; the
	/// answer is kept (BundleManager.AllowDownload) and a yes starts the download. onFinish runs after
	/// either answer.
	/// </summary>
	public static void ShowDownloadWindow(int tier, bool retry, Action onFinish)
	{
		string tierName = Text.Tier(tier);
		ShowWindow(Text.Format(EText.LoadBundleTitle_0, tierName),
			Text.Format(retry ? EText.LoadBundleRetryRequest_0 : EText.LoadBundleRequest_0, tierName),
			Text.Get(EText.TierDownload), Text.Get(EText.Cancel),
			() => {
				BundleManager.AllowDownload(true);
				BundleManager.ContinueDownloadingBundlesIfNeeded();
				if (onFinish != null)
				{
					onFinish();
				}
			},
			() => {
				BundleManager.AllowDownload(false);
				if (onFinish != null)
				{
					onFinish();
				}
			});
	}

	public static void ShowBundleIsDownloadingWindow(int tier)
	{
		ShowWindow(Text.Tier(tier), Text.Get(EText.BundleStillDownloading), Text.Get(EText.Ok), null, null, null);
	}

	public static void ShowNoInternetWindow(Action onClose)
	{
		ShowWindow(Text.Get(EText.DialogNoInternetTitle), Text.Get(EText.DialogNoInternetText), Text.Get(EText.Ok), null, onClose, null);
	}

	public static void ShowNoFreeSpaceWindow()
	{
		ShowWindow(Text.Get(EText.DialogNoFreeSpaceTitle), Text.Get(EText.DialogNoFreeSpaceText), Text.Get(EText.Ok), null, null, null);
	}

	/// <summary>
	/// Tells that the tier's minigame is open: play it, or go to the menu.
	/// </summary>
	public static void ShowMinigameWindow(int tier, Action onPlay, Action onMenu)
	{
		ShowWindow(Text.Get(EText.MinigameUnlockedTitle), Text.Format(EText.MinigameUnlockedText_0, Text.MiniGameName(tier).text),
			Text.Get(EText.MainMenuPlay), Text.Get(EText.PauseToMenu), onPlay, onMenu);
	}

	/// <summary>
	/// A window with one button when there is no cancel caption.
	/// </summary>
	static void ShowWindow(string title, string text, string ok, string cancel, Action onOk, Action onCancel)
	{
		MessageWindowSetupable contents = (MessageWindowSetupable)Instantiate(Instance.messageWindowPrefab);
		WindowBase window = (WindowBase)Instantiate(Instance.windowPrefab);
		contents.SetUp(window, title, text, ok, cancel, onOk, onCancel);
		window.SetUp(contents);
	}

	#endregion
}
