using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using ServerInteraction;
using Statistics.Parameters;
using Statistics.Utility;
using UnityEngine;
using Xunit;

/// <summary>Store purchases, spending coins, downloadable tiers.</summary>
public class PurchasesBundlesTests : EngineTestBase
{
    public PurchasesBundlesTests()
    {
        Engine.SetStatic(typeof(InappController), "cachedProducts", null);
        foreach (string field in new[] { "requestedPids", "inAppTypeForProductID", "idCallBackInfoFormatPrice", "bundleForTier" })
        {
            Type owner = field == "bundleForTier" ? typeof(BundleManager) : typeof(InappController);
            FieldInfo f = owner.GetField(field, BindingFlags.Static | BindingFlags.NonPublic);
            Engine.SetStatic(owner, field, Activator.CreateInstance(f.FieldType));
        }
        foreach (string flag in new[] { "isDownloading", "isLoadingFromCache" }) Engine.SetStatic(typeof(BundleManager), flag, false);
        Engine.SetStatic(typeof(BundleManager), "tierProgress", new List<float>(new float[AppConfig.NUM_TIERS]));
    }

    static string[] LogLines()
    {
        lock (Engine.Log) return Engine.Log.ToArray();
    }

    // ---- coin packs bought in the store ----

    // The boot's billing controller and a coin-pack page with one pack button; the game's first
    // analytics batch logs in to the server, which the controller waits for.
    static InAppElement StartStore(GameServer server)
    {
        AppConfig.SERVER_URL = server.BaseUrl;
        Boot();
        GameObject page = new GameObject("CoinsPage");
        InAppElement pack = new GameObject("Pack").AddComponent<InAppElement>();
        pack.transform.parent = page.transform;
        Engine.Set(pack, "rewardLabel", new GameObject("Reward").AddComponent<TextMesh>());
        Engine.Set(pack, "costLabel", new GameObject("Cost").AddComponent<TextMesh>());
        Engine.Set(page.AddComponent<InAppElementsController>(), "elements", new List<InAppElement>());
        Server.SendAnalytics(new List<string>(), null);
        StepUntil(InappController.canMakePayments, 0.05f);
        Frames(2);
        return pack;
    }

    static List<GameServer.Request> Confirmations(GameServer server)
    {
        return server.Received.Where(r => r.Method == "payment_confirm").ToList();
    }

    [Fact]
    public void StorePurchasePaysCoinsOnlyWhenPaidAndConfirmedByTheServer()
    {
        using (GameServer server = GameServer.Start())
        {
            InAppElement pack = StartStore(server);
            Assert.Equal("500", ((TextMesh)Engine.Get(pack, "rewardLabel")).text);
            int money = Persistence.GetMoney();

            // The store takes no payment: the failure is reported, nothing goes to the server.
            pack.SendMessage("Click");
            Frames(2);
            Assert.Equal(money, Persistence.GetMoney());
            FailedBuyMoneyParameters failed = (FailedBuyMoneyParameters)StatManager.Instance.messages.Last().parameters;
            Assert.Equal(500f, failed.money[1]);
            Assert.StartsWith("Billing unavailable", failed.reason);
            Assert.Empty(Confirmations(server));

            // Paid in the store, but the server does not confirm it: no coins.
            GoogleIAB.TestAcceptNextPurchase(new GooglePurchase { originalJson = "{\"orderId\":\"1\"}", signature = "sig" });
            pack.SendMessage("Click");
            StepUntil(() => LogLines().Any(l => l.Contains("payment for 500 failed: payment not confirmed")), 0.05f);
            Assert.Equal(money, Persistence.GetMoney());
            Assert.Contains("\"sig\"", Confirmations(server)[0].Body);

            server.AcceptPayments = true;
            GoogleIAB.TestAcceptNextPurchase(new GooglePurchase { originalJson = "{\"orderId\":\"2\"}", signature = "sig" });
            pack.SendMessage("Click");
            StepUntil(() => Persistence.GetMoney() != money, 0.05f);
            Assert.Equal(money + 500, Persistence.GetMoney());
            Assert.Contains(AppConfig.FullInapp("inapp_001"), Confirmations(server)[1].Body);
            Assert.IsType<BuyMoneyParameters>(StatManager.Instance.messages.Last().parameters);
            Assert.DoesNotContain(LogLines(), l => l.StartsWith("[Exception]"));
        }
    }

    // A tier unlock paid on an earlier run and never consumed is found in the inventory at start:
    // the tier is unlocked again and the purchase consumed.
    [Fact]
    public void OwnedTierUnlockIsRestoredAndConsumedAtStart()
    {
        GoogleIAB.TestAcceptNextPurchase(new GooglePurchase());
        GoogleIAB.purchaseProduct(AppConfig.FullInapp(Profile.GetUnlockLocationInAppID(2)));
        Frames(1);
        using (GameServer server = GameServer.Start())
        {
            StartStore(server);
        }
        Assert.Equal(1, PlayerPrefs.GetInt("2tierUnlocked"));
        Assert.Equal(0, PlayerPrefs.GetInt("1tierUnlocked"));

        List<GooglePurchase> owned = null;
        GoogleIABManager.queryInventorySucceededEvent += (purchases, skus) => owned = purchases;
        GoogleIAB.queryInventory(new string[0]);
        Frames(1);
        Assert.Empty(owned);
    }

    // ---- spending coins ----

    // Two taps on an ability pack's price that the coins do not cover open the cloud that tells how many
    // coins are missing, over the blocked UI, until the back key closes it; from a window (the level's buy
    // window) the cloud stands in for it until it closes.
    [Fact]
    public void TooLittleMoneyOpensThePurchaseCloudInsteadOfTheWindowAndBlocksTheUiUntilItCloses()
    {
        Persistence.UnlockAbility(EAbility.Stop);
        Persistence.SetMoney(80);
        BookMenuTests.OpenBook(EBookSection.ShopAbilities);
        PurchaseCloud cloud = UnityEngine.Object.FindObjectOfType<PurchaseCloud>();
        ShowHideObjectSpecial mover = (ShowHideObjectSpecial)Engine.Get(cloud, "mover");
        TextMesh missing = (TextMesh)Engine.Get(cloud, "labelMissingMoney");
        GameObject blocked = (GameObject)Engine.Get(UnityEngine.Object.FindObjectOfType<UIBlocker>(), "obj");
        AbilityElement tier = UnityEngine.Object.FindObjectsOfType<PackAbilityUI>().First(p => p.MyShopItem.ability == EAbility.Stop).Items[0];

        BookMenuTests.Tap(tier);
        BookMenuTests.Tap(tier);
        Frames(30);
        Assert.Equal(80, Persistence.GetMoney());
        Assert.Equal((tier.CostInfo.Cost - 80).ToString(), missing.text);
        Assert.True(blocked.activeSelf);
        Assert.True(mover.IsAtShowPosition);

        BookMenuTests.BackKey();
        Frames(30);
        Assert.True(mover.IsAtHidePosition);
        Assert.False(blocked.activeSelf);

        ShowHideObjectSpecial window = Mover("Window");
        window.ShowInstant();
        Assert.False(ShopItemManager.Purchase(window, 500));
        Frames(30);
        Assert.Equal("420", missing.text);
        Assert.True(window.IsAtHidePosition);
        cloud.Close();
        Frames(10);
        Assert.False(blocked.activeSelf);
        Assert.True(window.IsAtShowPosition);
    }

    static ShowHideObjectSpecial Mover(string name)
    {
        ShowHideObjectSpecial mover = new GameObject(name).AddComponent<ShowHideObjectSpecial>();
        mover.time = 0.2f;
        Transform show = new GameObject(name + " shown").transform;
        show.localPosition = Vector3.up;
        Engine.Set(Engine.Set(mover, "obj", new GameObject(name + " body").transform), "show", show);
        return Engine.Set(mover, "hide", new GameObject(name + " hidden").transform);
    }

    // ---- downloadable tiers ----

    static uint Crc32(byte[] bytes)
    {
        uint crc = 0xFFFFFFFF;
        foreach (byte b in bytes)
        {
            crc ^= b;
            for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
        }
        return ~crc;
    }

    [Fact]
    public void TiersDownloadInTheBackgroundResumeACutFileAndLoadWithTheirCrc()
    {
        // The free edition's tiers as the server publishes them: <prefix>android/<version>/lite/.
        string published = Path.Combine(DataFolder, "cdn", "android", NSMainBundleBinding.getBundleVersion(), "lite");
        Directory.CreateDirectory(published);
        byte[] park = Enumerable.Range(0, 120000).Select(i => (byte)(i * 7)).ToArray();
        File.WriteAllBytes(Path.Combine(published, "park.assetBundle"), park);
        File.WriteAllText(Path.Combine(published, "park_crc.txt"), Crc32(park).ToString());
        foreach (string tier in new[] { "roof", "beach", "easter" }) File.WriteAllText(Path.Combine(published, tier + ".assetBundle"), tier);
        // An earlier download of the park was cut after 70000 bytes.
        string local = Path.Combine(DataFolder, "park.assetBundle");
        File.WriteAllBytes(local, park.Take(70000).ToArray());

        using (GameServer server = GameServer.Start(Path.Combine(DataFolder, "cdn")))
        {
            AppConfig.BUNDLE_URL_PREFIX = server.BaseUrl + "/";
            Boot();
            // The player said yes to downloads before; the next request resumes them.
            BundleManager.AllowDownload(true);
            int finished = 0;
            BundleManager.ShowDownloadRequest(1, false, () => finished++);
            Assert.Equal(1, finished);
            StepUntil(BundleManager.AreAllBundlesDonwloaded, 0.05f);

            Assert.Equal(park, File.ReadAllBytes(local));
            Assert.Contains(LogLines(), l => l == "Download:  startPosition, endPosition = 70000, 119999");
            Assert.Equal("roof", File.ReadAllText(Path.Combine(DataFolder, "roof.assetBundle")));
            Assert.False(BundleManager.BundleInMemory(1));

            // Going to a park level loads the park's pack first: it is in as the host's level scene opens.
            SceneManager.Instance.GotoLevel(1, 0);
            StepUntil(() => Application.loadedLevelName == "t2-01", 0.05f);
            Assert.True(BundleManager.BundleInMemory(1));
            Engine.Step(0.05f);
            Assert.Equal(Crc32(park).ToString(), PlayerPrefs.GetString("_bundle_crc_1"));
            Assert.True(Caching.IsVersionCached("file://" + local, Profile.BundleVersion));
            Assert.False(SceneManager.Instance.IsLoadingScene);
            Assert.DoesNotContain(LogLines(), l => l.StartsWith("[Exception]"));
        }
    }

    // A tier published empty fails its download in the background: the failure is logged and the tier is tried again.
    [Fact]
    public void AnEmptyPublishedTierFailsItsDownloadWithALoggedErrorAndIsTriedAgain()
    {
        string published = Path.Combine(DataFolder, "cdn", "android", NSMainBundleBinding.getBundleVersion(), "lite");
        Directory.CreateDirectory(published);
        File.WriteAllBytes(Path.Combine(published, "park.assetBundle"), new byte[0]);

        using (GameServer server = GameServer.Start(Path.Combine(DataFolder, "cdn")))
        {
            AppConfig.BUNDLE_URL_PREFIX = server.BaseUrl + "/";
            Boot();
            BundleManager.AllowDownload(true);
            BundleManager.ShowDownloadRequest(1, false, null);
            StepUntil(() => LogLines().Any(l => l.Contains("Error downloading")), 0.05f);
            StepUntil(() => LogLines().Count(l => l.StartsWith("=Trying to download file") && l.Contains("park")) == 2);
            Assert.False(BundleManager.AreAllBundlesDonwloaded());
        }
    }

    // No answer to the download question yet, enough levels played and every tier already in: Next after a level
    // asks nothing and loads the next level.
    [Fact]
    public void NextAfterALevelLoadsTheNextLevelWhenEveryTierIsAlreadyInAndDownloadsWereNeverAsked()
    {
        Engine.SetStatic(typeof(BundleManager), "tierProgress", Enumerable.Repeat(1f, AppConfig.NUM_TIERS).ToList());
        PlayerInfo player = VictoryShopAudioTests.PlayLevel(0, 0, 0, 0, 0);
        for (int level = 0; level < Profile.levelsCountForFirstDownloadRequest; level++)
            Persistence.SetScoreStatus(0, level, new ScoreStatus(100, 10, false));
        FinalWindowUI window = VictoryShopAudioTests.ShowFinalWindow(player, new int[Constants.GameConstants.STARS]);
        Frames(60);
        window.SendMessage("ToNextLevel");
        Frames(120);
        Assert.Equal("t1-02", Application.loadedLevelName);
    }

    // Offline with the park's checksum kept but not its pack, and no answer to the download question yet: a tap on a
    // park level's stand asks for consent over the book, and the window's buttons answer it.
    [Fact]
    public void AParkLevelsStandWithoutItsPackAsksConsentOverTheBookWhereCancelKeepsDownloadsOffAndOkStartsThem()
    {
        Persistence.SetScoreStatus(0, DataScript.Tiers[0].levels.Count - 1, new ScoreStatus(100, 10, false));
        Persistence.SetComicsPlayed(EComics.Park);
        BookMesh book = BookMenuTests.OpenBook();
        Application.internetReachability = NetworkReachability.NotReachable;
        PlayerPrefs.SetString("_bundle_crc_1", "1");
        BookMenuTests.Tap(GameObject.Find("bookmark 2 park"));
        BookMenuTests.Settle(book, 20);
        GameObject stand = BookMenuTests.OnSpread(book, BookMenuTests.SpreadOf(EBookSection.Park), "left/level 1");
        Camera ui = GameObject.FindWithTag("UICamera").camera;

        BookMenuTests.Tap(stand);
        MessageWindowSetupable window = UnityEngine.Object.FindObjectOfType<MessageWindowSetupable>();
        Assert.True(GameTime.isPaused);
        Tap(ScreenPoint(ui, ((Component)Engine.Get(window, "buttonCancel")).gameObject));
        Assert.True(BundleManager.DownloadWasRequested());
        Assert.False(BundleManager.IsDonwloadAllowedByUser());
        Assert.False(GameTime.isPaused);

        BookMenuTests.Tap(stand);
        window = UnityEngine.Object.FindObjectOfType<MessageWindowSetupable>();
        Tap(ScreenPoint(ui, ((Component)Engine.Get(window, "buttonOk")).gameObject));
        Assert.True(BundleManager.IsDonwloadAllowedByUser());
        Assert.True((bool)typeof(BundleManager).GetField("isDownloading", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null));
        Assert.Equal("FlippyBook", Application.loadedLevelName);
        Assert.False(SceneManager.Instance.IsLoadingScene);
        Assert.DoesNotContain(LogLines(), l => l.StartsWith("[Exception]"));
    }
}
