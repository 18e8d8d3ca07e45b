/*
 * Holds the tunable geometry of a page-flipping book and turns a fractional page spread into
 * per-page shapes. Each page is a grid of pointsCountHoriz by pointsCountVert points. vertex and
 * uv place each point. CalculateCacheValues walks the columns and asks ColRotationAngle for a
 * rotation about basisVertical that blends a backbone angle, a flip angle from
 * FlipProgressForPage, any PageBend angles and a flip bend. Covers and the spine get their own
 * quaternions from the same spread value, while AdditionalPages and the edge methods decide how
 * many pages turn together and which are drawn; no method writes a field.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
class BookSetup {

  /// <summary>
  /// These four have no initializers, so they are zero unless set in the inspector; beforeRotation
  /// is the page angle at flip progress 0 and pairs with afterRotation.
  /// </summary>
  [SerializeField] float beforeRotation;
  [SerializeField] float backboneAfterRotation;
  [SerializeField] float coverBeforeRotation;
  [SerializeField] float coverBackboneBeforeRotation;

  [SerializeField] public int pagesCount = 30;
  [HideInInspector] public int pageForGame = 15;

  /// <summary>
  /// Column and row counts of each page's point grid; columns are spaced unevenly by
  /// ColPositionPercent, rows evenly by RowPositionPercent.
  /// </summary>
  [SerializeField] public int pointsCountHoriz = 15;
  [SerializeField] public int pointsCountVert = 6;

  /// <summary>
  /// Rows advance along basisVertical and columns along basisHorizontal, and every rotation in this
  /// class turns about basisVertical.
  /// </summary>
  [SerializeField] public Vector3 basisVertical = new Vector3(0, 0, 1);
  [SerializeField] public Vector3 basisHorizontal = new Vector3(-1, 0, 0);

  [SerializeField] public float pageWidth = 5;
  [SerializeField] public float pageHeight = 6;
  [SerializeField] public float pageThickness = 0.01f;

  /// <summary>
  /// Multiplied by pagesCount to give the half-depth over which BackbonePosition fans pages; with
  /// defaults 0.01 * 30 = 0.3.
  /// </summary>
  [SerializeField] float backbonePagesDistance = 0.01f;
  /// <summary>
  /// Spreads within this many pages of either cover get a weaker backbone fan (see
  /// BackboneOpennessBendPercent); backboneFlexSpread scales the fan.
  /// </summary>
  [SerializeField] float backbonePagesToFlexFully = 2f;
  [SerializeField] float backboneFlexSpread = -0.3f;

  /// <summary>
  /// ColRotationAngle multiplies a column's width percent by pageFlexibility plus
  /// pageFlexPerPageModifier times IndexFromCover, so larger values reach the flip angle sooner
  /// along the page.
  /// </summary>
  [SerializeField] float pageFlexibility = 7.5f;
  /// <summary>
  /// Fraction of the way from the backbone angle toward the flip angle that the root column takes
  /// (StartRotation).
  /// </summary>
  [SerializeField, Range(0,1)] float pageFlexibilityAtBackbonePercent = 0.6f;
  [SerializeField] float pageFlexPerPageModifier = -0.7f;

  [SerializeField] public Vector3 basisPageDepth = new Vector3(0,1,0);

  [SerializeField] float afterRotation = -180;
  [SerializeField] float backboneBeforeRotation = -180;
  /// <summary>
  /// Dead zone around whole spreads used by IsFlipping, IsLeftPage, IsRightPage and the edge
  /// counts.
  /// </summary>
  [SerializeField] public float flipPercentForCornerBendSwitch = 0.1f;
  [SerializeField] float standsDropPercent = 0.6f;
  [SerializeField] float flipPercentForClosingBookCover = 0.1f;

  [SerializeField] public float additionalPagesAppearSpeed = 0.8f;
  /// <summary>
  /// Gap between current and wanted spread below which no extra pages flip; above it
  /// AdditionalPages adds one per spread up to additionalPagesMaxCount.
  /// </summary>
  [SerializeField] float additionalPagesAppearMinDelta = 3;
  [SerializeField] public float additionalPagesMaxCount = 8;

  /// <summary>
  /// With these, the first 55% of columns cover only 0.55 - 0.35 = 20% of the page width (see
  /// ColPositionPercent).
  /// </summary>
  [SerializeField] float densityNearTheRootIncreaseSpread = 0.55f;
  [SerializeField] float densityNearTheRootIncreasePower = 0.35f;

  [SerializeField] float coverBendAngleOnFirstPage = -8;
  /// <summary>
  /// Kept below 1 so CoverBefore and CoverAfter never divide by zero.
  /// </summary>
  [SerializeField, Range(0f, 0.99f)] float coverBendAngleSpread = 0.3f;

  [SerializeField] float middleBackboneBulge = 0.1f;
  [SerializeField] float coverAfterRotation = 180;
  [SerializeField] float coverBackboneAfterRotation = +180;

  /// <summary>
  /// Read by FlipBendModifier: the bend peaks at column percent center, fades to zero spread away,
  /// reaches angle degrees, and grows with flip progress times power minus startOffset.
  /// </summary>
  [System.Serializable] class BendWhenFlipping {
    public float center = 1f; 
    public float spread = 0.8f;
    public float angle = 120;
    public float startOffset = 0.1f;
    public float power = 1.97f;
  }

  [SerializeField] public float flipProgressDelta = 0.01f;
  [SerializeField] BendWhenFlipping flipBend = new BendWhenFlipping();

  /// <summary>
  /// Summed into every column's angle by FlexModifier; an empty list adds nothing.
  /// </summary>
  [SerializeField] List<PageBend> pageBends = new List<PageBend>();

  [SerializeField] public PageCornerSwing leftCorner = new PageCornerSwing();
  [SerializeField] public PageCornerSwing rightCorner = new PageCornerSwing();


  public float betweenPointsHoriz {
    get { return pageWidth / pointsCountHoriz; }
  } 

  public float betweenPointsVert {
    get { return pageHeight / pointsCountVert; }
  }

  public Vector2 pageSize {
    get { return new Vector2(pageWidth, pageHeight); }
  }

  /// <summary>
  /// Spread -1 is the closed book showing the front cover, and pagesCount + 1 is the closed book
  /// showing the back cover.
  /// </summary>
  public int minPageSpread {
    get { return -1; }
  }

  public int maxPageSpread {
    get { return pagesCount + 1; }
  }

  /// <summary>
  /// Unrotated position of grid point (x, y); side moves it pageThickness per unit along
  /// basisPageDepth. With defaults, x=3, y=2, side 0 gives (-1,0,0)*3*(5/15) + (0,0,1)*2*(6/6) =
  /// (-1, 0, 2).
  /// </summary>
  public Vector3 vertex(int x, int y, int side) {
    return basisHorizontal * x * betweenPointsHoriz 
      + basisVertical * y * betweenPointsVert 
      +  pageThickness * side * basisPageDepth;
  }

  /// <summary>
  /// U uses the root-dense column percent, so the texture follows the uneven mesh columns; V is
  /// even.
  /// </summary>
  public Vector2 uv(int x, int y, int side, bool mirrorPageTexture) {
    var pxX = ColPositionPercent(x);
    var pxY = RowPositionPercent(y);

    return new Vector2(uvXFromPrecent(side, pxX, mirrorPageTexture), pxY);
  }

  /// <summary>
  /// Unmirrored, one texture holds both faces: side 0 maps percent 0..1 to U 0.5..1, any other side
  /// to U 0.5..0, and both meet at U 0.5 on the root.
  /// </summary>
  public float uvXFromPrecent(int side, float px, bool mirrorPageTexture) {
    if (mirrorPageTexture) {
      return px;
    }
    if (side == 0) {
      return +0.5f + (px * 0.5f);
    }
    return -0.5f + (1 - (px * 0.5f));
  }

  /// <summary>
  /// 0 means not started and 1 done; extra pages widen the window so several pages stagger.
  /// Example: current 3 with 2 additional pages gives index 5 (5-3)/3 ≈ 0.67 and index 3 gives 0.
  /// </summary>
  internal float FlipProgressForPage(int index, CurrentPageSpread pageSpread) {
    return Mathf.Clamp01((index - pageSpread.current) / (pageSpread.additionalPages + 1f));
  }

  /// <summary>
  /// Maps index to -1..1 across the stack, scales it along basisPageDepth, then turns the offset
  /// about basisVertical by that page's backbone angle.
  /// </summary>
  internal Vector3 BackbonePosition(int index, float currentPageSpread) {
    var backbonePositionPercent = PagePositionValue(index) * 2f - 1f;
    var additionalRotation = BackboneRotation(index, currentPageSpread);
    var rotationForBackbone = Quaternion.AngleAxis(additionalRotation, basisVertical);
    var distance = backbonePagesDistance * pagesCount;

    var pos = rotationForBackbone * basisPageDepth * backbonePositionPercent * distance;
    return pos;
  }

  //where 1 means that it's fully flexed, and 0 means that it's not
  float BackboneOpennessBendPercent(int pagesCount, float currentPageSpread) {
    if (backbonePagesToFlexFully < 0.1f) {
      return 0f;
    }
    
    currentPageSpread = Mathf.Clamp(currentPageSpread, 0, pagesCount);
    float opennessBendPercent = 1f;
    if (currentPageSpread < backbonePagesToFlexFully) {
      opennessBendPercent = currentPageSpread / backbonePagesToFlexFully;
    }
    if (currentPageSpread > pagesCount - backbonePagesToFlexFully) {
      opennessBendPercent = (pagesCount - currentPageSpread) / backbonePagesToFlexFully;
    }
    return opennessBendPercent;
  }

  public float PagePositionValue(int index) {
    // 0 for the first page and 1 for index pagesCount-1; Max keeps a one-page book from dividing
    // by zero.
    return (float)index / Mathf.Max(1, pagesCount - 1);
  }

  internal float StartRotation(int index, float endRotation, float currentPageSpread) {
    var startRotation = BackboneRotation(index, currentPageSpread);
    return Mathf.Lerp(startRotation, endRotation, pageFlexibilityAtBackbonePercent);
  }

  /// <summary>
  /// Base is the spread's place in the book, then each page is offset by its -1..1 stack position
  /// times backboneFlexSpread and openness. Example with 30 pages, spread 14.5, index 0: 0.5 +
  /// (-1)(-0.3)(1) = 0.8.
  /// </summary>
  private float BackboneRotation(int index, float currentPageSpread) {
    var openness = BackboneOpennessBendPercent(pagesCount, currentPageSpread);
    float vBackbone = PagePositionValue(index) * 2f - 1f;
    var flexMixup = (currentPageSpread / (pagesCount - 1));
    var flexPercent = Mathf.Clamp01(flexMixup + vBackbone * backboneFlexSpread * openness);
    var rotation = Mathf.Lerp(backboneBeforeRotation, backboneAfterRotation, flexPercent);
    return rotation;
  }

  float EndRotation(int index, CurrentPageSpread pageSpread) {
    var pageProgress = FlipProgressForPage(index, pageSpread);
    return EndRotation(pageProgress);
  }

  /// <summary>
  /// Linear from beforeRotation at 0 to afterRotation (default -180) at 1.
  /// </summary>
  public float EndRotation(float pageProgress) {
    return Mathf.Lerp(beforeRotation, afterRotation, pageProgress);
  }

  int CurrentFlippingPage(float currentPageSpread) {
    return Mathf.FloorToInt(currentPageSpread);
  }

  /// <summary>
  /// Packs columns near the root at x = 0. With defaults and 15 columns, x=7 gives 7/14 = 0.5 &lt;
  /// 0.55, so (0.5/0.55)*0.2 ≈ 0.18; both branches give 0.2 at 0.55 and x=14 gives 1. Settings
  /// outside 0 &lt; power &lt; spread &lt; 1 fall back to even spacing.
  /// </summary>
  public float ColPositionPercent(int x) {
    var spreadIncrease = densityNearTheRootIncreaseSpread;
    var powerIncrease = densityNearTheRootIncreasePower;
    var xPercent = Mathf.Clamp01((float)x / Mathf.Max(1, pointsCountHoriz - 1));
    if (spreadIncrease <= 0 || powerIncrease <= 0
      || spreadIncrease >= 1 || powerIncrease >= 1
      || powerIncrease >= spreadIncrease) {
      return xPercent;
    }
    if (xPercent < spreadIncrease) {
      return (xPercent / spreadIncrease) * (spreadIncrease - powerIncrease);
    }
    return spreadIncrease - powerIncrease
      + ((xPercent - spreadIncrease) / (1 - spreadIncrease)) * (1 - spreadIncrease + powerIncrease);
  }

  public float RowPositionPercent(int y) {
    return (float)y / Mathf.Max(1, pointsCountVert - 1);
  }

  /// <summary>
  /// For the last column, x+1 clamps to percent 1 like x itself, so its offset is 0; out-of-range x
  /// also gives 0.
  /// </summary>
  public float ColOffset(int x) {
    if (x < 0 || x >= pointsCountHoriz) {
      return 0;
    }
    return ColPositionPercent(x + 1) - ColPositionPercent(x);
  }

  /// <summary>
  /// Mathf.Lerp clamps t, so factors above 1 make the page reach its end angle early: a page at
  /// either cover (IndexFromCover 0) uses 7.5 and arrives at vx ≈ 0.13, one next to the open spread
  /// uses 6.8, about 0.15. The bend terms are added afterwards, unclamped.
  /// </summary>
  public float ColRotationAngle(float vx, int index, float pageProgress, float flipDirection, float currentPageSpread) {
    var endRotation = EndRotation(pageProgress);
    var startRotation = StartRotation(index, endRotation, currentPageSpread);
    var curIndexFromSpread = IndexFromCover(index, currentPageSpread);
    var flexModifier = FlexModifier(vx, index, currentPageSpread);
    var flipBendModifier = flipDirection * FlipBendModifier(vx, index, pageProgress);
    var circleRotationAngle = Mathf.Lerp(startRotation, endRotation, vx * (pageFlexibility + pageFlexPerPageModifier * curIndexFromSpread))
      + flexModifier + flipBendModifier;
    return circleRotationAngle;
  }

  /// <summary>
  /// Pages left of the spread count 0..1 from the front cover and pages right of it from the back
  /// cover; the pages at the spread blend both. With 30 pages at spread 10, index 5 gives 0.5,
  /// index 20 gives 9/19 ≈ 0.47, index 10 gives 1.
  /// </summary>
  public float IndexFromCover(int index, float currentPageSpread) {
    float numerator = Mathf.Max(1, Mathf.Floor(currentPageSpread));
    float denominator = Mathf.Max(1, pagesCount - 1 - Mathf.Ceil(currentPageSpread));
    float pageFromLeft = index / numerator;
    float pageFromRight = (pagesCount - 1 - index) / denominator;
    if (index < Mathf.FloorToInt(currentPageSpread)) {
      return pageFromLeft;
    }
    if (index > Mathf.CeilToInt(currentPageSpread)) {
      return pageFromRight;
    }
    return Mathf.Lerp(pageFromLeft, pageFromRight, Mathf.Clamp01(index - currentPageSpread));
  }

  /// <summary>
  /// Zero unless a corner flag is set and its Percent for the point is nonzero; the left corner is
  /// checked first and its angle is negated.
  /// </summary>
  public float ColRotationCornerAngle(float vx, float vy, bool isLeft, bool isRight) {
    if (isLeft) {
      var percent = leftCorner.Percent(vx, vy);
      if (percent == 0) {
        return 0;
      }
      return -leftCorner.Angle(percent);
    }
    if (isRight) {
      var percent = rightCorner.Percent(vx, vy);
      if (percent == 0) {
        return 0;
      }
      return rightCorner.Angle(percent);
    }
    return 0;
  }

  /// <summary>
  /// True only when the spread is more than flipPercentForCornerBendSwitch from both neighbouring
  /// integers: with 0.1, 3.0 and 3.05 give false, 3.5 gives true.
  /// </summary>
  public bool IsFlipping(float currentPageSpread) {
    var endFlipping = flipPercentForCornerBendSwitch < Mathf.Abs(currentPageSpread - Mathf.Floor(currentPageSpread));
    var beginFlipping = flipPercentForCornerBendSwitch < Mathf.Abs(Mathf.Ceil(currentPageSpread) - currentPageSpread);
    return endFlipping && beginFlipping;
  }

  /// <summary>
  /// Switches a little early: with 0.1, spread 2.95 gives floor(3.05) = 3.
  /// </summary>
  public bool IsLeftPage(int index, float currentPageSpread) {
    return index == Mathf.FloorToInt(currentPageSpread + flipPercentForCornerBendSwitch);
  }

  /// <summary>
  /// With 0.1, spread 3.0 gives ceil(3.9) = 4, but spread 3.2 gives ceil(4.1) = 5.
  /// </summary>
  public bool IsRightPage(int index, float currentPageSpread) {
    return index == Mathf.CeilToInt(currentPageSpread + 1 - flipPercentForCornerBendSwitch);
  }

  /// <summary>
  /// Both sides are integers, so with standsDropPercent below 1 this is true for every index except
  /// the current left page.
  /// </summary>
  public bool DropStandsOnLeftPage(int index, float currentPageSpread) {
    return Mathf.Abs(index - Mathf.FloorToInt(currentPageSpread + flipPercentForCornerBendSwitch))
      > standsDropPercent;
  }

  public bool DropStandsOnRightPage(int index, float currentPageSpread) {
    return Mathf.Abs(index - Mathf.CeilToInt(currentPageSpread + 1 - flipPercentForCornerBendSwitch))
      > standsDropPercent;
  }

  /// <summary>
  /// Strength follows the distance of pageProgress from the nearest whole number, so it is 0 at 0
  /// and 1 and peaks mid-flip: 0.5 * 1.97 - 0.1 = 0.885. The point's share falls from 1 at center
  /// to 0 at spread away, eased by MathUtils.Ease2.
  /// </summary>
  float FlipBendModifier(float v, int index, float pageProgress) {
    var pageProgressInPage = pageProgress - Mathf.Floor(pageProgress);
    var pageProgressOutside = Mathf.Ceil(pageProgress) - pageProgress;
    var percentShown = Mathf.Clamp01(Mathf.Min(pageProgressInPage, pageProgressOutside)
      * flipBend.power - flipBend.startOffset);
    var rotationOfPointPercent = MathUtils.Ease2(Mathf.Clamp01(1 - Mathf.Abs(v - flipBend.center) / flipBend.spread));
    var rotationAngle = rotationOfPointPercent * flipBend.angle;

    return percentShown * rotationAngle;
  }

  float FlexModifier(float v, int index, float currentPageSpread) {
    float modifier = 0;
    foreach (var flexBend in pageBends) {
      modifier += flexBend.GetAngle(v, index, pagesCount, currentPageSpread);
    }
    return modifier;
  }

  /// <summary>
  /// Example: from 2.3 toward 5 gives 5 - 2.3 = 2.7; from 5 back toward 2.3 gives 5 - 2 = 3.
  /// </summary>
  float FlipProgress(float curSpread, float targetSpread) {
    if (curSpread < targetSpread) {
      return Mathf.Ceil(targetSpread) - curSpread;
    }
    return curSpread - Mathf.Floor(targetSpread);
  }

  /// <summary>
  /// With defaults, jumping from spread 0 to 5 gives 2 extra pages, to 20 caps at 8, and gaps of 3
  /// or less give none.
  /// </summary>
  internal float AdditionalPages(float currentPageSpread, float wantedPageSpread) {
    return Mathf.Min(Mathf.Max(0, Mathf.Abs(currentPageSpread - wantedPageSpread) - additionalPagesAppearMinDelta),
      additionalPagesMaxCount);
  }

  /// <summary>
  /// Only the back half of the book tilts the cover: 2x-1 clamps to 0 below the middle, then
  /// coverBendAngleSpread is cut off. With 30 pages, spread 29 gives the full
  /// coverBendAngleOnFirstPage and spread 14 gives none.
  /// </summary>
  float CoverBefore(float currentPageSpread) {
    var pagePosPercent = PagePositionValue(Mathf.CeilToInt(currentPageSpread));
    pagePosPercent = Mathf.Clamp01(pagePosPercent * 2 - 1);
    pagePosPercent = Mathf.Clamp((pagePosPercent - coverBendAngleSpread) / (1 - coverBendAngleSpread), 0f, 1f);
    return pagePosPercent * coverBendAngleOnFirstPage + coverBeforeRotation;
  }

  /// <summary>
  /// Mirror of CoverBefore over the front half of the book, with the tilt sign flipped.
  /// </summary>
  float CoverAfter(float currentPageSpread) {
    var pagePosPercent = 1 - PagePositionValue(Mathf.CeilToInt(currentPageSpread));
    pagePosPercent = Mathf.Clamp01(pagePosPercent * 2 - 1);
    pagePosPercent = Mathf.Clamp((pagePosPercent - coverBendAngleSpread) / (1 - coverBendAngleSpread), 0f, 1f);
    return -pagePosPercent * coverBendAngleOnFirstPage + coverAfterRotation;
  }

  /// <summary>
  /// Blends over spreads -1..0: closed (CoverBefore) at -1, fully open (CoverAfter) from 0.
  /// </summary>
  internal Quaternion FirstCoverRotation(float currentPageSpread) {
    var coverMixWithBookPercent = Mathf.Clamp01(currentPageSpread + 1);
    var endAngle = Mathf.Lerp(CoverBefore(currentPageSpread), CoverAfter(currentPageSpread), coverMixWithBookPercent);
    return Quaternion.AngleAxis(endAngle, basisVertical);
  }

  /// <summary>
  /// Same blend for the back cover over spreads pagesCount..pagesCount+1.
  /// </summary>
  internal Quaternion LastCoverRotation(float currentPageSpread) {
    var coverMixWithBookPercent = Mathf.Clamp01(currentPageSpread - pagesCount);
    var endAngle = Mathf.Lerp(CoverBefore(currentPageSpread), CoverAfter(currentPageSpread), coverMixWithBookPercent);
    return Quaternion.AngleAxis(endAngle, basisVertical);
  }

  internal Quaternion FirstBackboneRotation(float currentPageSpread) {
    var endAngle = Mathf.Lerp(coverBackboneBeforeRotation, coverBackboneAfterRotation,
    Mathf.Clamp01(currentPageSpread + 1));
    return Quaternion.AngleAxis(endAngle, basisVertical);
  }

  internal Quaternion LastBackboneRotation(float currentPageSpread) {
    var endAngle = Mathf.Lerp(coverBackboneBeforeRotation, coverBackboneAfterRotation,
      Mathf.Clamp01(currentPageSpread - pagesCount));
    return Quaternion.AngleAxis(endAngle, basisVertical);
  }

  /// <summary>
  /// Unlike the end pieces, the middle of the spine turns across the whole book, spread /
  /// (pagesCount - 1).
  /// </summary>
  internal Quaternion MiddleBackboneRotation(float currentPageSpread) {
    var endAngle = Mathf.Lerp(coverBackboneBeforeRotation, coverBackboneAfterRotation,
      Mathf.Clamp01(currentPageSpread / (pagesCount - 1)));
    return Quaternion.AngleAxis(endAngle, basisVertical);
  }

  internal Vector3 MiddleBackbonePosition(float currentPageSpread, Vector3 firstPos, Vector3 lastPos) {
    // Midpoint of the spine ends, pushed out by middleBackboneBulge along basisHorizontal turned
    // by the middle spine angle.
    return 0.5f * (firstPos + lastPos) 
      + MiddleBackboneRotation(currentPageSpread) * basisHorizontal * middleBackboneBulge;
  }

  internal bool IsCover(float pageSpread) {
    return pageSpread >= pagesCount - flipPercentForClosingBookCover 
      || pageSpread <= flipPercentForClosingBookCover;
  }

  internal float ClampPageSpreadIndexToInside(float wantedInside) {
    return Mathf.Clamp(wantedInside, 0, pagesCount);
  }

  /// <summary>
  /// With 30 pages, spread 10 and no extra pages: left edge floor(9.9) = 9, right edge 30 -
  /// floor(30 - 11.1) = 12, so pages 9 to 12 are visible; each extra page widens both sides.
  /// </summary>
  internal bool PageIsVisible(int index, CurrentPageSpread pageSpread) {
    var leftEdge = EdgePagesAtLeft(pageSpread);
    var rightEdge = pagesCount - EdgePagesAtRight(pageSpread);
    return index >= leftEdge && index <= rightEdge;
  }

  internal int EdgePagesAtLeft(CurrentPageSpread pageSpread) {
    var curPos = pageSpread.current - pageSpread.additionalPages - flipPercentForCornerBendSwitch;
    return Mathf.FloorToInt(Mathf.Clamp(curPos, 0, pagesCount));
  }

  internal int EdgePagesAtRight(CurrentPageSpread pageSpread) {
    var curPos = pageSpread.current + 1 + pageSpread.additionalPages + flipPercentForCornerBendSwitch;
    return Mathf.FloorToInt(pagesCount - Mathf.Clamp(curPos, 0, pagesCount));
  }

  /// <summary>
  /// Per column it stores the width percent, the angle, the normal turned by it, the step to the
  /// next column (page width vector turned and scaled by ColOffset), and half the thickness along
  /// the normal for the other face.
  /// </summary>
  public BookPageMeshCachedValues CalculateCacheValues(int index, CurrentPageSpread pageSpread) {
    var cacheValues = new BookPageMeshCachedValues(pointsCountHoriz);
    var basisPage = basisHorizontal * pageWidth;
    var pageProgress = FlipProgressForPage(index, pageSpread);
    for (int i = 0; i < pointsCountHoriz; i++) {
      Vector3 normal;
      float angle;
      Quaternion rotationForSide;

      var pointProgress = cacheValues.pointProgress[i] = ColPositionPercent(i);
      angle = cacheValues.angleAtPoint[i] = ColRotationAngle(pointProgress, index, 
        pageProgress, pageSpread.FlipDirection(), pageSpread.current);
      rotationForSide = Quaternion.AngleAxis(angle, basisVertical);
      normal = cacheValues.normalsCached[i] = rotationForSide * basisPageDepth;
      cacheValues.nextPointOffset[i] = rotationForSide * basisPage * ColOffset(i);
      cacheValues.otherSideOffset[i] = normal * pageThickness * 0.5f;
    }
    return cacheValues;
  }

  /// <summary>
  /// Same layout for a page lying flat: every column uses 0 degrees on the left and 180 on the
  /// right.
  /// </summary>
  internal BookPageMeshCachedValues CalculateFlatPageValues(bool isLeftPage) {
    var cacheValues = new BookPageMeshCachedValues(pointsCountHoriz);
    var basisPage = basisHorizontal * pageWidth;
    var angle = isLeftPage ? 0 : 180;
    var rotationForSide = Quaternion.AngleAxis(angle, basisVertical);
    var normal = rotationForSide * basisPageDepth;

    for (int i = 0; i < pointsCountHoriz; i++) {
      cacheValues.pointProgress[i] = ColPositionPercent(i);
      cacheValues.angleAtPoint[i] = angle;
      cacheValues.normalsCached[i] = normal;
      cacheValues.nextPointOffset[i] = rotationForSide * basisPage * ColOffset(i);
      cacheValues.otherSideOffset[i]= normal * pageThickness * 0.5f;
    }

    return cacheValues;
  }
}
