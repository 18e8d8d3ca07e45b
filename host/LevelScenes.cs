// The levels' scenes (one builder serves every level of the catalogue) and the ability tutorial reels, as the
// engine's loader would build them from the scene files (which did not ship).
using System.Collections.Generic;
using UnityEngine;
using VictoryWindow;

internal static class LevelScenes
{
    /// <summary>The abilities whose help button plays a reel: the activated ones that the shop sells.</summary>
    static readonly EAbility[] Reels = { EAbility.Stop, EAbility.Thrust, EAbility.Float, EAbility.Iron, EAbility.Magnet };

    internal static void Register()
    {
        foreach (DataScript.TierInfo tier in DataScript.Tiers)
            foreach (DataScript.LevelInfo level in tier.levels)
            {
                DataScript.LevelInfo info = level;
                Engine.RegisterScene(info.assetName, () => Level(info));
            }
        foreach (EAbility ability in Reels)
        {
            EAbility shown = ability;
            Engine.RegisterScene("AbilityTutorial" + ability, () => Reel(shown));
        }
    }

    /// <summary>
    /// A level: the course (the start, the level's feathers, the hole) on a ground plane over a kill volume; the
    /// game with its prefabs, the camera and the director. The course lies 20 units beyond the HUD's plane (z = 0),
    /// so that a tap on the HUD meets nothing of the course first.
    /// </summary>
    static void Level(DataScript.LevelInfo info)
    {
        GameObject camera = new GameObject("Main Camera", typeof(Camera));
        camera.tag = "MainCamera";
        Scenes.Add<CameraScript>(camera, "distance", 20f, "tilt", 30f, "fov", 45f);
        new GameObject("Director").tag = "Director";
        GameObject start = new GameObject("Start");
        start.tag = "Respawn";
        start.transform.position = new Vector3(0, 0.5f, 20);
        for (int i = 0; i < info.featherIds.Count; i++)
            Trigger("Feather" + i, 2 + i, Scenes.FeatherLayer).AddComponent<StarPickupScript>();
        GameObject hole = Trigger("Hole", 12, 0);
        hole.tag = "Hole";
        hole.AddComponent<FakeHole>();

        GameObject ground = new GameObject("Ground");
        Mesh plane = new Mesh();
        plane.vertices = new[] { new Vector3(-50, 0, -30), new Vector3(-50, 0, 70), new Vector3(50, 0, 70), new Vector3(50, 0, -30) };
        plane.triangles = new[] { 0, 1, 2, 0, 2, 3 };
        ground.AddComponent<MeshCollider>().sharedMesh = plane;
        GameObject kill = new GameObject("OutOfBounds");
        kill.transform.position = new Vector3(0, -50, 20);
        BoxCollider volume = kill.AddComponent<BoxCollider>();
        volume.size = new Vector3(400, 10, 400);
        volume.isTrigger = true;
        kill.AddComponent<KillTriggerScript>();

        GameObject bank = Engine.CreatePrefab("SoundBank");
        bank.AddComponent<AudioSource>();
        bank.AddComponent<TierSoundBank>();
        GameObject transporter = Engine.CreatePrefab("BallTransporter");
        transporter.AddComponent<BallTransporter>();
        Scenes.Add<GameScript>(new GameObject("GameScript"), "ballPrefab", Ball(), "ballControlPrefab", BallControl(),
            "gameHUDPrefab", Hud(), "ballTransporterPrefab", transporter, "coordsTesterPrefab", BookView()).soundBank = bank;
    }

    /// <summary>A trigger sphere of the course, the given distance down it.</summary>
    static GameObject Trigger(string name, float along, int layer)
    {
        GameObject go = new GameObject(name);
        go.layer = layer;
        go.transform.position = new Vector3(0, 0.5f, 20 + along);
        go.AddComponent<SphereCollider>().isTrigger = true;
        return go;
    }

    static BallBehavior Ball()
    {
        GameObject model = Engine.CreatePrefab("Egg");
        Scenes.Drawn(Scenes.Child(model, "egg_bottom003"));
        Scenes.Drawn(Scenes.Child(model, "egg_top003"));
        Scenes.Child(model, "bird003");
        Scenes.Child(model, "bird_shadow");
        Animation animation = model.AddComponent<Animation>();
        GameObject lifebuoy = Engine.CreatePrefab("Lifebuoy");
        Scenes.Add<LifebuoyController>(lifebuoy, "model", Scenes.Child(lifebuoy, "Ring"));
        GameObject iron = Engine.CreatePrefab("IronEgg");
        Scenes.Drawn(Scenes.Child(iron, "Shell"));
        iron.AddComponent<IronEggController>();

        GameObject ball = Engine.CreatePrefab("Ball");
        ball.tag = "Ball";
        ball.AddComponent<Rigidbody>();
        ball.AddComponent<SphereCollider>().radius = 0.5f;
        ball.AddComponent<AudioSource>();
        Scenes.Add<CharacterAbilityEffects>(ball, "floatMass", 0.5f);
        Scenes.Add<FeatherMagnet>(Scenes.Child(ball, "FeatherMagnet"));
        BallCharacter character = Scenes.Add<BallCharacter>(Scenes.Child(ball, "Character"), "modelPrefab", model,
            "LifebuoyPrefab", lifebuoy, "IronEggPrefab", iron, "magnetEffectPrefab", Engine.CreatePrefab("MagnetEffect"),
            "animIdle", new[] { Clip(animation, "idle1"), Clip(animation, "idle2"), Clip(animation, "idle3") },
            "animOutIdle", new[] { Clip(animation, "outIdle1"), Clip(animation, "outIdle2"), Clip(animation, "outIdle3") });
        foreach (string anim in new[] { "JumpOutIdle", "JumpInIdle", "Open", "Close", "Happy", "Sad", "PanelOpen", "PanelClose", "PanelWait" })
            Engine.Set(character, "anim" + anim, Clip(animation, anim));
        ball.SetLayerRecursively(Scenes.BallLayer);
        // The wider sphere that a touch picks the egg by.
        GameObject touch = Scenes.Child(ball, "TouchCollider");
        touch.layer = Scenes.BallInputLayer;
        SphereCollider touchCollider = touch.AddComponent<SphereCollider>();
        touchCollider.radius = 1f;
        touchCollider.isTrigger = true;
        return Scenes.Add<BallBehavior>(ball, "character", character, "touchCollider", touchCollider);
    }

    /// <summary>An animation clip of a second under the name an AnimationNameAndSound plays.</summary>
    static AnimationNameAndSound Clip(Animation animation, string name)
    {
        AnimationClip clip = new AnimationClip();
        clip.SetCurve("", typeof(Transform), "localPosition.x", AnimationCurve.Linear(0, 0, 1, 0));
        animation.AddClip(clip, name);
        return new AnimationNameAndSound(name, null);
    }

    /// <summary>The slingshot: the rubber band, the power stripe and the dotted path of the shot.</summary>
    static BallControl BallControl()
    {
        GameObject control = Engine.CreatePrefab("BallControl");
        control.AddComponent<AudioSource>();
        GameObject dot = Engine.CreatePrefab("PathDot");
        PathDot pathDot = dot.AddComponent<PathDot>();
        pathDot.child = Scenes.Child(dot, "Child");
        pathDot.dotBackground = Scenes.Child(dot, "Dot");
        pathDot.arrowBackground = Scenes.Child(dot, "Arrow");
        BallControlNewSlingShot sling = control.AddComponent<BallControlNewSlingShot>();
        sling.rubberbandEnd = Scenes.Child(control, "RubberbandEnd");
        sling.powerStripe = Scenes.Child(control, "PowerStripe");
        sling.trailPool = Scenes.Child(control, "Trail").AddComponent<GameObjectsPool>();
        sling.trailPool.prefab = pathDot;
        control.SetLayerRecursively(0);
        dot.SetLayerRecursively(0);
        return sling;
    }

    /// <summary>
    /// The HUD, seen by its own camera: the in-game panel (pause button, feathers, key parts, points, task icons,
    /// abilities panel), the pause menu, the level title, tooltips, the combo, the message cloud, the purchase cloud, the
    /// back key and the finish window.
    /// </summary>
    static GameHUD Hud()
    {
        GameObject hud = Engine.CreatePrefab("HUD");
        hud.layer = Scenes.UILayer;
        Camera uiCamera = Scenes.UICamera(Part(hud, "UICamera", 0, 0, -10));
        GameCollectionIcons.TierIcons[] icons = new GameCollectionIcons.TierIcons[DataScript.Tiers.Count];
        for (int i = 0; i < icons.Length; i++)
        {
            icons[i] = new GameCollectionIcons.TierIcons();
            for (int item = 0; item < AppConfig.NUM_COLLECTION_ITEMS_IN_COLLECTION; item++)
            {
                icons[i].collected.Add(new Texture2D(1, 1));
                icons[i].unCollected.Add(new Texture2D(1, 1));
            }
        }
        Scenes.Add<GameCollectionIcons>(Scenes.Child(hud, "CollectionIcons"), "tiers", new List<GameCollectionIcons.TierIcons>(icons));

        GameObject ui = Scenes.Child(hud, "InGameUI");
        ShowHideObject pause = Sliding<ShowHideObject>(ui, "Pause", 12, 8);
        Button(pause.gameObject, ui, "OnPauseButton");
        GameObject points = Part(ui, "Points", 0, 8);
        PointsUIManager pointsUI = Stars<PointsUIManager, FillStarUI>(points);
        Engine.Set(pointsUI, "pointsLabel", Scenes.Label(points, "Label"));
        Engine.Set(pointsUI, "finalPointsTransform", points.transform);
        GameObject keyParts = Scenes.Child(ui, "KeyParts");
        Scenes.Add<InGameUIController>(ui, "abilityPanelPrefab", AbilitiesPanel(), "pauseButton", pause,
            "uiItems", new List<GameObject> { pause.gameObject },
            "featherLabel", Scenes.Label(ui, "Feathers").gameObject.AddComponent<TextMeshFormatter>(),
            "keyPartsRoot", keyParts, "keyPartLabel", Scenes.Label(keyParts, "Count").gameObject.AddComponent<TextMeshFormatter>(),
            "pointsUIManager", pointsUI, "tutorialReelTitle", Scenes.Mover(ui, "TutorialReelTitle"),
            "taskIconUIManager", Scenes.Add<TaskIconUIManager>(Scenes.Child(ui, "Tasks"),
                "collectionItemIconPrefab", Icon("CollectionIcon"), "superfeatherIconPrefab", Icon("SuperfeatherIcon")));

        ShowHideObject pauseMenu = Sliding<ShowHideObject>(hud, "PauseMenu", 0, 0);
        Button(Part(pauseMenu.gameObject, "Resume", 0, 3), null, "ExitPauseState");
        Button(Part(pauseMenu.gameObject, "Quit", 0, 0), null, "QuitToMenu");
        Button(Part(pauseMenu.gameObject, "PayToWin", 0, -3), null, "PayToWin");
        ShowHideObject title = Sliding<ShowHideObject>(hud, "LevelTitle", 0, 5);
        GameObject tip = Scenes.Child(hud, "Tooltip");
        GameObject combo = Scenes.Child(hud, "Combo");
        ShowHideObject cloud = Scenes.Mover(hud, "MessageCloud");
        // The cloud of the coins missing for a purchase, which stands in for the window it came from until closed.
        ShowHideObjectSpecial purchase = Sliding<ShowHideObjectSpecial>(hud, "PurchaseCloud", 0, 0);
        Scenes.Add<CustomMoneyCloudBehaviour>(purchase.gameObject, "purchaseCloud", Scenes.Add<PurchaseCloud>(purchase.gameObject,
            "mover", purchase, "labelMissingMoney", Scenes.Label(purchase.gameObject, "MissingCoins")));
        Button(Part(purchase.gameObject, "Close", 0, -3), purchase.gameObject, "Close");
        // The back key during play opens the pause menu.
        Scenes.Add<EscapeButtonController>(hud, "QueueType", EscapeButtonReactionQueueType.Pause,
            "m_ReceiverType", ReceiverType.StaticGameScript, "m_Message", "PauseMenu");
        return Scenes.Add<GameHUD>(hud, "uiCamera", uiCamera, "inGameUI", ui.GetComponent<InGameUIController>(),
            "pauseMenu", pauseMenu, "levelTitle", title, "levelTitleLabel", Scenes.Label(title.gameObject, "Text"),
            "toolTip", Scenes.Add<ToolTipController>(tip, "tooltip", Scenes.Label(tip, "Text"), "shadowTooltip", Scenes.Label(tip, "Shadow")),
            "combo", Scenes.Add<ComboAnimation>(combo, "comboLabel", Scenes.Label(combo, "Label"),
                "comboTickSource", Scenes.Child(combo, "Tick").AddComponent<AudioSource>(),
                "comboToPointSource", Scenes.Child(combo, "ToPoint").AddComponent<AudioSource>()),
            "messageCloud", cloud, "messageCloudTitle", Scenes.Label(cloud.gameObject, "Title"),
            "messageCloudText", Scenes.Label(cloud.gameObject, "Text"), "finishWindowPrefab", FinishWindow());
    }

    /// <summary>A task icon of the HUD: a picture on a quad.</summary>
    static GameObject Icon(string name)
    {
        GameObject icon = Engine.CreatePrefab(name);
        Scenes.Add<GameHUDCollectionItem>(icon, "icon", Scenes.Drawn(Scenes.Child(icon, "Quad")));
        return icon;
    }

    /// <summary>
    /// The panel of the ability buttons (Jump, then the activated abilities, each with its help button where it
    /// has a reel), its open/close toggle, and the buy window it opens for an ability with no uses left.
    /// </summary>
    static GameObject AbilitiesPanel()
    {
        GameObject panel = Engine.CreatePrefab("AbilitiesPanel");
        panel.layer = Scenes.UILayer;
        GameObject buttons = Scenes.Child(panel, "Buttons");
        GameObject toggle = Scenes.Child(buttons, "OpenClose");
        toggle.AddComponent<BoxCollider>();
        Scenes.Add<ButtonAbility>(toggle, "ability", EAbility.None);
        foreach (EAbility ability in new[] { EAbility.Jump, EAbility.Stop, EAbility.Thrust, EAbility.Float, EAbility.Iron, EAbility.Magnet })
        {
            GameObject b = Scenes.Child(buttons, (int)ability + ability.ToString());
            // Flat, so that a button parked under the toggle (the panel's hide place, just before it) leaves it the first hit.
            b.AddComponent<BoxCollider>().size = new Vector3(1, 1, 0.1f);
            ButtonAbility button = Scenes.Add<ButtonAbility>(b, "ability", ability, "countLabel", Scenes.Label(b, "Count"));
            if (System.Array.IndexOf(Reels, ability) < 0) continue;
            ShowHideObject help = Sliding<ShowHideObject>(b, "Help", 3, 0);
            Engine.Set(button, "helpShowHide", help);
            Engine.Set(button, "helpButton", Button(help.gameObject, b, "HelpPressed"));
        }
        GameObject background = Scenes.Child(panel, "Background");
        background.AddComponent<MeshFilter>();
        Scenes.Add<AbilitiesPanel>(panel, "usePosition", false, "show", Scenes.Child(panel, "Shown").transform,
            "springRoot", buttons.transform, "backgroundWhite", background.AddComponent<GUITextureStretched>(),
            "helpsButtonShowHide", Scenes.Mover(panel, "Helps"),
            "helpsButton", Button(Part(panel, "HelpsButton", 3, 0), panel, "HelpsButtonPressedMessage"),
            "buySetupablePrefab", BuyWindow(), "windowPrefab", Engine.CreatePrefab("Window").AddComponent<WindowBase>());
        panel.transform.position = new Vector3(-12, 8, 0);
        return panel;
    }

    /// <summary>The buy window's contents: the ability's packs at their three prices, bought with two taps, and a close button.</summary>
    static AbilityBuySetupable BuyWindow()
    {
        GameObject window = Engine.CreatePrefab("AbilityBuy");
        window.layer = Scenes.UILayer;
        GameObject pack = Scenes.Child(window, "Pack");
        List<AbilityElement> tiers = new List<AbilityElement>();
        for (int i = 0; i < 3; i++)
        {
            GameObject tier = Part(pack, "Tier" + i, 6 * i - 6, 0);
            tiers.Add(Scenes.Add<AbilityElement>(tier, "priceLabel", Scenes.Label(tier, "Price"), "itemValueLabel", Scenes.Label(tier, "Value"),
                "buyLabel", Scenes.Child(tier, "Buy"), "lockIcon", Scenes.Child(tier, "Lock"),
                "priceMover", Scenes.Mover(tier, "PriceMover"), "buyLabelMover", Scenes.Mover(tier, "BuyMover")));
            Button(tier, tier, "Click");
        }
        GameObject close = Part(window, "Close", 0, -5);
        close.AddComponent<BoxCollider>();
        return Scenes.Add<AbilityBuySetupable>(window, "buttonClose", close.AddComponent<ButtonEvent>(),
            "pack", Scenes.Add<PackAbilityUI>(pack, "items", tiers, "currentAbilityCount", Scenes.Label(pack, "Count"),
                "abilityNameLabel", Scenes.Label(pack, "Name"), "particlesPrefab", Engine.CreatePrefab("BuyParticles")));
    }

    /// <summary>
    /// The finish window: the panel sliding in with the level's name, score and money, the stars with their coin
    /// rewards (a coin flies to the money), the counting clouds, the friends panel, and the buttons Next and Menu
    /// over the tap that skips the counting.
    /// </summary>
    static FinalWindowUI FinishWindow()
    {
        GameObject window = Engine.CreatePrefab("FinishWindow");
        window.layer = Scenes.UILayer;
        ShowHideObject mover = Sliding<ShowHideObject>(window, "Panel", 0, 0);
        GameObject panel = mover.gameObject;
        TextMesh money = Scenes.Label(panel, "Money");
        StarsUISpecial stars = Stars<StarsUISpecial, FillStarUISpecial>(Part(panel, "Stars", 0, 4));
        List<RewardLabel> rewards = new List<RewardLabel>();
        foreach (FillStarUISpecial star in stars.GetComponentsInChildren<FillStarUISpecial>())
        {
            GameObject reward = Scenes.Child(star.gameObject, "Reward");
            rewards.Add(Scenes.Add<RewardLabel>(reward, "labelReward", Scenes.Label(reward, "Label")));
            Engine.Set(star, "rewardLabel", rewards[rewards.Count - 1]);
        }
        List<MiniCloud> clouds = new List<MiniCloud>();
        for (int i = 0; i < 3; i++)
        {
            ShowHideObjectSpecial cloud = Sliding<ShowHideObjectSpecial>(panel, "Cloud" + i, 6 * i - 6, 0);
            clouds.Add(Scenes.Add<MiniCloud>(cloud.gameObject, "mover", cloud,
                "labelValue", Scenes.Label(cloud.gameObject, "Value"), "labelScore", Scenes.Label(cloud.gameObject, "Score")));
        }
        ShowHideObjectSpecial friendsMover = Sliding<ShowHideObjectSpecial>(window, "Friends", 0, -3);
        GameObject friends = friendsMover.gameObject;
        GameObject fly = Scenes.Child(panel, "FlyMoney");
        GameObject fade = Scenes.Child(window, "Fade");
        GameObject skip = Part(window, "Skip", 0, 0, 1);
        Button(skip, window, "TapToSkip").GetComponent<BoxCollider>().size = new Vector3(40, 20, 0.1f);
        Button(Part(panel, "Next", 6, -7), window, "ToNextLevel");
        Button(Part(panel, "Menu", -6, -7), window, "QuitToMenu");
        return Scenes.Add<FinalWindowUI>(window, "labelLevelName", Scenes.Label(panel, "LevelName").gameObject.AddComponent<TextMeshFormatter>(),
            "labelTotalScore", Scenes.Label(panel, "Score"), "labelTotalMoney", money, "bestScoreItem", Scenes.Child(panel, "Best"),
            "stars", stars, "rewardLabels", rewards, "windowMover", mover,
            "backgroundFadeMover", Scenes.Add<ColorShowHideObject>(fade, "usePosition", false, "colorRenderer", Scenes.Drawn(fade)),
            "miniCloudController", Scenes.Add<MiniCloudController>(Scenes.Child(panel, "Clouds"), "miniClouds", clouds.ToArray()),
            "contentShower", Scenes.Add<VictoryFacebookWindow>(friends, "mover", friendsMover, "labelTotalScore", Scenes.Label(friends, "Score"),
                "bestScoreMark", Scenes.Child(friends, "Best"), "contentNotLogged", Scenes.Child(friends, "Login"),
                "contentNoConnection", Scenes.Child(friends, "Offline"), "contentPlayers", Scenes.Child(friends, "Players")),
            "flyMoney", Scenes.Add<FlyItem>(fly, "target", money.transform), "SoundTickSource", Scenes.Child(panel, "Tick").AddComponent<AudioSource>());
    }

    /// <summary>
    /// The book's view, as a finished level takes it to learn where its picture lands on the book's page: the book
    /// camera, the page's game area in front of it and the page's picture.
    /// </summary>
    static GameObject BookView()
    {
        GameObject view = Engine.CreatePrefab("RectTester");
        GameObject area = Part(view, "GameArea", 0, 0, 10);
        Mesh page = new Mesh();
        page.bounds = new Bounds(Vector3.zero, new Vector3(8, 4, 0));
        area.AddComponent<MeshFilter>().sharedMesh = page;
        Scenes.Add<AreaRectTester>(view, "bookTexture", new Texture2D(64, 32), "bookCamera", Scenes.Child(view, "BookCamera").AddComponent<Camera>(),
            "area", Scenes.Drawn(area));
        return view;
    }

    /// <summary>A part of a prefab at a place in its parent.</summary>
    static GameObject Part(GameObject parent, string name, float x, float y, float z = 0)
    {
        GameObject go = Scenes.Child(parent, name);
        go.transform.localPosition = new Vector3(x, y, z);
        return go;
    }

    /// <summary>A button: a collider that sends its message to the receiver, or to the game when there is none.</summary>
    static ButtonMessage Button(GameObject go, GameObject receiver, string message)
    {
        go.AddComponent<BoxCollider>();
        return Scenes.Add<ButtonMessage>(go, "overrideReceiver", receiver, "messageWhenTapped", message,
            "receiverType", receiver == null ? ReceiverType.StaticGameScript : ReceiverType.Self);
    }

    /// <summary>A part that slides in from off the screen: it stands hidden 30 units up and shows at the given place.</summary>
    static T Sliding<T>(GameObject parent, string name, float x, float y) where T : ShowHideObject
    {
        GameObject go = Part(parent, name, x, y + 30);
        return Scenes.Add<T>(go, "obj", go.transform, "show", Part(parent, name + " shown", x, y).transform,
            "hide", Part(parent, name + " hidden", x, y + 30).transform);
    }

    /// <summary>Three star fills on sliced textures, as the HUD and the finish window have them.</summary>
    static TStars Stars<TStars, TStar>(GameObject go) where TStars : StarstUI where TStar : FillStarUI
    {
        TStars stars = go.AddComponent<TStars>();
        for (int i = 1; i <= 3; i++)
        {
            GameObject star = Part(go, "star" + i, 3 * i - 6, 0);
            Engine.Set(stars, "star" + i, Scenes.Add<TStar>(star, "fill", Scenes.Child(star, "Fill").AddComponent<GuiSlicedTexture>()));
        }
        return stars;
    }

    /// <summary>
    /// An ability's tutorial reel, loaded over the level: its background, and the recorded shot that the reel's
    /// replay manager plays (the ability chosen in the panel, then used a second into the shot).
    /// </summary>
    static void Reel(EAbility ability)
    {
        GameObject root = new GameObject("AbilityTutorial" + ability);
        Scenes.Add<TutorialReelRoot>(root, "backgroundColor", new Color(0.5f, 0.7f, 0.9f));
        GameObject reel = Scenes.SceneChild(root, "Reel");
        Scenes.Add<BallHitReplayManager>(reel, "isForTutorial", true);
        GameObject shot = Scenes.SceneChild(reel, "Shot");
        shot.transform.localPosition = new Vector3(0, 0.5f, 0);
        Scenes.Add<BallHitReplay>(shot, "isForTutorial", true, "hitDirection", Vector3.forward, "hitPower", 0.5f, "timeout", 2f,
            "abilityUsedOnThisShot", ability, "abilityUseTime", 1f);
        root.transform.position = new Vector3(100, 0, 20);
    }
}
