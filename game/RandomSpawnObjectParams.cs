/*
 * One spawn candidate: SpawnAt rolls against probability and, on success, creates prefab at the
 * target's position and rotation and returns true.
 */
using System;
using UnityEngine;

[Serializable]
class RandomSpawnObjectParams
{
	[SerializeField]
	GameObject prefab;
	[SerializeField]
	float probability;

	internal bool SpawnAt(Transform target)
	{
		// The roll's range includes 1, so a probability of 1 always spawns.
		var spawn = UnityEngine.Random.Range(0f, 1f) <= probability;
		if (!spawn)
		{
			return false;
		}

		GameObject go = UnityEngine.Object.Instantiate(prefab) as GameObject;
		go.transform.position = target.position;
		go.transform.rotation = target.rotation;

		return true;
	}
}
