/*
 * Keeps a child transform attached under a page element. Each frame it places the child at a local
 * offset and rotation mirrored for the page side, and scales it by the stand percent. On Awake it
 * reparents the child and raises each renderer below this object to draw at least one queue after
 * this object's material.
 */
using UnityEngine;

[RequireComponent(typeof(PageElement))]
class PageElementChild : MonoBehaviour {

  [SerializeField]
  public Transform child;

  [SerializeField]
  public Vector3 localPosition;

  [SerializeField]
  public Vector3 localScale = Vector3.one;

  [SerializeField]
  public Vector3 localEuler;

  PageElement pageElement;

  const float neverValue = float.MaxValue;

  /// <summary>
  /// Starts at float.MaxValue so the first UpdateStandPercent call always applies the scale.
  /// </summary>
  float standPercent = neverValue;

  void Awake() {
    if (child == null) {
      return;
    }
    if (child.transform.parent != transform) {
      Debug.LogWarning("Child is not child: " + child.gameObject.Hierarchy() + " of " + gameObject);
    }
    pageElement = GetComponent<PageElement>();
    // The child is reparented even after the warning.
    child.transform.parent = transform;
    UpdateRenderQueue();
  }

  void UpdateRenderQueue() {
    var idx = -1;
    var meshRenderer = GetComponent<MeshRenderer>();
    if (meshRenderer != null) {
      idx = meshRenderer.sharedMaterial.renderQueue;
    }
    // Without a MeshRenderer here, no render queue changes.
    if (idx < 0) return;
    foreach (var r in GetComponentsInChildren<MeshRenderer>()) {
      if (r == null) continue;
      if (r.gameObject == gameObject) continue;
      if (r.material == null) continue;
      // For example, own queue 3000 lifts a renderer at 2000 to 3001, while one at 3100 stays.
      r.material.renderQueue = Mathf.Max(r.material.renderQueue, idx + 1);
    }
  }

  void Start() {
    UpdatePosition();
  }

  void UpdatePosition() {
    // pageElement is set only in Awake when a child was assigned.
    if (child == null || pageElement == null) return;
    child.transform.localPosition = pageElement.AdjustPositionWithSide(localPosition);
    child.transform.localEulerAngles = pageElement.AdjustEulerWithSide(localEuler);
  }

  void Update() {
    UpdatePosition();
  }

  public void UpdateStandPercent(float percent) {
    // Changes of 0.00001 or less are ignored. The new percent is stored even when child is null.
    if (Mathf.Abs(percent - standPercent) > 0.00001f) {
      standPercent = percent;
      if (child == null) return;
      child.transform.localScale = localScale * standPercent;
    }
  }

  internal void SetEnabledForGamePurposes(bool e) {
    if (child.gameObject.activeSelf != e) {
      child.gameObject.SetActive(e);
    }
  }

}
