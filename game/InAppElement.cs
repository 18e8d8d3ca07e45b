/*
 * A purchasable pack button holding a serialized index plus reward and cost labels. Its setters
 * log a warning when a label is unassigned.
 */
using UnityEngine;
using System;

public class InAppElement : MonoBehaviour {

  [SerializeField]
  private int inAppIndex;

  [SerializeField]
  private TextMesh rewardLabel;

  [SerializeField]
  private TextMesh costLabel;

  public Action<InAppElement> OnClick;

  public int InAppIndex {
    get { return inAppIndex; }
  }

  public void InitRewardLabel(string reward) {
    if (rewardLabel != null) {
      rewardLabel.text = reward;
    } else {
      Debug.LogWarning("(rewardLabel == null)");
    }
  }

  public void InitCost(string costStr) {
    // Unity's == reports a destroyed object as null, so a price arriving after destruction is
    // ignored.
    if (this == null) {
      return;
    }
    if (costLabel != null) {
      costLabel.text = costStr;
    } else {
      Debug.LogWarning("(costLabel == null)");
    }
  }

  void Click() {
    if (OnClick != null) {
      OnClick(this);
    }
  }

}
