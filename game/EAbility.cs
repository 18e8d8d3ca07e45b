/// <summary>
/// The egg's abilities; None means no ability is selected, Unused marks the end of the usable ones.
/// </summary>
public enum EAbility
{
    None,
    Jump,
    Stop,
    Thrust,
    Change,
    Float,
    Iron,
    Magnet,
    Unused,
}
