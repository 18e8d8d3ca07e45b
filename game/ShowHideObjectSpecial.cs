/*
 * Replaces the spring-driven animation with iTween tweens. Each enabled channel (position,
 * rotation, scale) starts its own tween toward the show or hide transform. Each tween's oncomplete
 * callback sets that channel's flag, and once all three flags are set CheckAllComplete raises this
 * class's own Finished event. Instant calls stop the tweens, snap the transform and fire Finished
 * at once. Animated calls repeating the last requested state are ignored.
 */
using System;

using UnityEngine;

class ShowHideObjectSpecial : ShowHideObject{
    [SerializeField]
    protected iTween.EaseType easeType;
    private bool positionComplete;
    private bool rotationComplete;
    private bool scaleComplete;
    /// <summary>
    /// Last requested state. It is null until the first Show, so the first animated call always
    /// starts tweens.
    /// </summary>
    private bool? oldState;

    [SerializeField]
    public float time = 1.5f;

    /// <summary>
    /// Declared here instead of being forwarded to the spring, so subscribers are notified by
    /// CheckAllComplete rather than by the inherited spring.
    /// </summary>
    override public event Action Finished;

    protected virtual void FireFinished() {
        if(Finished != null) {
            Finished();
        }
    }

    public override void Show(bool newState = true, bool instant = false )
    {
        if (instant)
        {
            // Stops the running tweens first so they cannot keep moving obj away from the values
            // set below.
            iTween.Stop(obj.gameObject);
            if (usePosition)
            {
                obj.transform.localPosition = newState ? show.localPosition : hide.localPosition;
            }
            if (useRotation)
            {
                obj.transform.localRotation = newState ? show.localRotation : hide.localRotation;
            }
            if (useScale)
            {
                obj.transform.localScale = newState ? show.localScale : hide.localScale;
            }
            // Instant calls fire Finished synchronously and record the new state in oldState.
            oldState = newState;
            scaleComplete = rotationComplete = positionComplete = true;
            CheckAllComplete();
        }
        else
        {
            // An animated call for the state already requested is ignored: no tweens restart and
            // Finished does not fire again.
            if (!oldState.HasValue || oldState.Value != newState)
            {
                oldState = newState;
                // If it's possible to have multiple movements for one object, then
                // we should store a counter for each of these and add a Stop method to to the
                // class that will set one these counters to 0
                scaleComplete = !useScale;
                // Unused channels start out complete. If no channel is used, the CheckAllComplete
                // call below fires Finished immediately.
                rotationComplete = !useRotation;
                positionComplete = !usePosition;

                // Stops the previous request's tweens so that reversing mid-animation starts fresh
                // from the current transform.
                iTween.Stop(obj.gameObject);
                if (usePosition)
                {
                    iTween.MoveTo(obj.gameObject, GetPosArgs(newState));
                }
                if (useRotation)
                {
                    iTween.RotateTo(obj.gameObject, GetRotArgs(newState));
                }
                if (useScale)
                {
                    iTween.ScaleTo(obj.gameObject, GetScaleArgs(newState));
                }
                CheckAllComplete();
            }
            
        }
    }

    public void HideInstant()
    {
        Show(false, true);
    }

    public void ShowInstant()
    {
        Show(true, true);
    }

    private System.Collections.Hashtable CreateCommonArgs()
    {
        var arguments = new System.Collections.Hashtable();
        arguments["time"] = time;
        arguments["ignoretimescale"] = true;
        arguments["easetype"] = easeType;
        arguments["isLocal"] = true;
        // Completion messages go to this component's object, where the OnComplete methods below
        // receive them.
        arguments["oncompletetarget"] = gameObject;
        return arguments;
    }
    private System.Collections.Hashtable GetPosArgs(bool newState)
    {
        var arguments = CreateCommonArgs();
        if (newState)
        {
            arguments["position"] = show.localPosition;
        }
        else
        {

            arguments["position"] = hide.localPosition;
        }
        // iTween calls this method by name, so the string must match the method declared below
        // exactly.
        arguments["oncomplete"] = "OnCompletePosition";
        return arguments;
    }
    private System.Collections.Hashtable GetRotArgs(bool newState)
    {
        var arguments = CreateCommonArgs();
        if (newState)
        {
            arguments["rotation"] = show.localRotation;
        }
        else
        {

            arguments["rotation"] = hide.localRotation;
        }
        arguments["oncomplete"] = "OnCompleteRotation";
        return arguments;
    }
    private System.Collections.Hashtable GetScaleArgs(bool newState)
    {
        var arguments = CreateCommonArgs();
        if (newState)
        {
            arguments["scale"] = show.localScale;
        }
        else
        {

            arguments["scale"] = hide.localScale;
        }
        arguments["oncomplete"] = "OnCompleteScale";
        return arguments;
    }


    void OnCompleteScale()
    {
        scaleComplete = true;
        CheckAllComplete();
    }
    void OnCompleteRotation()
    {
        rotationComplete = true;
        CheckAllComplete();
    }
    void OnCompletePosition()
    {
        positionComplete = true;
        CheckAllComplete();
    }
    /// <summary>
    /// Fires Finished only when all three flags are set. It is checked after every flag change and
    /// right after tweens are started.
    /// </summary>
    void CheckAllComplete()
    {
        if (positionComplete && rotationComplete && scaleComplete)
        {
            FireFinished();
        }
    }

    /// <summary>
    /// Left empty because iTween moves obj, so the inherited spring path never writes to the
    /// transform.
    /// </summary>
    protected override void Set()
    {
    }
}
