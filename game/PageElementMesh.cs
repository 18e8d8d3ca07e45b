using UnityEngine;

/// <summary>
/// The picture of a page element: a quad of the element's size on its page, from its pivot at the
/// bottom edge up, drawn with the element's texture in the render queue its place on the page gives.
/// An empty one (isEmpty) draws nothing until it gets a picture.
/// </summary>
[RequireComponent(typeof(PageElement))]
class PageElementMesh : MonoBehaviour {

  [SerializeField]
  public Texture texture;

  [SerializeField]
  public bool isEmpty;

  MeshRenderer meshRenderer;

  /// <summary>
  /// Builds (or rebuilds) the quad and its own copy of the material.
  /// </summary>
  public void CreateRenderer(Material defaultMaterial, Texture texture, int renderQueueOffset) {
    if (isEmpty) {
      return;
    }
    var element = GetComponent<PageElement>();
    var meshFilter = gameObject.GetOrAddComponent<MeshFilter>();
    meshFilter.sharedMesh = CreateQuad(element);

    meshRenderer = gameObject.GetOrAddComponent<MeshRenderer>();
    var material = new Material(defaultMaterial);
    material.mainTexture = texture;
    material.renderQueue = defaultMaterial.renderQueue + renderQueueOffset;
    meshRenderer.sharedMaterial = material;
    meshRenderer.enabled = enabled;
  }

  /// <summary>
  /// In the element's axes: x across, z up the page (mirrored for the left page, as the element's
  /// axes are), facing out of the page.
  /// </summary>
  Mesh CreateQuad(PageElement element) {
    var halfWidth = element.PageSize.x * 0.5f;
    var height = element.PageSize.y;
    var mesh = new Mesh();
    mesh.name = name;
    mesh.vertices = new[] {
      element.AdjustPositionWithSide(new Vector3(-halfWidth, 0, 0)),
      element.AdjustPositionWithSide(new Vector3(-halfWidth, 0, height)),
      element.AdjustPositionWithSide(new Vector3(halfWidth, 0, 0)),
      element.AdjustPositionWithSide(new Vector3(halfWidth, 0, height))
    };
    mesh.uv = new[] {
      new Vector2(0, 0),
      new Vector2(0, 1),
      new Vector2(1, 0),
      new Vector2(1, 1)
    };
    mesh.triangles = new[] { 0, 1, 2, 3, 2, 1 };
    mesh.RecalculateNormals();
    mesh.RecalculateBounds();
    return mesh;
  }

  void OnEnable() {
    if (meshRenderer != null) {
      meshRenderer.enabled = true;
    }
  }

  void OnDisable() {
    if (meshRenderer != null) {
      meshRenderer.enabled = false;
    }
  }
}
