using System;
using UnityEngine;

/// <summary>
/// The host's start for the level tests: the boot scene, then the host's level "t1-01" loaded as the game loads it.
/// </summary>
internal static class LevelScene
{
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
        Engine.SetScreen(960, 640);
        EngineTestBase.Boot();
    }

    /// <summary>
    /// The first level loaded from the boot scene; the extra builder adds the test's own level content before
    /// the level starts. The intro flyby is cut short, as a tap does.
    /// </summary>
    internal static Level Play(Action<Level> extra = null)
    {
        Boot();
        SceneManager.Instance.GotoLevel(0, 0);
        EngineTestBase.Frames(1);
        Level level = new Level();
        level.game = GameScript.Instance;
        level.ball = level.game.CurrentBall;
        level.panel = level.game.Gui.AbilitiesPanel;
        if (extra != null) Engine.Build(() => extra(level));
        EngineTestBase.Frames(2);
        level.game.FlybyTourEnded();
        EngineTestBase.Frames(2);
        return level;
    }
}
