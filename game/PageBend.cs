/*
 * Computes a bend angle for a point on a page from its coordinate v, the page index and the
 * fractional current spread.
 */
using UnityEngine;
using System;

[Serializable]
class PageBend {

  public float center = 0.4f;
  public float spread = 0.6f;
  public float angleAddForFirstPage;
  public float angleAddPerPage = -20;

  /// <summary>
  /// Returns -1 for pages before the spread's floor, 1 after its ceiling, and a lerp in between.
  /// For example, spread 2.3 gives index 3 Lerp(-1, 1, 0.7) = 0.4, and index 2 gets Clamp01(-0.3) =
  /// 0, so -1.
  /// </summary>
  static float SideIndex(int index, int pagesCount, float currentPageSpread) {
    if (index < Mathf.FloorToInt(currentPageSpread)) {
      return -1;
    } else if (index > Mathf.CeilToInt(currentPageSpread)) {
      return 1;
    } else {
      return Mathf.Lerp(-1, 1, Mathf.Clamp01(index - currentPageSpread));
    }
  }

  /// <summary>
  /// Pages behind get -max(0, 2*(back fraction - 0.5)) and pages ahead get max(0, 2*(forward
  /// fraction - 0.5)). For example, with 10 pages at spread 8, the forward fraction 0.8 gives 0.6
  /// and the backward fraction 0.1 clamps to 0.
  /// </summary>
  static float SpreadFromCover(int index, int pagesCount, float currentPageSpread) {
    var spreadFromCoverForward = currentPageSpread / pagesCount;
    var spreadFromCoverBackward = (pagesCount - 1 - currentPageSpread) / pagesCount;
    var AforBackwardPage = -Mathf.Max(0, 2 * (spreadFromCoverBackward - 0.5f));
    var AforForwardPage = Mathf.Max(0, 2 * (spreadFromCoverForward - 0.5f));
    if (index < Mathf.FloorToInt(currentPageSpread)) {
      return AforBackwardPage;
    } else if (index > Mathf.CeilToInt(currentPageSpread)) {
      return AforForwardPage;
    } else {
      return Mathf.Lerp(AforBackwardPage, AforForwardPage, Mathf.Clamp01(index - currentPageSpread));
    }
  }
	
  public float GetAngle(float v, int index, int pagesCount, float currentPageSpread) {
    // Equals 1 at v == center and falls linearly to 0 once v is spread away; with the defaults, v
    // 0.7 gives 1 - 0.3/0.6 = 0.5.
    var a0 = Mathf.Clamp01(1 - Mathf.Abs(v - center) / spread);
    var a1 = MathUtils.Ease2(a0);
    var a2 = SpreadFromCover(index, pagesCount, currentPageSpread);
    var side = SideIndex(index, pagesCount, currentPageSpread);
    return a1 * (side * angleAddForFirstPage + a2 * angleAddPerPage);
  }

}
