/// <summary>
/// The states of the ball (the egg) in a level.
/// </summary>
public enum BallState
{
    Idle,
    IdleClosed,
    Aiming,
    Rolling,
    Transporting,
}
