using UnityEngine;

/// <summary>
/// The clouds over the book and the title in the middle one. A new title is changed behind the cloud:
/// the title hides, takes the new text, and shows again.
/// </summary>
public class CloudController : MonoBehaviour
{
    public static CloudController Instance { get; private set; }

    [SerializeField]
    private ShowHideObject[] clouds;
    [SerializeField]
    private ShowHideObjectSpecial centerTextMover;
    [SerializeField]
    private TextMesh centerText;

    private Text pendingTitle;

    private void Awake()
    {
        Instance = this;
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    public void ShowHideClouds(bool show)
    {
        foreach (ShowHideObject cloud in clouds)
        {
            cloud.Show(show, false);
        }
    }

    /// <summary>
    /// The same title as shown, with nothing pending, changes nothing; a title asked for while the
    /// text is still hiding replaces the one waiting.
    /// </summary>
    public void SetCenterTextThroughHiding(Text title)
    {
        if (pendingTitle == null && title.GetText() == centerText.text)
        {
            return;
        }
        pendingTitle = title;
        centerTextMover.Finished -= OnTextHidden;
        centerTextMover.Finished += OnTextHidden;
        centerTextMover.Show(false, false);
    }

    private void OnTextHidden()
    {
        centerTextMover.Finished -= OnTextHidden;
        pendingTitle.SetText(centerText);
        pendingTitle = null;
        centerTextMover.Show(true, false);
    }
}
