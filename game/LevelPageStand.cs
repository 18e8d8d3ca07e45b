using UnityEngine;

/// <summary>
/// The stand of a level on its tier's spread. Its page button's message (Play) starts the level when it
/// is open; while its location waits to be unlocked by stars or bought, the location's unlock cloud
/// opens instead. A level locked otherwise does nothing.
/// </summary>
class LevelPageStand : PageStand {

  public int tier;
  public int level;

  /// <summary>
  /// A location locked by the order of play stays shut: neither stars nor a purchase open it.
  /// </summary>
  void Play() {
    if (Persistence.IsTierLockedByOrder(tier)) {
      return;
    }
    if (!Persistence.TierUnlockBought(tier)) {
      CloudLocationUnlock.Init(Persistence.TotalStars, Profile.NumberOfStarToUnlockTier(tier), tier);
    } else if (!Persistence.IsLevelLocked(tier, level)) {
      SceneManager.Instance.GotoLevel(tier, level);
    }
  }
}
