/*
 * Each test builds its objects inside the setup callback given to Play, then moves time forward
 * with Frames or Engine.Run before it asserts. BuildTutorial, StepOf and Then assemble a tutorial
 * object and its scenario steps, and the scenario's firstStep names where it starts. Shots reads
 * the engine's log, so a shot fired live and the same shot played back can be compared as text.
 * RecordShot and the pay-to-win tests both go through BallHitReplay objects placed in the level.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static LevelScene;

/// <summary>
/// Tutorials (scenarios run by the TutorialDisplayer, tips through UITutorialDialog),
/// recorded shots played back (the host's ability reels), and the paid autocompletion of a level, in
/// the host's level; a test adds the tutorial object (its camera, message cloud and arrow) and the
/// scenarios or recorded shots it plays.
/// </summary>
public class TutorialsReplaysTests : EngineTestBase
{
    // ---- the tutorial's objects ----

    class TutorialUi
    {
        /// <summary>
        /// The ShowTextTutorialAction's messageRoot; tests read its activeSelf to tell whether any
        /// message is on screen.
        /// </summary>
        public GameObject cloud;
        /// <summary>
        /// The cloud's label; tests compare its text with Text.Get of the step's message.
        /// </summary>
        public TextMesh message;
        /// <summary>
        /// The DrawArrowTutorialAction's arrow; it shows only while a step has
        /// DrawArrowTutorialActionParams.
        /// </summary>
        public GameObject arrow;
    }

    /// <summary>The tutorial object: its camera, the displayer, the checker, the message cloud and the arrow.</summary>
    static TutorialUi BuildTutorial()
    {
        TutorialUi ui = new TutorialUi();
        GameObject go = new GameObject("Tutorial");
        go.AddComponent<Camera>();
        go.AddComponent<TutorialDisplayer>();
        go.AddComponent<TutorialConditionChecker>();
        go.AddComponent<Tutorial>();
        ui.cloud = new GameObject("MessageCloud");
        ui.cloud.transform.parent = go.transform;
        GameObject label = new GameObject("Label");
        label.transform.parent = ui.cloud.transform;
        ui.message = label.AddComponent<TextMesh>();
        GameObject text = new GameObject("TextAction");
        text.transform.parent = go.transform;
        // Scenes.Add takes alternating field names and values, so the action's messageRoot and
        // label become the cloud and its TextMesh.
        Scenes.Add<ShowTextTutorialAction>(text, "messageRoot", ui.cloud, "label", ui.message);
        ui.arrow = new GameObject("Arrow");
        ui.arrow.transform.parent = go.transform;
        GameObject arrow = new GameObject("ArrowAction");
        arrow.transform.parent = go.transform;
        Scenes.Add<DrawArrowTutorialAction>(arrow, "arrow", ui.arrow);
        return ui;
    }

    /// <summary>A step of a scenario (a child object) showing a message.</summary>
    static Step StepOf(GameObject scenario, string name, EText message)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = scenario.transform;
        // The message lives on a params component of the step's own object, and the text action
        // shows it when the step starts.
        go.AddComponent<ShowTextTutorialActionParams>().text = message;
        return go.AddComponent<Step>();
    }

    /// <summary>Adds a transition of the step: when the events happen (all, or any), go to next.</summary>
    static void Then(TutorialStep step, TutorialStep next, TutorialCondition.Mode mode, params object[] events)
    {
        TutorialCondition condition = new TutorialCondition();
        condition.conditions = new List<TutorialCondition.Condition>();
        condition.mode = mode;
        // A null next step ends the scenario; the tests then see Tutorial.IsActive turn false.
        condition.step = next;
        // The events come in pairs of event and condition type, so an odd count throws at events[i
        // + 1]. For example, (BallShoot, Fired, BallIsRolling, Check) adds two conditions.
        for (int i = 0; i < events.Length; i += 2)
        {
            TutorialCondition.Condition c = new TutorialCondition.Condition();
            c.requiredEvent = (TutorialEvent)events[i];
            c.type = (TutorialCondition.Condition.ConditionType)events[i + 1];
            condition.conditions.Add(c);
        }
        step.transitionConditions.Add(condition);
    }

    /// <summary>
    /// Fired is met when the event is fired; Check reads a state through the
    /// TutorialConditionChecker when the transition is tested.
    /// </summary>
    const TutorialCondition.Condition.ConditionType Fired = TutorialCondition.Condition.ConditionType.Fired;
    const TutorialCondition.Condition.ConditionType Check = TutorialCondition.Condition.ConditionType.Check;

    // ---- tutorials ----

    [Fact]
    public void MagnetPickupShowsTheMagnetScenarioOnceAndItsFirstStepCompletesOnItsCondition()
    {
        TutorialUi ui = null;
        // The scenario is built in the setup callback, so it already exists when the level starts.
        Level level = Play(l =>
        {
            ui = BuildTutorial();
            GameObject scenario = new GameObject("MagnetTutorial");
            Step choose = StepOf(scenario, "Choose", EText.TutorialMessageChooseMagnet);
            Step use = StepOf(scenario, "Use", EText.TutorialMessageUseMagnet);
            Then(choose, use, TutorialCondition.Mode.Or, TutorialEvent.MagnetSelected, Fired);
            Then(use, null, TutorialCondition.Mode.Or, TutorialEvent.BallShoot, Fired);
            Scenes.Add<MagnetTutorialScenario>(scenario, "firstStep", choose);
        });
        Assert.False(Tutorial.IsActive);
        Assert.False(ui.cloud.activeSelf);

        // Picking up a Magnet starts the magnet scenario, and the tutorial grants an infinite
        // Magnet to use in it.
        level.abilities.AbilityPickedUp(EAbility.Magnet, 1);
        Frames(1);
        Assert.True(Tutorial.IsActive);
        Assert.Equal(EAbility.Magnet, level.abilities.InfiniteAbility);
        Assert.True(ui.cloud.activeSelf);
        Assert.Equal(Text.Get(EText.TutorialMessageChooseMagnet), ui.message.text);
        Assert.True(Tutorial.AnyMessageShown);

        level.Choose(EAbility.Magnet);
        Frames(1);
        Assert.Equal(Text.Get(EText.TutorialMessageUseMagnet), ui.message.text);
        // Choosing the Magnet spends the infinite one, so the single picked-up use stays at 1.
        Assert.Equal(1, Persistence.GetAbilityUsesLeft(EAbility.Magnet));   // the infinite one is not spent

        level.ball.Shoot(Vector3.forward, 1f);
        Frames(1);
        Assert.False(Tutorial.IsActive);
        Assert.False(ui.cloud.activeSelf);
        Assert.False(Tutorial.AnyMessageShown);
        // A passed scenario is stored under its type name.
        Assert.True(Persistence.TutorialPassed("MagnetTutorialScenario"));

        // A second pickup after the scenario has passed starts nothing.
        level.abilities.AbilityPickedUp(EAbility.Magnet, 1);
        Frames(1);
        Assert.False(Tutorial.IsActive);
        Assert.False(ui.cloud.activeSelf);
    }

    /// <summary>
    /// The dialog prefab has Title and Text labels and a drawn Image, and these are wired into
    /// UITutorialDialog's fields.
    /// </summary>
    static UITutorialDialog DialogPrefab()
    {
        GameObject go = Engine.CreatePrefab("TutorialDialog");
        GameObject image = Scenes.Child(go, "Image");
        Scenes.Drawn(image);
        return Scenes.Add<UITutorialDialog>(go, "title", Scenes.Label(go, "Title"), "text", Scenes.Label(go, "Text"), "image", image);
    }

    [Fact]
    public void TipOpensItsDialogPausesTheGameAndResumesWhenTheDialogCloses()
    {
        TutorialTipShower tip = null;
        // The material has no shader; it only serves as an identity for Assert.Same against the
        // dialog image's material.
        Material picture = new Material((Shader)null);
        Level level = Play(l =>
        {
            tip = Scenes.Add<TutorialTipShower>(new GameObject("Tip"), "dialogPrefab", DialogPrefab(), "image", picture,
                "tipTitle", EText.TipHowToShootTitle, "tipText", EText.TipHowToShootText);
        });

        tip.Show();
        UITutorialDialog dialog = UnityEngine.Object.FindObjectOfType<UITutorialDialog>();
        Assert.Equal(Text.Get(EText.TipHowToShootTitle), dialog.title.text);
        Assert.Equal(Text.Get(EText.TipHowToShootText), dialog.text.text);
        Assert.Same(picture, dialog.image.renderer.sharedMaterial);
        Assert.True(dialog.image.activeSelf);
        Assert.True(level.game.IsPaused());
        // A second Show while the dialog is open must not open another one.
        tip.Show();                                          // a second tap while it is open
        Assert.Single(UnityEngine.Object.FindObjectsOfType<UITutorialDialog>());

        GameObject window = dialog.gameObject;
        dialog.Close();                                      // its close button
        // Unity destroys objects at the end of a frame, so the test waits before checking for
        // null.
        Frames(2);
        Assert.True(level.game.IsPlaying());
        // Unity's == reports a destroyed object as null. The tip is destroyed along with its
        // dialog.
        Assert.True(window == null);
        Assert.True(tip == null);
    }

    [Fact]
    public void StepWaitsForAllItsConditionsReadingStatesThroughTheCheckerAndAPassedScenarioIsNotShownAgain()
    {
        TutorialUi ui = null;
        GameObject scenario = null;
        Level level = Play(l =>
        {
            ui = BuildTutorial();
            scenario = new GameObject("ShotTutorial");
            Step aim = StepOf(scenario, "Aim", EText.TutorialMessageTouchAndDrag);
            // The arrow points at the Egg during the first step only; it is hidden again at Good.
            aim.gameObject.AddComponent<DrawArrowTutorialActionParams>().target = TutorialTarget.Egg;
            Step good = StepOf(scenario, "Good", EText.TutorialMessageGoodMove);
            // And mode needs both conditions: the BallShoot event fired and the ball rolling at
            // the moment of the check.
            Then(aim, good, TutorialCondition.Mode.And, TutorialEvent.BallShoot, Fired, TutorialEvent.BallIsRolling, Check);
            Then(good, null, TutorialCondition.Mode.Or, TutorialEvent.BallStopped, Fired);
            Scenes.Add<ShotTutorialScenario>(scenario, "firstStep", aim);
        });
        Assert.True(Tutorial.IsActive);
        Assert.Equal(Text.Get(EText.TutorialMessageTouchAndDrag), ui.message.text);
        Assert.True(ui.arrow.activeSelf);

        // BallShoot is fired by hand while the egg lies still, so the Check fails and the step
        // stays.
        Tutorial.FireEvent(TutorialEvent.BallShoot);        // the egg is not rolling
        Frames(2);
        Assert.Equal(Text.Get(EText.TutorialMessageTouchAndDrag), ui.message.text);

        // A real shot both fires BallShoot and sets the egg rolling, so the And transition passes.
        level.ball.Shoot(Vector3.forward, 1f);
        Frames(1);
        Assert.Equal(Text.Get(EText.TutorialMessageGoodMove), ui.message.text);
        Assert.False(ui.arrow.activeSelf);

        level.game.BallStoppedRolling(level.ball);
        Frames(1);
        Assert.False(Tutorial.IsActive);

        // A copy of the scenario stands in for the level being played again; the passed scenario
        // must not show.
        UnityEngine.Object.Instantiate(scenario);           // the level played again
        Frames(2);
        Assert.False(Tutorial.IsActive);
        Assert.False(ui.cloud.activeSelf);
    }

    // ---- replays ----

    /// <summary>What the ball logs for each shot: start, direction and power.</summary>
    static List<string> Shots()
    {
        List<string> shots = new List<string>();
        // A line is kept only if it contains "Shot " and " start: ", and only from " start: "
        // onward. For example, "... start: (2, 0, 2) dir: (1, 0, 0) power: 0.5" is kept as "
        // start: (2, 0, 2) dir: (1, 0, 0) power: 0.5".
        foreach (string line in Engine.Log)
        {
            int i = line.IndexOf(" start: ");
            if (line.Contains("Shot ") && i >= 0) shots.Add(line.Substring(i));
        }
        return shots;
    }

    /// <summary>The player's shot, recorded until the egg comes to rest.</summary>
    static BallHitReplay RecordShot(Level level, Vector3 from, Vector3 direction, float power)
    {
        // The ball is placed first, because the recording keeps the spot the shot starts from.
        level.ball.transform.position = from;
        level.ball.Shoot(direction, power);
        Frames(10);
        // Stopping the ball by hand ends the recording rather than waiting for the physics to
        // bring it to rest.
        level.game.BallStoppedRolling(level.ball);
        return UnityEngine.Object.FindObjectOfType<BallHitReplay>();
    }

    [Fact]
    public void RecordedShotPlaysBackFromItsSpotWithItsDirectionAndPower()
    {
        Level level = Play();
        BallHitReplay recorded = RecordShot(level, new Vector3(3, 0, 4), new Vector3(1, 0, 1), 0.6f);
        Assert.Equal(new Vector3(3, 0, 4), recorded.transform.position);
        // The first shot recorded gets index 1.
        Assert.Equal(1, recorded.index);
        Assert.False(BallHitReplayManager.StartReplay());    // a recorded shot is not followed at once

        UnityEngine.Object.Instantiate(recorded.gameObject); // the level keeps the recording
        // The ball is moved away, so matching log lines prove that the replay put it back at the
        // recorded spot.
        level.ball.transform.position = new Vector3(-5, 0, 0);
        Assert.True(BallHitReplayManager.StartReplay());
        Frames(45);                                          // aiming lasts hitDelay (1 s)

        List<string> shots = Shots();
        Assert.Equal(2, shots.Count);
        // Identical strings mean the replay used the same start, direction and power as the live
        // shot.
        Assert.Equal(shots[0], shots[1]);
    }

    [Fact]
    public void AbilityHelpPlaysItsReelOverTheLevelThenPutsTheLevelBack()
    {
        // One Thrust is owned, so the ability button exists and the count can be checked after the
        // reel.
        Persistence.AddAbility(EAbility.Thrust, 1);
        Level level = Play();
        Color levelBackground = level.game.GameCamera.camera.backgroundColor;
        Vector3 start = level.ball.transform.position;

        ButtonAbility thrust = level.panel.GetTargetForTutorial(EAbility.Thrust).GetComponent<ButtonAbility>();
        // The help button is triggered with the Fire message, as a tap on it would do.
        thrust.HelpButtonGameObjectForTutorial().SendMessage("Fire");
        Frames(2);
        TutorialReelRoot reel = UnityEngine.Object.FindObjectOfType<TutorialReelRoot>();
        BallHitReplay shot = reel.GetComponentInChildren<BallHitReplay>();
        Assert.True(level.game.IsDemonstrating());
        // During the reel, the game camera takes the reel's background colour.
        Assert.Equal(Engine.Get(reel, "backgroundColor"), level.game.GameCamera.camera.backgroundColor);
        Engine.Run(6f);                                      // the panel shown, Thrust chosen, then the aim
        // Exactly one shot is logged, from the reel's recorded spot, straight ahead at power 0.5.
        Assert.Equal(new[] { " start: " + shot.transform.position.ToNiceString() + " dir: (0, 0, 1) power: 0.5" }, Shots());
        Assert.True(level.ball.IsRolling);

        // After three more seconds the reel has been destroyed and the level's camera colour and
        // ball position are back.
        Engine.Run(3f);
        Assert.True(reel == null);
        Assert.True(level.game.IsPlaying());
        Assert.Equal(levelBackground, level.game.GameCamera.camera.backgroundColor);
        Assert.Equal(start, level.ball.transform.position);
        Assert.Equal(1, Persistence.GetAbilityUsesLeft(EAbility.Thrust));   // the reel's thrust is not spent
    }

    // ---- pay to win ----

    [Fact]
    public void TooFewCoinsShowTheMissingCoinsInsteadOfThePauseMenuEnoughCoinsStartTheReplayAndTakeThePrice()
    {
        // The price of autocompleting level 0 must be positive, or the too-few-coins case below
        // could not be set up.
        int price = Profile.GetPriceForAutocompletion(0);
        Assert.True(price > 0);
        Level level = Play(l =>
        {
            GameObject shot = new GameObject("shot 1");     // the level's recorded shot
            shot.transform.position = new Vector3(2, 0, 2);
            Scenes.Add<BallHitReplay>(shot, "hitDirection", Vector3.right, "hitPower", 0.5f, "timeout", 5f);
        });
        Vector3 start = level.ball.transform.position;
        // One coin short, so the purchase cloud reports 1 missing coin.
        Persistence.SetMoney(price - 1);
        Camera ui = level.game.Gui.UICamera;
        ShowHideObject pauseMenu = level.game.Gui.PauseMenuShowHide;
        Frames(30);
        Tap(ScreenPoint(ui, GameObject.Find("Pause")));
        Frames(45);

        Tap(ScreenPoint(ui, GameObject.Find("PayToWin")));
        Frames(45);
        Assert.Equal(price - 1, Persistence.GetMoney());
        Assert.Equal("1", GameObject.Find("MissingCoins").GetComponent<TextMesh>().text);
        Assert.True(pauseMenu.IsAtHidePosition);
        Assert.Equal(start, level.ball.transform.position);
        Assert.Empty(Shots());
        // Without a payment, the PLAY_TO_WIN_ACTIVE preference stays 0.
        Assert.Equal(0, PlayerPrefs.GetInt("PLAY_TO_WIN_ACTIVE"));
        // Closing the purchase cloud brings back the pause menu, and the game stays paused.
        Tap(ScreenPoint(ui, GameObject.Find("PurchaseCloud").transform.Find("Close").gameObject));
        Frames(45);
        Assert.True(pauseMenu.IsAtShowPosition);
        Assert.True(level.game.IsPaused());

        // With price + 10 coins, paying leaves exactly 10.
        Persistence.SetMoney(price + 10);
        Tap(ScreenPoint(ui, GameObject.Find("PayToWin")));
        Frames(45);
        Assert.Equal(10, Persistence.GetMoney());
        Assert.True(level.game.IsPaytowin);
        Assert.Equal(1, PlayerPrefs.GetInt("PLAY_TO_WIN_ACTIVE"));
        // The replay plays the level's recorded shot, as set up in the callback: from (2, 0, 2),
        // to the right, at power 0.5.
        Assert.Equal(new[] { " start: (2, 0, 2) dir: (1, 0, 0) power: 0.5" }, Shots());
        // A recorded shot exists, so no transporter is created.
        Assert.True(UnityEngine.Object.FindObjectOfType<BallTransporter>() == null);
    }

    [Fact]
    public void WithoutRecordedShotsTheTransporterCarriesTheEggToTheHole()
    {
        Level level = Play();
        Persistence.SetMoney(1000);
        // The level has no recorded shots, so paying falls back to the transporter.
        level.game.PayToWin();
        Frames(2);
        Assert.True(level.ball.IsTransporting);

        Engine.Run(16f);                                     // the level's feathers are drawn in for 10 s on the way
        // The egg ends within 0.1 of a point two units above the hole.
        Assert.True((level.ball.transform.position - (level.game.Hole.transform.position + Vector3.up * 2f)).magnitude < 0.1f);
    }
}
