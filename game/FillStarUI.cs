/*
 * Animates a star's fill bar from its current percent towards a target, optionally after a delay,
 * and raises AnimationEnded on arrival. Set records the start and target and resets the timer.
 * Update advances elapsed time by a delta from a DeltaCalculator fed with time since level load,
 * counts down the delay, and lerps. Each step goes through SetInstant, which clamps the value and
 * draws it through an ease that caps partial fills at 90 percent. Skip jumps to the target and
 * stops further updates.
 */
using System;
using Common.Helpers;
using UnityEngine;

internal class FillStarUI : MonoBehaviour
{
    #region Inspector Properties

    [SerializeField]
    public float animationTime = 2f;
    [SerializeField]
    private GuiSlicedTexture fill;

    #endregion
    public event Action<FillStarUI> AnimationEnded;
    
    private float to;
    private float from;
    private float timePassed;
    private float delay;
    /// <summary>
    /// Once Skip sets this, Update returns early; only Set clears it again.
    /// </summary>
    private bool isSkiping;
    public float CurrentPercent { get; private set; }
    public bool IsAnimation { get; private set; }

    protected virtual void FireAnimationEnded()
    {
        Action<FillStarUI> handler = AnimationEnded;
        if (handler != null) handler(this);
    }

    public virtual void SetInstant(float percent)
    {
        var newPercent = Mathf.Clamp01(percent);
        CurrentPercent = newPercent;
        // The drawn fill differs from CurrentPercent. Example: 0.95 draws as 0.9 and 0.5 as 0.5;
        // only values within 0.01 of 1 draw as 1.
        fill.Create(easeFunction(0, 1, newPercent));

        // Being within 0.01 of the target or of a full fill counts as arrival: the delay is
        // cleared and AnimationEnded fires. Example: 0.995 against a target of 1 ends here.
        if (Math.Abs(CurrentPercent - to) < 0.01f || Math.Abs(CurrentPercent - 1) < 0.01f)
        {
            delay = 0;
            IsAnimation = false;
            FireAnimationEnded();
        }
    }

    /// <summary>
    /// Linear between start and end, but the value is capped at 0.9 unless it is within 0.01 of 1,
    /// so an almost-full star never looks full.
    /// </summary>
    private float easeFunction(float start, float end, float value)
    {
        if (Math.Abs(value - 1) < 0.01f)
            return end;
        value = Mathf.Clamp(value, 0, 0.9f);
        return start + (end - start) * value;
    }

    public virtual void Set(float targetPercent, float delay = 0)
    {
        // A target within 0.01 of the current value starts no animation and raises AnimationEnded
        // at once.
        if (Math.Abs(targetPercent - CurrentPercent) > 0.01f)
        {
            Debug.Log("Set " + gameObject.Hierarchy() + " to " + targetPercent);
            this.delay = delay;
            // With a positive delay the animation waits; Update turns it on when the delay runs
            // out.
            IsAnimation = delay <= 0;
            from = CurrentPercent;
            to = targetPercent;
            timePassed = 0;
            isSkiping = false;
        }
        else
        {
            FireAnimationEnded();
        }
    }



    private DeltaCalculator deltaCalculator = new DeltaCalculator();

    private void Update()
    {
        if (isSkiping)
        {
            return;
        }
        deltaCalculator.Update(Time.timeSinceLevelLoad);
        if (delay > 0)
        {
            delay -= deltaCalculator.lastDelta;
            IsAnimation = delay <= 0;
        }

        if (IsAnimation)
        {
            timePassed += deltaCalculator.lastDelta;

            // Example: from 0.2 to 0.8 with animationTime 2, one second in gives 0.5. Lerp clamps
            // its factor, so time past animationTime holds the target.
            SetInstant(Mathf.Lerp(from, to, timePassed/animationTime));
            
           
            // Checked again because SetInstant may already have ended the animation and raised the
            // event.
            if (IsAnimation && Math.Abs(CurrentPercent - to) < 0.01f)
            {
                IsAnimation = false;
                FireAnimationEnded();
            }
        }
    }

    protected virtual void Start()
    {
        // Draws the star empty and sets CurrentPercent to 0 on start.
        SetInstant(0);
    }


    public void Skip()
    {
        IsAnimation = false;
        isSkiping = true;
        delay = 0;
        SetInstant(to);
        if (Math.Abs(CurrentPercent - to) >= 0.01f && Math.Abs(CurrentPercent - 1) >= 0.01f)
            FireAnimationEnded();
    }
}
