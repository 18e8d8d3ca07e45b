/*
 * Hides animatedObject until an action arrives, then shows it and plays its animation; Update
 * hides it again once playback has stopped.
 */
using UnityEngine;

public class AnimationAction : MonoBehaviour 
{
	public GameObject animatedObject;

	void Start() 
	{
		animatedObject.gameObject.SetActive(false);
	}
	
	void OnAction(ActionType a) 
	{
		animatedObject.gameObject.SetActive(true);
		animatedObject.animation.Play();
	}
	
	void Update () 
	{
		if(!animatedObject.animation.isPlaying)
			animatedObject.gameObject.SetActive(false);
	}
}
