/*
 * Context-menu action that also works in edit mode and poses the object at the first frame of its
 * default clip at the set speed.
 */
using UnityEngine;

[ExecuteInEditMode]
public class TestAnimation : MonoBehaviour {
	[SerializeField] float speed = 1;
	
	[ContextMenu ("Play current")]
	void PlayOpen ()
	{
		PlayCurrentAnimation ();
	}
	
	void PlayCurrentAnimation ()
	{
		AnimationState state = animation [animation.clip.name];
		state.enabled = true;
		state.weight = 1;
		state.time = 0;
		state.speed = speed;
		animation.Sample ();
	}
}
