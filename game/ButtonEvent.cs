using System;

/// <summary>
/// Scaled button that raises an event on tap, for code that listens to it directly.
/// </summary>
public class ButtonEvent : ButtonScaledBase
{
    public event Action<ButtonEvent> OnButtonClicked;

    protected override void Fire()
    {
        // While buttons are globally disabled the tap is ignored, as for ButtonMessage.
        if (!ButtonScaledBase.isEnabled)
            return;

        base.Fire();
        if (OnButtonClicked != null)
            OnButtonClicked(this);
    }
}
