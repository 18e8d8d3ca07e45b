using UnityEngine;

/// <summary>
/// The stand of a location (tier) on its level spread. The lock it showed last time is kept, so when
/// the location has been opened since (stars, purchase, or the previous tier finished) the stand plays
/// the unlock effect as its page stands up. It also shows the arrow to the tier's minigame once that
/// is open, while the book rests on its spread.
/// </summary>
class AnimatedSetupLevelStand : AnimatedBookElement
{
    /// <summary>
    /// PlayerPrefs key per tier, e.g. tier 2 gives "a_location_2_locked"; 1 while locked.
    /// </summary>
    private const string PATTERN_CURRENT = "a_location_{0}_locked";

    [SerializeField]
    private int tier;

    [SerializeField]
    private GameObject miniGameArrow;

    protected override string KeyCurrent { get { return string.Format(PATTERN_CURRENT, tier); } }

    private bool IsLocked
    {
        get { return Persistence.IsLevelLocked(tier, 0); }
    }

    /// <summary>
    /// With nothing stored yet, the live state is stored, so a location open at first sight plays no
    /// effect.
    /// </summary>
    private bool PrevLockState
    {
        get
        {
            if (!PlayerPrefs.HasKey(KeyCurrent))
            {
                SaveState(IsLocked);
            }
            return PlayerPrefs.GetInt(KeyCurrent) != 0;
        }
    }

    public override bool HasNewState()
    {
        return PrevLockState && !IsLocked;
    }

    public override void OnPageStandUp()
    {
        if (HasNewState())
        {
            CreateEffect();
            InvokeStateUpdate();
        }
        SaveState(IsLocked);
    }

    public void CreateEffect()
    {
        if (!effectPrefab)
        {
            Debug.LogWarning("Effect is null in AnimatedSetupLevelStand");
            return;
        }
        gameObject.InstantiateAsChild(effectPrefab, false, false, false);
    }

    public void SetEnabledMiniGameArrow(bool enabled)
    {
        if (miniGameArrow != null)
        {
            miniGameArrow.SetActive(enabled && !Persistence.IsMiniGameLocked(tier));
        }
    }

    private void SaveState(bool locked)
    {
        PlayerPrefs.SetInt(KeyCurrent, locked ? 1 : 0);
        PlayerPrefs.Save();
    }
}
