/*
 * Checks the device bridges the game depends on by sending the Unity messages their plugins would
 * send: the Bee7 offer wall, Prime31's Android dialog manager, the back key and the expansion-data
 * boot. It then watches the C# events, the log and the flags the harness exposes. Manager objects
 * are rebuilt first, because static constructors create them only once per process. Tests that add
 * handlers to static events remove them in finally, so later tests do not see them.
 */
using System.Collections.Generic;
using Bee7;
using Prime31;
using UnityEngine;
using Xunit;

public class AdsAndAndroidTests : EngineTestBase
{
    /// <summary>A Prime31 manager makes its object in its static constructor, once a process: after a reset, again.</summary>
    static void StartManager(System.Type type)
    {
        // RunClassConstructor runs the static constructor only if it has not run yet; initialize
        // then creates the manager's object again after the harness reset.
        System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(type.TypeHandle);
        AbstractManager.initialize(type);
    }

    [Fact]
    public void OfferWallBridgeMessagesBecomeBee7ManagerEvents()
    {
        Engine.SetStatic(typeof(Bee7GameWallPlugin), "instance", null);
        BookMenuTests.OpenBook(EBookSection.ShopCoins);
        StartManager(typeof(Bee7Manager));
        List<string> seen = new List<string>();
        System.Action<bool> available = a => seen.Add("available " + a);
        System.Action<string> reward = r => seen.Add("reward " + r);
        System.Action<bool> visible = v => seen.Add("visible " + v);
        Bee7Manager.gameWallEnableChangedEvent += available;
        Bee7Manager.giveRewardEvent += reward;
        Bee7Manager.gameWallVisibleChangedEvent += visible;
        try
        {
            GameObject bridge = GameObject.Find("Bee7GameWallPlugin");
            bridge.SendMessage("onAvailableChange", "true");
            bridge.SendMessage("onReward", "50 coins");
            bridge.SendMessage("onVisibleChange", "True");

            // The bridge reads strings: "true" becomes available True, while "True" on the
            // visibility message is reported as False. The later lower-case "true" does show the
            // wall.
            Assert.Equal(new[] { "available True", "reward 50 coins", "visible False" }, seen);
            Assert.True(Bee7GameWallPlugin.SharedInstance.isGameWallEnabled());
            // The book's offer wall knows when the wall is on screen.
            Advertisement wall = Object.FindObjectOfType<Advertisement>();
            Assert.False(wall.isBee7ViewVisible());
            bridge.SendMessage("onVisibleChange", "true");
            Assert.True(wall.isBee7ViewVisible());
        }
        finally
        {
            Bee7Manager.gameWallEnableChangedEvent -= available;
            Bee7Manager.giveRewardEvent -= reward;
            Bee7Manager.gameWallVisibleChangedEvent -= visible;
        }
    }

    [Fact]
    public void AnOfferIsShownShortenedAndItsAddressOpensOnClick()
    {
        BookMenuTests.OpenBook(EBookSection.ShopCoins);
        SingleAdvertisement ad = GameObject.Find("offer board").GetComponentInChildren<SingleAdvertisement>(true);
        GameObject card = ad.gameObject;
        Assert.False(card.activeSelf);
        // A 120-character description is cut to its first 90 characters plus "..."; line breaks
        // the label inserts are stripped before comparing.
        string description = new string('x', 120);
        ad.Show(new OfferWallItem("Game", description, "0", "12.5", "file:///nonexistent/icon.png", "http://127.0.0.1/offer",
            "1", "app", "7", "1h", false, true, false));

        Assert.True(card.activeSelf);
        Assert.Equal(new string('x', 90) + "...", ad.description.text.Replace("\n", ""));
        BookMenuTests.Tap(card.transform);
        // Tapping the card opens the offer's address, and the harness records that in its log.
        Assert.Contains("OpenURL: http://127.0.0.1/offer", Engine.Log);
    }

    [Fact]
    public void NativeDialogButtonsReachTheGameThroughTheManagersMessages()
    {
        StartManager(typeof(AndroidNativeDialog));
        int ok = 0, cancel = 0;
        System.Action onOk = () => ok++, onCancel = () => cancel++;
        AndroidNativeDialog.OnAskForReviewOkResponse += onOk;
        AndroidNativeDialog.OnAskForReviewCancelResponse += onCancel;
        try
        {
            // Each message fires its own event once per send, giving two Ok responses and one
            // Cancel.
            AndroidNativeDialog.showAskForReview("Rate", "Like it?", "Yes", "Later", "bundle");
            GameObject manager = Object.FindObjectOfType<AndroidNativeDialog>().gameObject;
            manager.SendMessage("AskForReviewOk");
            manager.SendMessage("AskForReviewCancel");
            manager.SendMessage("AskForReviewOk");
            Assert.Equal(2, ok);
            Assert.Equal(1, cancel);
        }
        finally
        {
            AndroidNativeDialog.OnAskForReviewOkResponse -= onOk;
            AndroidNativeDialog.OnAskForReviewCancelResponse -= onCancel;
        }
    }

    [Fact]
    public void TheBackKeyGoesToTheHighestEnabledReactionOnly()
    {
        // On the book's main menu the back key quits (Menu); the location cloud, while shown, takes it first (Cloud).
        BookMenuTests.OpenBook();
        ShowHideObject cloud = GameObject.Find("location cloud").GetComponent<ShowHideObject>();
        // Init shows the location cloud, and the 60 frames let it come up before the back key is
        // pressed.
        CloudLocationUnlock.Init(0, 30, 1);
        Frames(60);

        // The first back press only hides the cloud. The second, with the cloud gone, quits and
        // leaves no reaction holding the event.
        BookMenuTests.BackKey();
        Frames(60);
        Assert.True(cloud.IsAtHidePosition);
        Assert.False(Engine.QuitRequested);

        BookMenuTests.BackKey();
        Assert.True(Engine.QuitRequested);
        Assert.Null(EscapeButtonController.EventUsedBy);
    }

    /// <summary>Hears the back press that the book's offer wall sends its bridge (which goes on to the device's wall).</summary>
    class WallBack : MonoBehaviour
    {
        /// <summary>
        /// Counts the onBackPressed messages that reach the bridge's object.
        /// </summary>
        public int pressed;
        void onBackPressed() { pressed++; }
    }

    [Fact]
    public void WhileTheOfferWallIsOnScreenTheBackKeySendsItBackAndTheBookStays()
    {
        Engine.SetStatic(typeof(Bee7GameWallPlugin), "instance", null);
        BookMenuTests.OpenBook();
        StartManager(typeof(Bee7Manager));
        GameObject bridge = GameObject.Find("Bee7GameWallPlugin");
        WallBack wall = bridge.AddComponent<WallBack>();
        // While the wall is visible, one back press goes to the wall once and the book does not
        // quit.
        bridge.SendMessage("onVisibleChange", "true");

        BookMenuTests.BackKey();
        Assert.Equal(1, wall.pressed);
        Assert.False(Engine.QuitRequested);
    }

    [Fact]
    public void WithTheExpansionDataInPlaceTheObbCheckLoadsBoot()
    {
        // Registering the scenes and loading the first one runs the expansion-data check, which
        // has loaded Boot within two frames.
        Scenes.Register();
        Application.LoadLevel(Scenes.FirstScene);
        Frames(2);

        Assert.Equal("Boot", Application.loadedLevelName);
    }
}
