using UnityEngine;

/// <summary>
/// A page element that shows something new once (an unlock effect) when its page stands up. Until
/// then, from the start of the book, the bookmark of its spread counts it among the pending items and
/// opens that spread.
/// </summary>
public abstract class AnimatedBookElement : ReconditionChecker
{
    [SerializeField]
    protected GameObject effectPrefab;

    /// <summary>
    /// Called by the element's stand once it has stood up.
    /// </summary>
    public abstract void OnPageStandUp();

    protected virtual void Start()
    {
        if (!HasNewState())
        {
            return;
        }
        BookMesh book = FindObjectOfType<BookMesh>();
        BookmarkManager bookmarks = FindObjectOfType<BookmarkManager>();
        if (book == null || bookmarks == null)
        {
            return;
        }
        BookSpreadsSetup spreads = book.Spreads;
        for (int i = 0; i < spreads.SpreadsCount(); i++)
        {
            if (transform.IsChildOf(spreads.LeftElements(i).transform) || transform.IsChildOf(spreads.RightElements(i).transform))
            {
                PageIndex = i;
                bookmarks.AddRecondition(this);
                return;
            }
        }
    }
}
