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
        string description = new string('x', 120);
        ad.Show(new OfferWallItem("Game", description, "0", "12.5", "file:///nonexistent/icon.png", "http://127.0.0.1/offer",
            "1", "app", "7", "1h", false, true, false));

        Assert.True(card.activeSelf);
        Assert.Equal(new string('x', 90) + "...", ad.description.text.Replace("\n", ""));
        BookMenuTests.Tap(card.transform);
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

    class Receiver : MonoBehaviour
    {
        public readonly List<string> got = new List<string>();
        void Hide() { got.Add("Hide"); }
        void Pause() { got.Add("Pause"); }
    }

    static T Escape<T>(string name, EscapeButtonReactionQueueType queue, GameObject receiver, string message) where T : EscapeButtonController
    {
        T controller = (GameObject.Find(name) ?? new GameObject(name)).AddComponent<T>();
        controller.QueueType = queue;
        controller.m_Receiver = receiver;
        controller.m_Message = message;
        return controller;
    }

    [Fact]
    public void TheBackKeyGoesToTheHighestEnabledReactionOnly()
    {
        Receiver receiver = new GameObject("Receiver").AddComponent<Receiver>();
        Escape<EscapeButtonController>("Receiver", EscapeButtonReactionQueueType.Pause, null, "Pause");
        EscapeCloudController cloud = Escape<EscapeCloudController>("Cloud", EscapeButtonReactionQueueType.Cloud, receiver.gameObject, "Hide");
        Transform hide = new GameObject("Hidden at").transform, show = new GameObject("Shown at").transform;
        show.localPosition = Vector3.up;
        ShowHideObject mover = new GameObject("Cloud mover").AddComponent<ShowHideObject>();
        Engine.Set(Engine.Set(Engine.Set(mover, "obj", new GameObject("Cloud body").transform), "hide", hide), "show", show);
        Engine.Set(cloud, "m_ShowHideObject", mover);
        Escape<EscapeBee7ViewController>("Offer wall", EscapeButtonReactionQueueType.Menu, receiver.gameObject, "Hide");
        new GameObject("Advertisement").AddComponent<Advertisement>();

        Engine.PressKey(KeyCode.Escape);
        Frames(1);
        mover.Show(true, true);
        Engine.PressKey(KeyCode.Escape);
        Frames(1);

        Assert.Equal(new[] { "Pause", "Hide" }, receiver.got);
        Assert.Null(EscapeButtonController.EventUsedBy);
    }

    [Fact]
    public void WithTheExpansionDataInPlaceTheObbCheckLoadsBoot()
    {
        bool booted = false;
        Engine.RegisterScene("Boot", () => booted = true);
        Engine.SetStatic(typeof(ObbDowloaderManager), "Instance", null);
        new GameObject("Obb").AddComponent<ObbDowloaderManager>();
        Frames(2);

        Assert.True(booted);
        Assert.Equal("Boot", Application.loadedLevelName);
    }
}
