/*
 * Records the player's shots as BallHitReplay objects under one root object named after the
 * current level. StartShot creates a child replay and fills in its start position, direction,
 * power, power level and the pending magnet level. AbilityUsed stamps the ability and its time
 * since the shot started, and EndShot sets timeout to the length of the shot and appends the
 * replay to replays. At most one shot is pending, in currentShotReplay; ClearCurrentShot discards
 * it, DeleteLastShots drops recorded shots from the end, and Restart destroys them all.
 */
using UnityEngine;
using System.Collections.Generic;

static class BallHitReplayGenerator
{
	static BallHitReplay currentShotReplay = null;
	static float startTime;

	static GameObject replaysRoot;
	
	static List<BallHitReplay> replays = new List<BallHitReplay>();
	
	static int nextMagnetLevel = 0;
	
	static void Init()
	{
		if (replaysRoot == null)
		{
			replaysRoot = new GameObject("_autoplay " + SceneManager.Instance.CurrentLevelName);
		}
	}
	
	public static void SetMagnetLevel(int level)
	{
		nextMagnetLevel = level;
	}
	
	public static void StartShot(float startTime, Vector3 pos, float cameraAngle, Vector3 shotDirection, float shotPower, int powerLevel)
	{
		Init();
		
		// AddComponent runs Awake at once, which registers the new replay with the manager; the
		// next call removes it again.
		currentShotReplay = replaysRoot.CreateChild(name()).AddComponent<BallHitReplay>();
		
		// don't follow shot points
		BallHitReplayManager.Remove(currentShotReplay);
		
		currentShotReplay.transform.position = pos;
		currentShotReplay.cameraRotation = cameraAngle;
		currentShotReplay.cameraRotatesToShot = true;
		// Provisional index; EndShot assigns the name and index again from the list count at that
		// time.
		currentShotReplay.index = index();
		
		currentShotReplay.featherMagnetLevel = nextMagnetLevel;
		
		currentShotReplay.hitDirection = shotDirection;
		currentShotReplay.hitPower = shotPower;
		currentShotReplay.powerShotLevel = powerLevel;
	
		BallHitReplayGenerator.startTime = startTime;
	}
	
	public static void AbilityUsed(Vector3 pos, Vector3 speed, EAbility ability)
	{
		if (currentShotReplay == null)
			return;
		
		currentShotReplay.abilityUsedOnThisShot = ability;
		// Stored relative to the shot start, matching how ReplayCoroutine measures abilityUseTime
		// from the moment it shoots.
		currentShotReplay.abilityUseTime = Time.time - startTime;
	}
	
	static int index()
	{
		// One-based: after two recorded shots the next one gets index 3.
		return replays.Count + 1;
	}
	
	static string name()
	{
		return "shot " + index();
	}
	
	public static void ClearCurrentShot()
	{
		if (currentShotReplay == null)
			return;
		Object.Destroy(currentShotReplay.gameObject);
		currentShotReplay = null;
	}
	
	public static void EndShot(float endTime, float cameraAngle)
	{
		if (currentShotReplay != null)
		{
			currentShotReplay.timeout = endTime - startTime;
			
			currentShotReplay.gameObject.name = name();
			currentShotReplay.index = index();
			replays.Add(currentShotReplay);
			currentShotReplay = null;
		}
	}
	
	internal static void Restart()
	{
		if (replays != null)
		{
			foreach (var replay in replays)
			{
				if (replay != null)
					Object.Destroy(replay.gameObject);
			}
			replays.Clear();
		}	
		ClearCurrentShot();
	}
	
	internal static void DeleteLastShots(int c)
	{
		// Removes up to c shots from the end and stops early when the list is empty; a c of zero
		// or less removes nothing.
		while (c-- > 0 && replays.Count > 0)
		{
			if (replays[replays.Count - 1] != null)
				Object.Destroy (replays[replays.Count - 1].gameObject);
			replays.RemoveAt(replays.Count - 1);
		}
	}
}
