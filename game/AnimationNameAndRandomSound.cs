/*
 * Pairs an animation name with a set of clip-and-delay entries. Play takes one entry from GetValue
 * and does nothing when it is null; otherwise it plays that clip once on the given source, after
 * the entry's delay.
 */
using System;
using UnityEngine;

[Serializable]
public class AnimationNameAndRandomSound 
{
	[SerializeField] public string name; 
	[SerializeField] public RandomArrayAudioClipAndDelay sound; 

	[Serializable]
	public class RandomArrayAudioClipAndDelay : RandomArray<AudioClipAndDelay>
	{
		public void Play(AudioSource source)
		{
			var s = GetValue();
			if (s == null) return;
			source.loop = false;
			source.clip = s.clip;
			source.PlayDelayed(s.delay);
		}
	}
}
