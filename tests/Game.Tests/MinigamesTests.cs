using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using EggRun;
using RabbitFlight;
using ServerInteraction;
using Statistics.Utility;
using UnityEngine;
using Xunit;
using FlightPool = RabbitFlight.ObjectPool;

public class MinigamesTests : EngineTestBase
{
    const int EGG_RUN_ID = 2;
    const int RABBIT_FLIGHT_ID = 3;

    public MinigamesTests()
    {
        MinigamesManager.SetQuitSetting(EGG_RUN_ID, MinigamesManager.EQuitSetting.MinigameSpread);
        MinigamesManager.SetQuitSetting(RABBIT_FLIGHT_ID, MinigamesManager.EQuitSetting.MinigameSpread);
    }

    // The host's start: the boot scene with its managers, then the tier's minigame as the game loads it.
    static void BootAndLoadMinigame(int tier)
    {
        Boot();
        SceneManager.Instance.LoadMinigame(tier);
        Frames(1);
    }

    static void Load(string scene)
    {
        Scenes.Register();
        Application.LoadLevel(scene);
        Frames(1);
    }

    // A tap on a button of the minigame screen, seen by its UI camera.
    static void Tap(GameObject button)
    {
        Vector3 at = GameObject.FindWithTag("UICamera").camera.WorldToScreenPoint(button.transform.position);
        at.z = 0;
        Tap(at, 1);
    }

    static JsonElement ScoreSent(GameServer server)
    {
        StepUntil(() => server.Received.Any(r => r.Method == "score"));
        return JsonDocument.Parse(server.Received.First(r => r.Method == "score").Body).RootElement;
    }

    // ---- Egg Run ----

    static EggCharacterSimple Egg { get { return UnityEngine.Object.FindObjectOfType<EggCharacterSimple>(); } }
    static EggRunUIController EggScreen { get { return UnityEngine.Object.FindObjectOfType<EggRunUIController>(); } }

    // A wall the generator put on a part.
    static Collider Wall() { return UnityEngine.Object.FindObjectsOfType<EggRun.Barrier>().First().collider; }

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
        Egg.SendMessage("OnCollisionEnter", new Collision(Wall(), Vector3.zero));
    }

    // A drag to the right moves the egg one lane right; coins count; the wall ends the run with the
    // best coins and distance saved, the reward paid and the score sent.
    [Fact]
    public void EggRunSwipeChangesLaneAndAWallEndsTheRunWithBestScoresRewardAndScoreSent()
    {
        using (GameServer server = StartServer())
        {
            BootAndLoadMinigame(EGG_RUN_ID);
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
            Egg.SendMessage("OnCollisionEnter", new Collision(Wall(), Vector3.zero));
            float distance = Vector3.Distance(Egg.transform.position, new Vector3(0, 1, 0));
            Frames(5);

            Assert.False(EggRun.GameController.Instance.IsRunning);
            Assert.True(distance > 9f);
            Assert.Equal(distance, Persistence.GetBestScoreForMiniGame(EGG_RUN_ID, 1), 3);
            Assert.Equal(3f, Persistence.GetBestScoreForMiniGame(EGG_RUN_ID, 0));
            // 3 coins plus the bonus for reaching the best score.
            Assert.Equal(moneyBefore + 3 + MiniGameConstants.BEST_SCORE_REWARD_BONUS, Persistence.GetMoney());
            Assert.Equal(3 + MiniGameConstants.BEST_SCORE_REWARD_BONUS, Persistence.MiniGameRewardTotalForToday);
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

    // Streaming: entering a generated part adds one more part ahead, at its end, filled with coins,
    // and gives the oldest part back to the pool a moment later, with its coins.
    [Fact]
    public void EggRunEnteringAPartAddsOneAheadAndUnloadsTheOldestWithItsCoins()
    {
        Load("EggRun");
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

    // Frames go on for the seconds given while the egg runs; as it comes over a part, the part's contact reaches it,
    // as the engine sends it when the egg lands there. Answers the number of parts entered.
    static int RunOverParts(float seconds)
    {
        int entered = 0;
        LevelPart last = null;
        for (int i = 0; i < seconds * 30; i++)
        {
            Frames(1);
            float x = Egg.transform.position.x;
            LevelPart under = UnityEngine.Object.FindObjectsOfType<LevelPart>().FirstOrDefault(p => Mathf.Abs(p.transform.position.x - x) < p.GetLevelLenght() / 2);
            if (under == null || under == last) continue;
            Egg.SendMessage("OnCollisionEnter", new Collision(under.collider, Vector3.zero));
            last = under;
            entered++;
        }
        return entered;
    }

    // Difficulty: every ten seconds the difficulty steps up and the egg runs faster, on over the parts the
    // pool hands out, up to the top speed (a part crossed faster than a passed one is freed), until a wall ends it.
    [Fact]
    public void EggRunSpeedClimbsWithDifficultyOverThePartsUntilAWallEndsTheRun()
    {
        Load("EggRun");
        Frames(2);
        EggScreen.Play();
        Frames(30);
        Assert.Equal(MiniGameConstants.EggRun.BASE_SPEED, Egg.MoveSpeed, 3);
        Assert.Equal(1, EggRun.GameController.Instance.LevelDifficulty);

        int entered = RunOverParts(25);
        Assert.Equal(3, EggRun.GameController.Instance.LevelDifficulty);
        Assert.True(Egg.MoveSpeed > MiniGameConstants.EggRun.BASE_SPEED + 1f);
        Assert.True(Egg.MoveSpeed <= MiniGameConstants.EggRun.BASE_SPEED + 2 * MiniGameConstants.EggRun.SPEED_PER_DIFFICULTY_LEVEL);

        entered += RunOverParts(70);
        Assert.Equal(MiniGameConstants.EggRun.MAX_LEVEL_DIFFICULTY, EggRun.GameController.Instance.LevelDifficulty);
        Assert.True(entered > 40, "parts entered: " + entered);
        Assert.DoesNotContain(Engine.Log, l => l.StartsWith("[Exception]"));
        Egg.SendMessage("OnCollisionEnter", new Collision(Wall(), Vector3.zero));
        Assert.False(EggRun.GameController.Instance.IsRunning);
    }

    // The day's cap cuts the reward short, pays nothing more that day, and pays in full the next day.
    // Each run is played again through the screen's restart, which loads the scene anew.
    [Fact]
    public void DailyCapLimitsRewardsAndTheNextDayPaysAgain()
    {
        Load("EggRun");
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

    static GameObject Pickup(string tag)
    {
        GameObject pickup = new GameObject(tag);
        pickup.tag = tag;
        pickup.transform.position = new Vector3(20, 10, 0);
        pickup.AddComponent<SphereCollider>().isTrigger = true;
        return pickup;
    }

    // The launch's and the jetpack's immediate-mode buttons, in the bottom corners of the screen.
    static Vector3 LeftButton { get { return new Vector3(10, 10, 0); } }
    static Vector3 RightButton { get { return new Vector3(UnityEngine.Screen.width - 10, 10, 0); } }

    // A tap at a corner button fixes the swinging angle, the next the power; the catapult's clip plays at a
    // speed from the power and its end event launches at the angle and power chosen; a held corner button burns
    // fuel; coins, fuel and birds act on the flight; when the rabbit stops, the coins and distance are saved as
    // bests, the reward paid and the best score, this run's included, sent.
    [Fact]
    public void RabbitFlightLaunchFliesPickupsCountAndLandingEndsWithDistanceAndReward()
    {
        using (GameServer server = StartServer())
        {
            BootAndLoadMinigame(RABBIT_FLIGHT_ID);
            Frames(2);
            Config config = Config.Instance;
            RabbitFlightUIController screen = UnityEngine.Object.FindObjectOfType<RabbitFlightUIController>();
            LaunchController launch = UnityEngine.Object.FindObjectOfType<LaunchController>();
            FlightController flight = UnityEngine.Object.FindObjectOfType<FlightController>();
            Rabbit rabbit = UnityEngine.Object.FindObjectOfType<Rabbit>();
            JetPack jetPack = UnityEngine.Object.FindObjectOfType<JetPack>();
            Transform fuelValue = (Transform)Engine.Get(screen, "fuelValue");
            int moneyBefore = Persistence.GetMoney();

            screen.Play();
            Frames(5);
            Assert.Equal(config.angleShotMin + 5 * config.FireDirectionAngleStep, (float)Engine.Get(launch, "angleValue"), 3);
            // A tap away from the corner buttons fixes nothing.
            Tap(new Vector3(UnityEngine.Screen.width / 2, 10, 0), 1);
            Assert.Equal(LaunchController.LaunchState.SelectAngle, Engine.Get(launch, "launchState"));
            Tap(LeftButton, 1);
            float angle = (float)Engine.Get(launch, "angleValue");
            Assert.Equal(config.angleShotMin + 9 * config.FireDirectionAngleStep, angle, 3);
            Frames(3);
            Assert.Equal(angle, (float)Engine.Get(launch, "angleValue"));
            Tap(RightButton, 1);
            float power = (float)Engine.Get(launch, "powerValue");
            Assert.Equal(config.powerShotMin + 5 * config.FirePowerStep, power, 3);

            AnimationState fire = GameObject.Find("Catapult").animation["CatapultFire"];
            Assert.True(fire.enabled);
            float speed = config.BaseCatapultAnimSpeed + config.CatapultFireSpeedCoef * (float)Engine.Get(launch, "powerPercent");
            Assert.Equal(speed, fire.speed, 3);
            int frames = 0;
            for (; !flight.enabled && frames < 300; frames++) Frames(1);
            Assert.Equal(fire.length / speed * 30, frames, 0.5);
            Assert.Null(rabbit.transform.parent);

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

            // A second of the left corner button held burns a second's fuel; released, it burns no more.
            float fuel = jetPack.FuelPercents;
            Engine.MouseDown(LeftButton);
            Frames(30);
            Engine.MouseUp(LeftButton);
            Frames(5);
            Assert.Equal(fuel - config.FuelBurnPerSecondPercents, jetPack.FuelPercents, 1);
            Assert.Equal(jetPack.FuelPercents / 100f, fuelValue.localScale.x, 3);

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
            Assert.Equal(config.coinValue, score.GetProperty("score").GetInt32());
        }
    }

    // Spawning: once the rabbit flies fast enough, a stack of coin rows fills the space just right of
    // the screen, each row spaced by the coin size, all taken from the pool made at start.
    [Fact]
    public void DynamicSpawnerStacksCoinRowsAheadOfTheCameraFromThePool()
    {
        Scenes.Register();
        SpawnChanceConfig spawn = SpawnChanceConfig.Instance;
        foreach (string chance in MinigameScenes.SpawnChances) Engine.Set(spawn, chance, 0f);
        Engine.Set(spawn, "_straightLineCoinChance", 1f);
        Engine.Set(spawn, "_coinPoolSize", 60);
        Application.LoadLevel("RabbitFlight");
        Frames(1);
        Transform coinPrefab = (Transform)Engine.Get(UnityEngine.Object.FindObjectOfType<DynamicSpawner>(), "_coinPrefab");
        Camera camera = UnityEngine.Object.FindObjectOfType<FlightCamera>().camera;
        Rigidbody body = UnityEngine.Object.FindObjectOfType<Rabbit>().rigidbody;

        Frames(10);
        Assert.Equal(60, FlightPool.Count(coinPrefab));
        Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType<Transform>(), t => t.gameObject.name == "Coin(Clone)");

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

    // Each tile the flying rabbit passes goes after the rightmost one, so past three tiles the
    // ground still lies end to end ahead, a ground width apart.
    [Fact]
    public void GroundTilesPassedByTheRabbitGoOneAfterAnotherAhead()
    {
        Load("RabbitFlight");
        Transform rabbit = UnityEngine.Object.FindObjectOfType<Rabbit>().transform;
        float width = Config.Instance.GroundWidth;
        for (int passed = 1; passed <= 3; passed++)
        {
            rabbit.position = new Vector3(passed * width + 1, 5, 0);
            Frames(1);
        }
        var tiles = (List<Transform>)Engine.Get(UnityEngine.Object.FindObjectOfType<SectionsController>(), "groundList");
        Assert.Equal(new[] { 3 * width, 4 * width, 5 * width }, tiles.Select(t => t.localPosition.x).OrderBy(x => x));
    }

    // ---- leaving a minigame ----

    // The pause window's quit and the back key un-pause the game and load the book, to open at
    // the minigames spread, or at the next location when the minigame followed the tier's last level.
    [Fact]
    public void QuitAndTheBackKeyUnpauseAndOpenTheBookWhereTheQuitSettingSays()
    {
        MinigamesManager.LastMinigameLoadedIndex = EGG_RUN_ID;
        // The book's intro comic, which holds every button while it plays, has been seen.
        Persistence.SetComicsPlayed(EComics.Start, true);
        BootAndLoadMinigame(EGG_RUN_ID);
        Frames(2);
        EggScreen.Play();
        Tap(GameObject.Find("Pause"));
        Assert.True(GameTime.isPaused);
        Tap(((GameObject)Engine.Get(EggScreen, "pauseWindow")).transform.Find("Quit").gameObject);

        Assert.Equal("FlippyBook", Application.loadedLevelName);
        Assert.False(GameTime.isPaused);
        BookStartPosition position = UnityEngine.Object.FindObjectOfType<BookStartPosition>();
        Assert.Equal(EBookSection.MiniGames, position.currentSection);
        Assert.Equal(EBookSection.MiniGames, position.targetSection);
        Frames(2);

        // As the last level of the tier sets it before it loads the minigame.
        MinigamesManager.LastMinigameLoadedIndex = RABBIT_FLIGHT_ID;
        MinigamesManager.SetQuitSetting(RABBIT_FLIGHT_ID, MinigamesManager.EQuitSetting.NextLocation);
        SceneManager.Instance.LoadMinigame(RABBIT_FLIGHT_ID);
        Frames(3);
        Tap(GameObject.Find("Pause"));
        Assert.True(GameTime.isPaused);
        Engine.PressKey(KeyCode.Escape);
        Frames(1);

        Assert.Equal("FlippyBook", Application.loadedLevelName);
        Assert.False(GameTime.isPaused);
        position = UnityEngine.Object.FindObjectOfType<BookStartPosition>();
        Assert.Equal(EBookSection.Beach, position.currentSection);
        Assert.Equal(1, position.currentOffset);
        Assert.Equal(EBookSection.Easter, position.targetSection);
    }
}
