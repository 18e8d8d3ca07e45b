using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The blocks of pages at the left and right of the open spread: the pages too deep in the stacks to
/// be drawn one by one (BookSetup.EdgePagesAtLeft/Right) are drawn as one block each side, as thick as
/// the pages they stand for. Rebuilt only when those counts change.
/// </summary>
[RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
class BookEdgeMesh : MonoBehaviour {

  Mesh mesh;
  int leftCount = -1;
  int rightCount = -1;

  internal void Init(BookSetup setup, CurrentPageSpread pageSpread) {
    mesh = new Mesh();
    mesh.name = "book edge";
    GetComponent<MeshFilter>().sharedMesh = mesh;
    leftCount = -1;
    rightCount = -1;
    UpdateMesh(setup, pageSpread);
  }

  internal void UpdateMesh(BookSetup setup, CurrentPageSpread pageSpread) {
    int left = setup.EdgePagesAtLeft(pageSpread);
    int right = setup.EdgePagesAtRight(pageSpread);
    if (left == leftCount && right == rightCount) {
      return;
    }
    leftCount = left;
    rightCount = right;

    var vertices = new List<Vector3>();
    var triangles = new List<int>();
    // Pages are counted from 1 as the book positions them: the left block holds pages 1 .. left - 1,
    // the right block the pages after pagesCount - right.
    AddBlock(setup, pageSpread.current, 1, left - 1, true, vertices, triangles);
    AddBlock(setup, pageSpread.current, setup.pagesCount - right + 1, setup.pagesCount, false, vertices, triangles);

    mesh.Clear();
    mesh.vertices = vertices.ToArray();
    mesh.uv = new Vector2[vertices.Count];
    mesh.triangles = triangles.ToArray();
    mesh.RecalculateNormals();
    mesh.RecalculateBounds();
  }

  /// <summary>
  /// A box lying flat on its side of the spine, across the backbone places of its first and last
  /// page; nothing when the block holds no page.
  /// </summary>
  static void AddBlock(BookSetup setup, float currentPageSpread, int firstPage, int lastPage, bool isLeft,
    List<Vector3> vertices, List<int> triangles) {
    if (lastPage < firstPage) {
      return;
    }
    var depthAxis = setup.basisPageDepth.normalized;
    var first = Vector3.Dot(setup.BackbonePosition(firstPage, currentPageSpread), depthAxis);
    var last = Vector3.Dot(setup.BackbonePosition(lastPage, currentPageSpread), depthAxis);
    var low = Mathf.Min(first, last) - setup.pageThickness * 0.5f;
    var high = Mathf.Max(first, last) + setup.pageThickness * 0.5f;

    var across = (isLeft ? setup.basisHorizontal : -setup.basisHorizontal) * setup.pageWidth;
    var up = setup.basisVertical * setup.pageHeight;
    int start = vertices.Count;
    for (int i = 0; i < 8; i++) {
      vertices.Add(((i & 1) != 0 ? across : Vector3.zero)
        + ((i & 2) != 0 ? up : Vector3.zero)
        + depthAxis * ((i & 4) != 0 ? high : low));
    }
    triangles.AddRange(BookCoverMesh.BoxTriangles(start));
  }
}
