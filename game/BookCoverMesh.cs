using UnityEngine;

/// <summary>
/// The covers and the spine of the book: each cover turns on its hinge as the book opens or closes,
/// and the three parts of the spine follow the pages fanned around it. A cover without a mesh of its
/// own gets a board a little larger than the pages.
/// </summary>
class BookCoverMesh : MonoBehaviour {

  [SerializeField]
  Transform firstCover;
  [SerializeField]
  Transform lastCover;
  [SerializeField]
  Transform firstBackbone;
  [SerializeField]
  Transform middleBackbone;
  [SerializeField]
  Transform lastBackbone;

  /// <summary>
  /// How far a cover board reaches past the pages' outer, top and bottom edges.
  /// </summary>
  [SerializeField]
  float coverMargin = 0.15f;
  [SerializeField]
  float coverThickness = 0.05f;

  bool boardsBuilt;

  /// <summary>
  /// The front cover hinges just before the first page, the back cover just after the last one.
  /// </summary>
  internal void SetPositions(BookSetup setup, CurrentPageSpread pageSpread) {
    if (!boardsBuilt) {
      boardsBuilt = true;
      BuildBoard(setup, firstCover);
      BuildBoard(setup, lastCover);
    }

    var current = pageSpread.current;
    var firstPos = setup.BackbonePosition(0, current);
    var lastPos = setup.BackbonePosition(setup.pagesCount + 1, current);

    Place(firstCover, firstPos, setup.FirstCoverRotation(current));
    Place(lastCover, lastPos, setup.LastCoverRotation(current));
    Place(firstBackbone, firstPos, setup.FirstBackboneRotation(current));
    Place(lastBackbone, lastPos, setup.LastBackboneRotation(current));
    Place(middleBackbone, setup.MiddleBackbonePosition(current, firstPos, lastPos), setup.MiddleBackboneRotation(current));
  }

  static void Place(Transform part, Vector3 position, Quaternion rotation) {
    if (part == null) {
      return;
    }
    part.localPosition = position;
    part.localRotation = rotation;
  }

  /// <summary>
  /// A box from the hinge along the page direction, centred on the page height.
  /// </summary>
  void BuildBoard(BookSetup setup, Transform cover) {
    if (cover == null) {
      return;
    }
    var meshFilter = cover.gameObject.GetOrAddComponent<MeshFilter>();
    if (meshFilter.sharedMesh != null) {
      return;
    }
    cover.gameObject.GetOrAddComponent<MeshRenderer>();

    var across = setup.basisHorizontal * (setup.pageWidth + coverMargin);
    var bottom = -setup.basisVertical * coverMargin;
    var up = setup.basisVertical * (setup.pageHeight + 2f * coverMargin);
    var depth = setup.basisPageDepth * coverThickness;
    var corners = new Vector3[8];
    for (int i = 0; i < 8; i++) {
      corners[i] = bottom
        + ((i & 1) != 0 ? across : Vector3.zero)
        + ((i & 2) != 0 ? up : Vector3.zero)
        + ((i & 4) != 0 ? depth : -depth) * 0.5f;
    }
    var mesh = new Mesh();
    mesh.name = cover.name;
    mesh.vertices = corners;
    mesh.uv = new Vector2[8];
    mesh.triangles = BoxTriangles(0);
    mesh.RecalculateNormals();
    mesh.RecalculateBounds();
    meshFilter.sharedMesh = mesh;
  }

  /// <summary>
  /// The twelve triangles of a box whose eight corners start at first, corner i at x (bit 0),
  /// y (bit 1) and z (bit 2).
  /// </summary>
  internal static int[] BoxTriangles(int first) {
    int[] faces = {
      0, 2, 3, 1,  4, 5, 7, 6,
      0, 1, 5, 4,  2, 6, 7, 3,
      0, 4, 6, 2,  1, 3, 7, 5
    };
    var triangles = new int[36];
    for (int f = 0; f < 6; f++) {
      int a = faces[f * 4], b = faces[f * 4 + 1], c = faces[f * 4 + 2], d = faces[f * 4 + 3];
      int t = f * 6;
      triangles[t] = first + a;
      triangles[t + 1] = first + b;
      triangles[t + 2] = first + c;
      triangles[t + 3] = first + a;
      triangles[t + 4] = first + c;
      triangles[t + 5] = first + d;
    }
    return triangles;
  }
}
