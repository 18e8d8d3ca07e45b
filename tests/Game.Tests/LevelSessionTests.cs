using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// Area I: a level as its scene builds it (GameScript with its ball, ball control, HUD and sound
/// bank prefabs, the camera, the start point, the hole, feathers), the persistent managers of the
/// boot scene (SceneManager, InputDirector, TimeManager), and input through the stand-in's mouse.
/// </summary>
public class LevelSessionTests : EngineTestBase
{
    const int BallLayer = 8, BallInputLayer = 9, UILayer = 10;

    public LevelSessionTests()
    {
        Engine.SetScreen(960, 640);
        Engine.SetLayerName(BallLayer, "ball");
        Engine.SetLayerName(BallInputLayer, "ball_input_collider");
        Engine.SetLayerName(UILayer, "UI");
        // The game's own singletons and registries outlive Engine.Reset.
        foreach (Type t in new[] { typeof(GameScript), typeof(InputDirector), typeof(SceneManager), typeof(TimeManager), typeof(Tutorial) })
            Engine.SetStatic(t, "<Instance>k__BackingField", null);
        Engine.SetStatic(typeof(TierSoundBank), "<Instance>k__BackingField", null);
        Engine.SetStatic(typeof(ButtonInputManager), "instance", null);
        Engine.SetStatic(typeof(ButtonHitCollector), "buttonsHitThisFrame", new List<ButtonHitCollector>());
        Engine.SetStatic(typeof(ButtonScaledBase), "isEnabled", true);
        Engine.SetStatic(typeof(BookLevelLoader), "isFinished", true);
        Engine.SetStatic(typeof(WindowBase), "active", new List<WindowBase>());
        Engine.SetStatic(typeof(ResetableObject), "objects", new List<ResetableObject>());
        Engine.SetStatic(typeof(ResetableObject), "levelStates", new List<List<KeyValuePair<ResetableObject, ResetableObjectState>>>());
        Engine.SetStatic(typeof(ResetableObject), "changedSinceSave", false);
        Engine.SetStatic(typeof(ResetableObject), "undoneShots", 0);
        Engine.SetStatic(typeof(BallHitReplayGenerator), "replaysRoot", null);
        Engine.SetStatic(typeof(BallHitReplayGenerator), "currentShotReplay", null);
        Engine.SetStatic(typeof(BallHitReplayGenerator), "replays", new List<BallHitReplay>());
        Engine.SetStatic(typeof(GameTime), "<isPaused>k__BackingField", false);
        Engine.SetStatic(typeof(GameTime), "nonPauseTimeScale", 1f);
        FieldInfo pending = typeof(Achievement).GetField("unlockedPending", BindingFlags.Static | BindingFlags.NonPublic);
        Engine.SetStatic(typeof(Achievement), "unlockedPending", Activator.CreateInstance(pending.FieldType));
    }

    static string Errors()
    {
        return string.Join("\n", Engine.Log.FindAll(l => l.StartsWith("[Exception]") || l.StartsWith("[Error]")));
    }

    // ---- I1: a level ----

    [Fact]
    public void BallInTheHoleAfterSixFeathersWinsTheLevelSavesItsStarsAndPaysThem()
    {
        BuildManagers();
        Engine.RegisterScene("t1-01", () => LevelScene(6));
        sceneManager.GotoLevel(0, 0);
        Frames(90);
        Assert.Equal(GameScript.GameState.Playing, game.State);

        Ball.Shoot(Vector3.right, 0.5f);
        foreach (StarPickupScript feather in feathers) BallEnters(feather);
        BallEnters(hole);
        int money = Persistence.GetMoney();
        for (int i = 0; i < 150 && UnityEngine.Object.FindObjectOfType<FinalWindowUI>() == null; i++) Frames(1);

        // 6 feathers of 100, and a combo of 100 + 200 + 300 + 400 + 500 for the 2nd to 6th: 2100
        // points, two stars (1000, 2000, 3000), paid 100 + 200 coins.
        Assert.Equal(GameScript.GameState.Victory, game.State);
        Assert.Equal(2100, Persistence.GetScoreStatus(0, 0).score);
        Assert.Equal(2, Persistence.GetStars(0, 0));
        Assert.Equal(money + 300, Persistence.GetMoney());
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<FinalWindowUI>());
        Assert.Equal("", Errors());
    }

    // ---- I2: the ball ----

    [Fact]
    public void ShotSpeedGrowsWithThePowerShotLevelAndTheBallStopsWhenSlow()
    {
        Persistence.PurchasePower(EPowerup.powerShot.ToString(), 2);
        PlayLevel(0);
        Assert.True(Ball.IsIdle);
        Assert.False(Ball.character.IsClosed);

        Ball.Shoot(Vector3.forward, 1f);
        // (1^1.5 + 0.2) * 10 * (1.5 + 2 * 0.2)
        Assert.Equal(22.8f, Ball.rigidbody.velocity.z, 3);
        Assert.True(Ball.IsRolling);
        Assert.True(Ball.character.IsClosed);
        Assert.True(game.ShotIsInProgress);

        // Under 1 unit/s for more than a second ends the roll.
        Ball.rigidbody.velocity = new Vector3(0, 0, 0.5f);
        Frames(25);
        Assert.True(Ball.IsRolling);
        Frames(20);
        Assert.True(Ball.IsIdle);
        Assert.False(game.ShotIsInProgress);
        Assert.False(Ball.character.IsClosed);
        Assert.Equal("", Errors());
    }

    // ---- I3: aiming ----

    [Fact]
    public void DragFromTheBallShootsItAgainstTheDragWithPowerFromTheDragsLength()
    {
        PlayLevel(0);
        Engine.Set(game.BallControl, "rotateCameraWhenAiming", false);
        Frames(30);
        Vector3 ball = Camera.main.WorldToScreenPoint(Ball.transform.position);
        Vector3 from = new Vector3(ball.x, ball.y, 0), to = from + new Vector3(25, -15, 0);

        Engine.MouseDown(from);
        Frames(1);
        Assert.True(Ball.IsAiming);
        Engine.MouseMove(to);
        Frames(2);
        Assert.NotEmpty(UnityEngine.Object.FindObjectsOfType<PathDot>());
        Engine.MouseUp(to);
        Frames(1);

        // As the sling computes it: the pull on the ball's plane, its length over the valid radius
        // (0.5) up to the strip's length (1.74) is the power, the shot goes the other way.
        Vector3 source = Ball.transform.position + new Vector3(0, -0.2f, 0);
        Vector3 pull = gameCamera.ScreenPointToXZPlane(to, source.y) - source;
        float power = (Mathf.Min(pull.magnitude, 1.74f) - 0.5f) / (1.74f - 0.5f);
        Assert.InRange(power, 0.05f, 0.95f);
        Vector3 expected = -pull.normalized * BallBehavior.ShotForce(power, 0);
        Assert.True(Ball.IsRolling);
        Assert.Equal(expected.x, Ball.rigidbody.velocity.x, 3);
        Assert.Equal(expected.z, Ball.rigidbody.velocity.z, 3);
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<PathDot>());
        Assert.Equal("", Errors());
    }

    // ---- I4: camera ----

    [Fact]
    public void IntroFlybyEndsOnATouchAndTheCameraOrbitsTheBall()
    {
        BuildManagers();
        Engine.Build(() => LevelScene(0));
        Frames(5);
        Assert.Equal(GameScript.GameState.IntroFlyby, game.State);
        Assert.True(gameCamera.Locked);

        Tap(new Vector3(700, 500, 0));
        Assert.Equal(GameScript.GameState.Playing, game.State);
        Assert.False(gameCamera.Locked);
        Frames(60);
        Vector3 orbit = Ball.transform.position + gameCamera.OrbitOffset;
        Assert.Equal(20f, Vector3.Distance(gameCamera.transform.position, orbit), 1);
        Assert.True(Vector3.Dot(gameCamera.transform.forward, (orbit - gameCamera.transform.position).normalized) > 0.999f);

        // A drag away from the ball turns the camera around it by the angle swept about the point a
        // quarter up the screen.
        float rotation = gameCamera.RotationLeft;
        Engine.MouseDown(new Vector3(700, 500, 0));
        Frames(1);
        Engine.MouseMove(new Vector3(800, 500, 0));
        Frames(1);
        Engine.MouseUp(new Vector3(800, 500, 0));
        Frames(60);
        float swept = (Mathf.Atan2(220, 340) - Mathf.Atan2(320, 340)) * Mathf.Rad2Deg;
        Assert.Equal(rotation + swept, gameCamera.RotationLeft, 2);
        Assert.Equal(20f, Vector3.Distance(gameCamera.transform.position, orbit), 1);
        Assert.Equal("", Errors());
    }

    // ---- I5: input ----

    class Receiver : MonoBehaviour
    {
        public int taps;
        void Tapped() { taps++; }
    }

    [Fact]
    public void TapOnAButtonsColliderSendsItsMessage()
    {
        BuildManagers();
        BuildUICamera();
        Receiver receiver = null;
        ButtonMessage button = null;
        Engine.Build(() =>
        {
            receiver = new GameObject("Receiver").AddComponent<Receiver>();
            GameObject go = new GameObject("Button");
            go.layer = UILayer;
            go.transform.position = new Vector3(5, 3, 0);
            go.AddComponent<BoxCollider>();
            button = go.AddComponent<ButtonMessage>();
            button.overrideReceiver = receiver.gameObject;
            button.messageWhenTapped = "Tapped";
        });
        Frames(1);
        Vector3 onButton = ScreenPoint(uiCamera, button.gameObject);

        Tap(onButton);
        Assert.Equal(1, receiver.taps);
        Tap(new Vector3(100, 100, 0));
        Assert.Equal(1, receiver.taps);
        // A press that slides off further than a tap is no tap.
        Engine.MouseDown(onButton);
        Frames(1);
        Engine.MouseUp(onButton + new Vector3(80, 0, 0));
        Frames(2);
        Assert.Equal(1, receiver.taps);
        ButtonMessage.Enable(false);
        Tap(onButton);
        Assert.Equal(1, receiver.taps);
        Assert.Equal("", Errors());
    }

    // ---- I6: HUD ----

    [Fact]
    public void HudCountsFeathersAndPointsAndItsPauseButtonPausesTheGame()
    {
        PlayLevel(3);
        Ball.Shoot(Vector3.right, 0.5f);
        BallEnters(feathers[0]);
        Frames(2);
        Assert.Equal("1/3", GameObject.Find("Feathers").GetComponent<TextMesh>().text);
        Assert.Equal("100", GameObject.Find("Points").GetComponentInChildren<TextMesh>().text);

        Tap(ScreenPoint(Hud.UICamera, GameObject.Find("Pause")));
        Assert.Equal(GameScript.GameState.PauseMenu, game.State);
        Assert.True(GameTime.isPaused);
        Frames(60);
        Assert.True(GameObject.Find("PauseMenu").GetComponent<ShowHideObject>().IsAtShowPosition);
        Assert.True(GameObject.Find("Pause").GetComponent<ShowHideObject>().IsAtHidePosition);

        game.ExitPauseState();
        Assert.False(GameTime.isPaused);
        Frames(60);
        Assert.True(GameObject.Find("PauseMenu").GetComponent<ShowHideObject>().IsAtHidePosition);
        Assert.Equal("", Errors());
    }

    // ---- I7: scenes and windows ----

    [Fact]
    public void GotoLevelLoadsTheLevelsSceneBehindTheLoadingBar()
    {
        BuildManagers();
        Engine.RegisterScene("t1-02", () => new GameObject("Level two"));
        GameObject screen = (GameObject)Engine.Get(sceneManager, "loadingScreen");

        sceneManager.GotoLevel(0, 1);
        Assert.True(sceneManager.IsLoadingScene);
        Assert.True(screen.activeSelf);
        Frames(2);
        Assert.Equal("t1-02", Application.loadedLevelName);
        Assert.NotNull(GameObject.Find("Level two"));
        Assert.Equal(0, sceneManager.CurrentScene.tierIndex);
        Assert.Equal(1, sceneManager.CurrentScene.levelIndex);
        Assert.False(sceneManager.IsLoadingScene);
        Assert.False(screen.activeSelf);

        // The book is not a registered scene here: the engine says so and nothing stays loading.
        sceneManager.LoadMainMenuAsync();
        Frames(2);
        Assert.Contains(Engine.Log, l => l.Contains("'FlippyBook'") && l.Contains("couldn't be loaded"));
        Assert.False(sceneManager.IsLoadingScene);
        Assert.Null(sceneManager.CurrentScene);
    }

    [Fact]
    public void QuittingTheLevelHidesTheHudAndLoadsTheBook()
    {
        BuildManagers();
        Engine.RegisterScene("t1-01", () => LevelScene(0));
        Engine.RegisterScene("FlippyBook", () => new GameObject("Book"));
        sceneManager.GotoLevel(0, 0);
        Frames(90);

        GameObject pause = GameObject.Find("Pause");
        game.QuitToMenu();
        Assert.False(pause.activeInHierarchy);
        Frames(3);
        Assert.Equal("FlippyBook", Application.loadedLevelName);
        Assert.NotNull(GameObject.Find("Book"));
        Assert.Null(GameScript.Instance);
        Assert.Null(sceneManager.CurrentScene);
        Assert.Equal("", Errors());
    }

    [Fact]
    public void ModalWindowsRunTheAnswerTappedAndTheDownloadAnswerIsKept()
    {
        BuildManagers();
        BuildUICamera();
        int finished = 0;
        SceneManager.ShowDownloadWindow(1, false, () => finished++);
        Frames(1);
        Assert.True(WindowBase.AnyWindowActive());
        Assert.True(GameTime.isPaused);
        Assert.Equal(Text.Get(EText.TierDownload), GameObject.Find("Ok").GetComponentInChildren<TextMesh>().text);

        Tap(ScreenPoint(uiCamera, GameObject.Find("Cancel")));
        Assert.Equal(1, finished);
        Assert.False(WindowBase.AnyWindowActive());
        Assert.False(GameTime.isPaused);
        Assert.True(BundleManager.DownloadWasRequested());
        Assert.False(BundleManager.IsDonwloadAllowedByUser());

        // One answer only: no cancel button.
        int closed = 0;
        SceneManager.ShowNoInternetWindow(() => closed++);
        Frames(1);
        Assert.Null(GameObject.Find("Cancel"));
        Assert.Equal(Text.Get(EText.DialogNoInternetText), GameObject.Find("Text").GetComponent<TextMesh>().text);
        Tap(ScreenPoint(uiCamera, GameObject.Find("Ok")));
        Assert.Equal(1, closed);
        Assert.Null(UnityEngine.Object.FindObjectOfType<MessageWindowSetupable>());
    }

    // ---- rules the jobs rest on ----

    [Fact]
    public void OutOfBoundsKillsTheBallAndUndoesTheShot()
    {
        PlayLevel(1);
        GameObject kill = new GameObject("Kill");
        kill.AddComponent<BoxCollider>().isTrigger = true;
        kill.AddComponent<KillTriggerScript>();

        Ball.Shoot(Vector3.right, 0.5f);
        BallEnters(feathers[0]);
        Assert.Equal(100, game.PointsTotal);
        BallEnters(kill.collider);
        Assert.True(game.IsDying);
        Assert.Equal(Text.Get(EText.TrickOutOfBounds), GameObject.Find("Tooltip").GetComponentInChildren<TextMesh>().text);
        Frames(40);

        Assert.False(game.IsDying);
        Assert.Equal(start.transform.position, Ball.transform.position);
        Assert.True(Ball.IsIdle);
        Assert.True(feathers[0].gameObject.activeSelf);
        Assert.Equal(0, game.PointsTotal);
        Assert.Equal("", Errors());
    }

    [Fact]
    public void DampingAreaSlowsTheRollingBallUntilItLeaves()
    {
        PlayLevel(0);
        GameObject mud = new GameObject("Mud");
        mud.AddComponent<BoxCollider>().isTrigger = true;
        mud.AddComponent<BallDampingArea>().ballDamping = 1f;
        Ball.Shoot(Vector3.right, 1f);
        float speed = Ball.rigidbody.velocity.magnitude;

        BallEnters(mud.collider);
        Frames(3);
        float slowed = Ball.rigidbody.velocity.magnitude;
        Assert.InRange(slowed, 1f, speed * 0.8f);
        mud.SendMessage("OnTriggerExit", Ball.collider);
        Frames(3);
        Assert.Equal(slowed, Ball.rigidbody.velocity.magnitude, 3);
        Assert.Equal("", Errors());
    }

    // ---- building: prefabs live outside the scene, the scene objects are made in Engine.Build ----

    readonly HashSet<GameObject> prefabRoots = new HashSet<GameObject>();

    GameObject Prefab(string name, int layer = 0)
    {
        GameObject go = Engine.CreatePrefab(name);
        go.layer = layer;
        prefabRoots.Add(go);
        return go;
    }

    /// <summary>A child: a prefab's part under a prefab, a scene object under a scene object.</summary>
    GameObject Go(GameObject parent, string name, int layer = 0, float x = 0, float y = 0)
    {
        GameObject go = parent != null && prefabRoots.Contains(parent.transform.root.gameObject)
            ? Engine.CreatePrefab(name) : new GameObject(name);
        if (parent != null) go.transform.parent = parent.transform;
        go.transform.localPosition = new Vector3(x, y, 0);
        go.layer = layer;
        return go;
    }

    /// <summary>Shown where it stands, hidden off the top of the screen.</summary>
    T ShowHide<T>(GameObject go) where T : ShowHideObject
    {
        T sh = go.AddComponent<T>();
        Engine.Set(sh, "obj", go.transform);
        Transform show = Engine.CreatePrefab("show").transform, hide = Engine.CreatePrefab("hide").transform;
        show.localPosition = go.transform.localPosition;
        hide.localPosition = go.transform.localPosition + new Vector3(0, 30, 0);
        Engine.Set(sh, "show", show);
        Engine.Set(sh, "hide", hide);
        return sh;
    }

    TextMesh Label(GameObject parent, string name)
    {
        TextMesh text = Go(parent, name, parent.layer).AddComponent<TextMesh>();
        text.font = new Font("Arial");
        Painted(text.gameObject);
        return text;
    }

    static MeshRenderer Painted(GameObject go)
    {
        MeshRenderer renderer = go.GetComponent<MeshRenderer>() ?? go.AddComponent<MeshRenderer>();
        renderer.sharedMaterial = new Material((Shader)null);
        return renderer;
    }

    /// <summary>An animation clip of the given length under the name an AnimationNameAndSound plays.</summary>
    static AnimationNameAndSound Clip(Animation animation, string name, float length = 1f)
    {
        AnimationClip clip = new AnimationClip();
        clip.SetCurve("", typeof(Transform), "localPosition.x", AnimationCurve.Linear(0, 0, length, 0));
        animation.AddClip(clip, name);
        return new AnimationNameAndSound(name, null);
    }

    /// <summary>Three star fills on sliced textures, as the HUD and the finish window have them.</summary>
    void Stars<T>(StarstUI stars) where T : FillStarUI
    {
        foreach (string star in new[] { "star1", "star2", "star3" })
        {
            GameObject go = Go(stars.gameObject, star, stars.gameObject.layer);
            GuiSlicedTexture texture = go.AddComponent<GuiSlicedTexture>();
            T fill = go.AddComponent<T>();
            Engine.Set(fill, "fill", texture);
            Engine.Set(stars, star, fill);
        }
    }

    // ---- the boot scene's persistent managers ----

    SceneManager sceneManager;
    Camera uiCamera;

    void BuildManagers()
    {
        Engine.Build(() =>
        {
            new GameObject("InputDirector", typeof(FingerGestures), typeof(FingerDownDetector), typeof(FingerUpDetector),
                typeof(FingerMotionDetector), typeof(InputDirector));
            new GameObject("TimeManager", typeof(TimeManager));
            GameObject managers = new GameObject("SceneManager");
            sceneManager = managers.AddComponent<SceneManager>();
            Engine.Set(sceneManager, "enableFlyinEffectInBook", false);
            GameObject screen = Go(managers, "LoadingScreen");
            ProgressQuadController bar = Go(screen, "Bar").AddComponent<ProgressQuadController>();
            foreach (string part in new[] { "back", "border", "progressLine" })
            {
                GameObject quad = Go(bar.gameObject, part);
                quad.AddComponent<MeshFilter>();
                Painted(quad);
                Engine.Set(bar, part, quad);
            }
            Engine.Set(bar, "textMesh", Label(bar.gameObject, "Text"));
            screen.SetActive(false);
            Engine.Set(sceneManager, "loadingScreen", screen);
            Engine.Set(sceneManager, "loadingBar", bar);
            Engine.Set(sceneManager, "windowPrefab", Prefab("Window", UILayer).AddComponent<WindowBase>());
            Engine.Set(sceneManager, "messageWindowPrefab", MessageWindowPrefab());
        });
    }

    MessageWindowSetupable MessageWindowPrefab()
    {
        GameObject go = Prefab("MessageWindow", UILayer);
        MessageWindowSetupable w = go.AddComponent<MessageWindowSetupable>();
        Engine.Set(w, "title", Label(go, "Title"));
        Engine.Set(w, "text", Label(go, "Text"));
        float x = -3;
        foreach (string button in new[] { "Ok", "Cancel" })
        {
            GameObject b = Go(go, button, UILayer, x);
            b.AddComponent<BoxCollider>().size = new Vector3(2, 1, 1);
            Engine.Set(w, "button" + button, b.AddComponent<ButtonEvent>());
            Engine.Set(w, button.ToLower() + "Caption", Label(b, "Caption"));
            x += 6;
        }
        return w;
    }

    /// <summary>The UI camera of a screen without a HUD: orthographic, sees the UI layer.</summary>
    void BuildUICamera()
    {
        Engine.Build(() => uiCamera = UICamera(null));
    }

    Camera UICamera(GameObject parent)
    {
        GameObject go = Go(parent, "UICamera", UILayer);
        go.tag = "UICamera";
        go.transform.position = new Vector3(0, 0, -10);
        Camera cam = go.AddComponent<Camera>();
        Engine.Set(cam, "ortho", true);
        cam.orthographicSize = 10;
        cam.cullingMask = 1 << UILayer;
        return cam;
    }

    static Vector3 ScreenPoint(Camera camera, GameObject target)
    {
        Vector3 p = camera.WorldToScreenPoint(target.transform.position);
        return new Vector3(p.x, p.y, 0);
    }

    static void Tap(Vector3 screen)
    {
        Engine.MouseDown(screen);
        Frames(1);
        Engine.MouseUp(screen);
        Frames(2);
    }

    // ---- a level scene ----

    GameScript game;
    CameraScript gameCamera;
    FakeHole hole;
    GameObject start;
    readonly List<StarPickupScript> feathers = new List<StarPickupScript>();

    BallBehavior Ball { get { return game.CurrentBall; } }
    GameHUD Hud { get { return game.Gui; } }

    /// <summary>The level scene: camera, start point, hole, ground, feathers and the GameScript with its prefabs.</summary>
    void LevelScene(int featherCount)
    {
        feathers.Clear();
        GameObject cam = new GameObject("Main Camera", typeof(Camera));
        cam.tag = "MainCamera";
        gameCamera = cam.AddComponent<CameraScript>();
        Engine.Set(gameCamera, "distance", 20f);
        Engine.Set(gameCamera, "tilt", 30f);
        Engine.Set(gameCamera, "fov", 45f);
        start = new GameObject("Start");
        start.tag = "Respawn";
        start.transform.position = new Vector3(0, 0.5f, 0);
        GameObject holeGo = new GameObject("Hole");
        holeGo.tag = "Hole";
        holeGo.transform.position = new Vector3(12, 0.5f, 0);
        holeGo.AddComponent<SphereCollider>().isTrigger = true;
        hole = holeGo.AddComponent<FakeHole>();
        new GameObject("Director").tag = "Director";
        GameObject ground = new GameObject("Ground");
        ground.transform.position = new Vector3(0, -0.5f, 0);
        ground.AddComponent<BoxCollider>().size = new Vector3(100, 1, 100);
        for (int i = 0; i < featherCount; i++)
        {
            GameObject feather = new GameObject("Feather" + i);
            feather.transform.position = new Vector3(2 + i, 0.5f, 0);
            feather.AddComponent<SphereCollider>().isTrigger = true;
            feathers.Add(feather.AddComponent<StarPickupScript>());
        }
        game = new GameObject("GameScript").AddComponent<GameScript>();
        Engine.Set(game, "ballPrefab", BallPrefab());
        Engine.Set(game, "ballControlPrefab", BallControlPrefab());
        Engine.Set(game, "gameHUDPrefab", HudPrefab());
        GameObject bank = Prefab("SoundBank");
        bank.AddComponent<AudioSource>();
        bank.AddComponent<TierSoundBank>();
        game.soundBank = bank;
    }

    BallBehavior BallPrefab()
    {
        GameObject ball = Prefab("Ball", BallLayer);
        ball.tag = "Ball";
        ball.AddComponent<Rigidbody>();
        ball.AddComponent<SphereCollider>().radius = 0.5f;
        ball.AddComponent<AudioSource>();
        ball.AddComponent<CharacterAbilityEffects>();
        SphereCollider touch = Go(ball, "TouchCollider", BallInputLayer).AddComponent<SphereCollider>();
        touch.radius = 1f;
        touch.isTrigger = true;
        BallCharacter character = Go(ball, "Character", BallLayer).AddComponent<BallCharacter>();
        GameObject model = Prefab("Egg");
        Painted(Go(model, "egg_bottom003"));
        Painted(Go(model, "egg_top003"));
        Go(model, "bird003");
        Go(model, "bird_shadow");
        character.modelPrefab = model;
        Animation animation = model.AddComponent<Animation>();
        Engine.Set(character, "animIdle", new[] { Clip(animation, "idle1"), Clip(animation, "idle2"), Clip(animation, "idle3") });
        Engine.Set(character, "animOutIdle", new[] { Clip(animation, "outIdle1"), Clip(animation, "outIdle2"), Clip(animation, "outIdle3") });
        foreach (string anim in new[] { "JumpOutIdle", "JumpInIdle", "Open", "Close", "Happy", "Sad", "PanelOpen", "PanelClose", "PanelWait" })
            Engine.Set(character, "anim" + anim, Clip(animation, anim));
        GameObject lifebuoy = Prefab("Lifebuoy");
        Engine.Set(lifebuoy.AddComponent<LifebuoyController>(), "model", Go(lifebuoy, "Ring"));
        character.LifebuoyPrefab = lifebuoy;
        character.IronEggPrefab = Prefab("IronEgg");
        character.IronEggPrefab.AddComponent<IronEggController>();
        character.magnetEffectPrefab = Prefab("Magnet");
        BallBehavior behavior = ball.AddComponent<BallBehavior>();
        behavior.character = character;
        Engine.Set(behavior, "touchCollider", touch);
        return behavior;
    }

    BallControl BallControlPrefab()
    {
        GameObject control = Prefab("BallControl");
        control.AddComponent<AudioSource>();
        BallControlNewSlingShot sling = control.AddComponent<BallControlNewSlingShot>();
        sling.rubberbandEnd = Go(control, "RubberbandEnd");
        sling.powerStripe = Go(control, "PowerStripe");
        GameObject dot = Prefab("PathDot");
        PathDot pathDot = dot.AddComponent<PathDot>();
        pathDot.child = Go(dot, "Child");
        pathDot.dotBackground = Go(dot, "Dot");
        pathDot.arrowBackground = Go(dot, "Arrow");
        sling.trailPool = Go(control, "Trail").AddComponent<GameObjectsPool>();
        sling.trailPool.prefab = pathDot;
        return sling;
    }

    GameHUD HudPrefab()
    {
        GameObject hud = Prefab("HUD", UILayer);
        GameHUD gameHud = hud.AddComponent<GameHUD>();
        Engine.Set(gameHud, "uiCamera", UICamera(hud));

        GameObject ui = Go(hud, "InGame", UILayer);
        InGameUIController inGame = ui.AddComponent<InGameUIController>();
        Engine.Set(inGame, "abilityPanelPrefab", AbilitiesPanelPrefab());
        GameObject pause = Go(ui, "Pause", UILayer, 12, 8);
        pause.AddComponent<BoxCollider>();
        ButtonMessage pauseButton = pause.AddComponent<ButtonMessage>();
        pauseButton.overrideReceiver = ui;
        pauseButton.messageWhenTapped = "OnPauseButton";
        Engine.Set(inGame, "pauseButton", ShowHide<ShowHideObject>(pause));
        Engine.Set(inGame, "uiItems", new List<GameObject> { pause });
        Engine.Set(inGame, "featherLabel", Label(ui, "Feathers").gameObject.AddComponent<TextMeshFormatter>());
        GameObject keyParts = Go(ui, "KeyParts", UILayer);
        Engine.Set(inGame, "keyPartsRoot", keyParts);
        Engine.Set(inGame, "keyPartLabel", Label(keyParts, "Count").gameObject.AddComponent<TextMeshFormatter>());
        PointsUIManager points = Go(ui, "Points", UILayer).AddComponent<PointsUIManager>();
        Stars<FillStarUI>(points);
        Engine.Set(points, "pointsLabel", Label(points.gameObject, "Label"));
        Engine.Set(points, "finalPointsTransform", points.transform);
        Engine.Set(inGame, "pointsUIManager", points);
        Engine.Set(inGame, "taskIconUIManager", Go(ui, "Tasks", UILayer).AddComponent<TaskIconUIManager>());
        Engine.Set(gameHud, "inGameUI", inGame);

        Engine.Set(gameHud, "pauseMenu", ShowHide<ShowHideObject>(Go(hud, "PauseMenu", UILayer)));
        ShowHideObject title = ShowHide<ShowHideObject>(Go(hud, "LevelTitle", UILayer));
        Engine.Set(gameHud, "levelTitle", title);
        Engine.Set(gameHud, "levelTitleLabel", Label(title.gameObject, "Text"));
        ToolTipController tooltip = Go(hud, "Tooltip", UILayer).AddComponent<ToolTipController>();
        tooltip.tooltip = Label(tooltip.gameObject, "Text");
        tooltip.shadowTooltip = Label(tooltip.gameObject, "Shadow");
        Engine.Set(gameHud, "toolTip", tooltip);
        ComboAnimation combo = Go(hud, "Combo", UILayer).AddComponent<ComboAnimation>();
        Engine.Set(combo, "comboLabel", Label(combo.gameObject, "Label"));
        Engine.Set(combo, "comboTickSource", combo.gameObject.AddComponent<AudioSource>());
        Engine.Set(combo, "comboToPointSource", combo.gameObject.AddComponent<AudioSource>());
        Engine.Set(gameHud, "combo", combo);
        ShowHideObject cloud = ShowHide<ShowHideObject>(Go(hud, "MessageCloud", UILayer));
        Engine.Set(gameHud, "messageCloud", cloud);
        Engine.Set(gameHud, "messageCloudTitle", Label(cloud.gameObject, "Title"));
        Engine.Set(gameHud, "messageCloudText", Label(cloud.gameObject, "Text"));
        Engine.Set(gameHud, "finishWindowPrefab", FinishWindowPrefab());
        return gameHud;
    }

    GameObject AbilitiesPanelPrefab()
    {
        GameObject panel = Prefab("AbilitiesPanel", UILayer);
        AbilitiesPanel abilities = ShowHide<AbilitiesPanel>(panel);
        Engine.Set(abilities, "helpsButtonShowHide", ShowHide<ShowHideObject>(Go(panel, "Helps", UILayer)));
        GameObject background = Go(panel, "Background", UILayer);
        background.AddComponent<MeshFilter>();
        Engine.Set(abilities, "backgroundWhite", background.AddComponent<GUITextureStretched>());
        return panel;
    }

    FinalWindowUI FinishWindowPrefab()
    {
        GameObject window = Prefab("FinishWindow", UILayer);
        FinalWindowUI finish = window.AddComponent<FinalWindowUI>();
        Engine.Set(finish, "labelLevelName", Label(window, "LevelName").gameObject.AddComponent<TextMeshFormatter>());
        Engine.Set(finish, "labelTotalScore", Label(window, "Score"));
        Engine.Set(finish, "labelTotalMoney", Label(window, "Money"));
        Engine.Set(finish, "bestScoreItem", Go(window, "Best", UILayer));
        VictoryWindow.StarsUISpecial stars = Go(window, "Stars", UILayer).AddComponent<VictoryWindow.StarsUISpecial>();
        Stars<VictoryWindow.FillStarUISpecial>(stars);
        Engine.Set(finish, "stars", stars);
        Engine.Set(finish, "rewardLabels", new List<VictoryWindow.RewardLabel>());
        Engine.Set(finish, "windowMover", ShowHide<ShowHideObject>(Go(window, "Mover", UILayer)));
        ColorShowHideObject fade = ShowHide<ColorShowHideObject>(Go(window, "Fade", UILayer));
        fade.colorRenderer = Painted(fade.gameObject);
        Engine.Set(finish, "backgroundFadeMover", fade);
        return finish;
    }

    /// <summary>The managers, then the level built as its scene is loaded, until the intro flyby has ended.</summary>
    void PlayLevel(int featherCount)
    {
        BuildManagers();
        Engine.Build(() => LevelScene(featherCount));
        Frames(90);
        Assert.Equal(GameScript.GameState.Playing, game.State);
    }

    /// <summary>Contact messages as the engine sends them when the ball's collider enters a trigger.</summary>
    void BallEnters(Component trigger)
    {
        Ball.transform.position = trigger.transform.position;
        trigger.gameObject.SendMessage("OnTriggerEnter", Ball.collider);
    }
}
