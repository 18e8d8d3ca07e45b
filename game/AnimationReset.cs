/*
 * Holds the named animation at its first frame, with full weight and zero speed. Two context-menu
 * commands either restart it at normal speed or freeze it at 0.2 seconds.
 */
using UnityEngine;

public class AnimationReset : MonoBehaviour 
{
	public string animationName="forward";
	
	void Start () 
	{
		AnimationState s = animation[animationName];
		s.enabled = true;
		s.weight = 1f;
		s.time = 0;
		s.speed = 0;
	}
	
	[ContextMenu("Play animation")]
	void PlayAnimation()
	{
		AnimationState s = animation[animationName];
		s.time = 0;
		s.speed = 1f;
		animation.Play();
	}
	
	[ContextMenu("Set proper time")]
	void PlayTime()
	{		
		AnimationState s = animation[animationName];
		s.time = 0.2f;
		s.speed = 0;
	}	
}
