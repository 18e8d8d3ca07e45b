using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The left or right page of a spread in the scene: the page elements under it (nested ones too),
/// marked with the page they lie on.
/// </summary>
class PageSpreadSide : MonoBehaviour {

  List<PageElement> pageElements;

  public List<PageElement> elements {
    get {
      if (pageElements == null) {
        Collect();
      }
      return pageElements;
    }
  }

  void Collect() {
    var spread = gameObject.GetComponentInParents<PageSpreadSetup>();
    bool onLeftPage = spread != null && spread.left == this;
    pageElements = new List<PageElement>(GetComponentsInChildren<PageElement>(true));
    foreach (var element in pageElements) {
      element.onLeftPage = onLeftPage;
    }
  }
}
