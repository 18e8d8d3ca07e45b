/*
 * Plays levels end to end through boot, scene loads, mouse input and simulated trigger contacts.
 * It checks the state machine, ball physics, the aiming formula, the camera orbit, the HUD, button
 * taps, loading, modal windows and the out-of-bounds and damping rules. Tests start either from
 * Boot plus GotoLevel or from PlayLevel, which waits until the state is Playing. Contacts go
 * through BallEnters, which puts the ball on a trigger and sends it OnTriggerEnter. Most tests
 * finish by asserting Errors() is empty, so any logged exception or error fails them.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static LevelScene;

/// <summary>
/// A level as the host's start loads it (the boot scene's managers, then the level's scene: GameScript
/// with its ball, ball control, HUD and sound bank prefabs, the camera, the start point, the hole, the feathers),
/// and input through the stand-in's mouse.
/// </summary>
public class LevelSessionTests : EngineTestBase
{
    /// <summary>
    /// Joins every logged line tagged as an exception or an error, one per line. An empty string
    /// means nothing of either kind was logged.
    /// </summary>
    static string Errors()
    {
        return string.Join("\n", Engine.Log.FindAll(l => l.StartsWith("[Exception]") || l.StartsWith("[Error]")));
    }

    // ---- a level ----

    [Fact]
    public void FromTheStartALevelIsPlayedIntoTheHoleWonWithItsStarsPaidAndNextLoadsTheNextLevel()
    {
        Boot();
        SceneManager.Instance.GotoLevel(0, 0);
        Frames(5);
        Assert.Equal("t1-01", Application.loadedLevelName);
        Assert.Equal(GameScript.GameState.IntroFlyby, Game.State);
        // Any tap during the intro flyby ends it and starts play.
        Tap(new Vector3(700, 500, 0));
        Assert.Equal(GameScript.GameState.Playing, Game.State);
        Frames(30);

        // Pressing on the ball and dragging 60 px down the screen releases a shot.
        Vector3 ball = ScreenPoint(Camera.main, Ball.gameObject);
        Engine.MouseDown(ball);
        Frames(1);
        Engine.MouseMove(ball + new Vector3(0, -60, 0));
        Frames(2);
        Engine.MouseUp(ball + new Vector3(0, -60, 0));
        Frames(1);
        Assert.True(Ball.IsRolling);
        // Visits every feather in course order, then the hole, so the scoring below counts all six
        // feathers as one combo.
        foreach (StarPickupScript feather in Feathers()) BallEnters(feather);
        BallEnters(Game.Hole);
        int money = Persistence.GetMoney();
        FinalWindowUI window = null;
        // The loop steps one frame after each miss, waiting up to 150 frames for the finish
        // window.
        for (int i = 0; i < 150 && window == null; i++, Frames(1)) window = Object.FindObjectOfType<FinalWindowUI>();

        // 6 feathers of 100, and a combo of 100 + 200 + 300 + 400 + 500 for the 2nd to 6th: 2100
        // points, two stars (1000, 2000, 3000), paid 100 + 200 coins.
        Assert.Equal(GameScript.GameState.Victory, Game.State);
        Assert.Equal(2100, Persistence.GetScoreStatus(0, 0).score);
        Assert.Equal(2, Persistence.GetStars(0, 0));
        // Measured just before the hole, so the difference is only the stars' pay.
        Assert.Equal(money + 300, Persistence.GetMoney());
        Assert.NotNull(window);

        Frames(60);
        // After 60 frames the finish window has settled. Next is tapped where the HUD's UI camera
        // projects it.
        Tap(ScreenPoint(Hud.UICamera, GameObject.Find("Next")));
        Frames(60);
        Assert.Equal("t1-02", Application.loadedLevelName);
        // Level index 1 is the tier's second level, "t1-02".
        Assert.Equal(1, SceneManager.Instance.CurrentScene.levelIndex);
        Assert.Equal(GameScript.GameState.IntroFlyby, Game.State);
        Assert.Equal("", Errors());
    }

    // ---- the ball ----

    [Fact]
    public void ShotSpeedGrowsWithThePowerShotLevelAndTheBallStopsWhenSlow()
    {
        // Bought before the level loads, so the shot formula sees power-shot level 2.
        Persistence.PurchasePower(EPowerup.powerShot.ToString(), 2);
        PlayLevel();
        Assert.True(Ball.IsIdle);
        Assert.False(Ball.character.IsClosed);

        Ball.Shoot(Vector3.forward, 1f);
        // (1^1.5 + 0.2) * 10 * (1.5 + 2 * 0.2)
        Assert.Equal(22.8f, Ball.rigidbody.velocity.z, 3);
        Assert.True(Ball.IsRolling);
        Assert.True(Ball.character.IsClosed);
        Assert.True(Game.ShotIsInProgress);

        // Under 1 unit/s for more than a second ends the roll.
        Ball.rigidbody.velocity = new Vector3(0, 0, 0.5f);
        // Twenty-five frames at 1/30 s are about 0.83 s, under the one-second limit, so the ball
        // still rolls.
        Frames(25);
        Assert.True(Ball.IsRolling);
        // Twenty more frames make 1.5 s below 1 unit/s, past the limit.
        Frames(20);
        Assert.True(Ball.IsIdle);
        Assert.False(Game.ShotIsInProgress);
        Assert.False(Ball.character.IsClosed);
        Assert.Equal("", Errors());
    }

    // ---- aiming ----

    [Fact]
    public void DragFromTheBallShootsItAgainstTheDragWithPowerFromTheDragsLength()
    {
        PlayLevel();
        // Without camera rotation while aiming, the view at release matches the one used to
        // compute the expected pull.
        Engine.Set(Game.BallControl, "rotateCameraWhenAiming", false);
        Vector3 from = ScreenPoint(Camera.main, Ball.gameObject), to = from + new Vector3(25, -15, 0);

        Engine.MouseDown(from);
        Frames(1);
        Assert.True(Ball.IsAiming);
        Engine.MouseMove(to);
        Frames(2);
        // Path dots show the aim while dragging and are gone once the shot is released.
        Assert.NotEmpty(Object.FindObjectsOfType<PathDot>());
        Engine.MouseUp(to);
        Frames(1);

        // As the sling computes it: the pull on the ball's plane, its length over the valid radius
        // (0.5) up to the strip's length (1.74) is the power, the shot goes the other way.
        Vector3 source = Ball.transform.position + new Vector3(0, -0.2f, 0);
        Vector3 pull = Game.GameCamera.ScreenPointToXZPlane(to, source.y) - source;
        float power = (Mathf.Min(pull.magnitude, 1.74f) - 0.5f) / (1.74f - 0.5f);
        // Keeps the drag strictly inside the strip, so neither the minimum radius nor the 1.74 cap
        // decides the result.
        Assert.InRange(power, 0.05f, 0.95f);
        Vector3 expected = -pull.normalized * BallBehavior.ShotForce(power, 0);
        Assert.True(Ball.IsRolling);
        Assert.Equal(expected.x, Ball.rigidbody.velocity.x, 3);
        Assert.Equal(expected.z, Ball.rigidbody.velocity.z, 3);
        Assert.Empty(Object.FindObjectsOfType<PathDot>());
        Assert.Equal("", Errors());
    }

    // ---- camera ----

    [Fact]
    public void IntroFlybyEndsOnATouchAndTheCameraOrbitsTheBall()
    {
        Boot();
        SceneManager.Instance.GotoLevel(0, 0);
        Frames(5);
        CameraScript camera = Game.GameCamera;
        // The camera stays locked throughout the flyby.
        Assert.True(camera.Locked);

        Tap(new Vector3(700, 500, 0));
        Assert.Equal(GameScript.GameState.Playing, Game.State);
        Assert.False(camera.Locked);
        Frames(60);
        Vector3 orbit = Ball.transform.position + camera.OrbitOffset;
        // After settling, the camera sits 20 units from the orbit point. A dot product above 0.999
        // means it looks within about 2.6° of that point.
        Assert.Equal(20f, Vector3.Distance(camera.transform.position, orbit), 1);
        Assert.True(Vector3.Dot(camera.transform.forward, (orbit - camera.transform.position).normalized) > 0.999f);

        // A drag away from the ball turns the camera around it by the angle swept about the point a
        // quarter up the screen.
        float rotation = camera.RotationLeft;
        Engine.MouseDown(new Vector3(700, 500, 0));
        Frames(1);
        Engine.MouseMove(new Vector3(800, 500, 0));
        Frames(1);
        Engine.MouseUp(new Vector3(800, 500, 0));
        Frames(60);
        // On the 960×640 screen, the pivot a quarter up is (480, 160). The press lies at (220,
        // 340) from it and the release at (320, 340). Atan2(x, y) measures each from the vertical,
        // giving about 32.9° and 43.3°, a sweep of about −10.4°.
        float swept = (Mathf.Atan2(220, 340) - Mathf.Atan2(320, 340)) * Mathf.Rad2Deg;
        Assert.Equal(rotation + swept, camera.RotationLeft, 2);
        Assert.Equal(20f, Vector3.Distance(camera.transform.position, orbit), 1);
        Assert.Equal("", Errors());
    }

    // ---- input ----

    class Receiver : MonoBehaviour
    {
        public int taps;
        /// <summary>
        /// Receives the message named in the button's messageWhenTapped, through the override
        /// receiver.
        /// </summary>
        void Tapped() { taps++; }
    }

    [Fact]
    public void TapOnAButtonsColliderSendsItsMessage()
    {
        PlayLevel();
        Receiver receiver = null;
        ButtonMessage button = null;
        Engine.Build(() =>
        {
            receiver = new GameObject("Receiver").AddComponent<Receiver>();
            GameObject go = new GameObject("Button");
            // The button is put on the UI layer and found through the HUD's UI camera, like the
            // HUD's own buttons.
            go.layer = Scenes.UILayer;
            go.transform.position = new Vector3(5, 3, 0);
            go.AddComponent<BoxCollider>();
            button = go.AddComponent<ButtonMessage>();
            button.overrideReceiver = receiver.gameObject;
            button.messageWhenTapped = "Tapped";
        });
        // One frame lets the new button settle before its screen point is taken.
        Frames(1);
        Vector3 onButton = ScreenPoint(Hud.UICamera, button.gameObject);

        Tap(onButton);
        Assert.Equal(1, receiver.taps);
        // A tap outside the collider sends nothing.
        Tap(new Vector3(100, 100, 0));
        Assert.Equal(1, receiver.taps);
        // A press that slides off further than a tap is no tap.
        Engine.MouseDown(onButton);
        Frames(1);
        // Released 80 px away from where it was pressed.
        Engine.MouseUp(onButton + new Vector3(80, 0, 0));
        Frames(2);
        Assert.Equal(1, receiver.taps);
        // Once the class-wide switch is off, even a clean tap on the button sends no message.
        ButtonMessage.Enable(false);
        Tap(onButton);
        Assert.Equal(1, receiver.taps);
        Assert.Equal("", Errors());
    }

    // ---- HUD ----

    [Fact]
    public void HudCountsFeathersAndPointsAndItsPauseButtonPausesTheGame()
    {
        PlayLevel();
        Ball.Shoot(Vector3.right, 0.5f);
        BallEnters(Feathers()[0]);
        Frames(30);
        // One feather of six reads "1/6", and a single feather scores 100.
        Assert.Equal("1/6", GameObject.Find("Feathers").GetComponent<TextMesh>().text);
        Assert.Equal("100", GameObject.Find("Points").GetComponentInChildren<TextMesh>().text);

        // Tapping Pause enters the pause state and stops game time.
        Tap(ScreenPoint(Hud.UICamera, GameObject.Find("Pause")));
        Assert.Equal(GameScript.GameState.PauseMenu, Game.State);
        Assert.True(GameTime.isPaused);
        Frames(60);
        Assert.True(GameObject.Find("PauseMenu").GetComponent<ShowHideObject>().IsAtShowPosition);
        // After 60 frames the pause menu has slid in and the Pause button has slid out.
        Assert.True(GameObject.Find("Pause").GetComponent<ShowHideObject>().IsAtHidePosition);

        Tap(ScreenPoint(Hud.UICamera, GameObject.Find("Resume")));
        // Resume restarts game time, and the menu slides back out.
        Assert.False(GameTime.isPaused);
        Frames(60);
        Assert.True(GameObject.Find("PauseMenu").GetComponent<ShowHideObject>().IsAtHidePosition);
        Assert.Equal("", Errors());
    }

    [Fact]
    public void TheBackKeyDuringPlayOpensThePauseMenu()
    {
        PlayLevel();
        // Uses the book tests' back-key helper during play.
        BookMenuTests.BackKey();
        Assert.Equal(GameScript.GameState.PauseMenu, Game.State);
        Assert.True(GameTime.isPaused);
    }

    // ---- scenes and windows ----

    [Fact]
    public void GotoLevelLoadsTheLevelsSceneBehindTheLoadingBarAndTheBookIsNoLevel()
    {
        Boot();
        SceneManager scenes = SceneManager.Instance;
        // The loading screen is a private field, read by reflection.
        GameObject screen = (GameObject)Engine.Get(scenes, "loadingScreen");

        scenes.GotoLevel(0, 1);
        Assert.True(scenes.IsLoadingScene);
        // Both the loading flag and the loading screen are on at once, before any frame runs.
        Assert.True(screen.activeSelf);
        // Two frames finish the load, after which the flag and the screen are off again.
        Frames(2);
        Assert.Equal("t1-02", Application.loadedLevelName);
        Assert.NotNull(GameScript.Instance);
        Assert.Equal(0, scenes.CurrentScene.tierIndex);
        Assert.Equal(1, scenes.CurrentScene.levelIndex);
        Assert.False(scenes.IsLoadingScene);
        Assert.False(screen.activeSelf);

        scenes.LoadMainMenuAsync();
        Frames(2);
        Assert.Equal("FlippyBook", Application.loadedLevelName);
        Assert.False(scenes.IsLoadingScene);
        // The book scene is no level, so CurrentScene is null.
        Assert.Null(scenes.CurrentScene);
    }

    [Fact]
    public void MenuInTheFinishWindowGoesBackToTheBookOnTheLevelsSectionWithTheLevelsLastFrame()
    {
        // A returning player: the book's intro comic seen.
        Persistence.SetComicsPlayed(EComics.Start);
        PlayLevel();
        Ball.Shoot(Vector3.right, 0.5f);
        // Finishes the level with the hole, and 90 frames bring up the finish window with its Menu
        // button.
        BallEnters(Game.Hole);
        Frames(90);

        Tap(ScreenPoint(Hud.UICamera, GameObject.Find("Menu")));
        // Waits up to 90 frames for the book scene to load.
        for (int i = 0; i < 90 && Application.loadedLevelName != "FlippyBook"; i++) Frames(1);
        Assert.Equal("", Errors());
        Assert.Equal("FlippyBook", Application.loadedLevelName);
        Assert.Null(GameScript.Instance);
        // The scene record is checked one frame after the load.
        Frames(1);
        Assert.Null(SceneManager.Instance.CurrentScene);

        // The book opens on the level's spread, its game spread holding the level's last frame, and the camera
        // comes up from the game to the book.
        BookMesh book = Object.FindObjectOfType<BookMesh>();
        Texture lastFrame = Object.FindObjectOfType<FromGameToVictoryTextureHolder>().texture;
        // The book's game spread shows the same texture object the holder carries from the level,
        // not a copy.
        Assert.Same(lastFrame, book.GetComponentInChildren<GamePageSpreadSetup>().renderedTexture);
        // Two hundred frames let the book turn to the level's section and the camera arrive at the
        // menu point.
        Frames(200);
        Assert.Equal("", Errors());
        Assert.Equal(EBookSection.Yard, book.Section);
        Vector3 menu = book.transform.Find("camera points/menu").position;
        Assert.True(Vector3.Distance(menu, Camera.main.transform.position) < 0.01f);
    }

    [Fact]
    public void ModalWindowsRunTheAnswerTappedAndTheDownloadAnswerIsKept()
    {
        PlayLevel();
        int finished = 0;
        // The callback counts how many times the window's answer runs.
        SceneManager.ShowDownloadWindow(1, false, () => finished++);
        Frames(1);
        MessageWindowSetupable window = Object.FindObjectOfType<MessageWindowSetupable>();
        Assert.True(WindowBase.AnyWindowActive());
        // An open window pauses game time, and its OK caption holds the tier-download text.
        Assert.True(GameTime.isPaused);
        Assert.Equal(Text.Get(EText.TierDownload), ((TextMesh)Engine.Get(window, "okCaption")).text);

        // Cancel runs the callback, closes the window and resumes time. The request is recorded,
        // but the download is not allowed.
        Tap(ScreenPoint(Hud.UICamera, ((Component)Engine.Get(window, "buttonCancel")).gameObject));
        Assert.Equal(1, finished);
        Assert.False(WindowBase.AnyWindowActive());
        Assert.False(GameTime.isPaused);
        Assert.True(BundleManager.DownloadWasRequested());
        Assert.False(BundleManager.IsDonwloadAllowedByUser());

        // One answer only: no cancel button.
        int closed = 0;
        SceneManager.ShowNoInternetWindow(() => closed++);
        Frames(1);
        window = Object.FindObjectOfType<MessageWindowSetupable>();
        // The no-internet window hides Cancel, and OK alone closes it and runs its callback.
        Assert.False(((Component)Engine.Get(window, "buttonCancel")).gameObject.activeInHierarchy);
        Assert.Equal(Text.Get(EText.DialogNoInternetText), ((TextMesh)Engine.Get(window, "text")).text);
        Tap(ScreenPoint(Hud.UICamera, ((Component)Engine.Get(window, "buttonOk")).gameObject));
        Assert.Equal(1, closed);
        Assert.Null(Object.FindObjectOfType<MessageWindowSetupable>());
    }

    // ---- rules the jobs rest on ----

    [Fact]
    public void OutOfBoundsKillsTheBallAndUndoesTheShot()
    {
        PlayLevel();
        Vector3 start = Ball.transform.position;
        StarPickupScript feather = Feathers()[0];

        Ball.Shoot(Vector3.right, 0.5f);
        BallEnters(feather);
        // One feather gives 100 points before the ball leaves the course.
        Assert.Equal(100, Game.PointsTotal);
        BallEnters(GameObject.Find("OutOfBounds").collider);
        Assert.True(Game.IsDying);
        // The tooltip names the out-of-bounds trick while the ball is dying.
        Assert.Equal(Text.Get(EText.TrickOutOfBounds), GameObject.Find("Tooltip").GetComponentInChildren<TextMesh>().text);
        Frames(40);

        // After 40 frames the shot is undone: the ball is idle at its start, the feather is active
        // again and the points are back to 0.
        Assert.False(Game.IsDying);
        Assert.Equal(start, Ball.transform.position);
        Assert.True(Ball.IsIdle);
        Assert.True(feather.gameObject.activeSelf);
        Assert.Equal(0, Game.PointsTotal);
        Assert.Equal("", Errors());
    }

    [Fact]
    public void DampingAreaSlowsTheRollingBallUntilItLeaves()
    {
        PlayLevel();
        GameObject mud = null;
        Engine.Build(() =>
        {
            mud = new GameObject("Mud");
            mud.AddComponent<BoxCollider>().isTrigger = true;
            // Damping 1 inside the trigger. The mud sits at the origin, and BallEnters moves the
            // ball onto it.
            mud.AddComponent<BallDampingArea>().ballDamping = 1f;
        });
        Ball.Shoot(Vector3.right, 1f);
        float speed = Ball.rigidbody.velocity.magnitude;

        BallEnters(mud.collider);
        Frames(3);
        float slowed = Ball.rigidbody.velocity.magnitude;
        // Three frames inside bring the speed below 80% of launch speed, yet not under 1 unit/s.
        Assert.InRange(slowed, 1f, speed * 0.8f);
        mud.SendMessage("OnTriggerExit", Ball.collider);
        Frames(3);
        // Once the exit message is sent, three more frames leave the speed unchanged to three
        // decimals.
        Assert.Equal(slowed, Ball.rigidbody.velocity.magnitude, 3);
        Assert.Equal("", Errors());
    }

    // ---- the level being played ----

    static GameScript Game { get { return GameScript.Instance; } }
    /// <summary>
    /// Each read goes through GameScript.Instance, so after a scene load these follow the new
    /// level's objects.
    /// </summary>
    static BallBehavior Ball { get { return Game.CurrentBall; } }
    static GameHUD Hud { get { return Game.Gui; } }

    /// <summary>The host's first level, played from its start once the egg has opened.</summary>
    static void PlayLevel()
    {
        Play();
        // Thirty frames let the opening finish and play begin.
        Frames(30);
        Assert.Equal(GameScript.GameState.Playing, Game.State);
    }

    /// <summary>The level's feathers, in their order along the course.</summary>
    static List<StarPickupScript> Feathers()
    {
        List<StarPickupScript> feathers = new List<StarPickupScript>(Object.FindObjectsOfType<StarPickupScript>());
        // Sorted by ascending z, the direction the course runs in.
        feathers.Sort((a, b) => a.transform.position.z.CompareTo(b.transform.position.z));
        return feathers;
    }

    /// <summary>Contact messages as the engine sends them when the ball's collider enters a trigger.</summary>
    static void BallEnters(Component trigger)
    {
        // Moving the ball first means code reading its position on contact sees it on the trigger.
        Ball.transform.position = trigger.transform.position;
        trigger.gameObject.SendMessage("OnTriggerEnter", Ball.collider);
    }
}
