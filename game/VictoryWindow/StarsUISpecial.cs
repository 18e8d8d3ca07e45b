/*
 * Victory-window variant of the star fill that works with FillStarUISpecial stars and punches
 * stars as they fill. The first baseStar stars count as already earned. Init marks those stars
 * full, and SetFast sets the final fill at once without animating. Update animates only upward,
 * keeping earned stars full and punching stars whose upper bound has been reached.
 */
using UnityEngine;

namespace VictoryWindow
{
    class StarsUISpecial : StarstUI
    {
        private FillStarUISpecial[] starsSpecial;

        public FillStarUISpecial[] Stars
        {
            get
            {
                return starsSpecial;
            }
        }

        public override void Init(int points, float[] bounds, float pointsForFullFill, int baseStar)
        {
            base.Init(points, bounds, pointsForFullFill, baseStar);
            for (var i = 0; i < baseStar; i++)
            {
                // baseStar must not exceed the three stars in the array.
                Stars[i].IsFull = true;
            }
        }

        public void SetFast(int points)
        {
            // Stopping the animation keeps Update from overwriting the instant fill.
            // currentProgress stays as it was, so a later SetStars animates from that older value.
            isAnimation = false;
            targetProgress =  points / pointsForFullFill;
            for (var i = 0; i < Stars.Length; i++)
            {
                var star = Stars[i];
                var upBound = bounds[i];
                if (targetProgress < upBound)
                {
                    var downBound = 0.0f;
                    if (i > 0)
                    {
                        downBound = bounds[i - 1];
                    }
                    var percent = (targetProgress - downBound) / (upBound - downBound);
                    star.SetInstant(percent);
                }
                else
                {
                    star.SetInstant(1);
                    star.Punch();
                }

            }
        }

        protected override void Awake()
        {
            base.Awake();
            // The as casts give null for any star that is not a FillStarUISpecial.
            starsSpecial = new FillStarUISpecial[] { star1 as FillStarUISpecial, star2 as FillStarUISpecial, star3 as FillStarUISpecial };
        }

        protected override void Update()
        {
            deltaCalculator.Update(Time.timeSinceLevelLoad);
            // Unlike the base class, only rising progress animates; a lower target ends the
            // animation immediately.
            if (currentProgress < targetProgress && isAnimation)
            {
                timePassed += deltaCalculator.lastDelta;
                currentProgress = Mathf.Lerp(startProgress, targetProgress, timePassed / animationTime);
                for (var i = 0; i < Stars.Length; i++)
                {
                    var star = Stars[i];
                    var upBound = bounds[i];
                    // Stars earned before this run stay full and punch once progress reaches their
                    // bound.
                    if (i < receivedStar)
                    {
                        star.SetInstant(1);
                        if (currentProgress >= upBound)
                        {
                            star.Punch();
                        }
                    }
                    else if (currentProgress < upBound)
                    {
                        var downBound = 0.0f;
                        if (i > 0)
                        {
                            downBound = bounds[i - 1];
                        }
                        // For example, with bounds {0.3, 0.6, 1} and progress 0.75, the third star
                        // gets (0.75 - 0.6) / 0.4 = 0.375.
                        var percent = (currentProgress - downBound) / (upBound - downBound);
                        star.SetInstant(percent);
                    }
                    else
                    {
                        star.SetInstant(1);
                        if (currentProgress >= upBound)
                        {
                            star.Punch();
                        }
                    }

                }
            }
            else
            {
                isAnimation = false;
            }
        }
    }
}
