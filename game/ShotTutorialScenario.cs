/*
 * Shows this scenario as soon as its object starts, with no event to wait for.
 */
using UnityEngine;

public class ShotTutorialScenario : TutorialScenario
{
    void Start()
    {
        Tutorial.Show(this);
    }
}
