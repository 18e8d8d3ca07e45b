/// <summary>
/// The achievements; None is no achievement, Idle has no tiers, each other one has three tiers.
/// </summary>
public enum EAchievement
{
    None,
    Idle,
    TotalDistance,
    Rikochet,
    Skins,
    Deaths,
    Drown,
    WaterBounces,
    FeathersCollected,
    CollectionItems,
    LocationsOpen,
    Tricker,
    OneHitPass,
    EpicSpeed,
    LongShot,
    AirDistance,
}
