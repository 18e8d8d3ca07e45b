using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The book menu: the game boots as the program boots it and loads the host's book ("FlippyBook"), whose
/// spreads, stands, bookmarks, camera, comics, render cache and clouds are driven through the game's own input.
/// </summary>
public class BookMenuTests : EngineTestBase
{
    // ---- the scene ----

    /// <summary>
    /// The boot scene with its persistent managers, as the program starts them; the intro comic already seen. A new
    /// run starts without what an earlier one left in the game's statics (the book's sections, the edition, the
    /// purchase under way, the buttons switched off by a level's flight into the book).
    /// </summary>
    new static void Boot()
    {
        Persistence.SetComicsPlayed(EComics.Start);
        EngineTestBase.Boot();
    }

    /// <summary>The book menu loaded after the boot, resting on its menu spread.</summary>
    static BookMesh Menu()
    {
        SceneManager.Instance.LoadMainMenuAsync();
        Frames(2);
        return Object.FindObjectOfType<BookMesh>();
    }

    internal static BookMesh OpenBook()
    {
        Boot();
        return Menu();
    }

    internal static int SpreadOf(EBookSection section)
    {
        return System.Array.IndexOf(BookScene.Sections, section);
    }

    static PageSpreadSetup Spread(BookMesh book, int index)
    {
        return book.transform.Find(string.Format("spreads/spread {0:00}", index)).GetComponent<PageSpreadSetup>();
    }

    internal static GameObject OnSpread(BookMesh book, int index, string path)
    {
        return Spread(book, index).transform.Find(path).gameObject;
    }

    static CurrentPageSpread PageSpread(BookMesh book)
    {
        return (CurrentPageSpread)Engine.Get(book, "pageSpread");
    }

    static BookPageMesh Page(BookMesh book, int i)
    {
        return book.transform.Find("pages").GetChild(i).GetComponent<BookPageMesh>();
    }

    /// <summary>A tap with the mouse where the main camera sees the middle of the object's collider.</summary>
    internal static void Tap(GameObject go)
    {
        Vector3 p = Camera.main.WorldToScreenPoint(go.collider.bounds.center);
        Tap(new Vector3(p.x, p.y, 0));
    }

    internal static void BackKey()
    {
        Engine.PressKey(KeyCode.Escape);
        Frames(1);
        Engine.ReleaseKey(KeyCode.Escape);
        Frames(1);
    }

    static void AssertNear(Vector3 expected, Vector3 actual, float within = 0.001f)
    {
        Assert.True(Vector3.Distance(expected, actual) < within, "expected " + expected + " got " + actual);
    }

    static void Swipe(float dx)
    {
        Engine.MouseDown(new Vector3(400, 300, 0));
        Frames(1);
        Engine.MouseUp(new Vector3(400 + dx, 300, 0));
        Frames(1);
    }

    /// <summary>
    /// Until the book rests, then until the stands of its open spread have stood up and the spreads out of sight
    /// (one a frame, each standing at its place while it is drawn) are in the render cache.
    /// </summary>
    internal static void Settle(BookMesh book, int standing = 0)
    {
        for (int i = 0; i < 300 && !book.IsFinished(); i++) Frames(1);
        Frames(1 + System.Math.Max(standing, BookScene.Sections.Length));
    }

    /// <summary>Runs a case in the paid edition (after the boot), with the configuration the free one ships.</summary>
    static void InPaidEdition(System.Action test)
    {
        // The level catalogue is made once a process: the free edition's, before the switch.
        System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(DataScript).TypeHandle);
        TextAsset config = Resources.Load<TextAsset>("Configs/" + AppConfig.BUNDLE_ID_FREE_ANDROID + "/-1");
        Engine.RegisterResource("Configs/" + AppConfig.BUNDLE_ID_PARK_ANDROID + "/-1", config);
        Engine.SetStatic(typeof(AppConfig), "CachedBundleId", AppConfig.BUNDLE_ID_PARK_ANDROID);
        try
        {
            test();
        }
        finally
        {
            Engine.SetStatic(typeof(AppConfig), "CachedBundleId", null);
        }
    }

    // ---- the book ----

    [Fact]
    public void SwipeTurnsOneSpreadWithinItsSectionsAndTheBackKeyGoesBackThenToTheMenu()
    {
        BookMesh book = OpenBook();
        int shop = SpreadOf(EBookSection.ShopSkins), minigames = SpreadOf(EBookSection.MiniGames);
        Assert.Equal(BookScene.Sections.Length, book.transform.Find("pages").childCount);
        Assert.Equal(15 * 6 * 2, Page(book, 2).GetComponent<MeshFilter>().sharedMesh.vertices.Length);
        book.FlipTo(shop);
        Settle(book);
        var started = new List<int>();
        var finished = new List<KeyValuePair<EBookSection, int>>();
        book.OnStartFlipping += i => started.Add(i);
        book.OnFlippingFinish += (s, i) => finished.Add(new KeyValuePair<EBookSection, int>(s, i));
        Assert.True(Page(book, minigames).renderer.bounds.center.x < 0, "the page before the shop lies left");

        Swipe(200);
        Settle(book);
        Assert.Equal(new[] { minigames }, started);
        Assert.Equal(minigames, Mathf.RoundToInt(PageSpread(book).current));
        Assert.Contains(new KeyValuePair<EBookSection, int>(EBookSection.MiniGames, minigames), finished);
        Assert.True(Page(book, minigames).renderer.bounds.center.x > 0, "turned back to the right");

        // The spread before the minigames is a tier's: a swipe does not cross into it.
        Swipe(200);
        Frames(30);
        Assert.Equal(minigames, PageSpread(book).target);
        Assert.Equal(new[] { minigames }, started);

        BackKey();
        Assert.Equal(shop, PageSpread(book).target);
        Settle(book);
        BackKey();
        Assert.Equal(SpreadOf(EBookSection.MainMenu), PageSpread(book).target);
        Settle(book);
        Assert.False(Engine.QuitRequested);
        BackKey();
        Assert.True(Engine.QuitRequested);
    }

    // ---- sections and bookmarks ----

    [Fact]
    public void SpreadsRegisterTheirSectionsInPageOrderAndTiersMapPerEdition()
    {
        Boot();
        SceneManager.Instance.enableFlyinEffectInBook = false;
        BookMesh book = Menu();

        // Without the fly-in the game spread is left out before the sections are counted.
        Assert.Equal(BookScene.Sections.Length - 1, book.Spreads.SpreadsCount());
        Assert.Equal(new List<int> { 3, 4 }, BookSectionManager.GetIndexes(EBookSection.Yard));
        Assert.Equal(new List<int> { 1 }, BookSectionManager.GetIndexes(EBookSection.MainMenu));
        Assert.Equal(6, BookSectionManager.GetPageSpreadForSection(EBookSection.Park));
        Assert.Equal(SpreadOf(EBookSection.ShopCoins), BookSectionManager.GetPageSpreadForSection(EBookSection.ShopCoins));
        Assert.Equal(1, BookSectionManager.GetPageSpreadForSection(EBookSection.ProfileCollections));
        Assert.DoesNotContain(Engine.Log, l => l.Contains("Page Spreas for game not found!"));
        Assert.True(BookSectionManager.IsSameSection(EBookSection.Shop, EBookSection.MiniGames));
        Assert.False(BookSectionManager.IsSameSection(EBookSection.Yard, EBookSection.Shop));

        Assert.Equal(EBookSection.Park, BookSectionManager.SectionForTier(1));
        Assert.Equal(3, BookSectionManager.TierForSection(EBookSection.Beach));
        Assert.Equal(EBookSection.Park, BookSectionManager.NextSection(EBookSection.ComicsPark));

        InPaidEdition(() =>
        {
            Assert.Equal(EBookSection.PaidPark1, BookSectionManager.SectionForTier(1));
            Assert.Equal(1, BookSectionManager.TierForSection(EBookSection.PaidPark1));
            Assert.Equal(0, BookSectionManager.TierForSection(EBookSection.ToBeContinued));
            Assert.Equal(EBookSection.ComicsPark, BookSectionManager.NextSection(EBookSection.ComicsPark));
        });
    }

    [Fact]
    public void BookmarkBadgeCountsANewlyOpenedLocationAndItsTapOpensThatSpreadUntilThePageStandsUp()
    {
        // Yard was shown locked last time; it is open now. Its comic has not been seen.
        PlayerPrefs.SetInt("a_location_0_locked", 1);
        BookMesh book = OpenBook();
        GameObject menuMark = GameObject.Find("bookmark 0 menu"), yardMark = GameObject.Find("bookmark 1 yard"), shopMark = GameObject.Find("bookmark 7 shop");
        ReconditionsCounter yardBadge = yardMark.GetComponentInChildren<ReconditionsCounter>();
        Frames(1);

        // Laid out by name, 0.9 apart, about the bar's middle.
        Assert.Equal(-4.05f, menuMark.transform.position.x, 3);
        Assert.Equal(-3.15f, yardMark.transform.position.x, 3);
        Assert.Equal(2.25f, shopMark.transform.position.x, 3);
        Assert.Equal(1, (int)Engine.Get(yardBadge, "count"));
        Assert.True(yardBadge.transform.Find("count").gameObject.activeSelf);

        // With a pending item the bookmark opens the item's spread, without the section's comic.
        Tap(yardMark);
        Assert.Equal(SpreadOf(EBookSection.Yard), PageSpread(book).target);
        Assert.False(ComicsController.IsActive);
        Assert.True((bool)Engine.Get(yardMark.GetComponent<Bookmark>(), "isActive"));
        Assert.False((bool)Engine.Get(menuMark.GetComponent<Bookmark>(), "isActive"));
        Settle(book, 30);
        Assert.Equal(0, (int)Engine.Get(yardBadge, "count"));
        Assert.Equal(0, PlayerPrefs.GetInt("a_location_0_locked"));
        Assert.NotNull(OnSpread(book, SpreadOf(EBookSection.Yard), "left/location/unlock effect(Clone)"));

        Tap(shopMark);
        Assert.Equal(SpreadOf(EBookSection.ShopSkins), PageSpread(book).target);
        Assert.True((bool)Engine.Get(shopMark.GetComponent<Bookmark>(), "isActive"));
        Assert.False((bool)Engine.Get(yardMark.GetComponent<Bookmark>(), "isActive"));
    }

    // ---- render cache and fly-in ----

    [Fact]
    public void SpreadsOutOfSightAreRenderedIntoTheCacheOneAFrameOnceTheBookHasSettled()
    {
        BookMesh book = OpenBook();
        RenderTexture target = Object.FindObjectOfType<BookTextureRenderer>().GetComponentInChildren<Camera>().targetTexture;
        Texture2D picture = new Texture2D(8, 8);
        Engine.Set(picture, "texels", Filled(64, Color.red));
        Graphics.Blit(picture, target);
        int last = BookScene.Sections.Length - 1;

        // The host sends the book OnPostRender after each frame, as the engine does once the frame is drawn.
        Frames(30 + last);

        // Spread 1 is shown and the menu, the last the game's; the first and last are never textured.
        for (int i = 0; i <= last; i++)
        {
            Assert.True(book.Spreads.HasRenderedTexture(i) == (i >= 2 && i < last), "spread " + i);
        }
        // The first one rendered took the render camera's picture; the render texture is then discarded.
        Assert.Equal(Color.red, ((Texture2D)Spread(book, 2).renderedTexture).GetPixel(10, 10));
        Texture2D rendered = (Texture2D)Spread(book, 3).renderedTexture;
        Assert.Equal(target.width, rendered.width);
        Assert.NotSame(rendered, Spread(book, 4).renderedTexture);
        // Rendered pages go back to the book's layer.
        Assert.Equal(Scenes.MenuBookUILayer, Page(book, 3).gameObject.layer);
        // The page turning into view shows the cached picture, its half on each page.
        Assert.Same(rendered, Page(book, 2).renderer.sharedMaterials[1].mainTexture);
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
        Boot();
        // The level's camera, whose last frame the game grabs.
        Camera gameCamera = null;
        Engine.Build(() => gameCamera = new GameObject("game camera").AddComponent<Camera>());
        Texture2D lastFrame = new Texture2D(4, 2);
        Engine.Set(lastFrame, "texels", Filled(8, Color.green));
        Texture grabbed = null;
        ScreenToTexture.Grab(t => grabbed = t, new Rect(0, 0, 1, 1), lastFrame, gameCamera);
        Assert.Equal(1024, grabbed.width);
        Assert.Equal(Color.green, ((Texture2D)grabbed).GetPixel(500, 200));

        FromGameToVictoryTextureHolder.TransferTexture(grabbed, null, EBookSection.Yard, 1);
        BookMesh book = Menu();
        BookCamera bookCamera = Object.FindObjectOfType<BookCamera>();

        // The book opens on the game spread showing the frame, the camera down over it.
        int game = BookScene.Sections.Length - 1;
        Assert.Equal(game, PageSpread(book).current);
        Assert.Same(grabbed, Page(book, game - 1).renderer.sharedMaterials[1].mainTexture);
        Assert.Same(grabbed, Page(book, game).renderer.sharedMaterials[0].mainTexture);
        Vector3 gamePoint = book.transform.Find("camera points/game").position;
        AssertNear(gamePoint, bookCamera.transform.position, 0.05f);

        Frames(35);
        AssertNear(book.transform.Find("camera points/menu").position, bookCamera.transform.position);
        Assert.Equal((float)SpreadOf(EBookSection.Yard) + 1, PageSpread(book).target);
        Frames(30);
        Assert.Null(Object.FindObjectOfType<FromGameToVictoryTextureHolder>());
    }

    [Fact]
    public void TheBookOpensWhereTheGameLeftItOnce()
    {
        Boot();
        BookStartPosition.OpenBookOnCurrentLevelSpread(DataScript.Tiers[0].levels[7]);
        BookMesh book = Menu();

        // Levels from the seventh on are on the second spread of their section.
        Assert.Equal(SpreadOf(EBookSection.Yard) + 1f, PageSpread(book).current);
        Assert.Equal(SpreadOf(EBookSection.Yard) + 1f, PageSpread(book).target);
        Assert.Null(Object.FindObjectOfType<BookStartPosition>());
    }

    // ---- comics ----

    [Fact]
    public void TheIntroComicPlaysPanelByPanelIsRecordedAndOnlyThenCanBeSkipped()
    {
        Boot();
        Persistence.SetComicsPlayed(EComics.Start, false);
        BookMesh book = Menu();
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
        Assert.True(framesToEnd > 250, "the other panels were held: " + framesToEnd);
        Assert.True(Persistence.IsComicsPlayed(EComics.Start));
        int menu = SpreadOf(EBookSection.MainMenu);
        Assert.Equal(menu, PageSpread(book).target);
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
        Assert.True(framesToSkip < 90, "skipped after the page's flip: " + framesToSkip);
        Assert.Equal(menu, PageSpread(book).target);
    }

    // ---- page elements ----

    [Fact]
    public void PageElementsStandOnTheirOpenPageWithTheirButtonAndLieDownWhenItTurns()
    {
        Boot();
        BookStartPosition.Create(EBookSection.Yard, 0);
        BookMesh book = Menu();
        int yard = SpreadOf(EBookSection.Yard);
        // Levels 4 to 6 stand on the right page of Yard's first spread, 7 to 9 on the left of its second.
        GameObject sign = OnSpread(book, yard, "right/level 4"), leftSign = OnSpread(book, yard + 1, "left/level 7");
        Transform number = sign.transform.Find("number");
        Frames(20);

        PageStand stand = sign.GetComponent<PageStand>();
        Assert.Equal(1f, (float)Engine.Get(stand, "percent"));
        Assert.True(sign.GetComponent<ButtonMessage>().PressEnabled);
        Assert.Equal(Vector3.one, number.localScale);
        // Lying, its top edge points up the page; standing, it points off the page toward the reader.
        Assert.True(Vector3.Dot(sign.transform.forward, Vector3.up) > 0.9f);
        Assert.Equal(0f, (float)Engine.Get(leftSign.GetComponent<PageStand>(), "percent"));

        book.FlipTo(yard + 1);
        Frames(5);
        Assert.False(sign.GetComponent<ButtonMessage>().PressEnabled);
        Settle(book, 20);
        Assert.Equal(0f, (float)Engine.Get(stand, "percent"));
        Assert.True(Vector3.Dot(sign.transform.forward, Vector3.forward) > 0.9f);
        Assert.Equal(Vector3.zero, number.localScale);
        Assert.Equal(1f, (float)Engine.Get(leftSign.GetComponent<PageStand>(), "percent"));
    }

    [Fact]
    public void MinigamePageShowsTheOldLockThenUnlocksAsItStandsUp()
    {
        // Roof's minigame was shown locked last time; Roof's last level has been played since.
        PlayerPrefs.SetInt("a_minigame_locked_2", 1);
        int last = DataScript.Tiers[2].levels.Count - 1;
        Persistence.SetScoreStatus(2, last, new ScoreStatus(100, 10, false));
        BookMesh book = OpenBook();
        int minigames = SpreadOf(EBookSection.MiniGames);
        PageElementMesh lockImage = OnSpread(book, minigames, "right/EggRun lock").GetComponent<PageElementMesh>();
        Assert.True(lockImage.enabled, "shown locked as last time");

        book.FlipTo(minigames);
        Settle(book, 30);
        Assert.False(lockImage.enabled);
        Assert.NotNull(OnSpread(book, minigames, "right/EggRun/unlock effect(Clone)"));
        Assert.Equal(0, PlayerPrefs.GetInt("a_minigame_locked_2"));
        Assert.True(OnSpread(book, minigames, "right/RabbitFlight lock").GetComponent<PageElementMesh>().enabled);
    }


    // ---- pop-ups ----

    [Fact]
    public void ALocationOpensByStarsWhileItsStorePurchaseFailsUnpaid()
    {
        Boot();
        InPaidEdition(() =>
        {
            BookMesh book = Menu();
            Transform cloud = GameObject.Find("location cloud").transform;
            GameObject byStars = cloud.Find("body/by stars").gameObject, byStore = cloud.Find("body/by store").gameObject;

            CloudLocationUnlock.Init(40, 30, 1);
            Frames(60);
            Assert.True(byStars.activeSelf);
            Assert.False(byStore.activeSelf);
            Assert.Contains("40", cloud.Find("body/description").GetComponent<TextMesh>().text);
            Assert.False(book.swipeEnabled);
            Tap(byStars);
            Assert.True(Persistence.TierUnlockBought(1));
            Assert.True(book.swipeEnabled);

            Frames(60);
            CloudLocationUnlock.Init(10, 60, 2);
            Frames(60);
            Assert.False(byStars.activeSelf);
            Assert.True(byStore.activeSelf);
            Tap(byStore);
            Frames(10);
            Assert.False(Persistence.TierUnlockBought(2));
            Assert.False(book.swipeEnabled);
            Tap(cloud.Find("body/close").gameObject);
            Assert.True(book.swipeEnabled);
        });
    }

    // ---- the shop and profile pages and their pop-ups, as the host's book holds them (BookPages) ----

    /// <summary>
    /// The game as a returning player starts it (the intro comic seen): boot, the book menu, then the book
    /// turned to a section by the game's own call, its page elements standing.
    /// </summary>
    internal static BookMesh OpenBook(EBookSection section)
    {
        BookMesh book = OpenBook();
        Turn(book, section);
        return book;
    }

    /// <summary>Turns the book to a section and waits until its page elements stand.</summary>
    internal static void Turn(BookMesh book, EBookSection section)
    {
        BookSectionManager.FlipToSection(section, book);
        Settle(book, 40);
    }

    internal static void Tap(Component button)
    {
        Tap(button.gameObject);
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

        BackKey();
        Frames(30);
        Assert.True(mover.IsAtHidePosition);
        Assert.False(shield.activeSelf);
    }

    [Fact]
    public void ACoinPackTappedOnTheCoinsPageIsAskedOfTheStoreWhichAnswersUnpaid()
    {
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

    // ---- from the book into play ----

    [Fact]
    public void ATapOnAnOpenLevelsStandStartsItAndOnALockedOneNothing()
    {
        Persistence.SetComicsPlayed(EComics.Yard);
        BookMesh book = OpenBook();
        Tap(GameObject.Find("bookmark 1 yard"));
        Settle(book, 20);
        int yard = SpreadOf(EBookSection.Yard);

        Tap(OnSpread(book, yard, "left/level 2"));
        Frames(2);
        Assert.Equal("FlippyBook", Application.loadedLevelName);

        Tap(OnSpread(book, yard, "left/level 1"));
        Frames(2);
        Assert.Equal("t1-01", Application.loadedLevelName);
    }

    [Fact]
    public void ATapOnAStarLockedLocationsLevelOpensItsUnlockCloud()
    {
        Boot();
        InPaidEdition(() =>
        {
            // Yard is done, so Park waits only for its stars or its purchase.
            Persistence.SetScoreStatus(0, DataScript.Tiers[0].levels.Count - 1, new ScoreStatus(100, 10, false));
            Persistence.SetComicsPlayed(EComics.Park);
            BookMesh book = Menu();
            Tap(GameObject.Find("bookmark 2 park"));
            Settle(book, 20);
            Transform cloud = GameObject.Find("location cloud").transform;

            Tap(OnSpread(book, SpreadOf(EBookSection.Park), "left/level 1"));
            Frames(60);
            string stars = "Stars: " + Persistence.TotalStars + "/" + Profile.NumberOfStarToUnlockTier(1);
            Assert.Equal(stars, cloud.Find("body/description").GetComponent<TextMesh>().text);
            Assert.True(cloud.Find("body/by store").gameObject.activeSelf);
            Assert.False(cloud.GetComponent<ShowHideObject>().IsAtHidePosition);
            Assert.Null(SceneManager.Instance.CurrentScene);
        });
    }

    [Fact]
    public void ATapOnAnUnlockedMinigamesStandStartsItAndOnALockedOneNothing()
    {
        Persistence.SetScoreStatus(2, DataScript.Tiers[2].levels.Count - 1, new ScoreStatus(100, 10, false));
        MinigamesManager.LastMinigameLoadedIndex = -1;
        BookMesh book = OpenBook();
        Tap(GameObject.Find("bookmark 6 minigames"));
        Settle(book, 20);
        int minigames = SpreadOf(EBookSection.MiniGames);

        Tap(OnSpread(book, minigames, "right/RabbitFlight"));
        Assert.Equal(-1, MinigamesManager.LastMinigameLoadedIndex);

        Tap(OnSpread(book, minigames, "right/EggRun"));
        Frames(2);
        Assert.Equal(2, MinigamesManager.LastMinigameLoadedIndex);
        Assert.Equal("EggRun", Application.loadedLevelName);
    }
}
