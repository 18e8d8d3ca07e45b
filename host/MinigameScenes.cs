// The minigames' scenes ("EggRun", "RabbitFlight") and their configuration assets, as the engine's loader would
// build them from the scene files (which did not ship).
using System.Collections.Generic;
using EggRun;
using RabbitFlight;
using UnityEngine;
using EggPool = EggRun.ObjectPool;

internal static class MinigameScenes
{
    /// <summary>The spawn chances of Rabbit Flight's sky, by the asset's field names.</summary>
    internal static readonly string[] SpawnChances =
    {
        "_singleCoinChance", "_straightLineCoinChance", "_sineLineCoinChance", "_quadCoinChance", "_fuelChance",
        "_jumperChance", "_smallBirdChance", "_bigBirdChance", "_voidChance"
    };

    /// <summary>
    /// Rabbit Flight's tuning assets, which its scripts load from Resources (the defaults, every kind of spawn
    /// equally likely), and the two scenes by the names the catalogue's minigames load.
    /// </summary>
    internal static void Register()
    {
        Engine.RegisterResource("RabbitFlightConfig", ScriptableObject.CreateInstance<RabbitFlight.Config>());
        SpawnChanceConfig spawn = ScriptableObject.CreateInstance<SpawnChanceConfig>();
        foreach (string chance in SpawnChances) Engine.Set(spawn, chance, 1f);
        Engine.RegisterResource("SpawnChanceConfig", spawn);
        Engine.RegisterScene("EggRun", BuildEggRun);
        Engine.RegisterScene("RabbitFlight", BuildRabbitFlight);
    }

    static GameObject Part(GameObject parent, string name, Vector3 localPosition)
    {
        GameObject go = Scenes.SceneChild(parent, name);
        go.transform.localPosition = localPosition;
        return go;
    }

    static TextMesh Label(GameObject parent, string name)
    {
        return Scenes.Lettered(Scenes.SceneChild(parent, name));
    }

    /// <summary>A button of the screen: a tap sends its name to the screen.</summary>
    static GameObject Button(GameObject parent, string name, AMiniGameConnector screen, float x, float y)
    {
        GameObject go = Part(parent, name, new Vector3(x, y, 0));
        go.layer = Scenes.UILayer;
        go.AddComponent<BoxCollider>().size = new Vector3(2, 2, 1);
        ButtonMessage button = go.AddComponent<ButtonMessage>();
        button.overrideReceiver = screen.gameObject;
        button.messageWhenTapped = name;
        return go;
    }

    static GameObject Quad(string name)
    {
        GameObject quad = new GameObject(name);
        Scenes.Drawn(quad);
        return quad;
    }

    static FadeInController Fader()
    {
        return Scenes.Add<FadeInController>(new GameObject("Fader"), "blackQuad", Quad("Black"), "whiteQuad", Quad("White"));
    }

    /// <summary>
    /// The minigame screen both games share, seen by its UI camera: the counters with the pause button, the play
    /// button, the pause window (resume, restart, quit), the result window (this run's and the best points and
    /// distance, the reward, three stars, restart, quit); the back key quits.
    /// </summary>
    static T Screen<T>() where T : AMiniGameConnector
    {
        new GameObject("InputDirector").AddComponent<InputDirector>();
        GameObject uiCamera = new GameObject("UICamera");
        uiCamera.tag = "UICamera";
        uiCamera.layer = Scenes.UILayer;
        // The screen stands away from the world, so that the rays of its camera meet only the screen.
        uiCamera.transform.position = new Vector3(0, 1000, -10);
        Engine.Set(uiCamera.AddComponent<Camera>(), "ortho", true).orthographicSize = 10;

        GameObject go = new GameObject("Screen");
        go.transform.position = new Vector3(0, 1000, 0);
        T screen = go.AddComponent<T>();
        GameObject hud = Part(go, "Hud", Vector3.zero);
        Engine.Set(screen, "hud", hud);
        Engine.Set(screen, "finalPoint", Part(hud, "CoinCounter", new Vector3(-12, 8, 0)).transform);
        Engine.Set(screen, "pointsLabel", Label(hud, "Points"));
        Engine.Set(screen, "distanceLabel", Label(hud, "Distance"));
        Button(hud, "Pause", screen, 14, 8);
        Engine.Set(screen, "playButton", Button(go, "Play", screen, 0, 0));

        GameObject pause = Part(go, "PauseWindow", Vector3.zero);
        foreach (string button in new[] { "Resume", "Restart", "Quit" }) Button(pause, button, screen, pause.transform.childCount * 4 - 4, 0);
        pause.SetActive(false);
        Engine.Set(screen, "pauseWindow", pause);

        GameObject win = Part(go, "WinWindow", Vector3.zero);
        foreach (string label in new[] { "winPointsLabel", "winBestPointsLabel", "winDistanceLabel", "winBestDistanceLabel", "winRewardLabel" })
            Engine.Set(screen, label, Label(win, label));
        Engine.Set(screen, "winStarFills", new[]
        {
            Part(win, "Star1", new Vector3(-3, 4, 0)).transform, Part(win, "Star2", new Vector3(0, 4, 0)).transform,
            Part(win, "Star3", new Vector3(3, 4, 0)).transform
        });
        Button(win, "Restart", screen, -3, -6);
        Button(win, "Quit", screen, 3, -6);
        win.SetActive(false);
        Engine.Set(screen, "winWindow", win);

        EscapeButtonController back = go.AddComponent<EscapeButtonController>();
        back.m_Message = "Quit";
        back.QueueType = EscapeButtonReactionQueueType.Menu;
        return screen;
    }

    // ---- Egg Run ----

    /// <summary>
    /// A level part 30 long over three lanes: one detector (all lanes open), a run of three coin places in the
    /// middle lane, and ten places for a wall, one lane each (a generated part holds one wall a 10% of difficulty).
    /// </summary>
    static LevelPart RunPart(string name, bool active)
    {
        GameObject go = new GameObject(name);
        go.AddComponent<BoxCollider>().size = new Vector3(30, 1, 6);
        LevelPart part = go.AddComponent<LevelPart>();
        PartLevelDetector detector = Scenes.Add<PartLevelDetector>(Part(go, "Detector", Vector3.zero),
            "parent", part, "lineInfoDefault", new LineInfo { minLine = 0, maxLine = 2 });
        GameObject coins = Part(go, "Coins", Vector3.zero);
        Transform[] coinPlaces = new Transform[3];
        for (int i = 0; i < 3; i++) coinPlaces[i] = Part(coins, "C" + (i + 1), new Vector3(i * 5 - 5, 1, 0)).transform;
        List<SpawnPoint> wallPlaces = new List<SpawnPoint>();
        for (int i = 0; i < 10; i++)
        {
            GameObject place = Part(go, "WallPlace" + i, new Vector3(i * 3 - 13.5f, 1, 2 - i % 3 * 2));
            wallPlaces.Add(Scenes.Add<SpawnPoint>(place, "spawnPoints", new List<Transform> { place.transform },
                "barriers", new List<EBarrierType> { EBarrierType.Barrier_01 }, "barrierLineInfo", new List<BarrierLineInfo> { new BarrierLineInfo() },
                "generatedBlock", new List<bool> { false }));
        }
        Engine.Set(part, "levelLenght", 30f);
        Engine.Set(part, "lineInfo", new LineInfo { minLine = 0, maxLine = 2 });
        Engine.Set(part, "spawnPoints", wallPlaces);
        Engine.Set(part, "levelPartDetectors", new List<PartLevelDetector> { detector });
        Engine.Set(part, "coinSpawnPoints", new List<CascadeCoin> { Scenes.Add<CascadeCoin>(coins, "spawnPositions", coinPlaces) });
        go.SetActive(active);
        return part;
    }

    static T Runner<T>(string name, Vector3 position) where T : EggRunBaseCharacter
    {
        GameObject go = new GameObject(name);
        go.transform.position = position;
        go.AddComponent<SphereCollider>();
        return Scenes.Add<T>(go, "animator", go.AddComponent<Animator>(), "lightProbesAnchor", Part(go, "LightProbesAnchor", Vector3.zero).transform);
    }

    /// <summary>
    /// The Egg Run: the screen, its input, the pool (five level parts, the coin and the wall), the generator,
    /// the egg and the rabbit on three lanes, the camera, the initializer and the game controller.
    /// </summary>
    static void BuildEggRun()
    {
        EggRunUIController screen = Screen<EggRunUIController>();
        GameObject gui = Part(screen.gameObject, "Gui", Vector3.zero);
        gui.SetActive(false);
        Engine.Set(screen, "gui", gui);
        EggRunInputContoller input = new GameObject("Input").AddComponent<EggRunInputContoller>();

        GameObject coin = Engine.CreatePrefab("Coin");
        coin.AddComponent<SphereCollider>().isTrigger = true;
        GameObject wall = Engine.CreatePrefab("Wall");
        wall.tag = Constants.Tags.WALL;
        wall.AddComponent<BoxCollider>().size = new Vector3(1, 2, 2);
        BarrierObject walls = Engine.Set(new BarrierObject(), "barrier", wall.AddComponent<Barrier>());
        // As a part is entered one more is taken, so two stay ahead, and a passed part is freed 1.5 s after: at the top
        // speed a part is crossed in less, so two passed parts may wait. Two ahead, the entered one, two passed: five.
        List<LevelPart> parts = new List<LevelPart>();
        foreach (string part in new[] { "PartA", "PartB", "PartC", "PartD", "PartE" }) parts.Add(RunPart(part, false));
        Scenes.Add<EggPool>(new GameObject("Pool"), "levelParts", parts,
            "barrierObjects", new List<BarrierObject> { walls }, "coinObject", coin.AddComponent<Coin>());

        GameObject generatorObject = new GameObject("Generator");
        LevelDecorator decorator = Scenes.Add<LevelDecorator>(generatorObject, "chanceGenerateCoinOnPart", 100, "chanceToGenerateMagnet", 0);
        LevelGenerator generator = Scenes.Add<LevelGenerator>(generatorObject, "levelDecorator", decorator);

        EggCharacterSimple egg = Runner<EggCharacterSimple>("Egg", new Vector3(0, 1, 0));
        RabbitCharacter rabbit = Runner<RabbitCharacter>("Rabbit", new Vector3(-3, 1, 0));
        GameObject linesRoot = new GameObject("Lines");
        List<Transform> lines = new List<Transform>
        {
            Part(linesRoot, "Left", new Vector3(0, 0, 2)).transform, Part(linesRoot, "Middle", Vector3.zero).transform,
            Part(linesRoot, "Right", new Vector3(0, 0, -2)).transform
        };

        GameObject cameraObject = new GameObject("Camera");
        cameraObject.transform.position = new Vector3(-8, 5, 0);
        cameraObject.AddComponent<Camera>();
        GameObject reviewPoint = new GameObject("ReviewPoint");
        reviewPoint.transform.position = new Vector3(30, 15, 0);
        RunEggCameraController cameraController = Scenes.Add<RunEggCameraController>(cameraObject, "reviewPoint", reviewPoint.transform);
        cameraController.targetObject = egg.transform;

        FadeInController fader = Fader();
        EggRunInitializer initializer = Scenes.Add<EggRunInitializer>(new GameObject("Initializer"), "fadeController", fader);
        Scenes.Add<EggRun.GameController>(new GameObject("GameController"), "lines", lines, "startLevelPart", RunPart("StartPart", true),
            "levelGenerator", generator, "eggCharacter", egg, "rabbitCharacter", rabbit, "inputController", input,
            "cameraController", cameraController, "initializer", initializer, "uiController", screen, "fadeController", fader);
    }

    // ---- Rabbit Flight ----

    static AudioSource Sound(GameObject parent, string name)
    {
        return Part(parent, name, Vector3.zero).AddComponent<AudioSource>();
    }

    /// <summary>A pickup or obstacle of the sky, by its tag: a trigger the rabbit flies through.</summary>
    static Transform Spawned(string tag)
    {
        GameObject go = Engine.CreatePrefab(tag);
        go.tag = tag;
        go.AddComponent<SphereCollider>().isTrigger = true;
        return go.transform;
    }

    /// <summary>
    /// The sky's spawner: coins, fuel, the small and the big bird and the jumper, taken from pools ahead of the
    /// flight camera.
    /// </summary>
    static void Spawner(Rabbit rabbit, Camera camera)
    {
        Transform smallBird = Spawned(Tags.SmallBird);
        Scenes.Add<SmallBird>(smallBird.gameObject, "_animator", smallBird.gameObject.AddComponent<Animator>(),
            "_collisionSource", smallBird.gameObject.AddComponent<AudioSource>(), "_collisionSounds", new[] { new AudioClip() });
        Transform jumper = Spawned("Jumper");
        jumper.gameObject.AddComponent<PusherSimpleRabbitFlight>();
        Scenes.Add<DynamicSpawner>(new GameObject("Spawner"), "_rabbitRigidbody", rabbit.rigidbody, "_flightCamera", camera,
            "_coinPrefab", Spawned(Tags.Coin), "_fuelPrefab", Spawned(Tags.FuelBonus), "_smallBirdPrefab", smallBird,
            "_bigBirdPrefab", Spawned(Tags.BigBird), "_jumperPrefab", jumper);
    }

    /// <summary>
    /// The Rabbit Flight: the screen (with the fuel bar), the rabbit with its jetpack, the flight camera, the
    /// counters, the catapult (its fire clip ends in the event that launches), the launch and flight controls, the
    /// ground the rabbit lands on (three tiles moved ahead in turn) under a turning sky, and the spawner.
    /// </summary>
    static void BuildRabbitFlight()
    {
        RabbitFlightUIController screen = Screen<RabbitFlightUIController>();
        GameObject rabbitObject = new GameObject("Rabbit");
        rabbitObject.tag = Tags.Rabbit;
        rabbitObject.transform.position = new Vector3(-10, 5, 0);
        Rigidbody body = rabbitObject.AddComponent<Rigidbody>();
        rabbitObject.AddComponent<SphereCollider>();
        Rabbit rabbit = Scenes.Add<Rabbit>(rabbitObject, "_rigidbody", body, "_rabbitAnimator", rabbitObject.AddComponent<Animator>(),
            "_flightSound", Sound(rabbitObject, "FlightSound"));

        GameObject cameraObject = new GameObject("FlightCamera");
        cameraObject.transform.position = new Vector3(0, 10, -50);
        Camera camera = cameraObject.AddComponent<Camera>();
        FlightCamera flightCamera = Scenes.Add<FlightCamera>(cameraObject, "rabbit", rabbit, "_target", Part(rabbitObject, "Target", Vector3.zero).transform,
            "_targetGround", Part(rabbitObject, "TargetGround", Vector3.zero).transform, "targetBody", body);

        GameObject counters = new GameObject("Counters");
        GameObject start = new GameObject("Start");
        start.transform.position = new Vector3(-10, 0, 0);
        DistanceCounter distance = Scenes.Add<DistanceCounter>(counters, "_startingPoint", start.transform, "_rabbit", rabbitObject.transform);
        Stats stats = Scenes.Add<Stats>(counters, "_distanceCounter", distance);
        JetPack jetPack = Scenes.Add<JetPack>(rabbitObject, "_rabbit", rabbit, "_emitters", Part(rabbitObject, "Emitters", Vector3.zero),
            "_flightSound", Sound(rabbitObject, "JetFlight"), "_jetPackSound", Sound(rabbitObject, "JetPack"), "_refillSound", Sound(rabbitObject, "Refill"));

        GameObject takenCoin = Engine.CreatePrefab("TakenCoin");
        FlightController flight = Scenes.Add<FlightController>(new GameObject("FlightControls"), "_rabbit", rabbit, "_stats", stats,
            "_jetPack", jetPack, "_takenCoinPrefab", takenCoin.AddComponent<TakenCoin>(), "_flightCamera", camera);
        flight.enabled = false;
        // The catapult's clip ends in an event that its messenger hands on to the launch controls: GrabAnimationEnd.
        GameObject catapult = new GameObject("Catapult");
        GameObject controls = new GameObject("LaunchControls");
        Scenes.Add<AnimationMessanger>(catapult, "_target", controls.transform);
        AnimationClip fire = new AnimationClip { name = "CatapultFire" };
        fire.SetCurve("", typeof(Transform), "localEulerAngles.z", AnimationCurve.Linear(0, 0, 1, -90));
        fire.AddEvent(new AnimationEvent { functionName = "callMethod", stringParameter = "GrabAnimationEnd", time = fire.length });
        Animation animation = catapult.AddComponent<Animation>();
        animation.playAutomatically = false;
        animation.clip = fire;
        animation.AddClip(fire, fire.name);
        catapult.AddComponent<AudioSource>();
        LaunchController launch = Scenes.Add<LaunchController>(controls, "_rabbit", rabbit, "_flightController", flight,
            "_flightCamera", flightCamera, "_power", new GameObject("Power").transform, "_powerBar", Quad("PowerBar").transform, "_grab", catapult.transform);

        GameObject ground = new GameObject("Ground");
        List<Transform> tiles = new List<Transform>();
        for (int i = 0; i < 3; i++)
        {
            GameObject tile = Part(ground, "Tile" + i, Vector3.zero);
            tile.tag = Tags.Ground;
            tile.AddComponent<BoxCollider>().size = new Vector3(RabbitFlight.Config.Instance.GroundWidth, 1, 20);
            tile.AddComponent<AudioSource>();
            tiles.Add(tile.transform);
        }
        Scenes.Add<SectionsController>(ground, "_rabbit", rabbit, "groundList", tiles, "skyScript", new GameObject("Sky").AddComponent<RotationScript>());
        Spawner(rabbit, camera);

        GameObject fuelBar = Part(screen.gameObject, "FuelBar", Vector3.zero);
        Engine.Set(screen, "_audioPlayer", Part(screen.gameObject, "Tunes", Vector3.zero).AddComponent<AudioPlayer>());
        Engine.Set(screen, "_ambientPlayer", Part(screen.gameObject, "Ambient", Vector3.zero).AddComponent<AmbientPlayer>());
        Engine.Set(screen, "launchController", launch);
        Engine.Set(screen, "_jetPack", jetPack);
        Engine.Set(screen, "fuelBar", fuelBar.transform);
        Engine.Set(screen, "fuelValue", Part(fuelBar, "FuelValue", Vector3.zero).transform);
        Engine.Set(screen, "_stats", stats);
        Engine.Set(screen, "fadeController", Fader());
    }
}
