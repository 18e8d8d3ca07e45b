/*
 * Animates an idle swing of a page corner. Update runs a cosine cycle from 0 to 1 and back, then
 * pauses for a random time between swingPauseMin and swingPauseMax. Set fades power toward 1 or 0.
 * Angle scales angle by power, the swing value and a per-point percent from Percent.
 */
using System;
using UnityEngine;

[Serializable]
class PageCornerSwing {

  const float SWITCH_SPEED = 5f;

  [SerializeField]
  float angle = 40f; 
  [SerializeField]
  float speed = 10f;
  [SerializeField]
  float size = 0.3f;
  [SerializeField]
  Vector2 center = new Vector2(1f, 0f);

  [SerializeField]
  float swingPauseMin = 0.8f;
  [SerializeField]
  float swingPauseMax = 3.5f;

  float swingTimer = 0;
  float swingPause = 0;
  float time = 0;

  FloatSmooth power = new FloatSmooth(SWITCH_SPEED);

  public void Update(float dt) {
    power.Update(dt);
    if (swingPause > 0f) {
      swingPause -= dt;
      return ;
    }
    swingTimer = -Mathf.Cos(time * speed) * 0.5f + 0.5f;
    time += dt;
    // A cycle ends when time*speed passes 2π, which takes about 0.63 s at speed 10.
    if (time * speed > 2f * Mathf.PI) {
      time = 0f;
      swingPause = UnityEngine.Random.Range(swingPauseMin, swingPauseMax);
    }
  }

  public void Set(bool isOn) {
    if (isOn) {
      power.target = 1.0f;
    } else {
      power.target = 0f;
    }
  }

  public float Angle(float percent) {
    return power.value * swingTimer * angle * percent;
  }

  /// <summary>
  /// Uses Manhattan distance from center: 1 at center, 0 at size or beyond. For example, with size
  /// 0.3, point (0.9, 0.1) is 0.2 away, which gives 0.333.
  /// </summary>
  public float Percent(float x, float y) {
    var distance = Mathf.Abs(x - center.x) + Mathf.Abs(y - center.y);
    if (distance > size) {
      return 0f;
    }
    return (size - distance) / size;
  }
	
}
