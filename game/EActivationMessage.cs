/// <summary>
/// The message a switch sends to its receivers.
/// </summary>
public enum EActivationMessage
{
    Enable,
    Disable,
    Invert,
}
