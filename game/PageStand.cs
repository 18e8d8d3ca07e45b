using UnityEngine;

/// <summary>
/// Makes a page element pop up. The element lies flat where its page puts it (SetPos) and stands up by
/// turning about its bottom edge when its page opens, after the pause its height on the page gives
/// (SetPause), and lies down again when the page turns away. Once it stands, the animated elements on
/// it are told (OnPageStandUp).
/// </summary>
class PageStand : MonoBehaviour {

  /// <summary>
  /// The turn from lying to standing, in the element's own axes: about x, lifting its top edge off
  /// the page.
  /// </summary>
  [SerializeField]
  Vector3 standupEuler = new Vector3(-90f, 0f, 0f);

  [SerializeField]
  float standupTime = 0.3f;

  bool standing;
  float percent;
  float pause;
  float pauseLeft;

  bool positioned;
  Vector3 position;
  Quaternion rotation = Quaternion.identity;

  public virtual void Standup(bool standup) {
    if (standing == standup) {
      return;
    }
    standing = standup;
    pauseLeft = standup ? pause : 0f;
  }

  public void LaydownInstant() {
    standing = false;
    pauseLeft = 0f;
    percent = 0f;
    Apply();
  }

  public void SetPause(float pause) {
    this.pause = pause;
  }

  /// <summary>
  /// The place and turn of the element lying on its page; standing is turned on top of them.
  /// </summary>
  public void SetPos(Vector3 pos, Quaternion rot) {
    position = pos;
    rotation = rot;
    positioned = true;
    Apply();
  }

  public Quaternion CurrentRotation() {
    return Quaternion.Slerp(Quaternion.identity, Quaternion.Euler(standupEuler), MathUtils.Ease2(percent));
  }

  void Update() {
    if (standing && pauseLeft > 0f) {
      pauseLeft -= Time.deltaTime;
      return;
    }
    float target = standing ? 1f : 0f;
    if (percent == target) {
      return;
    }
    percent = standupTime > 0f ? Mathf.MoveTowards(percent, target, Time.deltaTime / standupTime) : target;
    Apply();
    if (standing && percent == 1f) {
      foreach (AnimatedBookElement element in GetComponents<AnimatedBookElement>()) {
        element.OnPageStandUp();
      }
    }
  }

  void Apply() {
    if (!positioned) {
      return;
    }
    transform.localPosition = position;
    transform.localRotation = rotation * CurrentRotation();
  }
}
