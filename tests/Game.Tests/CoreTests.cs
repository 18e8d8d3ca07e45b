/*
 * Checks two core services by stepping frames. The game clock advances by frame time times its
 * scale and freezes while paused. The input director offers finger events to registered handlers
 * in priority order and stops at the first one that consumes them.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class CoreTests : EngineTestBase
{
    [Fact]
    public void GameTimeCountsPlaytimeOnlyWhileNotPaused()
    {
        GameTime.Create();
        GameTime.SetTimeScale(2f);
        // The clock is static: an earlier boot in this process has run it.
        float start = GameTime.time;
        Frames(10, 0.1f);
        // Ten frames of 0.1 s at scale 2 add 2 s of game time.
        Assert.Equal(start + 2f, GameTime.time, 3);

        GameTime.Pause(true);
        Frames(10, 0.1f);
        // Pausing sets Unity's time scale to 0, and the game clock stays where it was.
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(start + 2f, GameTime.time, 3);

        GameTime.Pause(false);
        // Unpausing brings back the scale set before the pause, not 1.
        Assert.Equal(2f, Time.timeScale);
        GameTime.SetTimeScale(1f);
        GameTime.Pause(false);
    }

    /// <summary>
    /// Records the kind of each event it is offered and returns its fixed flag, so the test sees
    /// who was asked and whether the chain stopped there.
    /// </summary>
    class Handler : IInputHandler
    {
        public readonly List<string> seen = new List<string>();
        readonly bool consumes;
        public Handler(bool consumes) { this.consumes = consumes; }
        public bool HandlerGesture(Gesture gesture) { seen.Add("gesture"); return consumes; }
        public bool HandleFingerMove(FingerMotionEvent eventdata) { seen.Add("move"); return consumes; }
        public bool HandleFingerDown(FingerDownEvent eventdata) { seen.Add("down"); return consumes; }
        public bool HandleFingerUp(FingerEvent eventdata) { seen.Add("up"); return consumes; }
    }

    [Fact]
    public void InputDirectorHandsFingerEventsByPriorityUntilOneConsumesThem()
    {
        InputDirector director = new GameObject("InputDirector").AddComponent<InputDirector>();
        Handler low = new Handler(false), high = new Handler(true);
        director.RegisterHandler(low);
        director.RegisterHandler(high, 0);
        director.RegisterHandler(high);

        Engine.MouseDown(new Vector3(100, 100, 0));
        Frames(1);
        Engine.MouseUp(new Vector3(100, 100, 0));
        Frames(2);

        Assert.Equal(new[] { "down", "up" }, high.seen);
        // High consumes every event, so the non-consuming low handler is never reached.
        Assert.Empty(low.seen);
        director.UnregisterHandler(high);
        Engine.MouseDown(new Vector3(100, 100, 0));
        Frames(1);
        // With high gone, the next press reaches low.
        Assert.Equal(new[] { "down" }, low.seen);
    }
}
