using UnityEngine;

/// <summary>
/// The minigames of the tiers on the minigames spread. The lock each minigame showed last time is
/// kept (GetPrevLockState), so the page first shows the old locks; when a minigame has been opened
/// since, the page plays the unlock as it stands up: the effect, and the lock image removed from that
/// minigame's stand.
/// </summary>
class AnimatedMinigameStand : AnimatedBookElement
{
    [SerializeField]
    private BlockedByLevelPageStand[] stands;

    /// <summary>
    /// The prefix of the PlayerPrefs key per tier, e.g. tier 1 gives "a_minigame_locked_1"; 1 while
    /// locked.
    /// </summary>
    protected override string KeyCurrent { get { return "a_minigame_locked_"; } }

    /// <summary>
    /// With nothing stored yet for the tier, its live state is stored.
    /// </summary>
    public bool GetPrevLockState(int tier)
    {
        if (!PlayerPrefs.HasKey(KeyCurrent + tier))
        {
            SaveState(tier, Persistence.IsMiniGameLocked(tier));
        }
        return PlayerPrefs.GetInt(KeyCurrent + tier) != 0;
    }

    private bool IsNew(int tier)
    {
        return GetPrevLockState(tier) && !Persistence.IsMiniGameLocked(tier);
    }

    public override bool HasNewState()
    {
        foreach (BlockedByLevelPageStand stand in stands)
        {
            if (IsNew(stand.tier))
            {
                return true;
            }
        }
        return false;
    }

    public override void OnPageStandUp()
    {
        bool anyNew = false;
        foreach (BlockedByLevelPageStand stand in stands)
        {
            if (IsNew(stand.tier))
            {
                anyNew = true;
                CreateEffect(stand.transform);
                stand.InitNewState();
            }
            SaveState(stand.tier, Persistence.IsMiniGameLocked(stand.tier));
        }
        if (anyNew)
        {
            InvokeStateUpdate();
        }
    }

    private void CreateEffect(Transform parent)
    {
        if (!effectPrefab)
        {
            Debug.LogWarning("Effect is null in AnimatedMinigameStand");
            return;
        }
        parent.gameObject.InstantiateAsChild(effectPrefab, false, false, false);
    }

    private void SaveState(int tier, bool locked)
    {
        PlayerPrefs.SetInt(KeyCurrent + tier, locked ? 1 : 0);
        PlayerPrefs.Save();
    }
}
