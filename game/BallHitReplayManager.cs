/*
 * Keeps an ordered list of BallHitReplay objects and plays them one after another. Normal replays
 * register through Add into a singleton created on demand and are kept sorted by index.
 * StartReplay plays the first one, and each Finished call starts the next; after the last it
 * clears the fade and reports failure unless the game is in Victory. A manager with isForTutorial
 * set instead gathers its child replays in Start and plays them as a reel, telling GameScript when
 * the reel ends.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

class BallHitReplayManager : MonoBehaviour
{
	[SerializeField] bool isForTutorial;

	static BallHitReplayManager instance = null;
	/// <summary>
	/// Creates a new GameObject carrying this component when no instance exists yet.
	/// </summary>
	static void CheckInstance()
	{
		if (instance == null)
			instance = new GameObject("BallHitReplayManager", new Type[] {typeof(BallHitReplayManager)}).GetComponent<BallHitReplayManager>();
	}
	
	/// <summary>
	/// Returns without creating the manager when there is no singleton or list.
	/// </summary>
	public static void Remove(BallHitReplay r)
	{	
		if (instance == null)
			return;
		
		if (instance.replays == null)
			return;
		
		instance.replays.Remove(r);
	}
	
	public static void Add(BallHitReplay r)
	{
		CheckInstance();
		
		var replays = instance.replays;
		if (replays == null)
		{
			instance.replays = replays = new List<BallHitReplay>();
			replays.Add(r);
		}
		else
		{
			replays.Add(r);
			// Sorts again on every later add, so StartReplay always starts with the lowest index.
			replays.Sort(BallHitReplay.ByIndex);	
		}
	}
	
	void Start()
	{
		if (isForTutorial)
			InitAndStartTutorialReelReplay();
	}

	static BallHitReplayManager tutorialReelInstance;
	/// <summary>
	/// Serialized, but Add and the tutorial setup fill or replace it at run time.
	/// </summary>
	[SerializeField] List<BallHitReplay> replays;

	/// <summary>
	/// The replay now playing for this manager; OnBallDeath forwards ball deaths to it.
	/// </summary>
	BallHitReplay current = null;

	void InitAndStartTutorialReelReplay()
	{
		tutorialReelInstance = this;
		replays = new List<BallHitReplay>(GetComponentsInChildren<BallHitReplay>());
		
		foreach (var r in replays)
		{
			r.isForTutorial = true;
		}
		
		replays.Sort(BallHitReplay.ByIndex);
		
		replays[0].Replay();
		current = replays[0];
		GameScript.Instance.GameCamera.SetCurrentOrbitPoint(replays[0].transform.position);
		GameScript.Instance.GameCamera.SetRotationForvard(replays[0].CameraRotation(), true);
	}

	public static bool StartReplay()
	{
		CheckInstance();
		var replays = instance.replays;
		if (replays == null)
		{
			Debug.LogWarning("No replays found");
			return false;
		}
		
		if (replays.Count == 0)
		{
			Debug.LogWarning("replays count is 0");
			return false;
		}
		
		replays[0].Replay();
		return true;
	}
	
	public static void Finished(BallHitReplay r)
	{
		if (r.isForTutorial)
		{
			FinishedTutorialReplay(r);
		}
		else
		{
			CheckInstance();
			if (!ReplayNextOrFalse(r, instance.replays))
			{
				GameScript.Instance.GameCamera.SetFadePercent(0);
				
				if (GameScript.Instance.State != GameScript.GameState.Victory)
					GameScript.Instance.PayToWinReplayFailed();
			}
		}
	}

	public static void OnBallDeath() {
		if (tutorialReelInstance != null && tutorialReelInstance.current != null)
			tutorialReelInstance.current.OnBallDeath();
	}
	
	static bool ReplayNextOrFalse(BallHitReplay r, List<BallHitReplay> replays)
	{
		// The tutorial manager or the singleton becomes owner, depending on the replay's flag, and
		// its current is updated.
		var owner = r.isForTutorial ? tutorialReelInstance : instance;
		var i = 0;
		for (; i < replays.Count && replays[i] != r; i++) ;
		// When r is last or not in the list, i is not below Count - 1 and the sequence ends; in a
		// list of 3 with r at position 2 it returns false.
		if (i < replays.Count - 1)
		{
			owner.current = replays[i + 1];
			replays[i + 1].Replay();
			return true;	
		}
		else
		{
			owner.current = null;
			return false;	
		}
	}
	
	static void FinishedTutorialReplay(BallHitReplay r)
	{
		if (tutorialReelInstance == null)
		{
			Debug.LogWarning(" tutorialReelInstance is null");
		}
		if (!ReplayNextOrFalse(r, tutorialReelInstance.replays))
		{
			GameScript.Instance.TutorialReelReplayFinished();
		}
	}
}
