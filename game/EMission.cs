/// <summary>
/// The tasks of a level that the HUD can mark as done.
/// </summary>
public enum EMission
{
    FeathersMin,
    TimeMax,
    ShotsMax,
    ItemCollect,
    SuperfeatherCollect,
    AbilityUse,
}
