/*
 * Builds one page mesh per spread, eases the displayed spread toward a requested target each
 * frame, and keeps the page textures in step with that motion. Flips are requested through FlipTo,
 * from swipes, section logic or the game hand-off. Update then advances the flip with SmoothDamp,
 * repositions or hides pages, drives the corner swings and the cover and edge meshes, and fires
 * OnFlippingFinish on the frame a flip settles. While moving, spreads show prerendered snapshots,
 * and they switch back to their live originals once still. UpdatePageSpread and a background queue
 * choose which spreads to snapshot, and OnPostRender does the rendering.
 */
using Statistics;
using System;
using System.Collections.Generic;
using UnityEngine;

class BookMesh : BookController
{
    [SerializeField]
    bool editMode;

    [SerializeField]
    float pageFlipSpeed = 0.6f;

    [SerializeField]
    CurrentPageSpread pageSpread;

    [SerializeField]
    Material defaultPageMaterial;

    [SerializeField]
    BookSetup setup = new BookSetup();

    [SerializeField]
    bool leftCornerSwing = false;
    [SerializeField]
    bool rightCornerSwing = false;

    [SerializeField]
    BookCoverMesh bookCover;

    [SerializeField]
    BookEdgeMesh bookEdge;

    [SerializeField]
    BookTextureRenderer textureRenderer;

    [SerializeField]
    BookSpreadsSetup spreads;

    List<BookPageMesh> pages = new List<BookPageMesh>();

    /// <summary>
    /// The target from before the latest FlipTo, truncated to an int. FlipToPreviousPage consumes
    /// it.
    /// </summary>
    int? previousPageIndex;

    float flipProgress = 0f;

    float pageFlipVelocity = 0f; // Value being modified by SmoothDamp (must be preserved between frames)
    float additionalPagesChangeVelocity = 0f; // Value being modified by SmoothDamp (must be preserved between frames)

    [SerializeField]
    RandomSoundLoop flickingSounds;

    /// <summary>
    /// Rebuilt by UpdatePageSpread in every Update and possibly given one queued spread. It is read
    /// again in OnPostRender for that frame.
    /// </summary>
    List<int> spreadsToRenderThisFrame; // mutable referrence will be modified by called method

    bool _swipeEnabled = true;

    public bool swipeEnabled {
        get { return _swipeEnabled; }
        set {
            Debug.Log("swipeEnabled = " + value + " was " + _swipeEnabled);
            _swipeEnabled = value;
        }
    }

    bool renderToTexture = true;
    /// <summary>
    /// Caps how many spreads get a new snapshot per OnPostRender. The remaining spreads in the list
    /// only get textures that are already stored.
    /// </summary>
    int maxRenderCountPerFrame = 1;


    /// <summary>
    /// Restarted on every frame while a flip is unfinished, so background renders wait until the
    /// book has been still for the timer's full span.
    /// </summary>
    FloatTimer finishTimerForRender = new FloatTimer(0.8f);

    /// <summary>
    /// Background queue of spreads that still need a first snapshot. GeneratePages fills it once,
    /// and AddSpreadToRenderFromQueue drains it one spread per frame.
    /// </summary>
    List<int> spreadsToRender = new List<int> ();

    public BookSpreadsSetup Spreads {
        get { return spreads; }
    }
    /// <summary>
    /// Rounds the fractional current spread to the nearest one, e.g. 3.6 gives spread 4.
    /// </summary>
    public EBookSection Section {
        get {
            return spreads.GetSpreadSection (Mathf.RoundToInt (pageSpread.current));
        }
    }


    public Action<EBookSection, int> OnFlippingFinish;

    public Action<int> OnStartFlipping;

    float closedBookTimer;
	/// <summary>
	/// Falls back to components on the same object when the serialized references are empty, and
	/// resets the time scale to normal speed.
	/// </summary>
	void Awake() {
        if (spreads == null) {
			spreads = GetComponent<BookSpreadsSetup>();
        }
        if (!flickingSounds) {
            flickingSounds = GetComponent<RandomSoundLoop>();
        }
        
		Time.timeScale = 1f;
	}

	void Start()
    {   
        GeneratePages();

        // A start-position object carried into the scene tells where the book opens and where it
        // heads. It is destroyed after use, so it is read once. This runs after GeneratePages, so
        // it overrides any position that CheckIfTextureExists set.
        BookStartPosition position = FindObjectOfType<BookStartPosition>();
        if(position != null) {  
            
            pageSpread.current = BookSectionManager.GetPageSpreadForSection(position.currentSection) + position.currentOffset;
            pageSpread.target = BookSectionManager.GetPageSpreadForSection(position.targetSection) + position.targetOffset;

            // Only a zero target offset goes through the section logic, which may start a comic.
            // Otherwise Update simply eases toward the target set above.
            if(position.targetOffset == 0 && pageSpread.current != pageSpread.target) {
                BookSectionManager.FlipToSectionOrStartComic(position.currentSection, position.targetSection, this);
            }
            Destroy(position.gameObject);
        }

        // When the book starts at rest, Update's settle branch never fires, because it needs a
        // flip to become finished during a frame. Listeners are therefore notified here once.
        if (pageSpread.current == pageSpread.target) {
            int index = Mathf.RoundToInt (pageSpread.current);
            EBookSection section = spreads.GetSpreadSection (index);
            if (OnFlippingFinish != null) {
                OnFlippingFinish (section, index);
            }
        }
    }

    void GeneratePages() {
        Material[] materials = { defaultPageMaterial, defaultPageMaterial };

        // One page mesh per spread. Spread s is displayed across pages[s-1] as its left page and
        // pages[s] as its right page.
        setup.pagesCount = spreads.SpreadsCount ();

        var pagesContainer = gameObject.CreateChild("pages");
        bool gameViewExists = false;
        for (int i = 0; i < setup.pagesCount; i++) {
            BookPageMesh newPage = pagesContainer.InstantiateAsChild<BookPageMesh>();
            newPage.name = string.Format("page {0:00}", i + 1);


            spreads.SetupPage(setup, i, pageSpread, newPage, materials);

            pages.Add(newPage);

            if (spreads.isGamePage(i))
            {
                gameViewExists = true;
                // If several spreads qualify as the game page, the last one wins.
                setup.pageForGame = i;
            }
        }

        // Without a game spread, the fly-in effect is switched off globally.
        if (!gameViewExists && SceneManager.Instance.enableFlyinEffectInBook)
        {
            Debug.LogWarning("Page Spreas for game not found!");
            SceneManager.Instance.enableFlyinEffectInBook = false;
        }

        // Must run after pageForGame is known, because it places the book on that spread.
        CheckIfTextureExists();
        int mainMenuTextureId = BookSectionManager.GetPageSpreadForSection(EBookSection.MainMenu);

        // The main menu spread gets any stored snapshot without a new render, since
        // renderToTexture is false, and only when it is not the target.
        SetTextureToRendered(mainMenuTextureId, true, false);
        
        
        // Every other spread except the main menu and game spreads is queued, to be snapshotted
        // one per frame once the book rests.
        for (int i = 0; i < spreads.SpreadsCount(); i++) {
            if (i == mainMenuTextureId) continue;
            if (i == setup.pageForGame) continue;
            spreadsToRender.Add(i);
        }

        bookEdge.Init(setup, pageSpread);
    }

    /// <summary>
    /// If a texture was carried over from a game, the book opens at the game spread showing it and
    /// the camera switches to game view. After the camera's timeout, the book flips to the carried
    /// section.
    /// </summary>
    void CheckIfTextureExists() {
        var texture = FindObjectOfType<FromGameToVictoryTextureHolder>();
        if (texture != null) {
            pageSpread.target = setup.pageForGame;
            pageSpread.current = setup.pageForGame;
            SetPageSpreadTexture(setup.pageForGame, texture.texture);
            var cam = FindObjectOfType<BookCamera>();
            cam.ToGame(true);
            cam.ToMenu(false);
            StartCoroutine(WaitAndFlip(cam.timeout, texture.section, texture.sectionOffset));
        }
    }

    /// <summary>
    /// Comic sections go through BookSectionManager so their comic can start. Other sections flip
    /// directly to their spread plus the offset.
    /// </summary>
    IEnumerator<WaitForSeconds> WaitAndFlip(float time, EBookSection section, int offset) {
        yield return new WaitForSeconds(time);
        bool showComic = BookSectionManager.IsComicSection(section);
        int wanted = BookSectionManager.GetPageSpreadForSection(section) + offset;
        if(showComic) {
            BookSectionManager.FlipToSectionOrStartComic(Section, section, this);
        }
        else {
            FlipTo(wanted);
        }
    }

    /// <summary>
    /// renderFreshTexture forces a new snapshot even when one is stored. The renderToTexture
    /// parameter shadows the field and decides whether any rendering happens at all.
    /// </summary>
    void SetTextureToRendered(int spreadIndex, bool renderFreshTexture, bool renderToTexture)
    {
        
        if (ValidIndex(spreadIndex))
        {
            // A snapshot is only taken when rendering is allowed; otherwise whatever is already
            // stored is applied.
            if (renderFreshTexture || !spreads.HasRenderedTexture(spreadIndex))
            {
                Texture renderedTexture = null;

                if (renderToTexture)
                {
                    renderedTexture = RenderTexture(spreadIndex);
                    spreads.AssignRenderedTexture (spreadIndex, renderedTexture);
                }
            }

            // The target spread keeps its live textures unless it was rendered in this call, since
            // it is restored to originals when the flip settles anyway.
            int targetSpreadIndex = Mathf.RoundToInt(pageSpread.target);
            if (renderToTexture || spreadIndex != targetSpreadIndex)
            {
                spreads.SetTextureToRendered(setup, pages[spreadIndex - 1], pages[spreadIndex], spreadIndex);
            }
        }
    }

    /// <summary>
    /// Accepts only 0 &lt; index &lt; pages.Count - 1, excluding the game spread. With 10 pages,
    /// spreads 1 to 8 qualify, minus the game spread.
    /// </summary>
    private bool ValidIndex(int spreadIndex)
    {
        return spreadIndex > 0 && spreadIndex < pages.Count - 1  && spreadIndex != setup.pageForGame;
    }

    void RestoreOriginalTexture(int spreadIndex)
    {
        if (ValidIndex(spreadIndex))
        {
            spreads.SetTextureToOriginal(setup, pages[spreadIndex - 1], pages[spreadIndex], spreadIndex);
        }
    }

	/// <summary>
	/// Runs the whole per-frame book update: idle reopening, flip stepping, texture queueing,
	/// settle handling, corner swings and page placement.
	/// </summary>
	void Update()
	{
        
		// A current spread outside 0..pagesCount means the book is shut. After 10 accumulated
		// seconds in that state it reopens to the main menu.
		if (pageSpread.current < 0f || pageSpread.current > setup.pagesCount) {
			closedBookTimer += Time.deltaTime;
			if (closedBookTimer > 10f) {
				closedBookTimer = 0f;
				FlipTo (BookSectionManager.GetPageSpreadForSection (EBookSection.MainMenu));
			}
		}

        if (editMode)
        {
            for (int i = 0; i < setup.pagesCount; i++)
            {
                // Page i gets the stand percentages of spreads i and i+1, so its elements are
                // re-laid out every frame in edit mode.
                var leftFlipPercent = pageSpread.StandPercent(i, setup.flipPercentForCornerBendSwitch);
                var rightFlipPercent = pageSpread.StandPercent(i+ 1, setup.flipPercentForCornerBendSwitch);
                spreads.UpdatePageSpreads(i, pages[i], leftFlipPercent, rightFlipPercent);
            }
        }

        // The returned flag says whether the flip was finished before this frame's step. The
        // settle branch below therefore runs only on the frame the flip becomes finished.
        bool transitionInProgress = UpdatePageSpread(out spreadsToRenderThisFrame);

        bool isFinished = pageSpread.IsFinished(setup.flipPercentForCornerBendSwitch);
        finishTimerForRender.Update(Time.deltaTime);
        if (!isFinished)
            finishTimerForRender.Restart();

        // Background rendering is allowed only while the flip is finished and the stillness timer
        // has elapsed.
        AddSpreadToRenderFromQueue(spreadsToRenderThisFrame, isFinished && finishTimerForRender.isFinished ());

        if (!transitionInProgress && isFinished)
        {
            // On settling, the rounded current spread gets its live textures back, the flicking
            // sounds stop and listeners hear which section was reached. A comic section then opens
            // its comic if none is showing.
            var spreadToRestore = Mathf.RoundToInt(pageSpread.current);
            RestoreOriginalTexture(spreadToRestore);
            flickingSounds.Stop();

            if (OnFlippingFinish != null)
            {
                OnFlippingFinish(spreads.GetSpreadSection(spreadToRestore), spreadToRestore);
            }



            if (!ComicsController.IsActive)
            {
                var spreadMustBeFocused = spreads.GetSpreadSection (spreadToRestore);
                if (BookSectionManager.IsComicSection(spreadMustBeFocused))
                {
                    ComicsController.Show(BookSectionManager.ComicForBeforeSection(spreadMustBeFocused));
                }
            }
        }

        EBookSection current = spreads.GetSpreadSection(Mathf.RoundToInt(pageSpread.current));
        if(IsComicsSection(current)) {
            leftCornerSwing = false;
            rightCornerSwing = false;
        }
        else {
            // pageRight is the truncated current spread. The right corner swings when spread
            // pageRight shares a section with pageRight+1, and the left corner when it shares one
            // with pageRight-1. This matches OnSwipe, which only flips within one section.
            int pageRight = (int)pageSpread.current;
            int pageLeft = pageRight + 1;
            int prevPageLeft = pageRight - 1;

            rightCornerSwing = (pageRight >= 0 && BookSectionManager.IsSameSection(spreads.GetSpreadSection(pageRight), spreads.GetSpreadSection(pageLeft)));
            leftCornerSwing = (pageRight < setup.pagesCount && BookSectionManager.IsSameSection(spreads.GetSpreadSection(pageRight), spreads.GetSpreadSection(prevPageLeft)));
        }


        setup.leftCorner.Update(Time.deltaTime);
        // Corners are switched on only while no flip is running.
        setup.leftCorner.Set(leftCornerSwing && isFinished);

        setup.rightCorner.Update(Time.deltaTime);
        setup.rightCorner.Set(rightCornerSwing && isFinished);

        int visiblePages = 0;
        int cornerPages = 0;
        int elementsOnlyPages = 0;
        int hiddenPages = 0;
        int transitionElementsOnlyPage = 0;
        // pages[i] serves spread i as its right page and spread i+1 as its left page, and
        // currentRenderSpread is i+1. For example, pages[3] is needed when spread 3 or 4 is in
        // this frame's render list.
        int currentRenderSpread = 1;
        foreach (var page in pages) {
            bool willBeRendered = spreadsToRenderThisFrame.Contains (currentRenderSpread) || spreadsToRenderThisFrame.Contains(currentRenderSpread-1);
            bool isCornerPage = false;
            if (isFinished) {
                bool isLeftCornerPage = setup.IsLeftPage(currentRenderSpread, pageSpread.current) && leftCornerSwing;
                bool isRightCornerPage = setup.IsRightPage(currentRenderSpread, pageSpread.current) && rightCornerSwing;
                isCornerPage = isLeftCornerPage || isRightCornerPage;
            }

            bool pageIsVisible = setup.PageIsVisible(currentRenderSpread, pageSpread);
            if (pageIsVisible)
                ++visiblePages;
            if (isCornerPage)
                ++cornerPages;
            if (willBeRendered)
                ++transitionElementsOnlyPage;

            // Pages needed for a render are forced active and given the corner pose flag, so they
            // are in place for OnPostRender.
            pageIsVisible = pageIsVisible || willBeRendered;
            isCornerPage = isCornerPage || willBeRendered;
            if (pageIsVisible)
            {
                page.SetPagePosition(setup, currentRenderSpread, pageSpread, editMode || isCornerPage, pageIsVisible);
            }
            else 
            {

                // A hidden page is repositioned once, on the frame it is still active, and then
                // deactivated. This avoids repeated work on pages that are already hidden.
                if (page.gameObject.activeSelf)
                {
                    page.SetPagePosition(setup, currentRenderSpread, pageSpread, false, false);
                    hiddenPages++;
                }
            }
            page.SetActive(pageIsVisible);

            ++currentRenderSpread;
        }

        bookCover.SetPositions(setup, pageSpread);
        bookEdge.UpdateMesh(setup, pageSpread);
    }
	void OnPostRender() {
        RenderTexturesForThisFrame();
	}

    /// <summary>
    /// With maxRenderCountPerFrame at 1, downCount-- &gt; 0 is true only for the first spread in
    /// the list. Later spreads only get their stored snapshot applied.
    /// </summary>
    void RenderTexturesForThisFrame()
    {
        int downCount = maxRenderCountPerFrame;
        foreach (var spread in spreadsToRenderThisFrame)
        {
            bool renderSpreadToTextureThisFrame = (downCount-- >0);
            SetTextureToRendered(spread, false, renderToTexture && renderSpreadToTextureThisFrame);
        }
    }


    /// <summary>
    /// Moves at most one spread per frame from the background queue into this frame's list, and
    /// only while the book rests and no comic is open. Leading entries equal to the rounded current
    /// or target are skipped but stay queued. For example, queue [3,4,5] with current and target 3
    /// moves 4 and leaves [3,5].
    /// </summary>
    void AddSpreadToRenderFromQueue(List<int> spreadsToRenderThisFrame, bool isFinished)
    {
        if (spreadsToRender.GetEnumerator().MoveNext())
        {
            if (isFinished && !ComicsController.IsActive)
            {
                int index = 0;
                for (; (spreadsToRender.Count > index &&
                    (spreadsToRender[index] == Mathf.RoundToInt(pageSpread.current) || 
                    spreadsToRender[index] == Mathf.RoundToInt(pageSpread.target)));
                    ++index)
                { }
                
                if(spreadsToRender.Count > index)
                {
                    spreadsToRenderThisFrame.Add(spreadsToRender[index]);

                    spreadsToRender.RemoveAt(index);
                }
            }
        }
    }

    bool UpdatePageSpread(out List<int> spreadsToRender)
    {
        pageSpread.target = Mathf.Clamp(pageSpread.target, setup.minPageSpread, setup.maxPageSpread);

        // Edge stack sizes are taken before the step, so comparing them with the sizes afterwards
        // shows which spreads just came out of a stack.
        var leftEdgePagesCount = setup.EdgePagesAtLeft(pageSpread);
        var rightEdgePagesCount = (setup.pagesCount - setup.EdgePagesAtRight(pageSpread));
        float target = pageSpread.target;
        // When heading to a cover from inside the book, current eases toward the clamped target
        // instead of the cover index itself.
        if (setup.IsCover(pageSpread.target) && !setup.IsCover(pageSpread.current))
        {
            target = setup.ClampPageSpreadIndexToInside(target);
        }

        bool flipIsFinishedBeforeUpdate = pageSpread.IsFinished(setup.flipPercentForCornerBendSwitch);
        // This compares against the stored target, not the clamped local copy.
        if (pageSpread.current != pageSpread.target)
        {
            pageSpread.current = Mathf.SmoothDamp(pageSpread.current, target, ref pageFlipVelocity, pageFlipSpeed);
        }

        float targetAdditionalPages = setup.AdditionalPages(pageSpread.current, pageSpread.target);
        
        // Dont show additional edge pages on covers
        if (setup.IsCover(target))
            targetAdditionalPages = 0f;

        pageSpread.additionalPages = Mathf.SmoothDamp(
            pageSpread.additionalPages,
			targetAdditionalPages,
            ref additionalPagesChangeVelocity,
            setup.additionalPagesAppearSpeed);

        var leftEdgePagesCount2 = setup.EdgePagesAtLeft(pageSpread);
        var rightEdgePagesCount2 = (setup.pagesCount - setup.EdgePagesAtRight(pageSpread));
        int pageToIgnore = Mathf.RoundToInt(pageSpread.target);
        spreadsToRender = new List<int> ();

        // Spreads leaving the left stack are listed. If its count drops from 5 to 3, spreads 3 and
        // 4 are listed. On the right, if pagesCount minus the right stack rises from 6 to 8,
        // spreads 7 and 8 are listed. The target spread is skipped because it gets its originals
        // on arrival.
        if (leftEdgePagesCount2 < leftEdgePagesCount)
        {
            for (int i = leftEdgePagesCount2; i < leftEdgePagesCount; ++i)
            {
                if (i == pageToIgnore)
                    continue;
                spreadsToRender.Add(i);
            }
        }
        if (rightEdgePagesCount2 > rightEdgePagesCount)
        {
            for (int i = rightEdgePagesCount + 1; i <= rightEdgePagesCount2; ++i)
            {
                if (i == pageToIgnore)
                    continue;

                spreadsToRender.Add(i);
            }
        }


        return flipIsFinishedBeforeUpdate;
    }
        
    /// <summary>
    /// A fixed list of six comic sections, used only for the corner swing.
    /// BookSectionManager.IsComicSection is used elsewhere.
    /// </summary>
    bool IsComicsSection(EBookSection current) {
        switch(current) {
            case EBookSection.ComicsIntro:
            case EBookSection.ComicsYard:
            case EBookSection.ComicsPark:
            case EBookSection.ComicsRoof:
            case EBookSection.ComicsBeach:
            case EBookSection.ComicsFinale:
                return true;
        }
        return false;
    }

    public bool IsFinished()
	{
		return pageSpread.IsFinished(setup.flipPercentForCornerBendSwitch);
    }


    public void SetEnabledMiniGameArrow(int spread, bool enabled)
    {
        // this != null uses Unity's destroyed-object check, so a call on a destroyed book does
        // nothing. Stands under both element roots of the spread are collected.
        if (this != null && spread >= 0 && spread < spreads.SpreadsCount())
        {
            List<AnimatedSetupLevelStand> components = new List<AnimatedSetupLevelStand>();
            GameObject leftElement = spreads.LeftElements(spread);
            if(leftElement != null)
            {
                components.AddRange(leftElement.GetComponentsInChildren<AnimatedSetupLevelStand>());
            }
            GameObject rightElement = spreads.RightElements(spread);
            if (rightElement != null)
            {
                components.AddRange(rightElement.GetComponentsInChildren<AnimatedSetupLevelStand>());
            }

            foreach(AnimatedSetupLevelStand stand in components)
            {
                stand.SetEnabledMiniGameArrow(enabled);
            }
        }
    }

    public bool IsAtMainMenu() {
        // This compares the target, so it returns true as soon as a flip toward the main menu
        // starts.
        return pageSpread.target == BookSectionManager.GetPageSpreadForSection(EBookSection.MainMenu);
    }

    public void FlipTo(int index) {
        // Requests are ignored while swiping is disabled or when the target is already the given
        // index.
        if (!swipeEnabled) {
            return;
        }
        if (pageSpread.target == index) {
            return;
        }
        Debug.Log ("Flip to " + index);
        previousPageIndex = (int)pageSpread.target;
        // Arrows on the spread being left are turned off before the target changes.
        SetEnabledMiniGameArrow(Mathf.RoundToInt(pageSpread.current), false);
        pageSpread.target = index;
        
        flickingSounds.Play();

        if (OnStartFlipping != null)
        {
            OnStartFlipping(index);
        }
    }

    public bool FlipToPreviousPage() {
        // Goes back one step only. The stored index is cleared on every call that finds one,
        // whether or not FlipTo acts on it, so a second call returns false until another FlipTo
        // records one.
        if (!previousPageIndex.HasValue) {
            return false;
        }
        FlipTo(previousPageIndex.Value);
        previousPageIndex = null;
        return true;
    }

    void OnSwipe(SwipeGesture gesture) {
        if (!swipeEnabled) {
            return;
        }
        if (ComicsController.IsActive) {
            return;
        }
        if(SceneManager.Instance.IsLoadingScene) {
            return;
        }
        // Right swipes, diagonals included, go back one spread and left swipes go forward, each
        // clamped to the min and max spread. Any other direction leaves last equal to first.
        var directionRight = FingerGestures.SwipeDirection.Right | FingerGestures.SwipeDirection.UpperRightDiagonal | FingerGestures.SwipeDirection.LowerRightDiagonal;
        var directionLeft = FingerGestures.SwipeDirection.Left | FingerGestures.SwipeDirection.UpperLeftDiagonal | FingerGestures.SwipeDirection.LowerLeftDiagonal;
        var first = (int)pageSpread.target;
        var last = first;
		int inc = 0;
        if ((gesture.Direction & directionRight) > 0) {
            last = Mathf.Max(setup.minPageSpread, (int)pageSpread.target - 1);
            inc = 1;
        } else if ((gesture.Direction & directionLeft) > 0) {
            last = Mathf.Min(setup.maxPageSpread, (int)pageSpread.target + 1);
            inc = -1;
        }
        Dictionary<string, string> data = new Dictionary<string, string>();
        data.Add(first.ToString(), last.ToString());
        // Analytics receives the first-to-last pair, with inc 1 for back, -1 for forward and 0
        // otherwise.
        Analytics.Action(Analytics.GetHashSection(), inc, data);
        // Flips only within one section. For example, from target 4 a right swipe reaches 3 only
        // if both spreads share a section.
        if (BookSectionManager.IsSameSection(spreads.GetSpreadSection(first), spreads.GetSpreadSection(last)))
        {
            FlipTo(last);
        }
    }

    /// <summary>
    /// Poses the spread's two pages around the renderer's offset, lays the spread elements down
    /// instantly and renders everything into one texture. Returns null when no renderer is
    /// assigned.
    /// </summary>
    Texture RenderTexture(int spreadIndex) {

        bool transformPages = false;
        if (textureRenderer == null)
        {
            Debug.Log("textureRenderer is null!");
            return null;
        }

        // The aspect ratio is two pages wide by one page high: pageWidth * 2 / pageHeight.
        textureRenderer.SetAspect(setup.pageWidth * 2f / setup.pageHeight);

        var content = new List<GameObject> (4);

        var center = textureRenderer.transform.position - transform.position;

        BookPageMesh leftPage = null;
        if (spreadIndex > 0) {
            leftPage = pages[spreadIndex - 1];
            leftPage.SetPagePositionForRender(setup, center, true, transformPages);
            content.Add(leftPage.gameObject);
        }
        BookPageMesh rightPage = null;
        if (spreadIndex < pages.Count) {
            rightPage = pages[spreadIndex];
            rightPage.SetPagePositionForRender(setup, center, false, transformPages);
            content.Add(rightPage.gameObject);
        }

        spreads.LaydownInstant(spreadIndex);
        var left = spreads.LeftElements(spreadIndex);
        if (left != null) content.Add(left);
        var right = spreads.RightElements(spreadIndex);
        if (right != null) content.Add(right);

        var result= textureRenderer.RenderWith (content.ToArray());

        // Once the render is taken, every rendered object is put on the BookMenu layer.
        SetBookLayer(content);
        if (transformPages)
        {
            if (leftPage != null) leftPage.RestorePositionAfterRender();
            if (rightPage != null) rightPage.RestorePositionAfterRender();
        }

        return result;
    }

    void SetBookLayer(List<GameObject> content) {
        foreach (var go in content) {
            go.SetLayerRecursively(LayerManager.BookMenu);
        }
    }

    /// <summary>
    /// FlipTo must come before swiping is disabled, because FlipTo ignores requests while swiping
    /// is off.
    /// </summary>
    public override void FlipToGame(Texture texture) {
        ButtonMessage.Enable(false);
        SetPageSpreadTexture(setup.pageForGame, texture);
        FlipTo(setup.pageForGame);
        swipeEnabled = false;
    }

    /// <summary>
    /// The texture is stored in the spreads before the bounds checks. The pages are updated only
    /// when 1 &lt;= index &lt; pages.Count.
    /// </summary>
    void SetPageSpreadTexture(int index, Texture texture) {
        spreads.AssignRenderedTexture(index, texture);
        if(index >= pages.Count) {
            Debug.LogWarning("Game page index too big");
            return;
        }
        if(index - 1 < 0) {
            Debug.LogWarning("Game page index too small");
            return;
        }
        var first = pages[index - 1];
        var last = pages[index];
        first.SetTexture(setup, texture, true, 1);
        last.SetTexture(setup, texture, true, 0);
    }

    /// <summary>
    /// Changes the shader on the shared material. Pages are built from it in Start, so a call
    /// during Awake reaches every page.
    /// </summary>
    internal void SetPageShader(Shader shader)
    {
        if (defaultPageMaterial != null && shader != null)
        { 
            defaultPageMaterial.shader = shader;
        }
    }

    internal void SetAdditionalPagesCount(int value)
    {
        setup.additionalPagesMaxCount = value;
    }

    internal void SetRenderParams(bool renderToTexture, int renderTextureQuality)
    {
        // When false, RenderTexturesForThisFrame never renders new snapshots and only applies
        // stored ones.
        this.renderToTexture = renderToTexture;

        if (textureRenderer != null)
        {
            textureRenderer.SetRenderTextureQuality(renderTextureQuality);
        }
    }

    /// <summary>
    /// Finds the scene's book and tells the stands on its rounded current spread to stand up. Does
    /// nothing if no book exists.
    /// </summary>
    internal static void RefreshAllStandsOnCurrentPage()
    {
        BookMesh book = FindObjectOfType<BookMesh>();
        if(book == null)
        {
            return;
        }
        int index = Mathf.RoundToInt(book.pageSpread.current);
        List<AnimatedSetupLevelStand> components = new List<AnimatedSetupLevelStand>();
        GameObject leftElement = book.spreads.LeftElements(index);
        if (leftElement != null)
        {
            components.AddRange(leftElement.GetComponentsInChildren<AnimatedSetupLevelStand>());
        }
        GameObject rightElement = book.spreads.RightElements(index);
        if (rightElement != null)
        {
            components.AddRange(rightElement.GetComponentsInChildren<AnimatedSetupLevelStand>());
        }

        foreach (AnimatedSetupLevelStand stand in components)
        {
            stand.OnPageStandUp();
        }
    }
}
