/*
 * Shows a block image while the minigame for its tier is locked. InitCurrentState takes the
 * previous lock state from reconditionChecker, and InitNewState takes the persisted one. Both pass
 * through SetState, which toggles the block image and the PageElement on its PageElementChild
 * target. Standup is skipped when dontStandup is set and the level is unplayed or the tier's
 * bundle is not in memory.
 */
using UnityEngine;

class BlockedByLevelPageStand : PageStand {

  public int tier = -1;
  public int level = -1;
  public bool dontStandup = false;
  [SerializeField]
  private AnimatedMinigameStand reconditionChecker;

  public PageElement blockImage;

	
  public void InitCurrentState() {
    bool currentState = reconditionChecker.GetPrevLockState(tier);
    SetState(currentState);
  }

  public void InitNewState() {
    SetState(Persistence.IsMiniGameLocked(tier));
  }

  private void SetState(bool blocked) {
    blockImage.SetEnabledForGamePurposes(blocked);
    PageElementChild pageElementChild = blockImage.GetComponent<PageElementChild>();
    if (pageElementChild != null) {
      PageElement pageElement = pageElementChild.child.GetComponent<PageElement>();
      // A child without a PageElement stops here, after the block image itself was already
      // toggled.
      if (pageElement == null) {
        return;
      }
      pageElement.SetEnabledForGamePurposes(blocked);
    }
  }

  public override void Standup(bool standup) {
    // True when the level at tier and level was not played, or when the bundle for tier is not in
    // memory.
    bool everythingLocked = !(Persistence.IsLevelPlayed(tier, level) && BundleManager.BundleInMemory(tier));
    if (everythingLocked && dontStandup) {
      return;
    }
    base.Standup(standup);
  }

  /// <summary>
  /// The message of the stand's page button: an open minigame starts, as the victory window starts it.
  /// </summary>
  void Play() {
    if (!Persistence.IsMiniGameLocked(tier)) {
      MinigamesManager.LastMinigameLoadedIndex = tier;
      SceneManager.Instance.LoadMinigame(tier);
    }
  }
	
}
