// The book menu's scene ("FlippyBook"), as the engine's loader would build it from the scene file (which did not
// ship): the camera over the book, the book with a spread a section in page order and the stands on them, the
// bookmarks, the comics, the render cache, the back key, the location unlock cloud and the UI camera of the windows.
using System;
using System.Collections.Generic;
using UnityEngine;

internal static class BookScene
{
    /// <summary>
    /// The free edition's spreads in page order: a comic before each tier's levels (six levels a spread), the
    /// minigames, the shop and the profile. The game's spread, which shows a finished level's last frame, comes
    /// last: its section (the menu's) is of the other group than the spread before it, so no swipe turns to it.
    /// </summary>
    internal static readonly EBookSection[] Sections =
    {
        EBookSection.ComicsIntro, EBookSection.MainMenu,
        EBookSection.ComicsYard, EBookSection.Yard, EBookSection.Yard, EBookSection.ComicsPark, EBookSection.Park, EBookSection.Park,
        EBookSection.ComicsRoof, EBookSection.Roof, EBookSection.Roof, EBookSection.ComicsBeach, EBookSection.Beach, EBookSection.Beach,
        EBookSection.ComicsFinale, EBookSection.Easter, EBookSection.MiniGames,
        EBookSection.ShopSkins, EBookSection.ShopAbilities, EBookSection.ShopCoins,
        EBookSection.ProfileInvitation, EBookSection.ProfileAchievements, EBookSection.MainMenu,
    };

    /// <summary>The free edition's tiers by their sections (BookSectionManager.SectionForTier).</summary>
    static readonly EBookSection[] TierSections = { EBookSection.Yard, EBookSection.Park, EBookSection.Roof, EBookSection.Beach, EBookSection.Easter };

    /// <summary>A bookmark a section: its name (bookmarks are laid out by name), section and the sections it stands for.</summary>
    static readonly object[] Bookmarks =
    {
        "bookmark 0 menu", EBookSection.MainMenu, new[] { EBookSection.MainMenu, EBookSection.ComicsIntro },
        "bookmark 1 yard", EBookSection.Yard, new[] { EBookSection.ComicsYard, EBookSection.Yard },
        "bookmark 2 park", EBookSection.Park, new[] { EBookSection.ComicsPark, EBookSection.Park },
        "bookmark 3 roof", EBookSection.Roof, new[] { EBookSection.ComicsRoof, EBookSection.Roof },
        "bookmark 4 beach", EBookSection.Beach, new[] { EBookSection.ComicsBeach, EBookSection.Beach },
        "bookmark 5 easter", EBookSection.Easter, new[] { EBookSection.ComicsFinale, EBookSection.Easter },
        "bookmark 6 minigames", EBookSection.MiniGames, new[] { EBookSection.MiniGames },
        "bookmark 7 shop", EBookSection.ShopSkins, new[] { EBookSection.ShopSkins, EBookSection.ShopAbilities, EBookSection.ShopCoins },
        "bookmark 8 profile", EBookSection.ProfileInvitation, new[] { EBookSection.ProfileInvitation, EBookSection.ProfileAchievements },
    };

    /// <summary>
    /// The book menu. The book lies open in the XZ plane, its spine on the z axis, the pages 5 wide and 6 high
    /// (BookSetup's), the reader looking down from above its bottom edge.
    /// </summary>
    internal static void Build()
    {
        GameObject book = new GameObject("book");
        book.layer = Scenes.MenuBookUILayer;
        BookCamera camera = Camera(book);
        BookMesh mesh = book.AddComponent<BookMesh>();
        BookSpreadsSetup spreads = book.AddComponent<BookSpreadsSetup>();
        book.AddComponent<RandomSoundLoop>();
        book.AddComponent<SwipeRecognizer>();
        book.AddComponent<PostRender>();
        GameObject effect = Engine.CreatePrefab("unlock effect");
        effect.AddComponent<ParticleSystem>();
        GameObject root = Part(book, "spreads");
        for (int i = 0; i < Sections.Length; i++)
        {
            GameObject go = Part(root, string.Format("spread {0:00}", i));
            PageSpreadSetup spread = i == Sections.Length - 1 ? go.AddComponent<GamePageSpreadSetup>() : go.AddComponent<PageSpreadSetup>();
            spread.section = Sections[i];
            spread.left = Part(go, "left").AddComponent<PageSpreadSide>();
            spread.right = Part(go, "right").AddComponent<PageSpreadSide>();
            int nth = i - Array.IndexOf(Sections, spread.section);
            BookPages.Fill(spread, nth, camera.camera);
            int tier = Array.IndexOf(TierSections, spread.section);
            if (tier >= 0) Levels(spread, tier, nth, effect);
            if (spread.section == EBookSection.MiniGames) Minigames(spread, effect);
            if (spread.section == EBookSection.MainMenu && i < Sections.Length - 1)
                Scenes.Add<MainMenuSpread>(go, "book", mesh, "effect", Part(go, "menu effect"));
        }
        Engine.Set(spreads, "spreadsRoot", root.transform);
        Engine.Set(spreads, "defaultMaterial", new Material((Shader)null));
        Engine.Set(spreads, "defaultChildMaterial", new Material((Shader)null));
        Engine.Set(mesh, "pageSpread", new CurrentPageSpread(Array.IndexOf(Sections, EBookSection.MainMenu)));
        Engine.Set(mesh, "defaultPageMaterial", new Material((Shader)null));
        Engine.Set(mesh, "bookCover", Part(book, "cover").AddComponent<BookCoverMesh>());
        Engine.Set(mesh, "bookEdge", Part(book, "edge").AddComponent<BookEdgeMesh>());
        Engine.Set(mesh, "textureRenderer", TextureRenderer(book));

        GameObject menu = new GameObject("menu");
        Engine.Set(menu.AddComponent<MainMenuController>(), "book", mesh);
        EscapeButtonController back = menu.AddComponent<EscapeButtonController>();
        back.QueueType = EscapeButtonReactionQueueType.Menu;
        back.m_Message = "FlipToPreviousPageIfNeeded";
        // The modal windows come up at the origin, before the book's near edge, and are seen and tapped through it.
        Scenes.UICamera(new GameObject("UICamera")).transform.position = new Vector3(0, 0, -10);
        new GameObject("comics").AddComponent<ComicsController>();
        new GameObject("start page").AddComponent<StartPageInitializer>();
        BookmarkBar(book);
        Clouds(camera);
        BookPages.Build(camera.camera);
        Decorations.Build();
    }

    /// <summary>
    /// The main camera over the book, where it rests over the open spread (menu), where it comes down over the
    /// game's spread (game), and the four panels of a comic's spread.
    /// </summary>
    static BookCamera Camera(GameObject book)
    {
        GameObject go = new GameObject("Main Camera");
        go.tag = "MainCamera";
        go.AddComponent<Camera>().cullingMask = ~(1 << Scenes.MenuBookRenderTextureLayer);
        BookCamera camera = go.AddComponent<BookCamera>();
        GameObject points = Part(book, "camera points");
        Transform menu = Point(points, "menu", new Vector3(0, 8, -1), new Vector3(0, 0, 3));
        Engine.Set(camera, "menuPoint", menu);
        Engine.Set(camera, "gamePoint", Point(points, "game", new Vector3(0, 6, 3), new Vector3(0, 0, 3)));
        Transform[] panels = new Transform[4];
        for (int i = 0; i < panels.Length; i++)
        {
            Vector3 over = new Vector3(i % 2 == 0 ? -2.5f : 2.5f, 0, i < 2 ? 4.5f : 1.5f);
            panels[i] = Point(points, "comic panel " + i, over + new Vector3(0, 4, -0.5f), over);
        }
        Engine.Set(camera, "comixPoints", panels);
        go.transform.position = menu.position;
        go.transform.rotation = menu.rotation;
        return camera;
    }

    static Transform Point(GameObject parent, string name, Vector3 at, Vector3 lookAt)
    {
        Transform point = Part(parent, name).transform;
        point.position = at;
        point.LookAt(lookAt, Vector3.forward);
        return point;
    }

    /// <summary>
    /// The render cache's camera: it looks straight down on the open spread and draws only the layer the pages
    /// are put on for it, into a texture of the spread's shape.
    /// </summary>
    static BookTextureRenderer TextureRenderer(GameObject book)
    {
        GameObject go = Part(book, "texture renderer");
        Transform camera = Point(go, "camera", new Vector3(0, 8, 3), new Vector3(0, 0, 3));
        camera.gameObject.AddComponent<Camera>().cullingMask = 1 << Scenes.MenuBookRenderTextureLayer;
        camera.camera.targetTexture = new RenderTexture(256, 128, 16, RenderTextureFormat.ARGB32);
        return go.AddComponent<BookTextureRenderer>();
    }

    /// <summary>
    /// A tier's level stands on one of its spreads, three a page, each with its number; its first spread also
    /// holds the location's stand (with the arrow to its minigame, if it has one).
    /// </summary>
    static void Levels(PageSpreadSetup spread, int tier, int spreadOfTier, GameObject effect)
    {
        int first = spreadOfTier * Constants.GameConstants.LEVELS_PER_PAGE;
        for (int level = first; level < Mathf.Min(first + Constants.GameConstants.LEVELS_PER_PAGE, AppConfig.NUM_LEVELS(tier)); level++)
        {
            int place = level - first;
            // From the left edge to the right one: x runs from the spine outward on each page.
            float x = place < 3 ? 4f - 1.5f * place : 1f + 1.5f * (place - 3);
            PageElement element = Element(place < 3 ? spread.left : spread.right, "level " + (level + 1), x, 1f, 1f, 1f);
            LevelPageStand stand = element.gameObject.AddComponent<LevelPageStand>();
            stand.tier = tier;
            stand.level = level;
            Button(element);
            GameObject number = Part(element.gameObject, "number");
            Scenes.Drawn(number);
            TextMesh label = number.AddComponent<TextMesh>();
            label.font = new Font("Arial");
            label.text = (level + 1).ToString();
            Scenes.Add<PageElementChild>(element.gameObject, "child", number.transform, "localPosition", new Vector3(0, 0.02f, 0.5f));
        }
        if (spreadOfTier > 0) return;
        PageElement location = Element(spread.left, "location", 2.5f, 3.5f, 3f, 2f);
        location.gameObject.AddComponent<PageStand>();
        GameObject arrow = null;
        if (DataScript.Tiers.Count > tier && DataScript.Tiers[tier].miniGame != null)
        {
            arrow = Part(location.gameObject, "minigame arrow");
            Scenes.Drawn(arrow);
            arrow.SetActive(false);
        }
        Scenes.Add<AnimatedSetupLevelStand>(location.gameObject, "tier", tier, "effectPrefab", effect, "miniGameArrow", arrow);
    }

    /// <summary>
    /// The minigames' spread: its title board (which plays a minigame's unlock as the page stands up) on the
    /// left page, and on the right a stand a tier's minigame, shown locked until the tier's last level is played.
    /// </summary>
    static void Minigames(PageSpreadSetup spread, GameObject effect)
    {
        PageElement page = Element(spread.left, "minigames", 2.5f, 2f, 3f, 2f);
        page.gameObject.AddComponent<PageStand>();
        AnimatedMinigameStand animated = page.gameObject.AddComponent<AnimatedMinigameStand>();
        List<BlockedByLevelPageStand> stands = new List<BlockedByLevelPageStand>();
        for (int tier = 0; tier < DataScript.Tiers.Count; tier++)
        {
            DataScript.MiniGameInfo game = DataScript.Tiers[tier].miniGame;
            if (game == null) continue;
            float x = 1.5f + 2f * stands.Count;
            PageElement element = Element(spread.right, game.assetName, x, 1f, 1.5f, 1.5f);
            BlockedByLevelPageStand stand = element.gameObject.AddComponent<BlockedByLevelPageStand>();
            stand.tier = tier;
            stand.level = DataScript.Tiers[tier].levels.Count - 1;
            stand.blockImage = Element(spread.right, game.assetName + " lock", x, 2.6f, 1f, 1f);
            stand.blockImage.gameObject.AddComponent<PageStand>();
            Engine.Set(stand, "reconditionChecker", animated);
            Button(element);
            stands.Add(stand);
        }
        Engine.Set(animated, "stands", stands.ToArray());
        Engine.Set(animated, "effectPrefab", effect);
        Engine.Set(page.gameObject.AddComponent<InitMiniGamePage>(), "stands", stands.ToArray());
    }

    /// <summary>A drawn pop-up element at (x, y) on its page: x from the spine out, y from the bottom edge up.</summary>
    static PageElement Element(PageSpreadSide side, string name, float x, float y, float width, float height)
    {
        GameObject go = Part(side.gameObject, name);
        PageElement element = Scenes.Add<PageElement>(go, "pagePosition", new Vector3(x, y, 0), "pageSize", new Vector3(width, height, 0));
        go.AddComponent<PageElementMesh>();
        return element;
    }

    /// <summary>The element's page button: tapped while it stands, it sends Play to the element's stand.</summary>
    static void Button(PageElement element)
    {
        Scenes.Add<PageButton>(element.gameObject, "message", "Play", "target", element.gameObject);
    }

    /// <summary>
    /// The bookmarks along the book's top edge, each raised while its sections are open, with its badge (the
    /// count of new things behind it); the bar hides while the book is shut.
    /// </summary>
    static void BookmarkBar(GameObject book)
    {
        GameObject go = Part(book, "bookmarks");
        GameObject bar = Part(go, "bar");
        bar.transform.position = new Vector3(0, 0.05f, 6.3f);
        Part(go, "shown").transform.position = bar.transform.position;
        Part(go, "hidden").transform.position = bar.transform.position + new Vector3(0, 0, 2f);
        AnimationClip raise = new AnimationClip();
        raise.SetCurve("", typeof(Transform), "localPosition.z", AnimationCurve.Linear(0f, 0f, 0.3f, 0.3f));
        for (int i = 0; i < Bookmarks.Length; i += 3)
        {
            GameObject mark = Part(bar, (string)Bookmarks[i]);
            mark.AddComponent<BoxCollider>().size = new Vector3(0.8f, 0.2f, 1f);
            mark.AddComponent<ButtonMessage>().useUICamera = false;
            Animation animation = mark.AddComponent<Animation>();
            animation.AddClip(raise, "bookmark");
            GameObject ribbon = Part(mark, "ribbon");
            ribbon.AddComponent<SkinnedMeshRenderer>().sharedMaterial = new Material((Shader)null);
            GameObject badge = Part(mark, "badge");
            GameObject count = Part(badge, "count");
            TextMesh label = count.AddComponent<TextMesh>();
            label.font = new Font("Arial");
            Scenes.Add<ReconditionsCounter>(badge, "badge", count, "label", label);
            Scenes.Add<Bookmark>(mark, "section", Bookmarks[i + 1], "relatedSection", Bookmarks[i + 2], "animController", animation,
                "notLoadedMaterial", new Material((Shader)null));
        }
        Scenes.Add<BookmarkManager>(go, "book", book.GetComponent<BookMesh>(), "obj", bar.transform,
            "show", go.transform.Find("shown"), "hide", go.transform.Find("hidden"));
    }

    /// <summary>
    /// What follows the camera in front of the book: the dimming behind a pop-up and the cloud that unlocks a
    /// location by stars or by the store, which the back key hides.
    /// </summary>
    static void Clouds(BookCamera camera)
    {
        GameObject clouds = new GameObject("clouds");
        Scenes.Add<CloudsCameraFollow>(clouds, "bookCamera", camera.gameObject);
        GameObject fade = Scenes.SceneChild(clouds, "fade");
        fade.transform.localPosition = new Vector3(0, 0, 5);
        Scenes.Add<BackgroundFade>(fade, "fadeRenderer", Scenes.Drawn(fade));

        GameObject go = Scenes.SceneChild(clouds, "location cloud");
        GameObject body = Scenes.SceneChild(go, "body");
        Scenes.SceneChild(go, "shown").transform.localPosition = new Vector3(0, 0, 4);
        body.transform.localPosition = Scenes.SceneChild(go, "hidden").transform.localPosition = new Vector3(0, 6, 4);
        ShowHideObjectSpecial mover = Scenes.Add<ShowHideObjectSpecial>(go, "obj", body.transform,
            "show", go.transform.Find("shown"), "hide", go.transform.Find("hidden"));
        Vector3 buy = new Vector3(0, -0.6f, 0);
        Scenes.Add<CloudLocationUnlock>(go, "labelDescription", CloudLabel(body, "description", 0.8f), "labelPrice", CloudLabel(body, "price", 0.4f),
            "mover", mover, "itemUnlockByStars", CloudButton(body, "by stars", "ClickItem", buy), "itemUnlockByReal", CloudButton(body, "by store", "ClickItem", buy));
        CloudButton(body, "close", "Hide", new Vector3(1.8f, 1.2f, 0));
        Scenes.Add<EscapeCloudController>(go, "m_ShowHideObject", mover).m_Receiver = go;
    }

    static TextMesh CloudLabel(GameObject body, string name, float y)
    {
        GameObject go = Scenes.SceneChild(body, name);
        go.transform.localPosition = new Vector3(0, y, 0);
        return Scenes.Lettered(go);
    }

    /// <summary>A button of a cloud: tapped, it sends its message to the cloud.</summary>
    static GameObject CloudButton(GameObject body, string name, string message, Vector3 at)
    {
        GameObject go = Scenes.SceneChild(body, name);
        go.transform.localPosition = at;
        go.AddComponent<BoxCollider>().size = new Vector3(1.6f, 0.6f, 0.1f);
        ButtonMessage button = go.AddComponent<ButtonMessage>();
        button.useUICamera = false;
        button.overrideReceiver = body.transform.parent.gameObject;
        button.messageWhenTapped = message;
        return go;
    }

    /// <summary>A part of the book: a scene object on the book's layer.</summary>
    static GameObject Part(GameObject parent, string name)
    {
        GameObject go = Scenes.SceneChild(parent, name);
        go.layer = Scenes.MenuBookUILayer;
        return go;
    }
}

/// <summary>
/// The engine's call after a camera has drawn the frame: OnPostRender to the scripts on the drawing object, here
/// the book, which then renders the spreads due into its cache. The stand-in draws nothing and calls nothing, so
/// the host makes the call at the end of each frame.
/// </summary>
internal class PostRender : MonoBehaviour
{
    void LateUpdate()
    {
        SendMessage("OnPostRender");
    }
}
