/*
 * Places an object on a book page using page coordinates, nested under the nearest parent
 * PageElement and mirrored in x on left pages. Init gathers its optional PageElementMesh,
 * PageStand, PageElementChild and PageButton components once, and the element delegates standup,
 * laydown, placement, render ordering and enable state to them. SetCoords places top-level
 * elements directly and converts nested ones into the parent's stand frame.
 */
using UnityEngine;

class PageElement : MonoBehaviour {

  [SerializeField]
  private Vector3 pagePosition;

  [SerializeField]
  private Vector3 pageSize;

  [SerializeField]
  private float heightOverPage = 0.01f;

  PageElement parentElement;

  [HideInInspector]
  public PageElementMesh pageMesh;
  PageStand pageStand;
  PageElementChild[] pageChildren;
  PageButton pageButton;

  [HideInInspector]
  public bool onLeftPage;

  bool isInit;

  /// <summary>
  /// +1 on left pages and -1 otherwise; flips a nested element's x offset.
  /// </summary>
  float xSideSign {get {return  onLeftPage? 1: -1;}}

  public bool HasParent { get { return parentElement != null; } }

  /// <summary>
  /// Accumulates up the parent chain, with z taken from the parent. For example, a right-page child
  /// with offset (0.5, 0.3) under a parent at (1, 2, 0) lands at (0.5, 2.3, 0).
  /// </summary>
  public Vector3 PagePosition {
    get {
      if (parentElement != null) {
        return parentElement.PagePosition + new Vector3(xSideSign * pagePosition.x, pagePosition.y, 0);
      } else {
        return pagePosition;
      }
    }
  }

  public Vector3 PageSize {
    get {
      return pageSize;
    }
  }

  public Vector3 PagePivot(Vector2 bookSize) {
    return PagePosition;
  }

  /// <summary>
  /// Offsets add up, so nested elements sit above their parents.
  /// </summary>
  public float HeightOverPage {
    get {
      if (parentElement != null) {
        return parentElement.HeightOverPage + heightOverPage;
      } else {
        return heightOverPage;
      }
    }
  }

  void Awake() {
    Init();
  }

  /// <summary>
  /// The isInit guard lets SetVisibleForRendering and SetEnabledForGamePurposes run it before Awake
  /// has.
  /// </summary>
  void Init() {
    if (isInit) return;
    isInit = true;
    pageMesh = GetComponent<PageElementMesh>();
    pageStand = GetComponent<PageStand>();
    pageChildren = GetComponents<PageElementChild>();
    pageButton = GetComponent<PageButton>();
    if (transform.parent != null) {
      // The lookup starts at the parent's GameObject rather than this one.
      parentElement = transform.parent.gameObject.GetComponentInParents<PageElement>();
    }
  }

  public void Standup(bool standup) {
    if (pageStand != null) {
      pageStand.Standup(standup);
    }
    if (pageButton != null) {
      // Global buttons stay pressable even when the stand lies down; other buttons follow standup.
      if (pageButton.global) {
        pageButton.Enable(true);
      } else {
        pageButton.Enable(standup);
      }
    }
  }

  public void LaydownInstant() {
    if (pageStand != null) {
      pageStand.LaydownInstant();
    }
    // Instant laydown disables only non-global buttons.
    if (pageButton != null && !pageButton.global) {
      pageButton.Enable(false);
    }
  }

  public void SetCoords(Vector3 bookPos, Vector3 pos, Quaternion rot, Vector2 bookSize) {
    if (parentElement == null) {
      SetPositionAndRotation(bookPos, pos, rot);
    } else {
      // Converts the world position bookPos+pos into the parent's unrotated frame, then applies
      // the parent's stand rotation, which is identity when the parent has no stand.
      var relativePos = bookPos + pos - parentElement.transform.position;
      var invRot = Quaternion.Inverse(parentElement.transform.rotation);
      var standRotation = parentElement.StandRotation();
      SetPositionAndRotation(bookPos, standRotation * (invRot) * relativePos, standRotation * invRot * rot);
    }
  }

  void SetPositionAndRotation(Vector3 bookPos, Vector3 pos, Quaternion rot) {
    // With a stand, the pose goes to the stand; otherwise it is set as the local transform.
    if (pageStand != null) {
      pageStand.SetPos(pos, rot);
    } else {
      transform.localRotation = rot;
      transform.localPosition = pos;
    }
  }

  Quaternion StandRotation() {
    if (pageStand != null) {
      return pageStand.CurrentRotation();
    } else {
      return Quaternion.identity;
    }
  }

  public void UpdateStandPercent(float percent) {
    if (pageChildren != null) {
      foreach (var pageChild in pageChildren) {
        pageChild.UpdateStandPercent(percent);
      }
    }
  }

  internal void UpdatePageElement(PageSpreadSetup first, Material defaultMaterial, float newStandPercent = 0f) {
    UpdateStandPercent(newStandPercent);
    if (pageMesh != null) {
      // Uses the element's own pagePosition.y rather than the accumulated PagePosition. Nested
      // elements get one more so they draw after their parent.
      int indexInPage = first.RenderQueueOffset(pagePosition.y);
      if (parentElement != null) ++indexInPage;
      pageMesh.CreateRenderer(defaultMaterial, pageMesh.texture, indexInPage);
    }
    if (pageStand != null) {
      pageStand.SetPause(first.StandupDelay(pagePosition.y));
    }
  }

  public Vector3 AdjustPositionWithSide(Vector3 position) {
    // Left pages negate y and z and keep x.
    return onLeftPage ? new Vector3(position.x, -position.y, -position.z) : position;
  }

  public Vector3 AdjustEulerWithSide(Vector3 euler) {
    // Right pages add 180 degrees around x; left pages keep the angles.
    return onLeftPage ? euler : new Vector3(180 + euler.x, euler.y, euler.z);
  }

  public void SetVisibleForRendering(bool active) {
    Init();
    if (transform.gameObject.activeSelf != active) {
      transform.gameObject.SetActive(active);
    }
  }

  internal void SetEnabledForGamePurposes(bool e) {
    Init();
    if (pageMesh != null) pageMesh.enabled = e;
    // Init has filled pageChildren, though it may be empty.
    foreach (var pageChild in pageChildren) {
      pageChild.SetEnabledForGamePurposes(e);
    }
  }

}
