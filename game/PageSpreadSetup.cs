using UnityEngine;

/// <summary>
/// One spread of the book, laid out in the scene under the book's spreads root (in page order): the
/// section it belongs to, its title, its picture (the two pages' halves of one texture, or one picture
/// mirrored on both pages), and the pop-up elements of its left and right page. The picture rendered
/// from it (elements laid down) is kept to show while it turns.
/// </summary>
class PageSpreadSetup : MonoBehaviour {

  [SerializeField]
  public EBookSection section;

  [SerializeField]
  private EText title = EText.GameTitle;

  [SerializeField]
  public Texture pageTexture;

  /// <summary>
  /// The whole texture on each page, mirrored at the spine, instead of half of it on each.
  /// </summary>
  [SerializeField]
  public bool mirrorTexture;

  [SerializeField]
  public PageSpreadSide left;

  [SerializeField]
  public PageSpreadSide right;

  /// <summary>
  /// Elements are drawn in bands of this height, the band at the bottom of the page last, as it is
  /// nearest to the reader; each band takes two queue steps, the second for nested elements.
  /// </summary>
  [SerializeField]
  private float renderBandHeight = 0.5f;
  [SerializeField]
  private int renderBands = 12;

  /// <summary>
  /// Elements stand up from the bottom of the page to the top: this much later per unit of height.
  /// </summary>
  [SerializeField]
  private float standupDelayPerHeight = 0.05f;

  [System.NonSerialized]
  public Texture renderedTexture;

  /// <summary>
  /// Takes the spread's picture; the material given is the page's own copy.
  /// </summary>
  internal Material UpdateMaterial(Material material) {
    if (pageTexture != null) {
      material.mainTexture = pageTexture;
    }
    return material;
  }

  internal Text GetTitle() {
    return Text.GetText(title);
  }

  internal int RenderQueueOffset(float heightOnPage) {
    int band = Mathf.Clamp(Mathf.FloorToInt(heightOnPage / renderBandHeight), 0, renderBands - 1);
    return (renderBands - 1 - band) * 2;
  }

  internal float StandupDelay(float heightOnPage) {
    return Mathf.Max(0f, heightOnPage) * standupDelayPerHeight;
  }
}
