/// <summary>
/// Switch operations: none, turn on, turn off, or invert.
/// </summary>
public enum SwitchAction {
    None,
    On,
    Off,
    Invert,
}
