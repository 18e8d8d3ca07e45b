/// <summary>
/// Tutorial target kinds with implicit values, where StopAbilityButton follows Custom as 7, so
/// inserting a member earlier shifts every later value.
/// </summary>
public enum TutorialTarget {
    Egg,
    Hole,
    OpenAbilityPanelButton,
    ThrustAbilityButton,
    IronEggAbilityButton,
    FloatingEggAbilityButton,
    Custom,
    StopAbilityButton,
    MagnetAbilityButton,
    HelpAbilityButton,
    HelpThrustButton,
    HelpIronButton,
    HelpFloatButton,
    HelpStopButton,
    HelpMagnetButton,
}
