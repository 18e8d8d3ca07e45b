/*
 * Per-skin settings for a shop item: material, extra prefabs, pools of sounds and hit effects, and
 * the rule that keeps the skin locked. IsLocked picks its check by lockType and reads progress
 * from Persistence.
 */
using UnityEngine;

[System.Serializable]
public class ShopSkinData
{
	/// <summary>
	/// These non-generic subclasses give the audio and prefab pools concrete serializable types.
	/// </summary>
	[System.Serializable]
	public class RandomArrayAudioClip : RandomArray <AudioClip>
	{
	}
	
	[System.Serializable]
	public class RandomArrayGameObject : RandomArray <GameObject>
	{
	}

	public Material material;

	public ESkinLockType lockType;

	public int lockTier;

	/// <summary>
	/// Holds a level index for LevelPassed and a minimum achievement value for AchievementUnlocked.
	/// </summary>
	public int lockLevel = 0;
	
	public EAchievement lockAchievement = 0;

	public GameObject additionalPrefab;
	
	public bool birdMeshInDefaultLayer = false;

	public GameObject additionalTopShellPrefab;
	
	public ESkinRotationType rotationType;

	public GameObject arrowPrefab;

	public RandomArrayAudioClip wallHit = new RandomArrayAudioClip ();
	public RandomArrayAudioClip levelStart = new RandomArrayAudioClip ();
	public RandomArrayAudioClip levelFinish = new RandomArrayAudioClip ();
	public RandomArrayAudioClip outOfBounds = new RandomArrayAudioClip ();
	public RandomArrayAudioClip arrowStretch = new RandomArrayAudioClip ();

	public RandomArrayGameObject hitEffect = new RandomArrayGameObject ();
	
	public bool useLightProbes = true;

	public bool IsLocked(string uniqueIdentifier)
	{
		// Unknown lock types fall through to None and count as unlocked. KeyPartsCollected is the
		// only case that uses uniqueIdentifier.
		switch (lockType)
		{
			case ESkinLockType.AchievementUnlocked:
				// With lockLevel 10, an achievement value of 9 stays locked and 10 unlocks.
				return Persistence.AchievementValue(lockAchievement) < lockLevel;
			case ESkinLockType.LevelPassed:
				return !Persistence.IsLevelPlayed(lockTier, lockLevel);
			case ESkinLockType.CollectionCompleted:
				return !Persistence.CollectionComplete(lockTier);
			case ESkinLockType.KeyPartsCollected:
				return !Persistence.KeyPartsAllPicked(uniqueIdentifier);
			default:
			case ESkinLockType.None:
				return false;
		}
	}
	
	/// returns true if changed
	public bool DrawEditor()
	{
		bool changed = false;
		return changed;
	}
}
