/*
 * Makes sure the main Android expansion (OBB) file is present before the game starts. The first
 * instance initializes the downloader and throws when no expansion path is available. If the main
 * file is missing it starts a fetch and polls every half second until the file appears. It then
 * loads the Boot scene asynchronously, falling back to FlippyBook when that load cannot start, and
 * duplicate instances remove only their component.
 */
using System;
using System.Collections;

using UnityEngine;

public class ObbDowloaderManager : MonoBehaviour {


	public static ObbDowloaderManager Instance;

    public bool DebugMainIsReady = true;

    public bool MainObbIsReady
    {
        get
        {
            return
                 !string.IsNullOrEmpty(GooglePlayDownloader.GetMainOBBPath(GooglePlayDownloader.GetExpansionFilePath()));
        }
    }

	void Awake()
	{
		if (Instance != null)
		{
			Destroy(this);
			return;
		}
		Instance = this;
        GooglePlayDownloader.init(AppConfig.GOOGLE_PUBLIC_KEY);
		var path = GooglePlayDownloader.GetExpansionFilePath();
		if (string.IsNullOrEmpty(path))
		{
			throw new Exception("External storage is not available!");
		}
        if (string.IsNullOrEmpty(GooglePlayDownloader.GetMainOBBPath(path)))
        {
            GooglePlayDownloader.FetchOBB();
            StartCoroutine(WaitObbLoading());
            return;
        }
        if (MainObbIsReady)
        {
            OnObbLoaded();
            return;
        }
        StartCoroutine(WaitObbLoading());
	}

    /// <summary>
    /// Waits at least one half-second interval even when the file is already present.
    /// </summary>
    IEnumerator WaitObbLoading()
    {
        do
        {
            yield return new WaitForSeconds(0.5f);
        }
        while (!MainObbIsReady);

        OnObbLoaded();
    }

    private void OnObbLoaded()
    {
        StartCoroutine(LoadLevelAsyncCoroutine("Boot"));
    }

    IEnumerator LoadLevelAsyncCoroutine(string name)
    {
        var op = Application.LoadLevelAsync(name);
        if (op == null)
        {
            op = Application.LoadLevelAsync("FlippyBook");
        }
        while (!op.isDone)
        {
            yield return new WaitForEndOfFrame();
        }
    }

}
