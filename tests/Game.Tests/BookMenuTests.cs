using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Area H, the book menu: the book is built as its scene would hold it (the book with its spreads under a
/// spreads root, each spread's left and right page with their elements), from the game's own classes.
/// </summary>
public class BookMenuTests : EngineTestBase
{
    public BookMenuTests()
    {
        Engine.SetStatic(typeof(BookSectionManager), "spreadIndexForSection", new Dictionary<EBookSection, List<int>>());
        Engine.SetStatic(typeof(AppConfig), "CachedBundleId", null);
        Engine.SetStatic(typeof(InappController), "currentPurchase", null);
        ButtonMessage.Enable(true);
    }

    // ---- the scene ----

    class Book
    {
        public BookMesh mesh;
        public BookSpreadsSetup spreads;
        public PageSpreadSetup[] spread;
        public SceneManager sceneManager;
        public CurrentPageSpread PageSpread { get { return (CurrentPageSpread)Engine.Get(mesh, "pageSpread"); } }
        public BookPageMesh Page(int i) { return mesh.transform.Find("pages").GetChild(i).GetComponent<BookPageMesh>(); }
    }

    /// <summary>
    /// The book resting on spread start, one spread per section given, each with its left and right page.
    /// Call inside Engine.Build.
    /// </summary>
    static Book MakeBook(int start, params EBookSection[] sections)
    {
        Book book = new Book();
        book.sceneManager = new GameObject("SceneManager").AddComponent<SceneManager>();
        GameObject go = new GameObject("book");
        book.mesh = go.AddComponent<BookMesh>();
        book.spreads = go.AddComponent<BookSpreadsSetup>();
        go.AddComponent<RandomSoundLoop>();
        go.AddComponent<SwipeRecognizer>();
        GameObject root = new GameObject("spreads");
        root.transform.parent = go.transform;
        book.spread = new PageSpreadSetup[sections.Length];
        for (int i = 0; i < sections.Length; i++)
        {
            book.spread[i] = AddSpread<PageSpreadSetup>(root, i, sections[i]);
        }
        Engine.Set(book.spreads, "spreadsRoot", root.transform);
        Engine.Set(book.spreads, "defaultMaterial", new Material((Shader)null));
        Engine.Set(book.spreads, "defaultChildMaterial", new Material((Shader)null));
        Engine.Set(book.mesh, "pageSpread", new CurrentPageSpread(start));
        Engine.Set(book.mesh, "defaultPageMaterial", new Material((Shader)null));
        Engine.Set(book.mesh, "bookCover", Child(go, "cover").AddComponent<BookCoverMesh>());
        Engine.Set(book.mesh, "bookEdge", Child(go, "edge").AddComponent<BookEdgeMesh>());
        return book;
    }

    static T AddSpread<T>(GameObject root, int index, EBookSection section) where T : PageSpreadSetup
    {
        GameObject go = Child(root, string.Format("spread {0:00}", index));
        T spread = go.AddComponent<T>();
        spread.section = section;
        spread.left = Child(go, "left").AddComponent<PageSpreadSide>();
        spread.right = Child(go, "right").AddComponent<PageSpreadSide>();
        return spread;
    }

    static GameObject Child(GameObject parent, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent.transform;
        return go;
    }

    /// <summary>
    /// A pop-up element at (x, y) on a page (x from the spine, y from the bottom), with a stand.
    /// </summary>
    static PageElement AddElement(PageSpreadSide side, string name, float x, float y)
    {
        return AddElement<PageStand>(side, name, x, y);
    }

    static PageElement AddElement<TStand>(PageSpreadSide side, string name, float x, float y) where TStand : PageStand
    {
        GameObject go = Child(side.gameObject, name);
        PageElement element = go.AddComponent<PageElement>();
        Engine.Set(element, "pagePosition", new Vector3(x, y, 0));
        Engine.Set(element, "pageSize", new Vector3(1, 1, 0));
        go.AddComponent<TStand>();
        return element;
    }

    static void AssertNear(Vector3 expected, Vector3 actual)
    {
        Assert.True(Vector3.Distance(expected, actual) < 0.001f, "expected " + expected + " got " + actual);
    }

    static void Swipe(float dx)
    {
        Engine.MouseDown(new Vector3(400, 300, 0));
        Frames(1);
        Engine.MouseUp(new Vector3(400 + dx, 300, 0));
        Frames(1);
    }

    static void Settle(Book book, int frames = 120)
    {
        for (int i = 0; i < frames && !book.mesh.IsFinished(); i++) Frames(1);
        Frames(1);
    }

    static readonly EBookSection[] menuAndYard =
    {
        EBookSection.ComicsIntro, EBookSection.MainMenu, EBookSection.Yard, EBookSection.Yard,
        EBookSection.Shop, EBookSection.ShopSkins, EBookSection.ShopCoins
    };

    // ---- H1 the book ----

    [Fact]
    public void SwipeTurnsOneSpreadWithinItsSectionsAndBackButtonGoesBackThenToTheMenu()
    {
        Book book = null;
        Engine.Build(() => book = MakeBook(2, menuAndYard));
        MainMenuController menu = null;
        Engine.Build(() =>
        {
            menu = new GameObject("menu").AddComponent<MainMenuController>();
            Engine.Set(menu, "book", book.mesh);
        });
        var started = new List<int>();
        var finished = new List<KeyValuePair<EBookSection, int>>();
        book.mesh.OnStartFlipping += i => started.Add(i);
        book.mesh.OnFlippingFinish += (s, i) => finished.Add(new KeyValuePair<EBookSection, int>(s, i));
        Frames(1);

        Assert.Equal(7, book.mesh.transform.Find("pages").childCount);
        Assert.Equal(15 * 6 * 2, book.Page(2).GetComponent<MeshFilter>().sharedMesh.vertices.Length);
        Assert.True(book.Page(2).renderer.bounds.center.x > 0, "page 2 lies right at spread 2");

        Swipe(-200);
        Settle(book);
        Assert.Equal(new[] { 3 }, started);
        Assert.Equal(3, Mathf.RoundToInt(book.PageSpread.current));
        Assert.Contains(new KeyValuePair<EBookSection, int>(EBookSection.Yard, 3), finished);
        Assert.True(book.Page(2).renderer.bounds.center.x < 0, "page 2 turned to the left");
        Assert.True(book.Page(3).renderer.bounds.center.x > 0);

        // Spread 4 is the shop: a swipe does not cross into it.
        Swipe(-200);
        Frames(30);
        Assert.Equal(3f, book.PageSpread.target);
        Assert.Equal(new[] { 3 }, started);

        menu.FlipToPreviousPageIfNeeded();
        Assert.Equal(2f, book.PageSpread.target);
        Settle(book);
        menu.FlipToPreviousPageIfNeeded();
        Assert.Equal(1f, book.PageSpread.target);
        Settle(book);
        Assert.False(Engine.QuitRequested);
        menu.FlipToPreviousPageIfNeeded();
        Assert.True(Engine.QuitRequested);
    }

    // ---- H2 sections and bookmarks ----

    [Fact]
    public void SpreadsRegisterTheirSectionsInSceneOrderAndTiersMapPerEdition()
    {
        Engine.Build(() =>
        {
            SceneManager manager = new GameObject("SceneManager").AddComponent<SceneManager>();
            manager.enableFlyinEffectInBook = false;
            GameObject go = new GameObject("book");
            BookSpreadsSetup spreads = go.AddComponent<BookSpreadsSetup>();
            GameObject root = Child(go, "spreads");
            AddSpread<PageSpreadSetup>(root, 3, EBookSection.Yard);
            AddSpread<PageSpreadSetup>(root, 0, EBookSection.MainMenu);
            AddSpread<GamePageSpreadSetup>(root, 1, EBookSection.Yard);
            AddSpread<PageSpreadSetup>(root, 2, EBookSection.Yard);
            AddSpread<PageSpreadSetup>(root, 4, EBookSection.Shop);
            Engine.Set(spreads, "spreadsRoot", root.transform);
        });

        // Without the fly-in the game spread is left out before the sections are counted.
        Assert.Equal(new List<int> { 1, 2 }, BookSectionManager.GetIndexes(EBookSection.Yard));
        Assert.Equal(1, BookSectionManager.GetPageSpreadForSection(EBookSection.Yard));
        Assert.Equal(3, BookSectionManager.GetPageSpreadForSection(EBookSection.Shop));
        Assert.Equal(0, BookSectionManager.GetPageSpreadForSection(EBookSection.Park));
        Assert.True(BookSectionManager.IsSameSection(EBookSection.Shop, EBookSection.MiniGames));
        Assert.False(BookSectionManager.IsSameSection(EBookSection.Yard, EBookSection.Shop));

        Assert.Equal(EBookSection.Park, BookSectionManager.SectionForTier(1));
        Assert.Equal(3, BookSectionManager.TierForSection(EBookSection.Beach));
        Assert.Equal(EBookSection.Park, BookSectionManager.NextSection(EBookSection.ComicsPark));

        Engine.SetStatic(typeof(AppConfig), "CachedBundleId", AppConfig.BUNDLE_ID_PARK_ANDROID);
        try
        {
            Assert.Equal(EBookSection.PaidPark1, BookSectionManager.SectionForTier(1));
            Assert.Equal(1, BookSectionManager.TierForSection(EBookSection.PaidPark1));
            Assert.Equal(0, BookSectionManager.TierForSection(EBookSection.ToBeContinued));
            Assert.Equal(EBookSection.ComicsPark, BookSectionManager.NextSection(EBookSection.ComicsPark));
        }
        finally
        {
            Engine.SetStatic(typeof(AppConfig), "CachedBundleId", null);
        }
    }

    static Bookmark MakeBookmark(string name, EBookSection section, Vector3 at)
    {
        GameObject go = new GameObject(name);
        go.transform.position = at;
        go.AddComponent<ButtonMessage>();
        Animation animation = go.AddComponent<Animation>();
        AnimationClip clip = new AnimationClip();
        clip.SetCurve("", typeof(Transform), "localPosition.y", AnimationCurve.Linear(0f, 0f, 0.5f, 1f));
        animation.AddClip(clip, "bookmark");
        Bookmark bookmark = go.AddComponent<Bookmark>();
        Engine.Set(bookmark, "section", section);
        Engine.Set(bookmark, "relatedSection", new[] { section });
        Engine.Set(bookmark, "animController", animation);
        GameObject ribbon = Child(go, "ribbon");
        ribbon.AddComponent<SkinnedMeshRenderer>().sharedMaterial = new Material((Shader)null);
        Engine.Set(bookmark, "notLoadedMaterial", new Material((Shader)null));
        return bookmark;
    }

    [Fact]
    public void BookmarkBadgeCountsANewlyOpenedLocationAndItsFlipOpensThatSpreadUntilThePageStandsUp()
    {
        // Tier 0 was shown locked last time; it is open now.
        PlayerPrefs.SetInt("a_location_0_locked", 1);
        Book book = null;
        Bookmark menuMark = null, yardMark = null, shopMark = null;
        ReconditionsCounter yardBadge = null;
        Engine.Build(() =>
        {
            book = MakeBook(0, EBookSection.MainMenu, EBookSection.Yard, EBookSection.Yard, EBookSection.Shop);
            PageElement stand = AddElement(book.spread[2].right, "location", 2f, 1f);
            stand.gameObject.AddComponent<AnimatedSetupLevelStand>();

            GameObject bar = new GameObject("bookmarks");
            bar.transform.position = new Vector3(0, 5, 0);
            BookmarkManager manager = bar.AddComponent<BookmarkManager>();
            Engine.Set(manager, "obj", bar.transform);
            Engine.Set(manager, "show", Child(bar, "show").transform);
            Engine.Set(manager, "hide", Child(bar, "hide").transform);
            shopMark = MakeBookmark("bm 2 shop", EBookSection.Shop, Vector3.zero);
            menuMark = MakeBookmark("bm 0 menu", EBookSection.MainMenu, Vector3.zero);
            yardMark = MakeBookmark("bm 1 yard", EBookSection.Yard, Vector3.zero);
            yardBadge = Child(yardMark.gameObject, "badge").AddComponent<ReconditionsCounter>();
        });
        Frames(2);

        // Laid out by name, 0.9 apart, centred on the bar.
        AssertNear(new Vector3(-1.35f, 5, 0), menuMark.transform.position);
        AssertNear(new Vector3(-0.45f, 5, 0), yardMark.transform.position);
        AssertNear(new Vector3(0.45f, 5, 0), shopMark.transform.position);
        Assert.Equal(1, (int)Engine.Get(yardBadge, "count"));

        // With a pending item the bookmark opens the item's spread, not its section's first one.
        yardMark.SendMessage("Flip");
        Assert.Equal(2f, book.PageSpread.target);
        Assert.True((bool)Engine.Get(yardMark, "isActive"));
        Assert.False((bool)Engine.Get(menuMark, "isActive"));
        Settle(book);
        Frames(30);
        Assert.Equal(0, (int)Engine.Get(yardBadge, "count"));
        Assert.Equal(0, PlayerPrefs.GetInt("a_location_0_locked"));

        shopMark.SendMessage("Flip");
        Assert.Equal(3f, book.PageSpread.target);
        Assert.True((bool)Engine.Get(shopMark, "isActive"));
        Assert.False((bool)Engine.Get(yardMark, "isActive"));
    }

    // ---- H3 render cache and fly-in ----

    static BookTextureRenderer MakeTextureRenderer(GameObject parent, RenderTexture target)
    {
        GameObject go = Child(parent, "renderer");
        Camera camera = Child(go, "camera").AddComponent<Camera>();
        camera.targetTexture = target;
        return go.AddComponent<BookTextureRenderer>();
    }

    [Fact]
    public void SpreadsOutOfSightAreRenderedIntoTheCacheOneAFrameOnceTheBookHasSettled()
    {
        Engine.SetLayerName(8, "MenuBookRenderTexture");
        Engine.SetLayerName(9, "MenuBookUI");
        RenderTexture target = new RenderTexture(64, 32, 16, RenderTextureFormat.ARGB32);
        Texture2D page = new Texture2D(8, 8);
        Engine.Set(page, "texels", Filled(64, Color.red));
        Graphics.Blit(page, target);
        Book book = null;
        Engine.Build(() =>
        {
            book = MakeBook(1, menuAndYard);
            Engine.Set(book.mesh, "textureRenderer", MakeTextureRenderer(book.mesh.gameObject, target));
        });

        // The engine calls OnPostRender on the camera's scripts after each frame is drawn.
        for (int i = 0; i < 60; i++)
        {
            Frames(1);
            book.mesh.SendMessage("OnPostRender");
        }

        // Spread 1 is shown and the menu; the first and last are never textured.
        Assert.False(book.spreads.HasRenderedTexture(1));
        for (int i = 2; i <= 5; i++)
        {
            Assert.True(book.spreads.HasRenderedTexture(i), "spread " + i);
        }
        // The first one rendered took the render camera's picture; the render texture is then discarded.
        Assert.Equal(Color.red, ((Texture2D)book.spread[2].renderedTexture).GetPixel(10, 10));
        Texture2D rendered = (Texture2D)book.spread[3].renderedTexture;
        Assert.Equal(64, rendered.width);
        Assert.NotSame(rendered, book.spread[4].renderedTexture);
        // Rendered pages go back to the book's layer.
        Assert.Equal(9, book.Page(3).gameObject.layer);
        // The page turning into view shows the cached picture, its half on each page.
        Assert.Same(rendered, book.Page(2).renderer.sharedMaterials[1].mainTexture);
    }

    static Color[] Filled(int count, Color color)
    {
        Color[] colors = new Color[count];
        for (int i = 0; i < count; i++) colors[i] = color;
        return colors;
    }

    [Fact]
    public void TheLevelsLastFrameFliesIntoTheGameSpreadThenTheBookTurnsToTheLevelsSection()
    {
        BookCamera bookCamera = null;
        Book book = null;
        Engine.RegisterScene("FlippyBook", () =>
        {
            book = new Book();
            GameObject go = new GameObject("book");
            book.mesh = go.AddComponent<BookMesh>();
            book.spreads = go.AddComponent<BookSpreadsSetup>();
            go.AddComponent<RandomSoundLoop>();
            GameObject root = Child(go, "spreads");
            book.spread = new PageSpreadSetup[]
            {
                AddSpread<PageSpreadSetup>(root, 0, EBookSection.ComicsIntro),
                AddSpread<PageSpreadSetup>(root, 1, EBookSection.MainMenu),
                AddSpread<GamePageSpreadSetup>(root, 2, EBookSection.MainMenu),
                AddSpread<PageSpreadSetup>(root, 3, EBookSection.Yard),
                AddSpread<PageSpreadSetup>(root, 4, EBookSection.Yard),
                AddSpread<PageSpreadSetup>(root, 5, EBookSection.Shop),
            };
            Engine.Set(book.spreads, "spreadsRoot", root.transform);
            Engine.Set(book.mesh, "pageSpread", new CurrentPageSpread(1));
            Engine.Set(book.mesh, "defaultPageMaterial", new Material((Shader)null));
            Engine.Set(book.mesh, "bookCover", Child(go, "cover").AddComponent<BookCoverMesh>());
            Engine.Set(book.mesh, "bookEdge", Child(go, "edge").AddComponent<BookEdgeMesh>());
            GameObject cameraGo = new GameObject("book camera");
            bookCamera = cameraGo.AddComponent<BookCamera>();
            bookCamera.timeout = 0.5f;
            Engine.Set(bookCamera, "menuPoint", Child(go, "menu view").transform);
            GameObject gameView = Child(go, "game view");
            gameView.transform.position = new Vector3(0, -3, 0);
            Engine.Set(bookCamera, "gamePoint", gameView.transform);
        });
        Camera gameCamera = null;
        Engine.Build(() =>
        {
            new GameObject("SceneManager").AddComponent<SceneManager>();
            gameCamera = new GameObject("game camera").AddComponent<Camera>();
        });
        Frames(1);

        Texture2D lastFrame = new Texture2D(4, 2);
        Engine.Set(lastFrame, "texels", Filled(8, Color.green));
        Texture grabbed = null;
        ScreenToTexture.Grab(t => grabbed = t, new Rect(0, 0, 1, 1), lastFrame, gameCamera);
        Assert.Equal(1024, grabbed.width);
        Assert.Equal(Color.green, ((Texture2D)grabbed).GetPixel(500, 200));

        FromGameToVictoryTextureHolder.TransferTexture(grabbed, null, EBookSection.Yard, 1);
        Application.LoadLevel("FlippyBook");
        Frames(2);

        // The book opens on the game spread showing the frame, the camera down over it.
        Assert.Equal(2f, book.PageSpread.current);
        Assert.Same(grabbed, book.Page(1).renderer.sharedMaterials[1].mainTexture);
        Assert.Same(grabbed, book.Page(2).renderer.sharedMaterials[0].mainTexture);
        Assert.Equal(new Vector3(0, -3, 0), bookCamera.transform.position);

        Frames(20);
        Assert.Equal(Vector3.zero, bookCamera.transform.position);
        Assert.Equal(4f, book.PageSpread.target);
        Frames(30);
        Assert.Null(Object.FindObjectOfType<FromGameToVictoryTextureHolder>());
    }

    [Fact]
    public void TheBookOpensWhereTheGameLeftItOnce()
    {
        Engine.RegisterScene("FlippyBook", () => MakeBook(1, menuAndYard));
        Engine.Build(() => new GameObject("SceneManager").AddComponent<SceneManager>());
        DataScript.LevelInfo level = DataScript.Tiers[0].levels[7];
        BookStartPosition.OpenBookOnCurrentLevelSpread(level);
        Application.LoadLevel("FlippyBook");
        Frames(2);

        BookMesh book = Object.FindObjectOfType<BookMesh>();
        CurrentPageSpread spread = (CurrentPageSpread)Engine.Get(book, "pageSpread");
        // Levels from the seventh on are on the second spread of their section.
        Assert.Equal(3f, spread.current);
        Assert.Equal(3f, spread.target);
        Assert.Null(Object.FindObjectOfType<BookStartPosition>());
    }

    // ---- H4 comics ----

    static BookCamera MakeComicsCamera(float hold)
    {
        GameObject go = new GameObject("book camera");
        BookCamera camera = go.AddComponent<BookCamera>();
        camera.timeout = 0.2f;
        camera.timeoutComicShow = hold;
        Engine.Set(camera, "menuPoint", Child(go, "menu").transform);
        Transform[] panels = new Transform[4];
        for (int i = 0; i < 4; i++) panels[i] = Child(go, "panel " + i).transform;
        Engine.Set(camera, "comixPoints", panels);
        return camera;
    }

    [Fact]
    public void TheIntroComicPlaysPageByPageIsRecordedAndOnlyThenCanBeSkipped()
    {
        Book book = null;
        Engine.Build(() =>
        {
            book = MakeBook(2, EBookSection.ComicsIntro, EBookSection.ComicsIntro, EBookSection.MainMenu, EBookSection.Yard);
            MakeComicsCamera(1f);
            new GameObject("comics").AddComponent<ComicsController>();
            new GameObject("start page").AddComponent<StartPageInitializer>();
        });
        Frames(2);
        Assert.True(ComicsController.IsActive);

        // A tap during the first showing only moves on to the next panel.
        Frames(60);
        Engine.MouseDown(new Vector3(10, 10, 0));
        Frames(1);
        Engine.MouseUp(new Vector3(10, 10, 0));
        Frames(30);
        Assert.True(ComicsController.IsActive);
        Assert.False(Persistence.IsComicsPlayed(EComics.Start));
        int framesToEnd = 0;
        while (ComicsController.IsActive && framesToEnd < 1000)
        {
            Frames(1);
            framesToEnd++;
        }
        Assert.True(framesToEnd > 150, "both pages' panels were held");
        Assert.True(Persistence.IsComicsPlayed(EComics.Start));
        Assert.Equal(2f, book.PageSpread.target);
        Settle(book);

        ComicsController.ShowIntro();
        Frames(2);
        Assert.True(ComicsController.IsActive);
        Engine.PressKey(KeyCode.Escape);
        int framesToSkip = 0;
        while (ComicsController.IsActive && framesToSkip < 1000)
        {
            Frames(1);
            framesToSkip++;
        }
        Engine.ReleaseKey(KeyCode.Escape);
        Assert.True(framesToSkip < 90, "skipped after the first page's flip: " + framesToSkip);
        Assert.Equal(2f, book.PageSpread.target);
    }

    // ---- H5 page elements ----

    [Fact]
    public void PageElementsStandOnTheirOpenPageWithTheirButtonAndLieDownWhenItTurns()
    {
        Book book = null;
        PageElement sign = null, leftSign = null;
        GameObject receiver = null, child = null;
        Engine.Build(() =>
        {
            book = MakeBook(2, menuAndYard);
            sign = AddElement(book.spread[2].right, "sign", 2f, 1f);
            receiver = new GameObject("receiver");
            PageButton button = sign.gameObject.AddComponent<PageButton>();
            Engine.Set(button, "target", receiver);
            Engine.Set(button, "message", "OpenLevel");
            PageElementChild grow = sign.gameObject.AddComponent<PageElementChild>();
            child = Child(sign.gameObject, "arrow");
            grow.child = child.transform;
            leftSign = AddElement(book.spread[3].left, "left sign", 2f, 1f);
        });
        Frames(20);

        PageStand stand = sign.GetComponent<PageStand>();
        Assert.Equal(1f, (float)Engine.Get(stand, "percent"));
        Assert.True(sign.GetComponent<ButtonMessage>().PressEnabled);
        Assert.Equal(Vector3.one, child.transform.localScale);
        // Lying, its top edge points up the page; standing, it points off the page toward the reader.
        Assert.True(Vector3.Dot(sign.transform.forward, Vector3.down) > 0.9f);
        Assert.Equal(0f, (float)Engine.Get(leftSign.GetComponent<PageStand>(), "percent"));

        book.mesh.FlipTo(3);
        Frames(5);
        Assert.False(sign.GetComponent<ButtonMessage>().PressEnabled);
        Settle(book);
        Frames(20);
        Assert.Equal(0f, (float)Engine.Get(stand, "percent"));
        Assert.True(Vector3.Dot(sign.transform.forward, Vector3.forward) > 0.9f);
        Assert.Equal(Vector3.zero, child.transform.localScale);
        Assert.Equal(1f, (float)Engine.Get(leftSign.GetComponent<PageStand>(), "percent"));
    }

    [Fact]
    public void MinigamePageShowsTheOldLockThenUnlocksAsItStandsUp()
    {
        PlayerPrefs.SetInt("a_minigame_locked_0", 1);
        int last = DataScript.Tiers[0].levels.Count - 1;
        Persistence.SetScoreStatus(0, last, new ScoreStatus(100, 10, false));
        Book book = null;
        PageElement lockImage = null;
        GameObject effect = Engine.CreatePrefab("unlock effect");
        AnimatedMinigameStand animated = null;
        Engine.Build(() =>
        {
            book = MakeBook(0, EBookSection.MainMenu, EBookSection.MiniGames, EBookSection.Shop);
            PageElement page = AddElement(book.spread[1].right, "minigames", 0.5f, 0.5f);
            animated = page.gameObject.AddComponent<AnimatedMinigameStand>();
            PageElement standElement = AddElement<BlockedByLevelPageStand>(book.spread[1].right, "egg run", 2f, 1f);
            BlockedByLevelPageStand stand = standElement.GetComponent<BlockedByLevelPageStand>();
            stand.tier = 0;
            lockImage = AddElement(book.spread[1].right, "lock", 2f, 1.5f);
            lockImage.gameObject.AddComponent<PageElementMesh>();
            stand.blockImage = lockImage;
            Engine.Set(stand, "reconditionChecker", animated);
            Engine.Set(animated, "stands", new[] { stand });
            Engine.Set(animated, "effectPrefab", effect);
            InitMiniGamePage init = page.gameObject.AddComponent<InitMiniGamePage>();
            Engine.Set(init, "stands", new[] { stand });
        });
        Frames(1);
        Assert.True(lockImage.GetComponent<PageElementMesh>().enabled, "shown locked as last time");

        book.mesh.FlipTo(1);
        Settle(book);
        Frames(30);
        Assert.False(lockImage.GetComponent<PageElementMesh>().enabled);
        Assert.NotNull(book.spread[1].right.transform.Find("egg run/unlock effect(Clone)"));
        Assert.Equal(0, PlayerPrefs.GetInt("a_minigame_locked_0"));
    }

    // ---- H6 pop-ups ----

    static CloudLocationUnlock MakeLocationCloud(out GameObject byStars, out GameObject byStore, out TextMesh description)
    {
        GameObject go = new GameObject("location cloud");
        CloudLocationUnlock cloud = go.AddComponent<CloudLocationUnlock>();
        description = Child(go, "description").AddComponent<TextMesh>();
        Engine.Set(cloud, "labelDescription", description);
        Engine.Set(cloud, "labelPrice", Child(go, "price").AddComponent<TextMesh>());
        byStars = Child(go, "by stars");
        byStore = Child(go, "by store");
        Engine.Set(cloud, "itemUnlockByStars", byStars);
        Engine.Set(cloud, "itemUnlockByReal", byStore);
        ShowHideObjectSpecial mover = Child(go, "mover").AddComponent<ShowHideObjectSpecial>();
        Engine.Set(mover, "obj", mover.transform);
        Engine.Set(mover, "show", Child(go, "shown").transform);
        Engine.Set(mover, "hide", Child(go, "hidden").transform);
        Engine.Set(cloud, "mover", mover);
        return cloud;
    }

    [Fact]
    public void ALocationOpensByStarsWhileItsStorePurchaseFailsUnpaid()
    {
        // The paid edition, with the configuration the free one ships.
        TextAsset config = Resources.Load<TextAsset>("Configs/" + AppConfig.BUNDLE_ID_FREE_ANDROID + "/-1");
        Engine.RegisterResource("Configs/" + AppConfig.BUNDLE_ID_PARK_ANDROID + "/-1", config);
        Engine.SetStatic(typeof(AppConfig), "CachedBundleId", AppConfig.BUNDLE_ID_PARK_ANDROID);
        try
        {
            Book book = null;
            CloudLocationUnlock cloud = null;
            GameObject byStars = null, byStore = null;
            TextMesh description = null;
            Engine.Build(() =>
            {
                book = MakeBook(1, menuAndYard);
                Engine.Set(new GameObject("menu").AddComponent<MainMenuController>(), "book", book.mesh);
                cloud = MakeLocationCloud(out byStars, out byStore, out description);
            });
            Frames(1);

            CloudLocationUnlock.Init(40, 30, 1);
            Assert.True(byStars.activeSelf);
            Assert.False(byStore.activeSelf);
            Assert.Contains("40", description.text);
            Assert.False(book.mesh.swipeEnabled);
            cloud.SendMessage("ClickItem");
            Assert.True(Persistence.TierUnlockBought(1));
            Assert.True(book.mesh.swipeEnabled);

            CloudLocationUnlock.Init(10, 60, 2);
            Assert.False(byStars.activeSelf);
            Assert.True(byStore.activeSelf);
            cloud.SendMessage("ClickItem");
            Frames(10);
            Assert.False(Persistence.TierUnlockBought(2));
            Assert.False(book.mesh.swipeEnabled);
            cloud.Hide();
            Assert.True(book.mesh.swipeEnabled);
        }
        finally
        {
            Engine.SetStatic(typeof(AppConfig), "CachedBundleId", null);
        }
    }

    // ---- the shop and profile pages and their pop-ups, as the host's book holds them (BookPages) ----

    // The booted game's play time stays in a static (GameTime): a test's fresh start counts it from zero again.
    static BookMenuTests()
    {
        Engine.ResetHooks.Add(() => Engine.SetStatic(typeof(GameTime), "gameTime", 0f));
    }

    /// <summary>
    /// The game as a returning player starts it (the intro comic seen): boot, the book menu, then the book
    /// turned to a section by the game's own call, its page elements standing.
    /// </summary>
    internal static BookMesh OpenBook(EBookSection section)
    {
        Engine.SetStatic(typeof(BookSectionManager), "spreadIndexForSection", new Dictionary<EBookSection, List<int>>());
        Engine.SetStatic(typeof(AppInitializator), "isInitialited", false);
        Persistence.SetComicsPlayed(EComics.Start);
        Scenes.Register();
        Application.LoadLevel("Boot");
        Frames(2);
        SceneManager.Instance.LoadMainMenuAsync();
        Frames(2);
        BookMesh book = Object.FindObjectOfType<BookMesh>();
        Turn(book, section);
        return book;
    }

    /// <summary>Turns the book to a section and waits until its page elements stand.</summary>
    internal static void Turn(BookMesh book, EBookSection section)
    {
        BookSectionManager.FlipToSection(section, book);
        for (int i = 0; i < 300 && !book.IsFinished(); i++) Frames(1);
        Frames(40);
    }

    /// <summary>A tap on a button: it fires only while pressable (a page element's, while its page stands).</summary>
    internal static void Tap(Component button)
    {
        Assert.True(button.GetComponent<ButtonMessage>().PressEnabled, button.name + " can be pressed");
        button.SendMessage("Fire");
    }

    /// <summary>The back key, pressed for a frame; what it closes has time to close.</summary>
    internal static void PressBack()
    {
        Engine.PressKey(KeyCode.Escape);
        Frames(1);
        Engine.ReleaseKey(KeyCode.Escape);
        Frames(30);
    }

    [Fact]
    public void ASkinUnlockedSinceLastSeenPlaysItsEffectOnceWhenItsPageStandsUp()
    {
        BookMesh book = OpenBook(EBookSection.MainMenu);
        SkinElement skin = System.Array.Find(book.GetComponentsInChildren<SkinElement>(true), e => e.Item.uniqueIdentifier == "skin8ball");
        Transform egg = skin.GetComponent<PageElementChild>().child;
        // First seen locked: nothing new.
        Assert.Equal("Locked", PlayerPrefs.GetString("a_skin_skin8ball_current"));

        // Its lock is the last level of the first tier.
        Persistence.SetScoreStatus(0, 11, new ScoreStatus(100, 10, false));
        Turn(book, EBookSection.ShopSkins);
        Assert.Equal(1, egg.childCount);
        Assert.Equal("Unlocked", PlayerPrefs.GetString("a_skin_skin8ball_current"));

        Turn(book, EBookSection.ShopAbilities);
        Turn(book, EBookSection.ShopSkins);
        Assert.Equal(1, egg.childCount);
    }

    [Fact]
    public void AbilityDescriptionShowsTheAbilitysNameAndTextAndIconAndTheBackKeyClosesIt()
    {
        OpenBook(EBookSection.ShopAbilities);
        PackAbilityUI pack = System.Array.Find(Object.FindObjectsOfType<PackAbilityUI>(), p => p.MyShopItem.ability == EAbility.Thrust);
        AbilityDescriptionCloud cloud = Object.FindObjectOfType<AbilityDescriptionCloud>();
        ShowHideObjectSpecial mover = (ShowHideObjectSpecial)Engine.Get(cloud, "mover");
        GameObject shield = (GameObject)Engine.Get(Object.FindObjectOfType<UIBlocker>(), "obj");

        Tap(pack.transform.Find("info"));
        Frames(30);
        // The ability's name and text as the game's texts give them for the shop item.
        TextMesh name = new GameObject("name").AddComponent<TextMesh>(), text = new GameObject("text").AddComponent<TextMesh>();
        Text.SetItemNameAndDesc(pack.MyShopItem.uniqueIdentifier, name, text);
        Assert.Equal(name.text, ((TextMesh)Engine.Get(cloud, "labelName")).text);
        Assert.Equal(text.text, ((TextMesh)Engine.Get(cloud, "labelDesc")).text);
        Assert.Equal("icon Thrust", ((Transform)Engine.Get(cloud, "icon")).renderer.material.mainTexture.name);
        Assert.True(mover.IsAtShowPosition);
        Assert.True(shield.activeSelf);

        PressBack();
        Assert.True(mover.IsAtHidePosition);
        Assert.False(shield.activeSelf);
    }

    [Fact]
    public void AnAbilityPackIsBoughtWithCoinsByTappingItsPriceTwice()
    {
        Persistence.UnlockAbility(EAbility.Thrust);
        Persistence.SetMoney(150);
        OpenBook(EBookSection.ShopAbilities);
        PackAbilityUI pack = System.Array.Find(Object.FindObjectsOfType<PackAbilityUI>(), p => p.MyShopItem.ability == EAbility.Thrust);
        AbilityElement tier = pack.Items[0];
        TextMesh uses = (TextMesh)Engine.Get(pack, "currentAbilityCount");
        Assert.Equal("1", uses.text);

        Tap(tier);
        Assert.Equal(AbilityElement.EAbilityElementState.Pressed, tier.State);
        Assert.Equal(150, Persistence.GetMoney());
        Tap(tier);
        Frames(30);
        Assert.Equal(50, Persistence.GetMoney());
        Assert.Equal(1 + (int)tier.CostInfo.amount, Persistence.GetAbilityUsesLeft(EAbility.Thrust));
        Assert.Equal((1 + tier.CostInfo.amount).ToString(), uses.text);
    }

    [Fact]
    public void ACoinPackTappedOnTheCoinsPageIsAskedOfTheStoreWhichAnswersUnpaid()
    {
        Engine.SetStatic(typeof(ServerInteraction.Server), "sid", null);
        foreach (string flag in new[] { "requested", "isPurchaseAvailable" }) Engine.SetStatic(typeof(InappController), flag, false);
        using (GameServer server = GameServer.Start())
        {
            AppConfig.SERVER_URL = server.BaseUrl;
            OpenBook(EBookSection.ShopCoins);
            // The store is asked once the game has logged in to its server (with its first analytics, 10 s on).
            for (int i = 0; i < 1000 && !InappController.canMakePayments(); i++)
            {
                Frames(1, 0.1f);
                System.Threading.Thread.Sleep(2);
            }
            InAppElement pack = System.Array.Find(Object.FindObjectsOfType<InAppElement>(), e => e.InAppIndex == 0);
            Assert.Equal(Profile.GetMoneyForInApp(Profile.GetMoneyInappSortedByCost(0)).ToString(), ((TextMesh)Engine.Get(pack, "rewardLabel")).text);
            int money = Persistence.GetMoney();

            Tap(pack);
            Frames(2);
            Assert.Equal(money, Persistence.GetMoney());
            var sent = Statistics.Utility.StatManager.Instance.messages;
            var failed = (Statistics.Parameters.FailedBuyMoneyParameters)sent[sent.Count - 1].parameters;
            Assert.StartsWith("Billing unavailable", failed.reason);
            Assert.DoesNotContain(server.Received, r => r.Method == "payment_confirm");
        }
    }

    [Fact]
    public void TheProfilePagesCountTheLevelsPlayedAndTheAchievementsAndOfferTheSocialLogin()
    {
        Persistence.SetScoreStatus(0, 0, new ScoreStatus(100, 10, false));
        Persistence.SetScoreStatus(1, 3, new ScoreStatus(100, 10, false));
        Persistence.SetAchievementValue(EAchievement.LongShot, 300);
        BookMesh book = OpenBook(EBookSection.ProfileAchievements);

        string levels = Object.FindObjectOfType<SetAmountCompletedLevels>().GetComponent<TextMesh>().text;
        Assert.Contains("2/" + DataScript.AllLevels.Count, levels);
        string achievements = Object.FindObjectOfType<SetAmountAchievements>().GetComponent<TextMesh>().text;
        Assert.Contains(Persistence.AchievedAchievementsCount() + "/", achievements);
        Assert.NotEqual(levels, achievements);

        // Not logged in: the page asks to log in; the login is asked of the service (which fails), the invite
        // waits for it.
        Turn(book, EBookSection.ProfileInvitation);
        GameObject page = Object.FindObjectOfType<VictoryWindow.FBBookPage>().gameObject;
        Assert.Equal(Text.Get(EText.FBNotLogged), page.transform.Find("name/label").GetComponent<TextMesh>().text);
        Tap(page.transform.Find("login"));
        Tap(page.transform.Find("invite"));
        Frames(2);
        Assert.Contains(Engine.Log, l => l.Contains("Facebook login failed"));
        Assert.False(Persistence.IsFriendInvited);
    }
}
