/*
 * Stores a transform's local position and scale when Init is called, along with an aspect value
 * that defaults to 1.5.
 */
using UnityEngine;

internal class AspectPositionCacher : MonoBehaviour {
	public Vector3 defaultPosition;
	public Vector3 defaultScale;
	public float defaultAspect = 1.5f;

	
	public AspectPositionCacher () {}

	public void Init () {
		defaultPosition = transform.localPosition;
		defaultScale = transform.localScale;
	}
	
	
}
