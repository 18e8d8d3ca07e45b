/*
 * Animates three star fill indicators from a single progress value. Init stores the ascending
 * upper bounds (one per star) and the points needed for a full fill. SetStars restarts a
 * one-second lerp from the current progress toward points / pointsForFullFill, and Update maps
 * that progress onto the stars.
 */
using UnityEngine;
/// <summary>
/// Manages showing points on starUI
/// </summary>
class StarstUI : MonoBehaviour {
    [SerializeField]
    protected FillStarUI star1;
    [SerializeField]
    protected FillStarUI star2;
    [SerializeField]
    protected FillStarUI star3;
    protected FillStarUI[] stars;
    protected float targetProgress;
    protected float currentProgress;
    protected bool isAnimation;
    protected float timePassed;
    protected float startProgress;
    protected int receivedStar;
    protected float[] bounds;
    protected float pointsForFullFill;

    protected float animationTime = 1f;
    protected DeltaCalculator deltaCalculator = new DeltaCalculator();

    public virtual void Init(int points, float[] bounds, float pointsForFullFill)
    {
        Init(points, bounds, pointsForFullFill, 0);
    }

    public virtual void Init(int points, float[] bounds, float pointsForFullFill, int baseStar)
    {
        this.bounds = bounds;
        this.pointsForFullFill = pointsForFullFill;
        // Stars below baseStar count as already earned; only the subclass reads receivedStar.
        receivedStar = baseStar;
        SetStars(points);
    }

    protected virtual void Awake()
    {
        stars = new[] { star1, star2, star3 };
    }

    /// <summary>
    /// Starts star fill animation.
    /// </summary>
    /// <param name="points">Points upto which star should by fill.</param>
    public virtual void SetStars(int points)
    {
        startProgress = currentProgress;
        // For example, 150 points with 300 for a full fill gives a target of 0.5.
        targetProgress = points / pointsForFullFill;
        isAnimation = true;
        timePassed = 0;
    }

    /// <summary>
    /// Updates currentProgress with startProgress - targetProgress lerp and perform stars fill.
    /// </summary>
    protected virtual void Update()
    {

        deltaCalculator.Update(Time.timeSinceLevelLoad);

        if (currentProgress != targetProgress && isAnimation)
        {
            timePassed += deltaCalculator.lastDelta;
            // Mathf.Lerp clamps, so after animationTime the progress equals the target and the
            // else branch ends the animation.
            currentProgress = Mathf.Lerp(startProgress, targetProgress, timePassed / animationTime);
            for (var i = 0; i < stars.Length; i++)
            {
                var star = stars[i];
                var upBound = bounds[i];
                if (currentProgress < upBound)
                {
                    var downBound = 0.0f;
                    if (i > 0)
                    {
                        downBound = bounds[i - 1];
                    }
                    // For example, with bounds {0.3, 0.6, 1} and progress 0.45, star 1 is full and
                    // star 2 gets (0.45 - 0.3) / (0.6 - 0.3) = 0.5.
                    var percent = (currentProgress - downBound) / (upBound - downBound);
                    star.SetInstant(percent);
                }
                else
                {
                    star.SetInstant(1);
                }

            }
        }
        else
        {
            isAnimation = false;
        }

    }
}
