/*
 * Gathers child InAppElements on Start and labels each with the money reward of the in-app at its
 * index. It routes clicks to InappController.Purchase, and AddMoney credits the reward for the
 * returned id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class InAppElementsController : MonoBehaviour {

  [SerializeField]
  protected List<InAppElement> elements;

  protected InAppElement CurrentElement { get; set; }

  protected void Start() {
    Initialize();
  }

  protected void Initialize() {
    // The serialized list is replaced by the elements found under this object.
    elements.Clear();
    elements.AddRange(gameObject.GetComponentsInChildren<InAppElement>());
    var actionsMap = new Dictionary<string, Action<string>>();
    foreach (var element in elements) {
      string inAppTypeStr = Profile.GetMoneyInappSortedByCost(element.InAppIndex);
      int moneyForInApp = Profile.GetMoneyForInApp(inAppTypeStr);
      element.InitRewardLabel(moneyForInApp.ToString());
      element.OnClick = ClickItem;
      // Only the first element for each in-app id gets its InitCost registered, so later elements
      // sharing that id are not passed a price here.
      if (!actionsMap.ContainsKey(inAppTypeStr)) {
        actionsMap.Add(inAppTypeStr, element.InitCost);
      }
    }
    // Hands every id's InitCost callback to InappController in a single call.
    InappController.GetFormattedPrice(actionsMap);
  }

  protected void ClickItem(InAppElement element) {
    string inAppTypeStr = Profile.GetMoneyInappSortedByCost(element.InAppIndex);
    InappController.Purchase(inAppTypeStr, AddMoney);
  }

  protected void AddMoney(string id) {
    var value = Profile.GetMoneyForInApp(AppConfig.ConvertToShortInApp(id));
    // Ids whose reward is zero or negative add nothing.
    if (value > 0) {
      Persistence.AddMoney(value);
    }
  }

}
