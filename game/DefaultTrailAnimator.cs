/*
 * Reveals the given dots one at a time, one every animationTime seconds. After all of them are
 * visible, the next tick hides them all and starts over, looping until stopped. StartAnimation
 * stops any earlier run before starting a new coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DefaultTrailAnimator : TrailAnimator
{
	public float animationTime = 0.2f;

	private List<BallControlAntDot> objects;

	private int currentDot;

	public override void StartAnimation(List<BallControlAntDot> objectsToAnimate)
	{
		objects = objectsToAnimate;
		StopAnimation();
		StartCoroutine(Animate());
	}

	private IEnumerator Animate()
	{
		while (true)
		{
			yield return new WaitForSeconds(animationTime);
			// Reaching Count hides everything and resets the counter to zero, which leaves one
			// empty tick before the cycle repeats.
			if (currentDot == objects.Count)
			{
				SwitchOff();
			}
			else
			{
				objects[currentDot++].gameObject.SetActive(true);
			}
		}
	}

	private void SwitchOff()
	{
		if (objects == null)
		{
			return;
		}
		foreach (var o in objects)
		{
			o.gameObject.SetActive(false);
		}
        currentDot = 0;
	}

	public override void StopAnimation()
	{
		SwitchOff();
		StopAllCoroutines();
	}
}
