/// <summary>
/// The sounds of a level that the tier's sound bank holds, looked up by TierSoundBank.
/// </summary>
public enum EGameSound
{
    None,
    EggShoot,
    Arrow,
    FeatherPickup,
    BonusFeatherPickup,
    CollectionItemPickup,
    TeleportExit,
    EggAbilityJump,
    EggAbilityStop,
    EggAbilityThrust,
    EggAbilityMagnet,
    EggDeath,
    HitGround,
    HitWall,
    LevelStart,
    LevelCompleted,
}
