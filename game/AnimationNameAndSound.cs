/*
 * A serializable pair of an animation name and its audio clip.
 */
using System;
using UnityEngine;

[Serializable]
class AnimationNameAndSound 
{
	[SerializeField] public string name; 
	[SerializeField] public AudioClip sound; 

	public AnimationNameAndSound(string name, AudioClip sound)
	{
		this.name = name;
		this.sound = sound;
	}
}
