/// <summary>
/// The power-ups bought in the shop.
/// </summary>
public enum EPowerup
{
    powerShot,
    Speed,
}
