using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading;
using EggRun;
using RabbitFlight;
using ServerInteraction;
using Statistics.Utility;
using UnityEngine;
using Xunit;
using EggPool = EggRun.ObjectPool;
using FlightPool = RabbitFlight.ObjectPool;

public class MinigamesTests : EngineTestBase
{
    const int EGG_RUN_ID = 2;
    const int RABBIT_FLIGHT_ID = 3;

    public MinigamesTests()
    {
        Engine.SetStatic(typeof(Server), "sid", null);
        Engine.SetStatic(typeof(Server), "serverConnector", null);
        Engine.SetStatic(typeof(StatManager), "instance", null);
        GameTime.Pause(false);
        GameTime.SetTimeScale(1f);
    }

    // ---- scene parts ----

    static GameObject Child(string name, Transform parent, Vector3 localPosition = default(Vector3))
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent;
        go.transform.localPosition = localPosition;
        return go;
    }

    static GameObject Quad(string name)
    {
        GameObject quad = new GameObject(name);
        quad.AddComponent<MeshRenderer>().material = new Material((Shader)null);
        return quad;
    }

    static FadeInController Fader()
    {
        FadeInController fader = new GameObject("Fader").AddComponent<FadeInController>();
        Engine.Set(fader, "blackQuad", Quad("Black"));
        Engine.Set(fader, "whiteQuad", Quad("White"));
        return fader;
    }

    static TextMesh Label(string name, Transform parent)
    {
        return Child(name, parent).AddComponent<TextMesh>();
    }

    // The mini-game screen as its prefab lays it out: counters, play button, pause and result windows.
    static void BuildScreen(AMiniGameConnector screen)
    {
        Transform root = screen.transform;
        GameObject hud = Child("Hud", root);
        Engine.Set(screen, "hud", hud);
        Engine.Set(screen, "finalPoint", Child("CoinCounter", hud.transform, new Vector3(-4, 3, 0)).transform);
        Engine.Set(screen, "pointsLabel", Label("Points", hud.transform));
        Engine.Set(screen, "distanceLabel", Label("Distance", hud.transform));
        Engine.Set(screen, "playButton", Child("Play", root));
        GameObject pause = Child("PauseWindow", root);
        pause.SetActive(false);
        Engine.Set(screen, "pauseWindow", pause);
        GameObject win = Child("WinWindow", root);
        win.SetActive(false);
        Engine.Set(screen, "winWindow", win);
        Engine.Set(screen, "winPointsLabel", Label("WinPoints", win.transform));
        Engine.Set(screen, "winBestPointsLabel", Label("WinBestPoints", win.transform));
        Engine.Set(screen, "winDistanceLabel", Label("WinDistance", win.transform));
        Engine.Set(screen, "winBestDistanceLabel", Label("WinBestDistance", win.transform));
        Engine.Set(screen, "winRewardLabel", Label("WinReward", win.transform));
        Engine.Set(screen, "winStarFills", new[]
        {
            Child("Star1", win.transform).transform, Child("Star2", win.transform).transform, Child("Star3", win.transform).transform
        });
    }

    static GameObject Wall()
    {
        GameObject wall = new GameObject("Wall");
        wall.tag = "Wall";
        wall.AddComponent<BoxCollider>();
        return wall;
    }

    static GameServer StartServer()
    {
        GameServer server = GameServer.Start();
        AppConfig.SERVER_URL = server.BaseUrl;
        return server;
    }

    // Frames go on while the answers travel over loopback in real time.
    static void StepUntil(Func<bool> done)
    {
        DateTime end = DateTime.UtcNow.AddSeconds(10);
        while (!done())
        {
            Assert.True(DateTime.UtcNow < end, "timed out");
            Engine.Step(0.1f);
            Thread.Sleep(5);
        }
    }

    static JsonElement ScoreSent(GameServer server)
    {
        StepUntil(() => server.Received.Any(r => r.Method == "score"));
        return JsonDocument.Parse(server.Received.First(r => r.Method == "score").Body).RootElement;
    }

    // ---- Egg Run ----

    // A level part 30 long with one detector (all three lanes open) and a run of three coin places.
    static LevelPart Part(string name, bool active)
    {
        GameObject go = new GameObject(name);
        go.AddComponent<BoxCollider>().size = new Vector3(30, 1, 6);
        LevelPart part = go.AddComponent<LevelPart>();
        PartLevelDetector detector = Child("Detector", go.transform).AddComponent<PartLevelDetector>();
        Engine.Set(detector, "parent", part);
        Engine.Set(detector, "lineInfoDefault", new LineInfo { minLine = 0, maxLine = 2 });
        CascadeCoin coins = Child("Coins", go.transform).AddComponent<CascadeCoin>();
        Engine.Set(coins, "spawnPositions", new[]
        {
            Child("C1", coins.transform, new Vector3(-5, 1, 0)).transform,
            Child("C2", coins.transform, new Vector3(0, 1, 0)).transform,
            Child("C3", coins.transform, new Vector3(5, 1, 0)).transform
        });
        Engine.Set(part, "levelLenght", 30f);
        Engine.Set(part, "lineInfo", new LineInfo { minLine = 0, maxLine = 2 });
        Engine.Set(part, "spawnPoints", new List<SpawnPoint>());
        Engine.Set(part, "levelPartDetectors", new List<PartLevelDetector> { detector });
        Engine.Set(part, "coinSpawnPoints", new List<CascadeCoin> { coins });
        go.SetActive(active);
        return part;
    }

    static T Runner<T>(string name, Vector3 position) where T : EggRunBaseCharacter
    {
        GameObject go = new GameObject(name);
        go.transform.position = position;
        go.AddComponent<SphereCollider>();
        T runner = go.AddComponent<T>();
        Engine.Set(runner, "animator", go.AddComponent<Animator>());
        Engine.Set(runner, "lightProbesAnchor", Child("LightProbesAnchor", go.transform).transform);
        return runner;
    }

    // The Egg Run scene: input, the part pool (three parts, a coin prefab), the generator, the egg and
    // the rabbit, three lanes, the camera, the initializer, the screen and the controller.
    static void BuildEggRun()
    {
        new GameObject("InputDirector").AddComponent<InputDirector>();
        EggRunInputContoller input = new GameObject("Input").AddComponent<EggRunInputContoller>();

        GameObject coinPrefab = Engine.CreatePrefab("Coin");
        coinPrefab.AddComponent<SphereCollider>().isTrigger = true;
        EggPool pool = new GameObject("Pool").AddComponent<EggPool>();
        Engine.Set(pool, "levelParts", new List<LevelPart> { Part("PartA", false), Part("PartB", false), Part("PartC", false) });
        Engine.Set(pool, "barrierObjects", new List<BarrierObject>());
        Engine.Set(pool, "coinObject", coinPrefab.AddComponent<Coin>());

        GameObject generatorObject = new GameObject("Generator");
        LevelDecorator decorator = generatorObject.AddComponent<LevelDecorator>();
        Engine.Set(decorator, "chanceGenerateCoinOnPart", 100);
        Engine.Set(decorator, "chanceToGenerateMagnet", 0);
        LevelGenerator generator = generatorObject.AddComponent<LevelGenerator>();
        Engine.Set(generator, "levelDecorator", decorator);

        EggCharacterSimple egg = Runner<EggCharacterSimple>("Egg", new Vector3(0, 1, 0));
        RabbitCharacter rabbit = Runner<RabbitCharacter>("Rabbit", new Vector3(-3, 1, 0));

        GameObject linesRoot = new GameObject("Lines");
        List<Transform> lines = new List<Transform>
        {
            Child("Left", linesRoot.transform, new Vector3(0, 0, 2)).transform,
            Child("Middle", linesRoot.transform, new Vector3(0, 0, 0)).transform,
            Child("Right", linesRoot.transform, new Vector3(0, 0, -2)).transform
        };

        GameObject cameraObject = new GameObject("Camera");
        cameraObject.transform.position = new Vector3(-8, 5, 0);
        cameraObject.AddComponent<Camera>();
        RunEggCameraController cameraController = cameraObject.AddComponent<RunEggCameraController>();
        cameraController.targetObject = egg.transform;
        Engine.Set(cameraController, "reviewPoint", Child("ReviewPoint", null, new Vector3(30, 15, 0)).transform);

        FadeInController fader = Fader();
        EggRunInitializer initializer = new GameObject("Initializer").AddComponent<EggRunInitializer>();
        Engine.Set(initializer, "fadeController", fader);

        EggRunUIController screen = new GameObject("Screen").AddComponent<EggRunUIController>();
        BuildScreen(screen);
        GameObject gui = Child("Gui", screen.transform);
        gui.SetActive(false);
        Engine.Set(screen, "gui", gui);

        EggRun.GameController controller = new GameObject("GameController").AddComponent<EggRun.GameController>();
        Engine.Set(controller, "lines", lines);
        Engine.Set(controller, "startLevelPart", Part("StartPart", true));
        Engine.Set(controller, "levelGenerator", generator);
        Engine.Set(controller, "eggCharacter", egg);
        Engine.Set(controller, "rabbitCharacter", rabbit);
        Engine.Set(controller, "inputController", input);
        Engine.Set(controller, "cameraController", cameraController);
        Engine.Set(controller, "initializer", initializer);
        Engine.Set(controller, "uiController", screen);
        Engine.Set(controller, "fadeController", fader);
    }

    static EggCharacterSimple Egg { get { return UnityEngine.Object.FindObjectOfType<EggCharacterSimple>(); } }
    static EggRunUIController EggScreen { get { return UnityEngine.Object.FindObjectOfType<EggRunUIController>(); } }

    static void Swipe(Vector2 move)
    {
        Vector3 from = new Vector3(300, 300, 0);
        Engine.MouseDown(from);
        Frames(1);
        Engine.MouseMove(from + (Vector3)move);
        Frames(1);
        Engine.MouseUp(from + (Vector3)move);
        Frames(1);
    }

    // Starts the prepared run, takes the three coins of the part ahead, runs a second and hits a wall.
    static void PlayEggRunIntoAWall()
    {
        Frames(2);
        EggScreen.Play();
        LevelPart ahead = UnityEngine.Object.FindObjectsOfType<LevelPart>().First(p => p.IsUsed && p.UsedCoins.Count > 0);
        foreach (Coin coin in ahead.UsedCoins.ToList())
        {
            Egg.SendMessage("OnTriggerEnter", coin.collider);
        }
        Frames(30);
        Egg.SendMessage("OnCollisionEnter", new Collision(Wall().collider, Vector3.zero));
    }

    // N1: a drag to the right moves the egg one lane right; coins count; the wall ends the run with the
    // best coins and distance saved, the reward paid and the score sent.
    [Fact]
    public void EggRunSwipeChangesLaneAndAWallEndsTheRunWithBestScoresRewardAndScoreSent()
    {
        using (GameServer server = StartServer())
        {
            Engine.Build(BuildEggRun);
            Frames(2);
            int moneyBefore = Persistence.GetMoney();
            EggScreen.Play();

            Swipe(new Vector2(200, 20));
            Frames(10);
            Assert.Equal(2, EggRun.GameController.Instance.CurrentLine);
            Assert.Equal(-2f, Egg.transform.position.z, 3);

            LevelPart ahead = UnityEngine.Object.FindObjectsOfType<LevelPart>().First(p => p.IsUsed && p.UsedCoins.Count > 0);
            foreach (Coin coin in ahead.UsedCoins.ToList())
            {
                Egg.SendMessage("OnTriggerEnter", coin.collider);
                Assert.False(coin.gameObject.activeSelf);
            }
            Assert.Equal(3, EggRun.GameController.Instance.CoinsCollected);

            Frames(30);
            Egg.SendMessage("OnCollisionEnter", new Collision(Wall().collider, Vector3.zero));
            float distance = Vector3.Distance(Egg.transform.position, new Vector3(0, 1, 0));
            Frames(5);

            Assert.False(EggRun.GameController.Instance.IsRunning);
            Assert.True(distance > 9f);
            Assert.Equal(distance, Persistence.GetBestScoreForMiniGame(EGG_RUN_ID, 1), 3);
            Assert.Equal(3f, Persistence.GetBestScoreForMiniGame(EGG_RUN_ID, 0));
            // 3 coins plus the bonus for reaching the best score.
            Assert.Equal(moneyBefore + 13, Persistence.GetMoney());
            Assert.Equal(13, Persistence.MiniGameRewardTotalForToday);
            Assert.True(((GameObject)Engine.Get(EggScreen, "winWindow")).activeSelf);

            // Swipes after the end change nothing.
            Swipe(new Vector2(-200, 0));
            Assert.Equal(2, EggRun.GameController.Instance.CurrentLine);

            JsonElement score = ScoreSent(server);
            Assert.Equal(EGG_RUN_ID, score.GetProperty("level").GetInt32());
            Assert.Equal(3, score.GetProperty("score").GetInt32());
            Assert.Equal(1, score.GetProperty("shots").GetInt32());
        }
    }

    // N1 streaming: entering a generated part adds one more part ahead, at its end, filled with coins,
    // and gives the oldest part back to the pool a moment later, with its coins.
    [Fact]
    public void EggRunEnteringAPartAddsOneAheadAndUnloadsTheOldestWithItsCoins()
    {
        Engine.Build(BuildEggRun);
        Frames(2);
        EggScreen.Play();
        LevelGenerator generator = UnityEngine.Object.FindObjectOfType<LevelGenerator>();
        List<LevelPart> used = UnityEngine.Object.FindObjectsOfType<LevelPart>().Where(p => p.IsUsed).ToList();
        Assert.Equal(2, used.Count);
        LevelPart first = used.OrderBy(p => p.transform.position.x).First();
        LevelPart last = generator.LastPartCreated;
        List<Coin> firstCoins = first.UsedCoins.ToList();
        Assert.Equal(3, firstCoins.Count);

        Egg.SendMessage("OnCollisionEnter", new Collision(first.collider, Vector3.zero));
        LevelPart added = generator.LastPartCreated;
        Assert.NotSame(last, added);
        Assert.True(added.IsUsed && added.gameObject.activeSelf);
        Assert.True(added.transform.position.x >= last.transform.position.x + 30f);
        Assert.Equal(3, added.UsedCoins.Count);
        Assert.Same(first, EggRun.GameController.Instance.CurrentPart);

        // The start part leaves first; the part the egg is on stays.
        Frames(60);
        LevelPart start = (LevelPart)Engine.Get(EggRun.GameController.Instance, "startLevelPart");
        Assert.False(start.gameObject.activeSelf);
        Assert.True(first.IsUsed);

        // Entering the next part unloads the first one, and its coins are free for the pool again.
        LevelPart second = used.Single(p => p != first);
        Egg.SendMessage("OnCollisionEnter", new Collision(second.collider, Vector3.zero));
        Frames(60);
        Assert.False(first.IsUsed);
        Assert.False(first.gameObject.activeSelf);
        Assert.All(firstCoins, c => Assert.False(c.Used));
    }

    // N1 difficulty: every ten seconds the difficulty steps up and the egg runs faster.
    [Fact]
    public void EggRunSpeedClimbsWithDifficulty()
    {
        Engine.Build(BuildEggRun);
        Frames(2);
        EggScreen.Play();
        Frames(30);
        Assert.Equal(MiniGameConstants.EggRun.BASE_SPEED, Egg.MoveSpeed, 3);
        Assert.Equal(1, EggRun.GameController.Instance.LevelDifficulty);

        Frames(30 * 25);
        Assert.Equal(3, EggRun.GameController.Instance.LevelDifficulty);
        Assert.True(Egg.MoveSpeed > MiniGameConstants.EggRun.BASE_SPEED + 1f);
        Assert.True(Egg.MoveSpeed <= MiniGameConstants.EggRun.BASE_SPEED + 2 * MiniGameConstants.EggRun.SPEED_PER_DIFFICULTY_LEVEL);
    }

    // N3: the day's cap cuts the reward short, pays nothing more that day, and pays in full the next day.
    // Each run is played again through the screen's restart, which loads the scene anew.
    [Fact]
    public void DailyCapLimitsRewardsAndTheNextDayPaysAgain()
    {
        Engine.RegisterScene("EggRun", BuildEggRun);
        Application.LoadLevel("EggRun");
        Frames(1);
        int unused = Persistence.MiniGameRewardTotalForToday;
        Persistence.MiniGameRewardTotalForToday = MiniGameConstants.MAX_REWARD_PER_DAY - 5;
        int money = Persistence.GetMoney();

        PlayEggRunIntoAWall();
        Assert.Equal(money + 5, Persistence.GetMoney());
        Assert.Equal(MiniGameConstants.MAX_REWARD_PER_DAY, Persistence.MiniGameRewardTotalForToday);

        EggScreen.Restart();
        Frames(30);
        PlayEggRunIntoAWall();
        Assert.Equal(money + 5, Persistence.GetMoney());

        // The day the total was counted for is over.
        PlayerPrefs.SetInt("MiniGameLastPlayedDay", (DateTime.UtcNow.DayOfYear + 1) % 366);
        EggScreen.Restart();
        Frames(30);
        PlayEggRunIntoAWall();
        Assert.Equal(money + 5 + 13, Persistence.GetMoney());
        Assert.Equal(13, Persistence.MiniGameRewardTotalForToday);
    }

    // ---- Rabbit Flight ----

    static Config RegisterConfigs(Action<SpawnChanceConfig> spawnChances = null)
    {
        Config config = ScriptableObject.CreateInstance<Config>();
        Engine.RegisterResource("RabbitFlightConfig", config);
        SpawnChanceConfig spawn = ScriptableObject.CreateInstance<SpawnChanceConfig>();
        if (spawnChances != null) spawnChances(spawn);
        Engine.RegisterResource("SpawnChanceConfig", spawn);
        return config;
    }

    static AudioSource Sound(string name, Transform parent)
    {
        return Child(name, parent).AddComponent<AudioSource>();
    }

    // The Rabbit Flight scene: the UI camera, the flight camera, the rabbit with its jetpack, the counters,
    // the launch and flight controls and the screen.
    static void BuildRabbitFlight()
    {
        GameObject uiCamera = new GameObject("UICamera");
        uiCamera.tag = "UICamera";
        uiCamera.AddComponent<Camera>();

        GameObject rabbitObject = new GameObject("Rabbit");
        rabbitObject.tag = "Rabbit";
        rabbitObject.transform.position = new Vector3(-10, 5, 0);
        Rigidbody body = rabbitObject.AddComponent<Rigidbody>();
        rabbitObject.AddComponent<SphereCollider>();
        Rabbit rabbit = rabbitObject.AddComponent<Rabbit>();
        Engine.Set(rabbit, "_rigidbody", body);
        Engine.Set(rabbit, "_rabbitAnimator", rabbitObject.AddComponent<Animator>());
        Engine.Set(rabbit, "_flightSound", Sound("FlightSound", rabbitObject.transform));

        GameObject cameraObject = new GameObject("FlightCamera");
        cameraObject.transform.position = new Vector3(0, 10, -50);
        Camera camera = cameraObject.AddComponent<Camera>();
        FlightCamera flightCamera = cameraObject.AddComponent<FlightCamera>();
        Engine.Set(flightCamera, "rabbit", rabbit);
        Engine.Set(flightCamera, "_target", Child("Target", rabbitObject.transform).transform);
        Engine.Set(flightCamera, "_targetGround", Child("TargetGround", rabbitObject.transform).transform);
        Engine.Set(flightCamera, "targetBody", body);

        GameObject counters = new GameObject("Counters");
        DistanceCounter distance = counters.AddComponent<DistanceCounter>();
        Engine.Set(distance, "_startingPoint", Child("Start", null, new Vector3(-10, 0, 0)).transform);
        Engine.Set(distance, "_rabbit", rabbitObject.transform);
        Stats stats = counters.AddComponent<Stats>();
        Engine.Set(stats, "_distanceCounter", distance);

        JetPack jetPack = rabbitObject.AddComponent<JetPack>();
        Engine.Set(jetPack, "_rabbit", rabbit);
        Engine.Set(jetPack, "_emitters", Child("Emitters", rabbitObject.transform));
        Engine.Set(jetPack, "_flightSound", Sound("JetFlight", rabbitObject.transform));
        Engine.Set(jetPack, "_jetPackSound", Sound("JetPack", rabbitObject.transform));
        Engine.Set(jetPack, "_refillSound", Sound("Refill", rabbitObject.transform));

        GameObject takenCoin = Engine.CreatePrefab("TakenCoin");
        FlightController flight = new GameObject("FlightControls").AddComponent<FlightController>();
        Engine.Set(flight, "_rabbit", rabbit);
        Engine.Set(flight, "_stats", stats);
        Engine.Set(flight, "_jetPack", jetPack);
        Engine.Set(flight, "_takenCoinPrefab", takenCoin.AddComponent<TakenCoin>());
        Engine.Set(flight, "_flightCamera", camera);
        flight.enabled = false;

        GameObject catapult = new GameObject("Catapult");
        catapult.AddComponent<Animation>();
        catapult.AddComponent<AudioSource>();
        LaunchController launch = new GameObject("LaunchControls").AddComponent<LaunchController>();
        Engine.Set(launch, "_rabbit", rabbit);
        Engine.Set(launch, "_flightController", flight);
        Engine.Set(launch, "_flightCamera", flightCamera);
        Engine.Set(launch, "_power", Child("Power", null).transform);
        GameObject powerBar = Quad("PowerBar");
        Engine.Set(launch, "_powerBar", powerBar.transform);
        Engine.Set(launch, "_grab", catapult.transform);

        RabbitFlightUIController screen = new GameObject("Screen").AddComponent<RabbitFlightUIController>();
        BuildScreen(screen);
        Engine.Set(screen, "_audioPlayer", Child("Tunes", screen.transform).AddComponent<AudioPlayer>());
        Engine.Set(screen, "_ambientPlayer", Child("Ambient", screen.transform).AddComponent<AmbientPlayer>());
        Engine.Set(screen, "launchController", launch);
        Engine.Set(screen, "_jetPack", jetPack);
        GameObject fuelBar = Child("FuelBar", screen.transform);
        Engine.Set(screen, "fuelBar", fuelBar.transform);
        Engine.Set(screen, "fuelValue", Child("FuelValue", fuelBar.transform).transform);
        Engine.Set(screen, "_stats", stats);
        Engine.Set(screen, "fadeController", Fader());
    }

    static GameObject Pickup(string tag)
    {
        GameObject pickup = new GameObject(tag);
        pickup.tag = tag;
        pickup.transform.position = new Vector3(20, 10, 0);
        pickup.AddComponent<SphereCollider>().isTrigger = true;
        return pickup;
    }

    // N2: the launch flies at the chosen angle and power; coins, fuel and birds act on the flight; when
    // the rabbit stops, the coins and distance are saved as bests, the reward paid and the score sent.
    [Fact]
    public void RabbitFlightLaunchFliesPickupsCountAndLandingEndsWithDistanceAndReward()
    {
        using (GameServer server = StartServer())
        {
            Config config = RegisterConfigs();
            Engine.Build(BuildRabbitFlight);
            Frames(2);
            RabbitFlightUIController screen = UnityEngine.Object.FindObjectOfType<RabbitFlightUIController>();
            LaunchController launch = UnityEngine.Object.FindObjectOfType<LaunchController>();
            Rabbit rabbit = UnityEngine.Object.FindObjectOfType<Rabbit>();
            JetPack jetPack = UnityEngine.Object.FindObjectOfType<JetPack>();
            Transform fuelValue = (Transform)Engine.Get(screen, "fuelValue");
            int moneyBefore = Persistence.GetMoney();

            // The angle swings up by its step each frame; a tap (the stand-in's GUI presses nothing, so
            // the state is set as the tap sets it) fixes it and the power swings; the catapult's
            // animation event then launches the rabbit.
            screen.Play();
            Frames(5);
            float angle = (float)Engine.Get(launch, "angleValue");
            Assert.Equal(config.angleShotMin + 5 * config.FireDirectionAngleStep, angle, 3);
            Engine.Set(launch, "launchState", LaunchController.LaunchState.SelectPower);
            Frames(3);
            float power = (float)Engine.Get(launch, "powerValue");
            Assert.Equal(config.powerShotMin + 3 * config.FirePowerStep, power, 3);
            Engine.Set(launch, "launchState", LaunchController.LaunchState.Pushed);
            launch.GrabAnimationEnd();

            Vector3 launched = rabbit.rigidbody.velocity;
            Assert.Equal(power, launched.magnitude, 2);
            Assert.Equal(angle, Mathf.Atan2(launched.y, launched.x) * Mathf.Rad2Deg, 2);
            Frames(1);

            rabbit.SendMessage("OnTriggerEnter", Pickup("Coin").collider);
            Frames(45);
            Assert.Equal(config.coinValue, UnityEngine.Object.FindObjectOfType<Stats>().Coins);
            Assert.Equal(config.coinValue.ToString(), ((TextMesh)Engine.Get(screen, "pointsLabel")).text);

            rabbit.SendMessage("OnTriggerEnter", Pickup("FuelBonus").collider);
            Assert.Equal(config.FuelStartPercents + config.FuelBonusPercents, jetPack.FuelPercents);
            Assert.Equal((config.FuelStartPercents + config.FuelBonusPercents) / 100f, fuelValue.localScale.x, 3);

            Vector3 before = rabbit.rigidbody.velocity;
            rabbit.SendMessage("OnTriggerEnter", Pickup("SmallBird").collider);
            Assert.Equal(before.magnitude * (100 - config.SmallBirdStopPercents) / 100f, rabbit.rigidbody.velocity.magnitude, 2);

            // Down on the ground far away, the rabbit comes to rest.
            rabbit.transform.position = new Vector3(1224, 0, 0);
            rabbit.rigidbody.velocity = Vector3.zero;
            Frames(2);

            Assert.Equal(config.coinValue, Persistence.GetBestScoreForMiniGame(RABBIT_FLIGHT_ID, 0));
            Assert.Equal(123f, Persistence.GetBestScoreForMiniGame(RABBIT_FLIGHT_ID, 1));
            Assert.Equal(moneyBefore + config.coinValue + MiniGameConstants.BEST_SCORE_REWARD_BONUS, Persistence.GetMoney());
            Assert.True(((GameObject)Engine.Get(screen, "winWindow")).activeSelf);
            Assert.False(((GameObject)Engine.Get(screen, "hud")).activeSelf);

            JsonElement score = ScoreSent(server);
            Assert.Equal(RABBIT_FLIGHT_ID, score.GetProperty("level").GetInt32());
        }
    }

    // N2 spawning: once the rabbit flies fast enough, a stack of coin rows fills the space just right of
    // the screen, each row spaced by the coin size, all taken from the pool made at start.
    [Fact]
    public void DynamicSpawnerStacksCoinRowsAheadOfTheCameraFromThePool()
    {
        RegisterConfigs(spawn =>
        {
            Engine.Set(spawn, "_straightLineCoinChance", 1f);
            Engine.Set(spawn, "_coinPoolSize", 60);
        });
        Transform coinPrefab = null;
        Camera camera = null;
        Rigidbody body = null;
        Engine.Build(() =>
        {
            body = new GameObject("Rabbit").AddComponent<Rigidbody>();
            GameObject cameraObject = new GameObject("FlightCamera");
            cameraObject.transform.position = new Vector3(0, 20, -50);
            camera = cameraObject.AddComponent<Camera>();
            GameObject coin = Engine.CreatePrefab("Coin");
            coin.AddComponent<SphereCollider>();
            coinPrefab = coin.transform;
            DynamicSpawner spawner = new GameObject("Spawner").AddComponent<DynamicSpawner>();
            Engine.Set(spawner, "_rabbitRigidbody", body);
            Engine.Set(spawner, "_flightCamera", camera);
            Engine.Set(spawner, "_coinPrefab", coinPrefab);
            foreach (string name in new[] { "_fuelPrefab", "_smallBirdPrefab", "_bigBirdPrefab", "_jumperPrefab" })
            {
                GameObject other = Engine.CreatePrefab(name);
                other.AddComponent<BoxCollider>();
                Engine.Set(spawner, name, other.transform);
            }
        });

        Frames(10);
        Assert.Equal(60, FlightPool.Count(coinPrefab));
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.gameObject.name == "Coin(Clone)"));

        body.velocity = new Vector3(20, 0, 0);
        Frames(20);
        List<Transform> coins = UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.gameObject.name == "Coin(Clone)").ToList();
        Assert.True(coins.Count >= 10);
        Assert.Equal(60 - coins.Count, FlightPool.Count(coinPrefab));
        foreach (var row in coins.GroupBy(c => c.position.y))
        {
            List<float> xs = row.Select(c => c.position.x).OrderBy(x => x).ToList();
            Assert.InRange(xs.Count, 5, 8);
            Assert.True(camera.WorldToViewportPoint(new Vector3(xs[0], row.Key, 0)).x > 1f);
            for (int i = 1; i < xs.Count; i++) Assert.Equal(5f, xs[i] - xs[i - 1], 3);
        }
    }
}
