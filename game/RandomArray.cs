/*
 * Serializable list that returns one element per GetValue call, chosen at random, by a forward
 * step that stops at the last element, or by a step that wraps around.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class RandomArray<T> where T : new()
{
	public bool isRandom;
	public bool isClamped;
	private float lastGetTime;
	private int index;
	
	[Range(0, float.MaxValue)]
	public float restartTimeout = 1.0f;
	
	public List<T> objects = new List<T>();
	public T GetValue ()
	{
		// The timeout counts from the last Restart, the only place lastGetTime is set, not from
		// the last call.
		if (Time.time - lastGetTime > restartTimeout) Restart ();
		if (isRandom)
		{
			index = Random.Range (0, objects.Count);
		}
		else
		if (isClamped)
		{
			index = Mathf.Min (index + 1, objects.Count - 1);
		}
		else
		if (objects.Count > 0)
		{
			// The index is incremented before the modulo, so after a restart to 0 the first value
			// returned is element 1.
			index = ++index % objects.Count;
		}
		else index = 0;
		
		if (objects.Count > index) return objects [index];

		return default (T);
	}
	
	private void Restart ()
	{
		if (isRandom)
		{
			index = Random.Range (0, objects.Count);
		}
		else index = 0;
		
		lastGetTime = Time.time;
	}

	/// returns true if list was changed
	public bool DrawEditor (string title, System.Func<T, T> DrawElement)
	{
		bool changed = false;
		return changed;
	}
}
