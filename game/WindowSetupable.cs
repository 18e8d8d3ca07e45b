using UnityEngine;

/// <summary>
/// The contents of a modal window; the window sets itself up with them and they close it through
/// window.Hide().
/// </summary>
public class WindowSetupable : MonoBehaviour
{
    protected WindowBase window;

    public virtual void SetUp(WindowBase window)
    {
        this.window = window;
    }
}
