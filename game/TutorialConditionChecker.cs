/*
 * Evaluates Check conditions on demand by reading live state: input, the GameScript's ball,
 * camera, GUI panel and ability controller, and the breakable walls in the scene. Only the finger
 * check works without a GameScript; every other event answers false when there is none.
 */
using UnityEngine;

/// <summary>
/// Answers the tutorial conditions of type Check: whether a state named by a TutorialEvent holds
/// right now (the ball rolling, the hole in view, an ability selected...). Conditions of that type
/// stay unachieved while no checker is in the scene. Events that are not states answer false.
/// </summary>
public class TutorialConditionChecker : MonoBehaviour
{
    /// <summary>
    /// Assigned in each Awake, so the most recently woken checker replaces any earlier one.
    /// </summary>
    public static TutorialConditionChecker instance;

    void Awake()
    {
        instance = this;
    }

    public bool CheckCondition(TutorialEvent tutorialEvent)
    {
        // Checked before the GameScript lookup so it still answers outside a level; both touches
        // and the left mouse button count as a finger.
        if (tutorialEvent == TutorialEvent.FingerIsNotTouching)
            return Input.touchCount == 0 && !Input.GetMouseButton(0);

        var game = GameScript.Instance;
        // With no game every state answers false, negated ones such as DontSeeHole and
        // AbilityPanelClosed included.
        if (game == null)
            return false;

        switch (tutorialEvent)
        {
            case TutorialEvent.FlyIsOver:
                return game.IsFlybyTourEnded();
            case TutorialEvent.BallInHole:
                return game.IsVictory();
            case TutorialEvent.BallIsAlive:
                return !game.IsDying;
            case TutorialEvent.BallIsRolling:
                return game.CurrentBall.IsRolling;
            case TutorialEvent.BallIsIdle:
                return game.CurrentBall.IsIdle;
            case TutorialEvent.BallIsAiming:
                return game.CurrentBall.IsAiming;
            case TutorialEvent.SeeHole:
                return HoleIsInView(game);
            // Unlike the no-game case, a game with no hole makes this true, since HoleIsInView
            // returns false for a null hole.
            case TutorialEvent.DontSeeHole:
                return !HoleIsInView(game);
            case TutorialEvent.CameraIsDragging:
                return game.GameCamera.IsDragging;
            case TutorialEvent.AbilityPanelOpened:
                return game.Gui.AbilitiesPanel.IsOpen;
            case TutorialEvent.AbilityPanelClosed:
                return !game.Gui.AbilitiesPanel.IsOpen;
            case TutorialEvent.NoAbility:
                return game.abilitiesController.selected == EAbility.None;
            case TutorialEvent.ThrustSelected:
                return game.abilitiesController.selected == EAbility.Thrust;
            case TutorialEvent.IronSelected:
                return game.abilitiesController.selected == EAbility.Iron;
            case TutorialEvent.FloatSelected:
                return game.abilitiesController.selected == EAbility.Float;
            case TutorialEvent.StopSelected:
                return game.abilitiesController.selected == EAbility.Stop;
            case TutorialEvent.MagnetSelected:
                return game.abilitiesController.selected == EAbility.Magnet;
            case TutorialEvent.AnyWallsAreBroken:
                // Searches the scene on every check, so the cost grows with the number of walls;
                // inactive walls are not found.
                foreach (var wall in FindObjectsOfType<BreakableWall>())
                {
                    if (wall.IsBroken)
                        return true;
                }
                return false;
            default:
                return false;
        }
    }

    static bool HoleIsInView(GameScript game)
    {
        if (game.Hole == null)
            return false;
        // Viewport space maps the visible screen to 0..1 on x and y, and z is the distance in
        // front of the camera.
        var point = game.GameCamera.camera.WorldToViewportPoint(game.Hole.transform.position);
        // z > 0 rejects points behind the camera, which can also project into the 0..1 range; e.g.
        // (0.5, 0.5, 12) is in view, (0.5, 0.5, -3) is not, and points on the edges count as in
        // view.
        return point.z > 0 && point.x >= 0 && point.x <= 1 && point.y >= 0 && point.y <= 1;
    }
}
