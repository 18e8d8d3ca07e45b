/*
 * Coordinates the row of bookmarks with the book. At first init it subscribes to the book's flip
 * start and finish events, lays the bookmarks out in name order and flattens them. When a flip
 * finishes it raises the bookmark related to the new section, and a flip towards spread 0 or below
 * hides the whole strip. Bookmark taps arrive through Flip, which jumps to the page of a pending
 * recondition item when the bookmark has one, and otherwise flips or starts a comic through
 * BookSectionManager. Every bundleCheckDeltaTime seconds it pushes download progress to the
 * bookmarks of external tiers. The first instance is kept as a static, so UpdateBundleStatus works
 * without a reference.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

class BookmarkManager : ShowHideObjectSpecial
{
    [SerializeField] private bool autofind = true;
    [Header("Book")]
    [SerializeField] private BookMesh book;

    [Header("Bookmarks")]
    [SerializeField] private Bookmark[] bookmarks;
    [SerializeField] private Bookmark selectedBookmark;
    [SerializeField] private Vector3 bookmarkDifference = Vector3.right * 0.9f;
    [SerializeField] private List<BookmarkOffset> gaps = new List<BookmarkOffset>();
    
    /// <summary>
    /// Pending recondition items per bookmark; a bookmark's entry is removed once its list becomes
    /// empty.
    /// </summary>
    private Dictionary<Bookmark, List<ReconditionChecker>> bookmarkReconditionInfo = new Dictionary<Bookmark, List<ReconditionChecker>>();
    /// <summary>
    /// The page index of each item, recorded the first time the item is added.
    /// </summary>
    private Dictionary<ReconditionChecker, int> pageIndexWithReconditionItems = new Dictionary<ReconditionChecker, int>();
    
    protected override void Awake()
    {
        base.Awake();
        CheckInit();
    }

    [SerializeField] private float bundleCheckDeltaTime = 1f;
    private void Start()
    {
        UpdateBundleStatus();
    }

    protected override void Update()
    {
        base.Update();
        UpdateLoadingIndicatorOnBookmarks();
    }

    /// <summary>
    /// lastCheckTime starts at 0, so the first Update checks at once. After that, checks are at
    /// least bundleCheckDeltaTime apart, for example at most once a second with the default of 1.
    /// </summary>
    private void UpdateLoadingIndicatorOnBookmarks()
    {
        if(lastCheckTime < Time.time)
        {
            lastCheckTime = Time.time + bundleCheckDeltaTime;
            SetBookmarksStatus();
        }
    }

    /// <summary>
    /// isFullHide is set before Show(false) so that OnFinished and Show keep the strip deactivated
    /// while the book goes to spread 0 or below.
    /// </summary>
    private void OnStartFlipping(int target)
    {
        if (target <= 0)
        {
            isFullHide = true;
            Show(false, false);
        }
        else
        {
            isFullHide = false;
        }
    }
    
    private void OnEnable()
    {
        CheckInit();
    }

    private void OnDestroy()
    {
        book.OnFlippingFinish -= OnFlippingFinished;
        book.OnStartFlipping -= OnStartFlipping;
        Finished -= OnFinished;
    }

    /// <summary>
    /// The strip reappears only if it is hidden and the new spread is past 0. The bookmark for the
    /// new section is raised on every finished flip.
    /// </summary>
    void OnFlippingFinished(EBookSection eBookSection, int spreadIndex)
    {
        if(IsAtHidePosition && spreadIndex > 0)
        {
            Show(true, false);
        }

        ShowBookmarkForSection(eBookSection, false);
        book.SetEnabledMiniGameArrow(spreadIndex, true);
    }

    bool animateHideRunning = false;
    bool isFullHide = false;

    /// <summary>
    /// Ignored while AnimateHide is running. At the hide position, or during a full hide, the strip
    /// is deactivated and every bookmark is flattened; otherwise the selected bookmark is raised
    /// again.
    /// </summary>
    private void OnFinished()
    {
        if (animateHideRunning)
        {
            return;
        }

        if (IsAtHidePosition || isFullHide)
        {
            this.obj.gameObject.SetActive(false);

            InstantTo(true);
        }
        else
        {
            ShowNewCurrentBookmark(selectedBookmark, false);
        }
    }

    private static BookmarkManager instance = null;
    private bool isInit = false;

    private float lastCheckTime = 0f;

    /// <summary>
    /// Runs once per object. The first manager becomes the static instance; later ones only log a
    /// warning but still subscribe to the book's events.
    /// </summary>
    void CheckInit()
    {
        if (isInit)
        {
            return;
        }
        
        isInit = true;
        
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Debug.LogWarning("Dublicate bookmarkManager instance " + gameObject.Hierarchy() + " and " + instance.gameObject.Hierarchy());
        }
        
        
        if (!this.book)
        {
            this.book = GameObject.FindObjectOfType<BookMesh>();
        }

        this.book.OnFlippingFinish += OnFlippingFinished;
        
        this.book.OnStartFlipping += OnStartFlipping;

        // The scene search runs once, and autofind is cleared so a later pass keeps the found set.
        if (autofind)
        {
            bookmarks = GameObject.FindObjectsOfType<Bookmark>();
            autofind = false;
        }

        if (this.bookmarks != null && this.bookmarks.Any())
        {
            ReorderBookmarks();

            InstantTo(true);
        }

        Finished += OnFinished;
    }

    private void InstantTo(bool isFlat)
    {
        foreach (Bookmark bm in this.bookmarks)
        {
            bm.InstantTo(isFlat);
        }
    }

    private void AnimateTo(bool isFlat)
    {
        foreach (Bookmark bm in this.bookmarks)
        {
            bm.AnimatedTo(isFlat);
        }
    }


    /// <summary>
    /// Sorts by object name, places each bookmark one bookmarkDifference after the previous one,
    /// adds extra gap after the configured indexes, and then centres the row on obj. Example: three
    /// bookmarks, a step of 0.9 on x and a gap of 1 at index 0 give 0, 1.8 and 2.7. lastPos ends at
    /// 3.6, so the offset is obj - 1.8 and the final x offsets are -1.8, 0 and 0.9.
    /// </summary>
    void ReorderBookmarks()
    {
        List<Bookmark> bookmarksOrdered = new List<Bookmark>(this.bookmarks);
        bookmarksOrdered.Sort(ByName);

        List<Vector3> result = new List<Vector3>();
        Vector3 lastPos = Vector3.zero;
        for (int i = 0; i < bookmarksOrdered.Count; i++)
        {
            result.Add(lastPos);

            lastPos += bookmarkDifference;
            foreach (var g in gaps)
            {
                if (g.index == i)
                {
                    lastPos += g.gap * bookmarkDifference;
                }
            }
        }

        Vector3 resultingOffsetFix =  this.obj.transform.position - lastPos*0.5f;
        for (int i = 0; i < bookmarksOrdered.Count; i++)
        {
            bookmarksOrdered[i].transform.position = result[i] + resultingOffsetFix;
        }

    }

    private int ByName(Bookmark x, Bookmark y)
    {
        return String.CompareOrdinal(x.gameObject.name, y.gameObject.name);
    }

    /// <summary>
    /// Picks the first bookmark whose related sections contain the section. If none matches, the
    /// null result lowers every bookmark.
    /// </summary>
    public void ShowBookmarkForSection(EBookSection section, bool instant)
    {
        Bookmark chosenBookmark = this.bookmarks.FirstOrDefault(x => x.RelatedToSection.Any(y => y == section));

        ShowNewCurrentBookmark(chosenBookmark, instant);
    }

    /// <summary>
    /// A bookmark with pending recondition items always flips to the page of its first item, or to
    /// spread 0 when no page was recorded, instead of going to its own section.
    /// </summary>
    public void Flip(Bookmark chosenBookmark, bool instant)
    {
        //cant click bookmark while comics active
        if (ComicsController.IsActive)
        {
            return;
        }

        //if bookmark merged with recondition - force spread to open
        if (bookmarkReconditionInfo.ContainsKey(chosenBookmark))
        {
            if (bookmarkReconditionInfo[chosenBookmark] != null &&
                bookmarkReconditionInfo[chosenBookmark].Count > 0)
            {
                ReconditionChecker item = bookmarkReconditionInfo[chosenBookmark][0];

                int targetIndex = 0;
                if (pageIndexWithReconditionItems.ContainsKey(item))
                {
                    targetIndex = pageIndexWithReconditionItems[item];
                }

                BookSectionManager.FlipToSpread(targetIndex, this.book);
            }
        }
        else if (chosenBookmark)
        {
            BookSectionManager.FlipToSectionOrStartComic(this.book.Section, chosenBookmark.Section, this.book);
        }

        ShowNewCurrentBookmark(chosenBookmark, instant);
        Statistics.Analytics.Action(chosenBookmark.gameObject);
    }

    /// <summary>
    /// Finds the bookmark through the section of the item's spread. The page index is stored only
    /// once per item, but the list entry and the counter increase happen on every call, even for an
    /// item already added.
    /// </summary>
    public void AddRecondition(ReconditionChecker reconditionItem)
    {
        Bookmark chosenBookmark = GetBookmarkForSpreadIndex(reconditionItem.PageIndex);
        
        if (!pageIndexWithReconditionItems.ContainsKey(reconditionItem))
        {
            pageIndexWithReconditionItems.Add(reconditionItem, reconditionItem.PageIndex);
        }

        if (chosenBookmark && bookmarkReconditionInfo.ContainsKey(chosenBookmark))
        {
            bookmarkReconditionInfo[chosenBookmark].Add(reconditionItem);
        }
        else if (chosenBookmark)
        {
            bookmarkReconditionInfo.Add(chosenBookmark, new List<ReconditionChecker>() {reconditionItem});
        }

        if (chosenBookmark && chosenBookmark.CounterItemChanged != null)
        {
            chosenBookmark.CounterItemChanged.IncreaseCount();
        }

        // Removing before adding keeps exactly one handler attached when the same item is
        // registered more than once.
        reconditionItem.OnStateUpdate -= this.HandleShowItemNewState;
        reconditionItem.OnStateUpdate += this.HandleShowItemNewState;
    }

    /// <summary>
    /// Returns the first bookmark, in array order, whose related sections contain the section of
    /// the given spread, or null.
    /// </summary>
    Bookmark GetBookmarkForSpreadIndex(int spreadIndex)
    {
        foreach (var bookmark in bookmarks)
        {
            foreach (var section in bookmark.RelatedToSection)
            {
                if (book.Spreads.GetSpreadSection(spreadIndex) == section)
                {
                    return bookmark;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// The handler detaches on the item's first state update, decreases the counter of each
    /// bookmark list that holds the item, and removes the item from those lists.
    /// </summary>
    private void HandleShowItemNewState(ReconditionChecker reconditionItem)
    {
        reconditionItem.OnStateUpdate -= this.HandleShowItemNewState;

        Bookmark bookmark = null;

        foreach (var pair in bookmarkReconditionInfo)
        {
            ReconditionChecker itemForRemove = null;
            foreach (ReconditionChecker item in pair.Value)
            {
                if (item == reconditionItem)
                {
                    itemForRemove = item;
                    if (pair.Key.CounterItemChanged)
                    {
                        pair.Key.CounterItemChanged.Decrease();
                    }
                }
            }

            if (itemForRemove)
            {
                pair.Value.Remove(itemForRemove);
            }

            if (pair.Value.Count == 0)
            {
                bookmark = pair.Key;
            }
        }

        // The bookmark is removed only after the loop, because removing a key while enumerating
        // the dictionary would throw.
        if (bookmark)
        {
            bookmarkReconditionInfo.Remove(bookmark);
        }
    }

    /// <summary>
    /// selectedBookmark changes only when the chosen bookmark is found in the array, so a null
    /// choice lowers every bookmark but keeps the previous selection.
    /// </summary>
    private void ShowNewCurrentBookmark(Bookmark chosenBookmark, bool instant)
    {
        foreach (Bookmark bm in this.bookmarks)
        {
            if (bm == chosenBookmark)
            {
                selectedBookmark = chosenBookmark;
                bm.Activate(true, instant);
            }
            else
            {
                bm.Activate(false, instant);
            }
        }
    }

    /// <summary>
    /// The strip object is reactivated first unless a full hide is in progress. An animated hide of
    /// an active strip goes through AnimateHide; every other case goes straight to the base class.
    /// </summary>
    public override void Show(bool newState = true, bool instant = false)
    {
        if (!this.obj.gameObject.activeInHierarchy && !isFullHide)
        {
            this.obj.gameObject.SetActive(true);
        }

        if (!newState && !instant && this.obj.gameObject.activeInHierarchy)
        {
            StartCoroutine(AnimateHide());
        }
        else
        {
            base.Show(newState, instant);
        }
    }

    /// <summary>
    /// Flattens every bookmark and waits one clip length of the selected bookmark before the real
    /// hide. The flag stops OnFinished from acting in between.
    /// </summary>
    private IEnumerator AnimateHide()
    {
        animateHideRunning = true;
        AnimateTo(true);

        if (selectedBookmark != null)
        {
            yield return new WaitForSeconds(selectedBookmark.AnimationLength);
        }

        base.Show(false, false);
        animateHideRunning = false;
    }

    /// <summary>
    /// Does nothing until a manager has run CheckInit.
    /// </summary>
    internal static void UpdateBundleStatus()
    {
        if (instance == null)
        {
            return;
        }
        
        instance.SetBookmarksStatus();
    }

    /// <summary>
    /// Extra spacing, in multiples of bookmarkDifference, added after the bookmark at the given
    /// sorted index.
    /// </summary>
    [Serializable]
    private class BookmarkOffset
    {
        public int index;
        public float gap;
    }

    /// <summary>
    /// Only bookmarks whose section maps to an external bundle tier get a download status.
    /// </summary>
    private void SetBookmarksStatus()
    {
        foreach (var bookmark in bookmarks)
        {
            int tier = BookSectionManager.TierForSection(bookmark.Section);
            
            if (BundleManager.TierIsExternal(tier))
            {
                bookmark.SetDownloadStatus(BundleManager.HasLocalBundle(tier), BundleManager.ProgressFor(tier));
            }
        }
    }
}
