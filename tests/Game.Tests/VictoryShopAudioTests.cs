using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The victory window, shop screens, audio, UI widgets.</summary>
public class VictoryShopAudioTests : EngineTestBase
{
    static GameObject Node(string name, GameObject parent)
    {
        GameObject go = new GameObject(name);
        if (parent != null) go.transform.parent = parent.transform;
        return go;
    }

    static TextMesh Label(string name, GameObject parent) { return Node(name, parent).AddComponent<TextMesh>(); }

    static MeshRenderer Quad(string name, GameObject parent)
    {
        GameObject go = Node(name, parent);
        go.AddComponent<MeshFilter>();
        MeshRenderer renderer = go.AddComponent<MeshRenderer>();
        renderer.material = new Material((Shader)null);
        return renderer;
    }

    // The level played, as the host's scene has it once loaded (a level of a downloadable tier once its pack is
    // in), and the game's player with this result.
    internal static PlayerInfo PlayLevel(int tier, int level, int feathers, int combo, int superfeather)
    {
        LevelScene.Boot();
        DataScript.LevelInfo info = DataScript.GetLevelInfo(tier, level);
        Engine.Set(SceneManager.Instance, "<CurrentScene>k__BackingField", info);
        Application.LoadLevel(info.assetName);
        Frames(1);
        PlayerInfo player = GameScript.Instance.CurrentPlayer;
        player.pointsForStars = Profile.GetPointsForAllStars(tier, level);
        for (int i = 0; i < feathers; i++) player.collectedFeathers.Add(i + 1);
        player.pointsForFeathers = feathers * 100;
        player.comboCollected = combo;
        player.pointsForCombo = combo * 400;
        player.bonusFeatherId = superfeather;
        player.pointsForSuperfeather = superfeather * 500;
        return player;
    }

    // The HUD's finish window for the result.
    internal static FinalWindowUI ShowFinalWindow(PlayerInfo player, int[] rewards)
    {
        GameScript.Instance.Gui.ShowFinishWindow(player, rewards, 25);
        return Object.FindObjectOfType<FinalWindowUI>();
    }

    // A three-star result counts up, fills the three stars, flies the coins into the money
    // label and shows the friends panel (signed out); Next then loads the next level.
    [Fact]
    public void ThreeStarResultCountsUpFillsStarsPaysAndNextLoadsTheNextLevel()
    {
        PlayerInfo player = PlayLevel(0, 0, 20, 2, 1);
        Assert.Equal(3300, GameScript.Instance.PointsTotal);
        int[] rewards = { 100, 200, 300 };
        foreach (int reward in rewards) Persistence.AddMoney(reward);
        FinalWindowUI window = ShowFinalWindow(player, rewards);
        TextMesh money = (TextMesh)Engine.Get(window, "labelTotalMoney");
        Assert.Equal("100", money.text);

        Frames(600);

        var stars = ((VictoryWindow.StarsUISpecial)Engine.Get(window, "stars")).Stars;
        Assert.All(stars, s => Assert.Equal(1f, s.CurrentPercent));
        Assert.Equal("700", money.text);
        Assert.Equal("Coins: 3 300", ((TextMesh)Engine.Get(window, "labelTotalScore")).text);
        var friends = (VictoryWindow.VictoryFacebookWindow)Engine.Get(window, "contentShower");
        Assert.True(((ShowHideObjectSpecial)Engine.Get(friends, "mover")).IsAtShowPosition);
        Assert.True(((GameObject)Engine.Get(friends, "contentNotLogged")).activeSelf);
        Assert.Equal("3 300", ((TextMesh)Engine.Get(friends, "labelTotalScore")).text);

        window.SendMessage("ToNextLevel");
        Frames(120);
        Assert.Equal(DataScript.GetLevelInfo(0, 1).assetName, Application.loadedLevelName);
        Assert.Equal(1, SceneManager.Instance.CurrentScene.levelIndex);
    }

    // Skipping: a tap during the count jumps to the final score, stars and balance at once; a
    // second tap brings the friends panel without waiting out the delay.
    [Fact]
    public void TapsSkipTheCountThenTheWaitForTheFriendsPanel()
    {
        PlayerInfo player = PlayLevel(0, 0, 20, 2, 1);
        int[] rewards = { 100, 200, 300 };
        Persistence.AddMoney(1000 + 600);
        FinalWindowUI window = ShowFinalWindow(player, rewards);
        while (!(bool)Engine.Get(window, "isInitialized")) Frames(1);

        window.SendMessage("TapToSkip");
        Assert.Equal("1 700", ((TextMesh)Engine.Get(window, "labelTotalMoney")).text);
        Assert.Equal("Coins: 3300", ((TextMesh)Engine.Get(window, "labelTotalScore")).text);
        Assert.All(((VictoryWindow.StarsUISpecial)Engine.Get(window, "stars")).Stars, s => Assert.Equal(1f, s.CurrentPercent));

        window.SendMessage("TapToSkip");
        Frames(120);
        var friends = (VictoryWindow.VictoryFacebookWindow)Engine.Get(window, "contentShower");
        Assert.True(((ShowHideObjectSpecial)Engine.Get(friends, "mover")).IsAtShowPosition);
    }

    // Routing: Next on the last level of a tier with a minigame (already played once) loads
    // the minigame and tells it to continue to the next location on quit.
    [Fact]
    public void NextOnATiersLastLevelLoadsItsMinigameAndRoutesItsQuitToTheNextLocation()
    {
        MinigamesManager.SetQuitSetting(2, MinigamesManager.EQuitSetting.MinigameSpread);
        Persistence.SetBestScoreForMiniGame(2, 50);
        PlayerInfo player = PlayLevel(2, 11, 20, 2, 1);
        FinalWindowUI window = ShowFinalWindow(player, new int[Constants.GameConstants.STARS]);
        Frames(600);

        window.SendMessage("ToNextLevel");
        Frames(120);

        Assert.Equal("EggRun", Application.loadedLevelName);
        Assert.Equal(2, MinigamesManager.LastMinigameLoadedIndex);
        Assert.Equal(MinigamesManager.EQuitSetting.NextLocation, MinigamesManager.GetQuitSetting(2));
    }

    // A page of the skins' shop stands pages through the shop's skins a page at a time; its stands
    // stand up for unlocked skins and stay down, marked locked, while a skin's level is unplayed.
    [Fact]
    public void SkinPagesFlipThroughTheSkinsAndStandsStandUpOnlyForUnlockedSkins()
    {
        BookMesh book = BookMenuTests.OpenBook(EBookSection.ShopSkins);
        SkinStandsController skins = book.GetComponentInChildren<SkinStandsController>();
        Transform free = skins.Stands.Find(s => s.transform.parent.name == "skin0").transform;
        Transform locked = skins.Stands.Find(s => s.transform.parent.name == "skin8ball").transform;

        Assert.True(skins.CanFlip(true));
        Assert.False(skins.CanFlip(false));
        skins.OnFlip(true);
        Assert.False(skins.CanFlip(true));
        Assert.True(skins.CanFlip(false));

        skins.Standup(true);
        Frames(30);
        Assert.Equal(Vector3.zero, free.localEulerAngles);
        Assert.Equal(90f, locked.localEulerAngles.x, 3);
        Assert.True(locked.Find("lock").gameObject.activeSelf);
        Assert.Equal(500f, ShopItemManager.FindSkinByID("skin8ball").CurrentCost.Cost);

        // Its lock is the last level of the first tier.
        Persistence.ImproveLevelStats(0, 11, 1500, false);
        skins.Standup(true);
        Frames(30);
        Assert.Equal(0f, locked.localEulerAngles.x, 3);
        Assert.False(locked.Find("lock").gameObject.activeSelf);
    }

    // A skin locked by an achievement stays down, marked locked, on a fresh save and stands up once
    // the achievement's value reaches its lock level.
    [Fact]
    public void SkinLockedByAnAchievementStandsUpOnlyOnceTheAchievementReachesItsLevel()
    {
        BookMesh book = BookMenuTests.OpenBook(EBookSection.ShopSkins);
        SkinStandsController skins = book.GetComponentInChildren<SkinStandsController>();
        Transform dino = skins.Stands.Find(s => s.transform.parent.name == "skinpurpledino").transform;

        skins.Standup(true);
        Frames(30);
        Assert.Equal(90f, dino.localEulerAngles.x, 3);
        Assert.True(dino.Find("lock").gameObject.activeSelf);

        // Its lock is ten ricochets.
        Persistence.SetAchievementValue(EAchievement.Rikochet, 10);
        skins.Standup(true);
        Frames(30);
        Assert.Equal(0f, dino.localEulerAngles.x, 3);
        Assert.False(dino.Find("lock").gameObject.activeSelf);
    }

    // Item prices: a passive ability costs the entry of its bought level; a price given only in
    // hard currency counts a thousand coins apiece; a collection item stays locked until its
    // level has been played.
    [Fact]
    public void ShopItemPricesFollowTheBoughtLevelAndLocksFollowPlayedLevels()
    {
        ShopItem power = new ShopItem { uniqueIdentifier = "Speed", type = ShopItemDatabase.ShopItemType.PassiveAbility };
        power.costsPerAmounts.Add(new CostPerAmount(1, 100, 0));
        power.costsPerAmounts.Add(new CostPerAmount(1, 200, 0));
        power.costsPerAmounts.Add(new CostPerAmount(1, 0, 3));
        Assert.Equal(100f, power.CurrentCost.Cost);
        Persistence.PurchasePower("Speed", 2);
        Assert.Equal(3000f, power.CurrentCost.Cost);
        Assert.False(power.IsFullyPurchased());
        Persistence.PurchasePower("Speed", AppConfig.NUM_ITEM_LEVELS);
        Assert.True(power.IsFullyPurchased());

        ShopItem item = new ShopItem { uniqueIdentifier = "toy", type = ShopItemDatabase.ShopItemType.CollectionItem, collectionItemTier = 1, collectionItemLockLevel = 3 };
        Assert.True(item.isLocked());
        Persistence.ImproveLevelStats(1, 3, 10, true);
        Assert.False(item.isLocked());
    }

    static AudioManager BootAudio()
    {
        GameObject go = new GameObject("AudioManager");
        go.AddComponent<AudioSource>();
        return go.AddComponent<AudioManager>();
    }

    // A press on a notch of the main menu's sound slider saves that volume; the next start of the
    // audio manager (and a sound source set by SetVolume) reads it back.
    [Fact]
    public void SoundVolumeSetOnTheSliderIsSavedAndReadBackByTheAudioManager()
    {
        BookMenuTests.OpenBook(EBookSection.MainMenu);
        SoundSlider slider = Object.FindObjectOfType<SoundSlider>();
        Transform knob = ((GameObject)Engine.Get(slider, "slider")).transform;
        var notches = (List<SliderItemGraduation>)Engine.Get(slider, "SliderItems");
        Assert.Equal(notches[4].transform.localPosition, knob.localPosition);

        Vector3 press = ((Camera)Engine.Get(slider, "mainCamera")).WorldToScreenPoint(notches[2].transform.position);
        Engine.MouseDown(press);
        Frames(1);
        Engine.MouseUp(press);
        Frames(1);

        Assert.Equal(notches[2].transform.localPosition, knob.localPosition);
        Assert.Equal(0.5f, PlayerPrefs.GetFloat("soundVolume"));
        Assert.Equal(0.5f, AudioListener.volume);

        // The next start: a fresh manager applies the saved volume.
        Object.DestroyImmediate(AudioManager.Instance);
        AudioListener.volume = 1f;
        BootAudio();
        Assert.Equal(0.5f, AudioListener.volume);
        AudioSource source = new GameObject("sound").AddComponent<AudioSource>();
        source.gameObject.AddComponent<SetVolume>();
        Frames(1);
        Assert.Equal(0.5f, source.volume);
    }

    // Mute button: a tap on the main menu's sound button mutes (and a second restores full volume),
    // saves it, swaps the icon and tells analytics the new setting.
    [Fact]
    public void SoundToggleMutesSavesSwapsTheIconAndReportsTheSetting()
    {
        BookMenuTests.OpenBook(EBookSection.MainMenu);
        Statistics.Utility.StatManager.Instance.messages.Clear();
        SoundToggle toggle = Object.FindObjectOfType<SoundToggle>();
        Assert.Same(toggle.enable, toggle.iconRenderer.material.mainTexture);

        BookMenuTests.Tap(toggle);
        Assert.Equal(0f, PlayerPrefs.GetFloat("soundVolume"));
        Assert.Equal(0f, AudioListener.volume);
        Assert.Same(toggle.disable, toggle.iconRenderer.material.mainTexture);
        var action = (Statistics.ActionParameters)Statistics.Utility.StatManager.Instance.messages.Last().parameters;
        Assert.Equal("0", action.targetParams["SoundToggle"]);

        BookMenuTests.Tap(toggle);
        Assert.Equal(1f, PlayerPrefs.GetFloat("soundVolume"));
        Assert.Same(toggle.enable, toggle.iconRenderer.material.mainTexture);
    }

    // Scene music: it starts looping at the saved music volume and stops with the scene.
    [Fact]
    public void SceneMusicPlaysAtTheSavedMusicVolumeAndStopsWithTheScene()
    {
        PlayerPrefs.SetFloat("musicVolume", 0.25f);
        AudioManager manager = BootAudio();
        AudioClip clip = new AudioClip();
        PlayOnLoadUsingAudioManager music = new GameObject("music").AddComponent<PlayOnLoadUsingAudioManager>();
        music.music = clip;
        Frames(1);
        AudioSource source = manager.GetComponent<AudioSource>();
        Assert.True(source.isPlaying);
        Assert.True(source.loop);
        Assert.Same(clip, source.clip);
        Assert.Equal(0.25f, source.volume);

        Object.Destroy(music.gameObject);
        Frames(1);
        Assert.False(source.isPlaying);
    }

    // The black fade covers the screen, runs the callback there, fades back and says so; a
    // second request while it runs is ignored.
    [Fact]
    public void BlackFadeCallsBackAtFullBlackThenClearsAndIgnoresOverlappingFades()
    {
        GameObject black = Quad("black", null).gameObject, white = Quad("white", null).gameObject;
        black.renderer.material.color = new Color(0, 0, 0, 0);
        black.SetActive(false);
        FadeInController fader = new GameObject("fader").AddComponent<FadeInController>();
        Engine.Set(fader, "blackQuad", black);
        Engine.Set(fader, "whiteQuad", white);
        var seen = new List<string>();

        fader.BlackFadeAndCallMethod(() => seen.Add("full:" + black.renderer.material.color.a), () => seen.Add("done"));
        fader.BlackFadeAndCallMethod(() => seen.Add("second"), null);
        Assert.True(black.activeSelf);
        Frames(15);
        Assert.Empty(seen);
        Frames(30);
        Assert.Equal(new[] { "full:1" }, seen);
        Frames(45);
        Assert.Equal(new[] { "full:1", "done" }, seen);
        Assert.False(black.activeSelf);
        Assert.Equal(0f, black.renderer.material.color.a);
    }

    // Loading bar: the stretched bar covers the loaded fraction of the screen's width from
    // its left edge, beside the level's name and the percentage.
    [Fact]
    public void ProgressBarStretchesOverTheLoadedShareOfTheScreen()
    {
        Camera camera = new GameObject("UICamera").AddComponent<Camera>();
        Engine.Set(camera, "ortho", true);
        camera.orthographicSize = 5;
        camera.transform.position = new Vector3(0, 0, -10);
        SimpleProgressBar bar = null;
        GUITextureStretched stretched = null;
        TextMesh label = null;
        Engine.Build(() =>
        {
            bar = new GameObject("bar").AddComponent<SimpleProgressBar>();
            stretched = Quad("stretched", bar.gameObject).gameObject.AddComponent<GUITextureStretched>();
            label = Label("name", bar.gameObject);
            Engine.Set(bar, "stretched", stretched);
            Engine.Set(bar, "targetCamera", camera);
            Engine.Set(bar, "levelNameTextMesh", label);
        });
        float left = camera.ScreenToWorldPoint(Vector3.zero).x, right = camera.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0)).x;

        bar.SetName("1-2");
        bar.SetProgress(0.5f);

        Bounds bounds = stretched.GetComponent<MeshFilter>().sharedMesh.bounds;
        Assert.Equal(left, stretched.transform.position.x, 3);
        Assert.Equal((right - left) / 2, bounds.size.x, 3);
        Assert.Equal(0f, bounds.min.x, 3);
        Assert.True(bounds.size.y > 0);
        Assert.Equal("Loading 1-2 50%", label.text);
    }

    static GameObject RibbonElementPrefab(string name)
    {
        GameObject prefab = Engine.CreatePrefab(name);
        RibbonElement element = prefab.AddComponent<RibbonElement>();
        foreach (string part in new[] { "valueIcon", "scoreIcon", "value", "score" })
        {
            GameObject child = Engine.CreatePrefab(part);
            child.transform.parent = prefab.transform;
            if (part.EndsWith("Icon")) Engine.Set(element, part, child.AddComponent<MeshRenderer>());
            else Engine.Set(element, part, child.AddComponent<TextMesh>());
        }
        return prefab;
    }

    // Ribbon: entries are laid out one offset apart and revealed in order, each value before
    // its coins; rewinding shows everything at once.
    [Fact]
    public void RibbonLaysOutItsEntriesAndRevealsValueThenCoinsInOrder()
    {
        RibbonController ribbon = new GameObject("ribbon").AddComponent<RibbonController>();
        Engine.Set(ribbon, "feathersElementPrefab", RibbonElementPrefab("feathers"));
        Engine.Set(ribbon, "shotsElementPrefab", RibbonElementPrefab("shots"));
        Engine.Set(ribbon, "ribbonRoot", ribbon.transform);
        Engine.Set(ribbon, "itemOffset", new Vector3(2, 0, 0));
        Engine.Set(ribbon, "switchPauseBefore", 0.5f);
        Engine.Set(ribbon, "switchTime", 0.5f);
        ribbon.transform.position = new Vector3(10, 0, 0);

        ribbon.Populate(true, false, true, false, false);
        ribbon.SetFeathers(300, 5, 7);
        ribbon.SetShots(200, 2, 4);
        RibbonElement[] entries = ribbon.GetComponentsInChildren<RibbonElement>();
        Assert.Equal(2, entries.Length);
        Assert.Equal(new Vector3(12, 0, 0), entries[1].transform.position);
        Assert.Equal(new Vector3(14, 0, 0), ribbon.EndPos());

        ribbon.StartCoroutine(ribbon.Run());
        Frames(1);
        Assert.False(entries[0].gameObject.activeSelf);
        Frames(20);
        TextMesh value = entries[0].transform.Find("value").GetComponent<TextMesh>(), coins = entries[0].transform.Find("score").GetComponent<TextMesh>();
        Assert.True(value.gameObject.activeSelf);
        Assert.False(coins.gameObject.activeSelf);
        Assert.False(entries[1].gameObject.activeSelf);
        Frames(15);
        Assert.True(coins.gameObject.activeSelf);
        Assert.Equal("5/7", value.text);
        Assert.Equal("+ 300", coins.text);

        ribbon.RewindToEnd();
        Assert.True(entries[1].gameObject.activeSelf);
        Assert.True(entries[1].transform.Find("score").gameObject.activeSelf);
    }

    // Money label: it starts at the balance and counts to the new one when the save data says
    // it changed.
    [Fact]
    public void TotalMoneyCountsToTheNewBalanceWhenTheSaveDataChanges()
    {
        TextMesh label = new GameObject("money").AddComponent<TextMesh>();
        label.gameObject.AddComponent<TotalMoney>();
        Frames(1);
        Assert.Equal(Profile.StartMoney.ToString(), label.text);

        Persistence.AddMoney(250);
        Frames(2);
        Assert.NotEqual((Profile.StartMoney + 250).ToString(), label.text);
        Frames(60);
        Assert.Equal((Profile.StartMoney + 250).ToString(), label.text);
    }
}
