/// <summary>
/// Lists trick kinds; the final Count member equals the number of tricks before it, twelve.
/// </summary>
public enum ETrick {
    Bounce,
    Destroyer,
    Bobber,
    Grasshopper,
    Highflight,
    ColllectionItem,
    InTheHole,
    PerfectVictory,
    Traveller,
    RedFeather,
    SpareHit,
    MoveIt,
    Count,
}
