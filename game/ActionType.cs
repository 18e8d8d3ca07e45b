/// <summary>
/// What a switch asks of the devices it drives: the default action, a toggle, one of four states,
/// instant on or off, or fast-forward to the end.
/// </summary>
public enum ActionType
{
    Default,
    Toggle,
    State0,
    State1,
    State2,
    State3,
    InstantOn,
    InstantOff,
    FastForward,
}
