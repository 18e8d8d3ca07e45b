/*
 * A serializable clip plus the delay, in seconds, before it is played.
 */
using UnityEngine;

[System.Serializable]
public class AudioClipAndDelay 
{
	public AudioClip clip;
	public float delay;
}
