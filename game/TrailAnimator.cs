/*
 * Contract for animating a list of trail dots: StartAnimation takes the dots to animate, and
 * StopAnimation ends the animation.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class TrailAnimator : MonoBehaviour
{
    public abstract void StartAnimation(List<BallControlAntDot> objectsToAnimate);

    public abstract void StopAnimation();
}
