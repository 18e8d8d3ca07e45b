/*
 * Runs a shop entry that shows an ability's price and amount in one of three visual states.
 * Initialize fills both labels from a CostPerAmount, then enters Locked or Default. GoToState
 * toggles the lock icon, the value label and the price and buy-label movers. When it hides the buy
 * label, it subscribes CompleteHideBuyLabel to the mover's Finished event, and that handler
 * unsubscribes itself before deactivating the label.
 */
using System;
using System.Globalization;
using UnityEngine;

class AbilityElement : ShopElement {
	
  [SerializeField]
  protected TextMesh itemValueLabel;

  public Action<AbilityElement> OnClick;

  public enum EAbilityElementState {
    Pressed,
    Default,
    Locked
  }

  public EAbilityElementState State {get; protected set;}
  public CostPerAmount CostInfo {get; protected set;}

  public void Initialize(CostPerAmount costInfo, bool isLocked) {
    CostInfo = costInfo;
    priceLabel.text = addText + CostInfo.Cost.ToString(CultureInfo.InvariantCulture);
    itemValueLabel.text = "+" + CostInfo.amount.ToString();
    GoToState(isLocked ? EAbilityElementState.Locked : EAbilityElementState.Default);
  }

  public void GoToState(EAbilityElementState state) {
    switch (state) {
    case EAbilityElementState.Pressed:
      SetEnabled(itemValueLabel.gameObject, true);
      SetEnabled(buyLabel, true);
      priceMover.Show(true, false);
      // Pressed drops the hide handler, so a hide animation still running cannot deactivate the
      // buy label that is being shown.
      buyLabelMover.Finished -= CompleteHideBuyLabel;
      buyLabelMover.Show(true, false);
      SetEnabled(lockIcon, false);
      break;
    case EAbilityElementState.Default:
      SetEnabled(itemValueLabel.gameObject, true);
      SetEnabled(lockIcon, false);
      priceMover.Show(false, false);
      // Removing before adding keeps at most one subscription when Default or Locked is entered
      // repeatedly.
      buyLabelMover.Finished -= CompleteHideBuyLabel;
      buyLabelMover.Finished += CompleteHideBuyLabel;
      buyLabelMover.Show(false, false);
      break;
    case EAbilityElementState.Locked:
      SetEnabled(lockIcon, true);
      SetEnabled(itemValueLabel.gameObject, false);
      priceMover.Show(false, false);
      buyLabelMover.Finished -= CompleteHideBuyLabel;
      buyLabelMover.Finished += CompleteHideBuyLabel;
      buyLabelMover.Show(false, false);
      break;
    // An unknown value returns here, so State keeps its previous value.
    default:
      return;
    }
    State = state;
  }

  void CompleteHideBuyLabel() {
    buyLabelMover.Finished -= CompleteHideBuyLabel;
    buyLabel.SetActive(false);
  }

  void Click() {
    if (OnClick != null) {
      OnClick(this);
    }
  }

}
