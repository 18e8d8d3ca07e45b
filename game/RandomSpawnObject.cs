/*
 * Of all RandomSpawnObject markers that have woken, the first Start picks one marker at random to
 * spawn. It then clears the shared list, so later Starts in the same batch do nothing. Spawn tries
 * the parameter entries in order and stops at the first one that spawns.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

class RandomSpawnObject : MonoBehaviour
{
	[SerializeField]
	RandomSpawnObjectParams[] objects;

	static List<RandomSpawnObject> allObjects = new List<RandomSpawnObject>();

	void Awake()
	{
		allObjects.Add(this);
	}

	void Start()
	{
		if (allObjects.Count == 0)
		{
			return;
		}

		var index = UnityEngine.Random.Range(0, allObjects.Count);
		allObjects[index].Spawn();

		allObjects.Clear();
	}

	void Spawn()
	{
		foreach(var p in objects)
		{
			// With probabilities 0.5 then 1, the second entry spawns whenever the first roll
			// fails.
			if (p.SpawnAt(transform))
			{
				break;
			}
		}
	}

	void OnDrawGizmos()
	{
		var c = Color.yellow;
		c.a = 0.5f;
		Gizmos.color = c;

		var pos = transform.position + Vector3.up * 0.7f;
		Gizmos.DrawSphere(pos, 0.6f);
	}
}
