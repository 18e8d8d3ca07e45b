/// <summary>
/// Escape-button reaction levels with explicit, widely spaced values, where Last is zero.
/// </summary>
public enum EscapeButtonReactionQueueType {
    Last = 0,
    Pause = 2,
    Menu = 8,
    Cloud = 64,
}
