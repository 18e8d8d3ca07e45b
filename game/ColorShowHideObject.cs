/*
 * Adds a material color fade to the inherited show/hide animation. Show first runs the base
 * movement and then, in play mode only, either sets the renderer color straight to endColor or
 * startColor, or sets it to the opposite color and lets iTween fade it over colorTime. The
 * position checks return true as soon as the color equals the matching color and otherwise fall
 * back to the base transform comparison.
 */
using UnityEngine;

class ColorShowHideObject : ShowHideObject  {
    public MeshRenderer colorRenderer;
    public Color startColor = new Color(0, 0, 0, 0);
    public Color endColor = new Color(255, 255, 255, 255);
    public float colorTime = 0.4f;

    public override bool IsAtShowPosition
    {
        get 
        {
            if (colorRenderer.material.color == endColor)
            {
                return true;
            }
            return base.IsAtShowPosition;
        }
    }
    public override bool IsAtHidePosition
    {
        get 
        {
            if (colorRenderer.material.color == startColor)
            {
                return true;
            }
            return base.IsAtHidePosition;
        }
    }

    public override void Show(bool newState = true, bool instant = false) 
    {
        base.Show(newState, instant);
        if (!Application.isPlaying)
        {
            return;
        }
        if (instant)
        {
            colorRenderer.material.color = newState ? endColor : startColor;
            return;
        }

        if (newState)
        {
            // Starting from startColor makes every animated show fade in from the hidden color,
            // even if an earlier fade was only part done.
            colorRenderer.material.color = startColor;
            iTween.ColorTo(colorRenderer.gameObject, endColor, colorTime);
        }
        else
        {
            colorRenderer.material.color = endColor;
            iTween.ColorTo(colorRenderer.gameObject, startColor, colorTime);
        }
    }
}
