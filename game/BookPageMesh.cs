using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One leaf of the book: a curved mesh with two sides (submesh and material 0 is the right half of the
/// spread before the leaf, 1 the left half of the spread after it), bent around the spine from the
/// book's flip state as BookSetup describes it, and the pop-up elements standing on its two sides.
/// The book gives each leaf its place (index) counted from 1: the leaf between spreads i and i + 1
/// lies right while the book is at spread i and left from spread i + 1.
/// </summary>
[RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
class BookPageMesh : MonoBehaviour {

  const int SIDES = 2;

  bool[] mirrors = new bool[SIDES];
  /// <summary>
  /// A side showing a picture of its whole spread (rendered, or the level's last frame) maps half of
  /// it whatever its own picture does.
  /// </summary>
  bool[] spreadTexture = new bool[SIDES];
  Vector2[][] gameUvs = new Vector2[SIDES][];

  readonly List<PageElement> elements = new List<PageElement>();
  bool?[] standing = new bool?[SIDES];

  Mesh mesh;
  int columns;
  int rows;
  Vector3[] vertices;
  Vector3[] normals;
  Vector2[] uvs;

  float shapeCurrent = float.NaN;
  float shapeAdditionalPages;
  float shapeDirection;

  bool movedForRender;
  Vector3 positionBeforeRender;

  internal void Init(BookSetup setup, int pageIndex, CurrentPageSpread pageSpread, bool[] mirrors) {
    this.mirrors = mirrors;
    columns = setup.pointsCountHoriz;
    rows = setup.pointsCountVert;

    int count = columns * rows * SIDES;
    vertices = new Vector3[count];
    normals = new Vector3[count];
    uvs = new Vector2[count];

    mesh = new Mesh();
    mesh.name = name;
    mesh.vertices = vertices;
    mesh.subMeshCount = SIDES;
    for (int side = 0; side < SIDES; side++) {
      mesh.SetTriangles(SideTriangles(side), side);
      ApplyUvs(setup, side);
    }
    GetComponent<MeshFilter>().sharedMesh = mesh;

    SetPagePosition(setup, pageIndex + 1, pageSpread, true, true);
  }

  int Vertex(int side, int x, int y) {
    return (side * rows + y) * columns + x;
  }

  /// <summary>
  /// Side 1 faces along the page normal, side 0 against it (BookSetup.vertex lays side 1 on the
  /// depth side), so a leaf lying right (its normal down) shows side 0 to the reader above.
  /// </summary>
  int[] SideTriangles(int side) {
    var triangles = new List<int>();
    for (int y = 0; y < rows - 1; y++) {
      for (int x = 0; x < columns - 1; x++) {
        int a = Vertex(side, x, y), b = Vertex(side, x + 1, y);
        int c = Vertex(side, x, y + 1), d = Vertex(side, x + 1, y + 1);
        if (side == 1) {
          triangles.AddRange(new[] { a, b, c, b, d, c });
        } else {
          triangles.AddRange(new[] { a, c, b, b, c, d });
        }
      }
    }
    return triangles.ToArray();
  }

  /// <summary>
  /// The element is placed and stood up or laid down with its side at the next positioning.
  /// </summary>
  internal void AddElement(PageElement element) {
    elements.Add(element);
    standing[SideOf(element)] = null;
    shapeCurrent = float.NaN;
  }

  static int SideOf(PageElement element) {
    return element.onLeftPage ? 1 : 0;
  }

  /// <summary>
  /// Bends the leaf for the book's state and places its elements; the shape is kept while the book
  /// stands still unless forced (a swinging corner, a page about to be rendered). Elements stand while
  /// their side is the open page and lie down otherwise or when the leaf is not visible.
  /// </summary>
  internal void SetPagePosition(BookSetup setup, int index, CurrentPageSpread pageSpread, bool force, bool visible) {
    float direction = pageSpread.FlipDirection();
    if (force || pageSpread.current != shapeCurrent || pageSpread.additionalPages != shapeAdditionalPages
      || direction != shapeDirection) {
      shapeCurrent = pageSpread.current;
      shapeAdditionalPages = pageSpread.additionalPages;
      shapeDirection = direction;

      var cache = setup.CalculateCacheValues(index, pageSpread);
      var root = setup.BackbonePosition(index, pageSpread.current);
      bool isLeft = setup.IsLeftPage(index, pageSpread.current);
      bool isRight = setup.IsRightPage(index, pageSpread.current);
      BuildShape(setup, cache, root, isLeft, isRight);
      PlaceElements(setup, cache, root, -1);
    }

    float precision = setup.flipPercentForCornerBendSwitch;
    SetStanding(0, visible && !setup.DropStandsOnRightPage(index, pageSpread.current));
    SetStanding(1, visible && !setup.DropStandsOnLeftPage(index, pageSpread.current));
    foreach (var element in elements) {
      // Side 0 belongs to the spread before the leaf, side 1 to the one after it.
      int spread = SideOf(element) == 0 ? index - 1 : index;
      element.UpdateStandPercent(pageSpread.StandPercent(spread, precision));
    }
  }

  void SetStanding(int side, bool standup) {
    if (standing[side] == standup) {
      return;
    }
    standing[side] = standup;
    foreach (var element in elements) {
      if (SideOf(element) == side) {
        element.Standup(standup);
      }
    }
  }

  /// <summary>
  /// Walks each row out from the spine column by column; a swinging corner turns the columns near the
  /// outer bottom corner a little further.
  /// </summary>
  void BuildShape(BookSetup setup, BookPageMeshCachedValues cache, Vector3 root, bool isLeftCorner, bool isRightCorner) {
    var basisPage = setup.basisHorizontal * setup.pageWidth;
    var halfThickness = setup.pageThickness * 0.5f;
    for (int y = 0; y < rows; y++) {
      var vy = setup.RowPositionPercent(y);
      var point = root + setup.basisVertical * (vy * setup.pageHeight);
      for (int x = 0; x < columns; x++) {
        var normal = cache.normalsCached[x];
        var next = cache.nextPointOffset[x];
        var cornerAngle = setup.ColRotationCornerAngle(cache.pointProgress[x], vy, isLeftCorner, isRightCorner);
        if (cornerAngle != 0f) {
          var rotation = Quaternion.AngleAxis(cache.angleAtPoint[x] + cornerAngle, setup.basisVertical);
          normal = rotation * setup.basisPageDepth;
          next = rotation * basisPage * setup.ColOffset(x);
        }
        vertices[Vertex(0, x, y)] = point - normal * halfThickness;
        vertices[Vertex(1, x, y)] = point + normal * halfThickness;
        normals[Vertex(0, x, y)] = -normal;
        normals[Vertex(1, x, y)] = normal;
        point += next;
      }
    }
    mesh.vertices = vertices;
    mesh.normals = normals;
    mesh.RecalculateBounds();
  }

  /// <summary>
  /// An element's page position is x from the spine out and y from the bottom edge up. It lies on
  /// its side of the leaf, its axes x across, y against the page normal, z up the page on side 0
  /// (down on side 1, the left page's elements being turned over), raised by its height over the page.
  /// Only the given side, or both for -1.
  /// </summary>
  void PlaceElements(BookSetup setup, BookPageMeshCachedValues cache, Vector3 root, int onlySide) {
    if (elements.Count == 0) {
      return;
    }
    var bookPos = transform.position;
    foreach (var element in elements) {
      int side = SideOf(element);
      if (onlySide >= 0 && side != onlySide) {
        continue;
      }
      var pagePosition = element.PagePosition;
      var across = Mathf.Clamp01(pagePosition.x / setup.pageWidth);
      var point = root;
      int column = 0;
      while (column < columns - 2 && cache.pointProgress[column + 1] <= across) {
        point += cache.nextPointOffset[column];
        column++;
      }
      var segment = cache.pointProgress[column + 1] - cache.pointProgress[column];
      if (segment > 0f) {
        point += cache.nextPointOffset[column] * Mathf.Clamp01((across - cache.pointProgress[column]) / segment);
      }
      var normal = cache.normalsCached[column];
      var outward = side == 0 ? -normal : normal;
      var position = point + setup.basisVertical * pagePosition.y
        + outward * (setup.pageThickness * 0.5f + element.HeightOverPage);
      var rotation = Quaternion.LookRotation(side == 0 ? setup.basisVertical : -setup.basisVertical, -normal);
      element.SetCoords(bookPos, position, rotation, setup.pageSize);
    }
  }

  /// <summary>
  /// Shows or hides the leaf with its elements (nested ones go with the element they are in).
  /// </summary>
  internal void SetActive(bool active) {
    if (gameObject.activeSelf != active) {
      gameObject.SetActive(active);
    }
    foreach (var element in elements) {
      if (!element.HasParent) {
        element.SetVisibleForRendering(active);
      }
    }
  }

  /// <summary>
  /// Lays the leaf flat as the left or right page of its spread for a render of that spread, its
  /// elements flat on it; moved to center (the renderer's place from the book) when transformPages.
  /// The next positioning bends it again.
  /// </summary>
  internal void SetPagePositionForRender(BookSetup setup, Vector3 center, bool isLeftPage, bool transformPages) {
    if (transformPages && !movedForRender) {
      movedForRender = true;
      positionBeforeRender = transform.localPosition;
      transform.localPosition = center;
    }
    var cache = setup.CalculateFlatPageValues(isLeftPage);
    BuildShape(setup, cache, Vector3.zero, false, false);
    PlaceElements(setup, cache, Vector3.zero, isLeftPage ? 1 : 0);
    shapeCurrent = float.NaN;
  }

  internal void RestorePositionAfterRender() {
    if (movedForRender) {
      movedForRender = false;
      transform.localPosition = positionBeforeRender;
    }
    shapeCurrent = float.NaN;
  }

  /// <summary>
  /// Puts a picture on one side. A whole-spread picture (spreadTexture) shows its half on each side;
  /// the spread's own picture is mapped as the spread asks (halves, or mirrored). A side showing the
  /// game keeps its game mapping.
  /// </summary>
  internal void SetTexture(BookSetup setup, Texture texture, bool spreadTexture, int meshPart) {
    var materials = GetComponent<Renderer>().sharedMaterials;
    if (meshPart < materials.Length && materials[meshPart] != null) {
      materials[meshPart].mainTexture = texture;
    }
    this.spreadTexture[meshPart] = spreadTexture;
    ApplyUvs(setup, meshPart);
  }

  /// <summary>
  /// The game spread shows the level's last frame, a flat picture of the open spread: each vertex
  /// takes the place it has seen from straight above with the book resting on the side's spread (the
  /// spine in the middle of the picture, the pages' outer edges at its borders).
  /// </summary>
  internal void SetGameUvsForSide(int pageIndex, int side, CurrentPageSpread pageSpread, BookSetup setup) {
    var cache = setup.CalculateCacheValues(pageIndex, pageSpread);
    var root = setup.BackbonePosition(pageIndex, pageSpread.current);
    var toRight = -setup.basisHorizontal;
    var spreadWidth = 2f * setup.pageWidth * setup.basisHorizontal.sqrMagnitude;
    var height = setup.pageHeight * setup.basisVertical.sqrMagnitude;

    var result = new Vector2[columns * rows];
    for (int y = 0; y < rows; y++) {
      var point = root + setup.basisVertical * (setup.RowPositionPercent(y) * setup.pageHeight);
      for (int x = 0; x < columns; x++) {
        var fromSpine = point - root;
        result[y * columns + x] = new Vector2(0.5f + Vector3.Dot(fromSpine, toRight) / spreadWidth,
          Vector3.Dot(fromSpine, setup.basisVertical) / height);
        point += cache.nextPointOffset[x];
      }
    }
    gameUvs[side] = result;
    ApplyUvs(setup, side);
  }

  void ApplyUvs(BookSetup setup, int side) {
    bool mirror = mirrors[side] && !spreadTexture[side];
    for (int y = 0; y < rows; y++) {
      for (int x = 0; x < columns; x++) {
        uvs[Vertex(side, x, y)] = gameUvs[side] != null
          ? gameUvs[side][y * columns + x]
          : setup.uv(x, y, side, mirror);
      }
    }
    mesh.uv = uvs;
  }
}
