using UnityEngine;

/// <summary>
/// Moves one ability button of the panel on a spring, stepped by the panel: to its slot while the
/// panel is open and to its hide position while closed, pushed aside by the disable offset while
/// disabled. A move that is not instant starts after the button's appear delay.
/// </summary>
public class SpringForAbilityButton
{
    private const float STIFFNESS = 10;
    private const float DAMPING = 0.45f;

    private readonly Spring spring = new Spring(STIFFNESS, DAMPING);
    private readonly Vector3 disableOffset;

    private float appearDelay;
    private Vector3 position;
    private Vector3 hidePosition;
    private bool isOpen;
    private bool isEnabled = true;

    private float delayLeft;
    private Vector3 from;
    private Vector3 to;

    public ButtonAbility Button { get; private set; }

    public SpringForAbilityButton(float appearDelay, Transform button, Vector3 position, Vector3 hidePosition, Vector3 disableOffset)
    {
        this.appearDelay = appearDelay;
        this.position = position;
        this.hidePosition = hidePosition;
        this.disableOffset = disableOffset;
        Button = button.GetComponent<ButtonAbility>();
        from = to = button.localPosition;
        spring.Reset(1, 1);
    }

    private Vector3 Target
    {
        get
        {
            Vector3 target = isOpen ? position : hidePosition;
            if (!isEnabled)
            {
                target += disableOffset;
            }
            return target;
        }
    }

    public void Update(float deltaTime)
    {
        if (delayLeft > 0)
        {
            delayLeft -= deltaTime;
            return;
        }
        if (spring.Value == spring.Target)
        {
            return;
        }
        spring.Update(deltaTime);
        Apply();
    }

    private void Apply()
    {
        // At rest the button sits exactly on its target, which the panel's background relies on.
        Button.transform.localPosition = spring.Value == spring.Target ? to : from + (to - from) * spring.Value;
    }

    private void MoveToTarget(bool instant)
    {
        from = Button.transform.localPosition;
        to = Target;
        spring.Reset(0, 1);
        delayLeft = appearDelay;
        if (instant)
        {
            delayLeft = 0;
            spring.Finish();
            Apply();
        }
    }

    public Vector3 CurrentPos()
    {
        return Button.transform.position;
    }

    /// <summary>
    /// Shows the panel's open (true) or closed (false) layout.
    /// </summary>
    public void SetState(bool open, bool instant)
    {
        isOpen = open;
        // An ability's button can be pressed only while the panel is open; the toggle keeps its own state.
        if (isEnabled && Button.Ability != EAbility.None)
        {
            Button.PressEnabled = open;
        }
        MoveToTarget(instant);
    }

    public void Enable(bool enable, bool instant = false)
    {
        isEnabled = enable;
        MoveToTarget(instant);
    }

    public void Set(Vector3 position, Vector3 hidePosition, float appearDelay)
    {
        this.position = position;
        this.hidePosition = hidePosition;
        this.appearDelay = appearDelay;
        MoveToTarget(false);
    }

    /// <summary>
    /// The selected ability's button waits beside the toggle instead of under it.
    /// </summary>
    public void SetHidePosAndMoveThere(Vector3 hidePosition, bool selected)
    {
        this.hidePosition = hidePosition;
        Button.ShowSelected(selected);
        isOpen = false;
        MoveToTarget(false);
    }

    public void RefreshCount()
    {
        Button.RefreshCount();
    }

    /// <summary>
    /// Marks the ability as working (the magnet while it is on).
    /// </summary>
    public void MadeInActive(bool active)
    {
        Button.ShowActive(active);
    }

    public void SetEffect(GameObject effect)
    {
        effect.transform.parent = Button.transform;
        effect.transform.localPosition = Vector3.zero;
    }
}
