/*
 * Holds the book's spread position as a float current moving toward target, plus an
 * additionalPages offset, which IsFinished and StandPercent compare against a precision.
 */
using UnityEngine;
using System;

[Serializable]
class CurrentPageSpread {

  public float current;
  public float target;
  public float additionalPages;

  public CurrentPageSpread() {}

  public CurrentPageSpread(int index) {
    current = target = index;
  }

  public override string ToString() {
    return string.Format ("current = {0} target = {1} additionalPages = {2}", current, target, additionalPages);
  }

  internal bool IsFinished(float precision) {
    var a =  Mathf.Abs(current - target) <= precision;
    var b =  Mathf.Abs(additionalPages) <= precision;
    return a && b;
  }
  
  /// <summary>
  /// Gives 1 when current sits on pageIndex and additionalPages is 0, falling linearly to 0 as
  /// either gets precision away. For example, with precision 0.5, current 2.25 and page 2, the
  /// result is 1 - 0.5 = 0.5. With precision 0, every page gets 1.
  /// </summary>
  internal float StandPercent(int pageIndex, float precision) {
    var standPrecision = 0f;
    if (precision != 0f) {
      standPrecision = 1f / precision;
    }
    var standA = Mathf.Abs(current - pageIndex) * standPrecision;
    var standB = Mathf.Abs(additionalPages) * standPrecision;
    var calmC = 0f;
    return (1f - Mathf.Clamp01(standA)) * (1f - Mathf.Clamp01(standB)) * (1f - Mathf.Clamp01(calmC));
  }

  internal float FlipDirection() {
    return Mathf.Sign(current - target);
  }
	
}
