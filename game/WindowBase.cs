using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A modal window frame: it takes its contents under its contents root, shows itself and pauses the
/// game until it is hidden, then destroys itself with its contents once the hide move ends. While any
/// window is open the ball takes no taps.
/// </summary>
public class WindowBase : MonoBehaviour
{
    private static List<WindowBase> active = new List<WindowBase>();

    [SerializeField] private Transform contentsRoot;
    [SerializeField] private ShowHideObject showHide;

    private bool hiding;
    private bool pausedBefore;

    public static bool AnyWindowActive()
    {
        return active.Count > 0;
    }

    public void SetUp(WindowSetupable contents)
    {
        Transform root = contentsRoot != null ? contentsRoot : transform;
        contents.transform.parent = root;
        contents.transform.localPosition = Vector3.zero;
        contents.transform.localRotation = Quaternion.identity;
        contents.SetUp(this);

        active.Add(this);
        pausedBefore = GameTime.isPaused;
        GameTime.Pause(true);
        if (showHide != null)
        {
            showHide.Show(false, true);
            showHide.Show(true, false);
        }
    }

    public void Hide()
    {
        if (hiding)
            return;
        hiding = true;
        Close();
        if (showHide != null)
        {
            showHide.Show(false, false);
            showHide.Finished += DestroyWindow;
        }
        else
        {
            DestroyWindow();
        }
    }

    /// <summary>
    /// The game goes back to running or paused, as it was when the window opened.
    /// </summary>
    private void Close()
    {
        if (active.Remove(this))
        {
            GameTime.Pause(pausedBefore);
        }
    }

    private void DestroyWindow()
    {
        if (showHide != null)
        {
            showHide.Finished -= DestroyWindow;
        }
        Destroy(gameObject);
    }

    void OnDestroy()
    {
        Close();
    }
}
