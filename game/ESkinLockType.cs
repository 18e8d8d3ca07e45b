/// <summary>
/// What a skin waits for before it can be bought or worn.
/// </summary>
public enum ESkinLockType
{
    None,
    AchievementUnlocked,
    LevelPassed,
    CollectionCompleted,
    KeyPartsCollected,
}
