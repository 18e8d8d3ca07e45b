/*
 * Tests for level devices (checkpoint undo, pressure plates, switches, pushers, gates, quicksand,
 * water streams, state displayers, phantom and save zones) and for trick scores saved to disk.
 * Each test starts the host's level through LevelScene.Play, directly or through Egg, then builds
 * its devices as plain GameObjects. It sends OnTriggerEnter or OnTriggerStay by SendMessage rather
 * than waiting for physics to report contacts. Time moves on through Frames, whose second argument
 * is the step. The timing asserts read it as 0.1 s per frame, so a 0.5 s delay falls between 4 and
 * 6 steps.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// Level devices and undo, placed in the host's level and met by its egg (or by a crate the test adds).
/// </summary>
public class LevelDevicesTests : EngineTestBase
{
    /// <summary>The host's level, with its egg put at the spot; a test then adds its devices.</summary>
    static GameObject Egg(Vector3 position)
    {
        // Play boots, loads the level and ends its flyby, so the ball the test moves is the
        // level's live ball.
        GameObject egg = LevelScene.Play().ball.gameObject;
        egg.transform.position = position;
        return egg;
    }

    /// <summary>
    /// A plain non-kinematic body with a box collider. It is not the ball, so devices that react
    /// only to the ball must ignore it, and it is restored by undo only if a resetable component is
    /// added.
    /// </summary>
    static Rigidbody Crate(Vector3 position)
    {
        GameObject crate = new GameObject("crate");
        crate.transform.position = position;
        crate.AddComponent<BoxCollider>();
        return crate.AddComponent<Rigidbody>();
    }

    [Fact]
    public void UndoPutsABodyBackAsTheLastCheckpointSawItEachTime()
    {
        LevelScene.Play();
        Rigidbody crate = Crate(Vector3.zero);
        // The component is added after play has started. The frame before SaveLevelState lets it
        // come alive so the checkpoint includes the crate.
        crate.gameObject.AddComponent<ResetableRigidbody>();
        Frames(1);
        crate.transform.position = new Vector3(1, 0, 0);
        ResetableObject.SaveLevelState();

        // Run twice to show that undoing after a marked change keeps the checkpoint: both passes
        // land back on (1,0,0) with zero velocity, not on an earlier state.
        for (int shot = 0; shot < 2; shot++)
        {
            // Marking a change since the checkpoint makes the next undo return to that checkpoint
            // instead of stepping back past it.
            ResetableObject.StateChanged();
            crate.transform.position = new Vector3(4, 2, 0);
            crate.velocity = new Vector3(0, 3, 0);
            ResetableObject.UndoLevelState();
            Assert.Equal(new Vector3(1, 0, 0), crate.transform.position);
            Assert.Equal(Vector3.zero, crate.velocity);
        }
    }

    [Fact]
    public void UndoWithNothingChangedGoesBackOneCheckpointAndCountsTheShot()
    {
        Rigidbody crate = null;
        LevelScene.Play(l => crate = Crate(Vector3.zero)); // made resetable and saved at 0 as play starts

        ResetableObject.StateChanged();
        crate.transform.position = new Vector3(1, 0, 0);
        ResetableObject.SaveLevelState();                 // the ball stopped, at 1

        ResetableObject.UndoLevelState();                 // nothing changed since 1: back to 0
        Assert.Equal(Vector3.zero, crate.transform.position);
        // The number of undone shots is handed out once and then cleared, so a second read gives
        // 0.
        Assert.Equal(1, ResetableObject.RemoveLastShots());
        Assert.Equal(0, ResetableObject.RemoveLastShots());

        ResetableObject.UndoLevelState();                 // the first checkpoint is never dropped
        Assert.Equal(0, ResetableObject.RemoveLastShots());

        crate.transform.position = new Vector3(5, 0, 0);
        crate.velocity = Vector3.up;
        // ResetAllObjects goes to the first checkpoint whatever has been undone. The crate moved
        // to x = 5 with upward speed comes back to the origin at rest.
        ResetableObject.ResetAllObjects();
        Assert.Equal(Vector3.zero, crate.transform.position);
        Assert.Equal(Vector3.zero, crate.velocity);
    }

    [Fact]
    public void BallOnAPlateSendsOnActionToEachReceiverAfterItsDelayOnce()
    {
        GameObject ball = Egg(Vector3.zero);
        GameObject plate = new GameObject("plate");
        plate.AddComponent<BoxCollider>().isTrigger = true;
        Trigger trigger = plate.AddComponent<Trigger>();
        trigger.plateOn = new GameObject("on").transform;
        trigger.plateOff = new GameObject("off").transform;
        // A Once plate fires a single time for the whole test, which the end of the test checks
        // past the cooldown.
        trigger.canBeTriggered = Trigger.Type.Once;
        EventTimer now = new GameObject("now").AddComponent<EventTimer>();
        EventTimer later = new GameObject("later").AddComponent<EventTimer>();
        now.events = new List<EventTimer.TimedEvent>();
        later.events = new List<EventTimer.TimedEvent>();
        trigger.receivers.Add(now.gameObject);
        trigger.receivers.Add(later.gameObject);
        // Delays pair with receivers by index: now waits 0 s and later waits 0.5 s.
        trigger.sequenceDelay.Add(0f);
        trigger.sequenceDelay.Add(0.5f);
        Frames(1, 0.1f);

        // The crate is not the ball, so the plate ignores it. now keeps the activated state it
        // starts with, which is true here.
        plate.SendMessage("OnTriggerEnter", Crate(Vector3.zero).GetComponent<Collider>());
        Assert.True(now.activated);
        plate.SendMessage("OnTriggerEnter", ball.collider);
        Assert.False(now.activated);                      // OnAction(Default) toggles a timer
        Assert.True(trigger.plateOff.gameObject.activeSelf);
        // At 0.3 s later's 0.5 s delay has not run, so it is still activated. By 0.6 s its toggle
        // has arrived and switched it off.
        Frames(3, 0.1f);
        Assert.True(later.activated);
        Frames(3, 0.1f);
        Assert.False(later.activated);

        Frames(30, 0.1f);                                 // past the cooldown: a Once plate is spent
        // A spent Once plate sends nothing, so both timers stay off. A second toggle would have
        // turned them back on.
        plate.SendMessage("OnTriggerEnter", ball.collider);
        Frames(10, 0.1f);
        Assert.False(now.activated);
        Assert.False(later.activated);
    }

    [Fact]
    public void GateShowingInterestResumesTheGameOnceItHasOpened()
    {
        LevelScene.Level level = LevelScene.Play();
        CarrotGate gate = new GameObject("gate").AddComponent<CarrotGate>();
        gate.gate = gate.transform;
        gate.spring = new VectorSpring();
        gate.showInterest = true;
        Frames(1, 0.1f);

        // The toggle reaches the CarrotGate on this object. Ten 0.1 s steps give it a full second
        // to open, after which the game must be running and unpaused.
        gate.gameObject.BroadcastMessage("OnAction", ActionType.Toggle);
        Frames(10, 0.1f);                                 // past its open time
        Assert.False(GameTime.isPaused);
        Assert.Equal(GameScript.GameState.Playing, level.game.State);
    }

    /// <summary>A pusher pad with its open and close animations, as the level's prefab holds it.</summary>
    static PusherAnimated Pad()
    {
        // The clip names are the ones PusherAnimated is given here. The clips themselves are
        // empty.
        GameObject pad = new GameObject("pusher");
        pad.AddComponent<BoxCollider>().isTrigger = true;
        Animation animation = pad.AddComponent<Animation>();
        animation.AddClip(new AnimationClip(), "pad_open");
        animation.AddClip(new AnimationClip(), "pad_close");
        return pad.AddComponent<PusherAnimated>();
    }

    [Fact]
    public void PusherThrowsTheBodyTowardItsFinalPointAfterItsDelay()
    {
        // The ball sits at z = 2 and the final point is at z = 10. With no parabola, the throw is
        // straight along +z at pushVelocity 4.
        GameObject ball = Egg(new Vector3(0, 0, 2));
        PusherAnimated pusher = Pad();
        GameObject pad = pusher.gameObject;
        pusher.finalPoint = new Vector3(0, 0, 10);
        pusher.useParabola = false;
        pusher.pushVelocity = 4f;
        pusher.addVelocityDelay = 0.2f;
        ball.rigidbody.velocity = new Vector3(1, 0, 0);
        Frames(1, 0.1f);

        pad.SendMessage("OnTriggerEnter", ball.collider);
        // At 0.1 s, inside the 0.2 s delay, the ball keeps its own (1,0,0).
        Frames(1, 0.1f);
        Assert.Equal(new Vector3(1, 0, 0), ball.rigidbody.velocity);
        Frames(2, 0.1f);
        // By 0.3 s the velocity is replaced outright. The old x of 1 is gone and only (0,0,4)
        // remains.
        Assert.Equal(new Vector3(0, 0, 4), ball.rigidbody.velocity);
    }

    [Fact]
    public void UnstablePusherThrowsHarderWhatComesInAlongTheThrowAndNeverPushesKinematicBodies()
    {
        LevelScene.Play();
        PusherAnimated pusher = Pad();
        GameObject pad = pusher.gameObject;
        pusher.finalPoint = new Vector3(0, 0, 10);
        pusher.useParabola = false;
        pusher.pushVelocity = 10f;
        pusher.addVelocityDelay = 0f;
        pusher.unstablePercent = 0.5f;
        // Both crates start at the origin. Only still is kinematic, and it must get no push at
        // all.
        Rigidbody fast = Crate(Vector3.zero), still = Crate(Vector3.zero);
        still.isKinematic = true;
        // fast already moves 4 along +z, the same way as the throw toward (0,0,10), and that is
        // the speed the unstable share scales with.
        fast.velocity = new Vector3(0, 0, 4);
        Frames(1, 0.1f);

        pad.SendMessage("OnTriggerEnter", still.GetComponent<Collider>());
        Frames(5, 0.1f);
        Assert.Equal(Vector3.zero, still.velocity);
        pad.SendMessage("OnTriggerEnter", fast.GetComponent<Collider>());
        Frames(2, 0.1f);
        Assert.Equal(12f, fast.velocity.z, 4);             // 10 * (1 + 0.5 * 4 / 10)
    }

    [Fact]
    public void TrickScoresSavedThroughFilePrefsReadBackAfterARestart()
    {
        // The real data path is kept so the finally block can put it back. A fresh GUID folder
        // keeps this run's prefs file apart from any other.
        string dataPath = Application.persistentDataPath;
        string folder = Path.Combine(Path.GetTempPath(), "levelDevicesTests-" + System.Guid.NewGuid());
        Engine.SetDataPath(folder);
        // Clearing the static values cache makes FilePrefs read from disk on its next use.
        // Clearing it again before reading back acts as a restart.
        Engine.SetStatic(typeof(FilePrefs), "values", null);
        try
        {
            new Trick(ETrick.SpareHit).SetScoreForCount(10, 20);
            Assert.True(File.Exists(Path.Combine(folder, "FilePrefs.txt")));

            Engine.SetStatic(typeof(FilePrefs), "values", null);
            Trick trick = new Trick(ETrick.SpareHit);
            // Counts past the last stored one keep the last score: 10, then 20, then 20, for a
            // total of 50.
            Assert.Equal(new[] { 10, 20, 20 }, new[] { trick.Do(), trick.Do(), trick.Do() });
            Assert.Equal(50, trick.Score());
            // A trick with nothing stored falls back to a score of 1000.
            Assert.Equal(1000, new Trick(ETrick.ColllectionItem).Do());
        }
        finally
        {
            // The cache is cleared so no later test sees this temp file's values. Then the folder
            // is removed with its contents.
            Engine.SetStatic(typeof(FilePrefs), "values", null);
            Engine.SetDataPath(dataPath);
            Directory.Delete(folder, true);
        }
    }

    static Switcher Switch(Switcher.Type type)
    {
        GameObject go = new GameObject("switch");
        go.AddComponent<BoxCollider>().isTrigger = true;
        Switcher switcher = go.AddComponent<Switcher>();
        switcher.canBeTriggered = type;
        return switcher;
    }

    /// <summary>A door that the switch enables after its delay.</summary>
    static StateDisplayer Door(Switcher switcher, float delay)
    {
        // The receiver and its delay are added together so their indexes stay paired.
        GameObject door = new GameObject("door");
        switcher.receivers.Add(door);
        switcher.sequenceDelay.Add(delay);
        return door.AddComponent<StateDisplayer>();
    }

    [Fact]
    public void UndoReleasesASwitchPressedAfterTheCheckpoint()
    {
        GameObject ball = Egg(Vector3.zero);
        Switcher switcher = Switch(Switcher.Type.Once);
        Frames(1);
        // The checkpoint is saved and a change marked before the press, so undo returns to the
        // unpressed state.
        ResetableObject.SaveLevelState();
        ResetableObject.StateChanged();

        switcher.gameObject.SendMessage("OnTriggerEnter", ball.collider);
        Assert.True(switcher.isPressed);
        // A pressed Once switch will not react again until undo releases it.
        Assert.False(switcher.WillInteract);

        ResetableObject.UndoLevelState();
        Assert.False(switcher.isPressed);
        Assert.True(switcher.WillInteract);
    }

    [Fact]
    public void BallOnAManySwitchSendsEnableAfterTheDelayAndDisableAfterTheCooldown()
    {
        GameObject ball = Egg(Vector3.zero);
        Switcher switcher = Switch(Switcher.Type.Many);
        StateDisplayer receiver = Door(switcher, 0.5f);
        switcher.cooldownTime = 1f;
        Frames(1, 0.1f);

        switcher.gameObject.SendMessage("OnTriggerEnter", ball.collider);
        // At 0.4 s the 0.5 s Enable delay has not run. At 0.6 s the door is on.
        Frames(4, 0.1f);
        Assert.False(receiver.isPressed);
        Frames(2, 0.1f);
        Assert.True(receiver.isPressed);

        // At 1.2 s the 1 s cooldown has released the switch. The door is still on until after 1.5
        // s, matching its 0.5 s delay for the Disable too, and is off by 1.8 s.
        Frames(6, 0.1f);                                  // cooldown over: released, Disable sent
        Assert.False(switcher.isPressed);
        Assert.True(receiver.isPressed);
        Frames(6, 0.1f);
        Assert.False(receiver.isPressed);
    }

    [Fact]
    public void ASwitchsRealTimeDelayBroughtBackByUndoStillRunsWhileTheGameIsPaused()
    {
        GameObject ball = Egg(Vector3.zero);
        Switcher switcher = Switch(Switcher.Type.Many);
        StateDisplayer receiver = Door(switcher, 0.5f);
        Frames(1, 0.1f);

        switcher.gameObject.SendMessage("OnTriggerEnter", ball.collider);
        // The press happens before the checkpoint, so undo brings back a pressed switch whose
        // Enable is still pending.
        ResetableObject.SaveLevelState();
        ResetableObject.StateChanged();
        ResetableObject.UndoLevelState();                 // back to the press, its Enable still waiting
        BookMenuTests.BackKey();                          // the pause menu stops game time
        Assert.True(GameTime.isPaused);
        // While paused, ten steps pass. The door turns on anyway, so the pending delay counts real
        // time rather than game time.
        Frames(10, 0.1f);
        Assert.True(receiver.isPressed);
    }

    [Fact]
    public void SwitchIgnoresOtherBodiesAndStaysPressedWhileTheBallStays()
    {
        GameObject ball = Egg(Vector3.zero);
        Switcher switcher = Switch(Switcher.Type.Many);
        switcher.cooldownTime = 0.5f;
        Frames(1, 0.1f);

        // A crate on the switch does not press it.
        switcher.gameObject.SendMessage("OnTriggerEnter", Crate(Vector3.zero).GetComponent<Collider>());
        Assert.False(switcher.isPressed);

        switcher.gameObject.SendMessage("OnTriggerEnter", ball.collider);
        // Each frame's stay keeps the switch pressed through a full second, past its 0.5 s
        // cooldown.
        for (int i = 0; i < 10; i++)
        {
            switcher.gameObject.SendMessage("OnTriggerStay", ball.collider);
            Frames(1, 0.1f);
        }
        Assert.True(switcher.isPressed);
        // With no more stays, it is released within 0.6 s.
        Frames(6, 0.1f);
        Assert.False(switcher.isPressed);
    }

    [Fact]
    public void QuicksandSlowsABodyByHowDeepItIs()
    {
        LevelScene.Play();
        GameObject sand = new GameObject("sand");
        sand.AddComponent<BoxCollider>().isTrigger = true;   // unit box: surface at y = 0.5
        Quicksand quicksand = sand.AddComponent<Quicksand>();
        Rigidbody crate = Crate(new Vector3(0, 0.5f, 0));    // half under the surface
        crate.velocity = new Vector3(2, 0, 0);
        Frames(1);

        // The expected result is the entry speed plus the quicksand's own change at depth 0.5. The
        // test checks that the x speed falls below 2.
        Vector3 expected = new Vector3(2, 0, 0) + quicksand.CalcultateVelocity(new Vector3(2, 0, 0), 0.5f);
        sand.SendMessage("OnTriggerStay", crate.GetComponent<Collider>());
        Assert.Equal(expected.x, crate.velocity.x, 4);
        Assert.Equal(expected.y, crate.velocity.y, 4);
        Assert.True(crate.velocity.x < 2f);
        // The stay also gives the body a Buoyancy component.
        Assert.NotNull(crate.GetComponent<Buoyancy>());
    }

    /// <summary>The host's level with a displayer over one part, whose looks a test then saves.</summary>
    static GameObject DisplayedPart(string name, out StateDisplayer displayer)
    {
        LevelScene.Play();
        displayer = new GameObject("displayer").AddComponent<StateDisplayer>();
        GameObject part = new GameObject(name);
        // The part sits under the displayer so the displayer's states reach it.
        part.transform.parent = displayer.transform;
        return part;
    }

    [Fact]
    public void WaterStreamCarriesBodiesOnlyWhileItsDisplayerIsOn()
    {
        StateDisplayer displayer;
        GameObject water = DisplayedPart("water", out displayer);
        water.AddComponent<BoxCollider>().isTrigger = true;
        WaterStream stream = water.AddComponent<WaterStream>();
        stream.streamVelocity = new Vector3(0, 0, 3);
        StateDisplayer.StateDisplay display = new StateDisplayer.StateDisplay(water.transform);
        display.InitState(true);                          // "Save On" with the stream running
        // The stream is left stopped. With the displayer off, a stay leaves the crate at rest.
        stream.isEnabled = false;
        display.InitState(false);                         // "Save Off" with it stopped
        displayer.displays.Add(display);
        Rigidbody crate = Crate(Vector3.zero);
        Frames(5);

        water.SendMessage("OnTriggerStay", crate.GetComponent<Collider>());
        Assert.Equal(Vector3.zero, crate.velocity);

        displayer.Enable();
        // Twenty frames leave room for the change to the On state. After that the stream runs and
        // pushes the crate along +z only.
        Frames(20);
        Assert.True(stream.IsEnabled());
        water.SendMessage("OnTriggerStay", crate.GetComponent<Collider>());
        Assert.True(crate.velocity.z > 0f);
        Assert.Equal(0f, crate.velocity.x);
    }

    [Fact]
    public void ADisplayerPlaysItsOnClipWhenEnabledAndItsOffClipWhenDisabled()
    {
        StateDisplayer displayer;
        GameObject blades = DisplayedPart("blades", out displayer);
        Animation animation = blades.AddComponent<Animation>();
        AnimationClip spin = new AnimationClip { name = "spin", wrapMode = WrapMode.Loop };
        AnimationClip idle = new AnimationClip { name = "idle", wrapMode = WrapMode.Loop };
        animation.AddClip(spin, spin.name);
        animation.AddClip(idle, idle.name);
        StateDisplayer.StateDisplay display = new StateDisplayer.StateDisplay(blades.transform);
        // The default clip is set before each InitState so that each saved state holds its own
        // clip.
        animation.clip = spin;
        display.InitState(true);                          // "Save On" with the spin playing by itself
        animation.clip = idle;
        display.InitState(false);                         // "Save Off" with the idle one
        displayer.displays.Add(display);
        Frames(5);

        displayer.Enable();
        Frames(20);
        Assert.True(animation["spin"].enabled);
        Assert.False(animation["idle"].enabled);

        // Disable swaps the clips back: idle plays and spin stops.
        displayer.Disable();
        Frames(20);
        Assert.True(animation["idle"].enabled);
        Assert.False(animation["spin"].enabled);
    }

    [Fact]
    public void APhantomZoneWithNoStartShootsItsBallFromTheEggTowardItsTarget()
    {
        GameObject ball = Egg(new Vector3(1, 0, 0));
        GameObject zoneObject = new GameObject("phantomZone");
        zoneObject.AddComponent<BoxCollider>();
        PhantomGameZone zone = zoneObject.AddComponent<PhantomGameZone>();
        zone.triggerOnAnyState = true;
        zone.toDirection = new GameObject("target").transform;
        zone.toDirection.position = new Vector3(1, 0, 5);
        // The prefab gets a Rigidbody and a Shootable so the zone has a body to launch. Its clone
        // is later found by the name "Phantom(Clone)".
        GameObject phantom = Engine.CreatePrefab("Phantom");
        phantom.AddComponent<Rigidbody>();
        zone.ballPrefab = phantom.AddComponent<Shootable>();
        Frames(1);

        zoneObject.SendMessage("OnTriggerEnter", ball.collider);
        // The shot starts at the egg's (1,0,0). The target (1,0,5) lies straight ahead along +z,
        // so the velocity has z > 0 and x = 0.
        Rigidbody shot = GameObject.Find("Phantom(Clone)").rigidbody;
        Assert.Equal(new Vector3(1, 0, 0), shot.transform.position);
        Assert.True(shot.velocity.z > 0f);
        Assert.Equal(0f, shot.velocity.x);
    }

    // Persistence keeps the waypoint under the level being played.
    [Fact]
    public void SaveZoneMarksItsWaypointOnceTheBallEnters()
    {
        GameObject ball = Egg(Vector3.zero);
        GameObject zoneObject = new GameObject("zone");
        zoneObject.AddComponent<BoxCollider>();
        ActionGameZone zone = zoneObject.AddComponent<ActionGameZone>();
        zone.triggerOnAnyState = true;
        PersistentSaveZone save = zoneObject.AddComponent<PersistentSaveZone>();
        save.index = 3;
        Frames(1);

        // A crate entering the zone does not mark waypoint 3.
        zoneObject.SendMessage("OnTriggerEnter", Crate(Vector3.zero).GetComponent<Collider>());
        Assert.False(Persistence.IsWaypointPassed(3));
        zoneObject.SendMessage("OnTriggerEnter", ball.collider);
        Assert.True(Persistence.IsWaypointPassed(3));
        // Once the ball has entered, the zone turns its collider off so it cannot fire again.
        Assert.False(zoneObject.collider.enabled);
    }
}
