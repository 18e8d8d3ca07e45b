/*
 * Turns a page element into a tap target. On Start it adds or reuses a trigger BoxCollider sized
 * to the page element, and a ButtonMessage that sends message to target and starts disabled.
 * Enable toggles presses afterwards and does nothing before Start has created the button.
 */
using UnityEngine;

[RequireComponent(typeof(PageElement))]
class PageButton : MonoBehaviour {

  [SerializeField]
  private string message = "Send";

  [SerializeField]
  private GameObject target;

  /// <summary>
  /// PageElement keeps global buttons enabled whether its stand rises or lies down instantly.
  /// </summary>
  [SerializeField]
  public bool global;

  PageElement pageElement;
  ButtonMessage button;

  void Awake() {
    pageElement = GetComponent<PageElement>();
  }

  void Start() {
    button = CreateButton();
  }

  public void Enable(bool enabled) {
    if (button != null) {
      button.PressEnabled = enabled;
    }
  }

  [ContextMenu("Update Button")]
  public ButtonMessage CreateButton() {
    var collider = gameObject.GetOrAddComponent<BoxCollider>();
    collider.isTrigger = true;
    collider.size = new Vector3(pageElement.PageSize.x, 0.1f, pageElement.PageSize.y);
    // Centres the collider half the element's depth along z, mirrored for left pages.
    collider.center = pageElement.AdjustPositionWithSide(new
      Vector3(0, 0, pageElement.PageSize.y * 0.5f)
    );
    var result = gameObject.GetOrAddComponent<ButtonMessage>();
    result.scaleWhenClicked = 1;
    result.useUICamera = false;
    result.PressEnabled = false;
    result.overrideReceiver = target;
    result.messageWhenTapped = message;
    return result;
  }
	
}
