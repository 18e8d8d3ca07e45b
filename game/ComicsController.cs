/*
 * Plays comic sequences inside the book scene. One instance, set in Awake, holds the book, its
 * camera and the spreads setup. Static entry points map a tier or comic to a book section and
 * start a coroutine unless one is already running. The coroutine mutes message buttons, flips
 * through the section's pages and moves the camera over four panels per page with timed waits.
 * Afterwards it flips to the next section, marks the comic as played and re-enables the buttons;
 * clicks or Escape advance panels, and on a replay they skip the rest.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Object = UnityEngine.Object;

public class ComicsController : MonoBehaviour
{
	private static ComicsController instance;

	private BookSpreadsSetup setup;

	private BookMesh book;

	private BookCamera camera;

	private bool skipRequested;
	private bool isActive;



    /// <summary>
    /// Reads false when no controller exists, and the setter does nothing then.
    /// </summary>
    public static bool IsActive
    {
        get
        {
            if (instance == null)
                return false;
            return instance.isActive;
        }
        private set
        {
            if (instance == null)
                return;
            instance.isActive = value;
        }
    }


	private void Awake()
	{
		// The camera is used right after the lookup, so a BookCamera must exist in the scene.
		instance = this;
		setup = FindObjectOfType<BookSpreadsSetup>();
		book = FindObjectOfType<BookMesh>();
		camera = FindObjectOfType<BookCamera>();

        camera.ToMenu(false);
	}

	public static void ShowIntro()
	{
		if (InstanceIsNull())
			return;
		Show(EComics.Start);
	}

	public static void ShowFinale()
	{
		if (InstanceIsNull())
			return;
		Show(EComics.Finish);
	}

	private static void Show(EBookSection section, EComics comic)
	{
		// Only one comic runs at a time; a second request is logged and dropped.
		if (IsActive)
		{
			Debug.LogWarning("Comic show already active");
			return;
		}
		Debug.Log("Started comic " + comic);
		instance.StartCoroutine(instance.StartCameraAnimationCoroutine(section, comic));
	}

	public static void ShowTier(int tier)
	{
		if (InstanceIsNull())
			return;

		// Tiers 0 to 3 map to comics, and any other tier shows nothing.
		switch (tier)
		{
			case 0:
				Show(EComics.Yard);
				break;
			case 1:
				Show(EComics.Park);
				break;
			case 2:
				Show(EComics.Roof);
				break;
			case 3:
				Show(EComics.Beach);
				break;
		}
	}

	public static void Show(EComics comic)
	{
		Debug.LogWarning("Show comic " + comic);
		if (InstanceIsNull())
			return;
		switch (comic)
		{
			case EComics.Start:
				Show(EBookSection.ComicsIntro, comic);
				break;
			case EComics.Yard:
				Show(EBookSection.ComicsYard, comic);
				break;
			case EComics.Park:
				Show(EBookSection.ComicsPark, comic);
				break;
			case EComics.Roof:
				Show(EBookSection.ComicsRoof, comic);
				break;
			case EComics.Beach:
				Show(EBookSection.ComicsBeach, comic);
				break;
			case EComics.Finish:
				Show(EBookSection.ComicsFinale, comic);
				break;
		}
	}

	private IEnumerator StartCameraAnimationCoroutine(EBookSection section, EComics comic)
	{
		IsActive = true;
		// Message buttons are muted for the whole sequence and re-enabled at the end, including
		// after a skip.
		ButtonMessage.Enable(false);
		var pages = BookSectionManager.GetIndexes(section);

		var count = pages.Count;
		Debug.Log("Comic " + comic + " pages count " + count);
		for (var i = 0; i < count; i++)
		{
			var page = pages[i];
			// A skip breaks out of the page loop but still runs the cleanup below, so the book
			// moves to the next section and the comic is marked as played.
			if (skipRequested)
				break;
			yield return StartCoroutine(ShowComicPage(page, comic));

			if (skipRequested)
				break;
			// The camera returns to the menu view between pages; after the last page, the call
			// below does it.
			if (i < count - 1)
			    instance.camera.ToMenu(false);
		}

		instance.camera.ToMenu(false);
		BookSectionManager.FlipToSection(BookSectionManager.NextSection(section), instance.book);
		Persistence.SetComicsPlayed(comic, true);
		IsActive = false;
		skipRequested = false;
		ButtonMessage.Enable(true);
	}

	private IEnumerator ShowComicPage(int page, EComics comic)
	{
		instance.book.FlipTo(page);
		// Waits for the flip to finish before the camera moves, and checks for a skip each frame.
		while (!instance.book.IsFinished())
		{
			if (skipRequested)
				yield break;
			yield return new WaitForEndOfFrame();
		}
		var showTimeout = instance.camera.timeoutComicShow;
		var camTimeout = instance.camera.timeout;

		if (skipRequested)
			yield break;
		// Each of the four panels follows the same pattern: move the camera to panel n, wait out
		// the camera timeout, then hold for the show timeout, with a skip check between steps.
		instance.camera.ToComix(false, 0);
		yield return StartCoroutine(WaitForSecondsOrSkipIfRequested(camTimeout, comic));

		if (skipRequested)
			yield break;
		yield return StartCoroutine(WaitForSecondsOrSkipOnClick(showTimeout, comic));

		if (skipRequested)
			yield break;
		instance.camera.ToComix(false, 1);
		yield return StartCoroutine(WaitForSecondsOrSkipIfRequested(camTimeout, comic));

		if (skipRequested)
			yield break;
		yield return StartCoroutine(WaitForSecondsOrSkipOnClick(showTimeout, comic));

		if (skipRequested)
			yield break;
		instance.camera.ToComix(false, 2);
		yield return StartCoroutine(WaitForSecondsOrSkipIfRequested(camTimeout, comic));

		if (skipRequested)
			yield break;
		yield return StartCoroutine(WaitForSecondsOrSkipOnClick(showTimeout, comic));

		if (skipRequested)
			yield break;
		instance.camera.ToComix(false, 3);
		yield return StartCoroutine(WaitForSecondsOrSkipIfRequested(camTimeout, comic));

		if (skipRequested)
			yield break;
		yield return StartCoroutine(WaitForSecondsOrSkipOnClick(showTimeout, comic));
	}

	private IEnumerator WaitForSecondsOrSkipIfRequested(float seconds, EComics comic)
	{
		// Uses real time, so pausing or the time scale does not stretch the wait. Input here
		// matters only on a replay, where it requests a skip; a first viewing cannot cut a camera
		// move short.
		var wantedTime = Time.realtimeSinceStartup + seconds;
		while (Time.realtimeSinceStartup < wantedTime)
		{
			if (Persistence.IsComicsPlayed(comic))
			{
				if (Input.GetMouseButton(0) | Input.GetKey(KeyCode.Escape))
				{
					skipRequested = true;
					yield break;
				}
			}
			yield return new WaitForEndOfFrame();
		}
	}

	private IEnumerator WaitForSecondsOrSkipOnClick(float seconds, EComics comic)
	{
		var wantedTime = Time.realtimeSinceStartup + seconds;
		while (Time.realtimeSinceStartup < wantedTime)
		{
			// Any click or Escape ends this hold early and moves on to the next panel; only on a
			// replay does it also skip the rest. The mouse is checked as held, not newly pressed,
			// so a held button ends each later hold as soon as it starts.
			if (Input.GetMouseButton(0) | Input.GetKey(KeyCode.Escape))
			{
				if (Persistence.IsComicsPlayed(comic))
					skipRequested = true;
				yield break;
			}
			yield return new WaitForEndOfFrame();
		}
	}

	private static bool InstanceIsNull()
	{
		// Returns true silently when there is no controller, and with a warning when the
		// controller lacks the setup, the book or the camera.
		if (instance == null)
		{
			return true;
		}
		if (instance.setup == null)
		{
			Debug.LogWarning("ComicsController (instance.setup == null)");
			return true;
		}
		if (instance.book == null)
		{
			Debug.LogWarning("ComicsController (instance.book == null)");
			return true;
		}
		if (instance.camera == null)
		{
			Debug.LogWarning("ComicsController (instance.camera == null)");
			return true;
		}
		return false;
	}

    internal static bool Exists()
    {
        // Checks only that a controller exists, not that its references were found.
        return instance != null;
    }
}

[Serializable]
public class ComicsModel
{
	public int picturesCount;
	public string[] texturesName;
	public EComics comicsLocation;
}
