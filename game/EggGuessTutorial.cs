/// <summary>
/// Tutorial scenario shown through Tutorial.Show as soon as it starts.
/// </summary>
class EggGuessTutorial : TutorialScenario
{
    private void Start()
    {
        Tutorial.Show(this);
    }
}
