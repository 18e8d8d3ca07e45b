using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The host's start for the level tests: the boot scene with a fresh game (the game's own static state, which
/// outlives Engine.Reset, cleared first), then the host's level "t1-01" loaded as the game loads it.
/// </summary>
internal static class LevelScene
{
    // The game's clock and pause are static too: once a test has booted the game, every test after it starts
    // from a clock at 0, not paused.
    static LevelScene()
    {
        Engine.ResetHooks.Add(() =>
        {
            Engine.SetStatic(typeof(GameTime), "gameTime", 0f);
            Engine.SetStatic(typeof(GameTime), "<isPaused>k__BackingField", false);
            Engine.SetStatic(typeof(GameTime), "nonPauseTimeScale", 1f);
        });
    }

    internal class Level
    {
        public GameScript game;
        public BallBehavior ball;
        public AbilitiesPanel panel;
        public AbilitiesController abilities { get { return game.abilitiesController; } }

        /// <summary>The ability chosen in the panel, which its toggle opens first.</summary>
        public void Choose(EAbility ability)
        {
            panel.OnAbilityButtonPressed(EAbility.None);
            panel.OnAbilityButtonPressed(ability);
        }
    }

    internal static void Boot()
    {
        foreach (Type t in new[] { typeof(GameScript), typeof(InputDirector), typeof(SceneManager), typeof(TimeManager), typeof(Tutorial) })
            Engine.SetStatic(t, "<Instance>k__BackingField", null);
        Engine.SetStatic(typeof(AppInitializator), "isInitialited", false);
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
        Engine.SetStatic(typeof(BallHitReplayManager), "instance", null);
        Engine.SetStatic(typeof(BallHitReplayManager), "tutorialReelInstance", null);
        Engine.SetStatic(typeof(Tutorial), "registeredActions", new List<ITutorialAction>());
        Tutorial.AnyMessageShown = false;
        FieldInfo pending = typeof(Achievement).GetField("unlockedPending", BindingFlags.Static | BindingFlags.NonPublic);
        Engine.SetStatic(typeof(Achievement), "unlockedPending", Activator.CreateInstance(pending.FieldType));
        Engine.SetScreen(960, 640);
        Scenes.Register();
        Application.LoadLevel("Boot");
        Step(2);
    }

    /// <summary>
    /// The first level loaded from the boot scene; the extra builder adds the test's own level content before
    /// the level starts. The intro flyby is cut short, as a tap does.
    /// </summary>
    internal static Level Play(Action<Level> extra = null)
    {
        Boot();
        SceneManager.Instance.GotoLevel(0, 0);
        Step(1);
        Level level = new Level();
        level.game = GameScript.Instance;
        level.ball = level.game.CurrentBall;
        level.panel = level.game.Gui.AbilitiesPanel;
        if (extra != null) Engine.Build(() => extra(level));
        Step(2);
        level.game.FlybyTourEnded();
        Step(2);
        return level;
    }

    internal static void Step(int frames)
    {
        for (int i = 0; i < frames; i++) Engine.Step(1f / 30f);
    }
}
