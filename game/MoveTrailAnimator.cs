/*
 * Animates the dots as a window of showDotsAtTime visible dots that slides one step every
 * animationTime seconds, with the leading dot marked as the tip. The window drains off the end and
 * then restarts from the first dot. If this object is inactive when StartAnimation is called, the
 * coroutine is deferred until OnEnable.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MoveTrailAnimator : TrailAnimator
{
	public int showDotsAtTime = 3;
	public float animationTime = 0.2f;

	private List<BallControlAntDot> objects;

	private int startDot;

	private int finishDot;

    private bool toStart;

	public override void StartAnimation(List<BallControlAntDot> objectsToAnimate)
	{
		objects = objectsToAnimate;
	    showDotsAtTime = Mathf.Min(showDotsAtTime, objects.Count);
        SwitchOff();
        InitDotCounters();
	    if (gameObject.activeInHierarchy)
	    {
	        StartCoroutine(Animate());
            toStart = false;
	    }
	    else
	    {
	        toStart = true;
	    }
    }

    void OnEnable()
    {
        if (!toStart)
        {
            return;
        }
        toStart = false;
        StartCoroutine(Animate());
    }

    private void InitDotCounters()
	{
	    startDot = 0;
	    finishDot = showDotsAtTime - 1;
		for (int index = startDot; index <= finishDot; index++)
		{
			objects[index].gameObject.SetActive(true);
		}
        objects[finishDot].IsTip = true;
	}

	private IEnumerator Animate()
	{
		while (true)
		{
		    yield return new WaitForSeconds(animationTime);
			// With 5 dots and a window of 3, dots 0–2 start visible, then 1–3, 2–4, 3–4, 4 and
			// none. Once startDot and finishDot both reach 5, the window resets to 0–2.
			if (startDot == finishDot && finishDot == objects.Count)
			{
				InitDotCounters();
				continue;
			}
            if (finishDot < objects.Count)
            {
                objects[finishDot].IsTip = false;
                if (++finishDot < objects.Count)
                {
                    objects[finishDot].IsTip = true;
                    objects[finishDot].gameObject.SetActive(true);
                }
            }
            objects[startDot].gameObject.SetActive(false);
			startDot++;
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
	}

	public override void StopAnimation()
	{
		SwitchOff();
		StopAllCoroutines();
	}
}
