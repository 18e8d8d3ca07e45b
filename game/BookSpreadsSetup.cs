/*
 * Keeps an ordered list of PageSpreadSetup components from under spreadsRoot and feeds their
 * textures, materials and page elements to page meshes. Init builds the list once, sorts it by
 * hierarchy, may drop game spreads, and registers each spread's section with BookSectionManager
 * under its index. A page mesh at pageIndex shows spreads[pageIndex] in material slot 0 and
 * spreads[pageIndex + 1] in slot 1, so SetupPage and UpdatePageSpreads read both. The texture
 * setters destroy the textures they replace.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

class BookSpreadsSetup : MonoBehaviour {
  [SerializeField] Material defaultMaterial;
  [SerializeField] Material defaultChildMaterial;
  [SerializeField] Transform spreadsRoot;
  /// <summary>
  /// Null until Init runs; the methods that call Init when it is null may be used first, while
  /// FirstSetup, the index accessors and the texture methods need Init to have run.
  /// </summary>
  List<PageSpreadSetup> spreads;

  void Awake() {
    if (spreads == null) {
      Init();
    }
  }

  public int SpreadsCount() {
    if (spreads == null) {
      Init();
    }
    return spreads.Count;
  }

  void Init() {
    if (spreadsRoot != null) {
      spreads = new List<PageSpreadSetup>(spreadsRoot.gameObject.GetComponentsInChildren<PageSpreadSetup>());
      // Sorted by the string each GameObject's Hierarchy() returns, so registered indices depend
      // on scene layout and on the removal below.
      spreads.Sort(ByHierarchy);

      // When a SceneManager exists with enableFlyinEffectInBook off, game spreads are removed
      // before indexing, so later indices skip them.
      if (SceneManager.Instance != null && !SceneManager.Instance.enableFlyinEffectInBook) {
        spreads.RemoveAll( s => s is GamePageSpreadSetup);
      }

      for (int i = 0; i < spreads.Count; i++) {
        PageSpreadSetup spread = spreads[i];
        BookSectionManager.RegisterSectionPage(spread.section, i);
      }
    }

    BookSectionManager.LogSections();
  }

  private static int ByHierarchy(PageSpreadSetup s1, PageSpreadSetup s2) {
    return s1.gameObject.Hierarchy().CompareTo(s2.gameObject.Hierarchy());
  }

  internal bool isGamePage(int pageIndex)
  {
    if (spreads == null) {
      Init();
    }

    return FirstSetup(pageIndex) is GamePageSpreadSetup;
  }

  /// <summary>
  /// Prefers the rendered texture over the original one; a null texture is still passed when
  /// neither is set. The left mesh gets part 1, the right part 0.
  /// </summary>
  internal void SetTextureToRendered(BookSetup bookSetup, BookPageMesh left, BookPageMesh right, int pageIndex)
  {
    var firstSetup = FirstSetup(pageIndex);

    Texture current = null;
    if (firstSetup != null) {
      current  = (firstSetup.renderedTexture != null) ? firstSetup.renderedTexture : firstSetup.pageTexture;
    }

    left.SetTexture(bookSetup, current, true, meshPart: 1);
    right.SetTexture(bookSetup, current, true, meshPart: 0);
  }

  /// <summary>
  /// Unlike SetTextureToRendered, leaves both meshes untouched when no original texture exists.
  /// </summary>
  internal void SetTextureToOriginal (BookSetup bookSetup, BookPageMesh left, BookPageMesh right, int pageIndex)
  {
    PageSpreadSetup firstSetup = FirstSetup(pageIndex);

    Texture current = null;
    if (firstSetup != null && firstSetup.pageTexture != null) {
      current = firstSetup.pageTexture;
      left.SetTexture(bookSetup, current, false, meshPart: 1);
      right.SetTexture(bookSetup, current, false, meshPart: 0);
    }
  }

  internal void SetupPage(BookSetup setup, int pageIndex, 
    CurrentPageSpread pageSpread, BookPageMesh page, Material[] defaultMaterials)
  {
    if (spreads == null) {
      Init();
    }

    var firstSetup = FirstSetup(pageIndex);
    var secondSetup = SecondSetup(pageIndex);

    // Mirror flags stay false for a side with no spread.
    bool[] mirrors = new bool[2];
    if (firstSetup != null) {
      mirrors[0] = firstSetup.mirrorTexture;
    }
    if (secondSetup != null) {
      mirrors[1] = secondSetup.mirrorTexture;
    }
    page.Init(setup, pageIndex, pageSpread, mirrors);

    var renderer = page.gameObject.GetOrAddComponent<MeshRenderer>();

    if (firstSetup != null || secondSetup != null) {
      // Works on copies of both default materials, so per-page changes never reach the shared
      // defaults; defaultMaterials needs at least two entries.
      var materials = new Material[] { new Material(defaultMaterials[0]), new Material(defaultMaterials[1]) };

      if (firstSetup != null) {
        materials[0] = firstSetup.UpdateMaterial(materials[0]);

        // Only elements not flagged onLeftPage from the first spread's right half go on this mesh;
        // child elements use defaultChildMaterial.
        List<PageElement> elements = firstSetup.right.elements;
        if (elements != null) {
          foreach (PageElement pageElement in elements) {
            if (!pageElement.onLeftPage) {
              pageElement.UpdatePageElement(firstSetup, pageElement.HasParent ? defaultChildMaterial : defaultMaterial);
              page.AddElement(pageElement);
            }
          }
        }

        if (firstSetup is GamePageSpreadSetup) {
          // Game UVs come from spread pageIndex-1 for side 0 and pageIndex for side 1.
          page.SetGameUvsForSide(pageIndex, 0, new CurrentPageSpread(pageIndex-1), setup);
        }
      }

      if (secondSetup != null) {
        materials[1] = secondSetup.UpdateMaterial(materials[1]);

        List<PageElement> elements = secondSetup.left.elements;
        if (elements != null) {
          foreach (PageElement pageElement in elements) {
            if (pageElement.onLeftPage) {
              pageElement.UpdatePageElement(secondSetup, pageElement.HasParent ? defaultChildMaterial : defaultMaterial);
              page.AddElement(pageElement);
            }
          }
        }

        if (secondSetup is GamePageSpreadSetup) {
          page.SetGameUvsForSide(pageIndex, 1, new CurrentPageSpread(pageIndex), setup);
        }
      }

      renderer.sharedMaterials = materials;
    } else {
      renderer.sharedMaterials = defaultMaterials;
    }
  }
    
  /// <summary>
  /// Returns null past the end of the list.
  /// </summary>
  protected PageSpreadSetup FirstSetup(int pageIndex)
  {
    if (spreads.Count > pageIndex) {
      return spreads[pageIndex];
    }
    return null;
  }

  protected PageSpreadSetup SecondSetup(int pageIndex)
  {
    if (spreads.Count > pageIndex + 1) {
      return spreads[pageIndex + 1];
    }
    return null;
  }

  /// <summary>
  /// Reapplies element state with each side's stand percent, using the same onLeftPage split as
  /// SetupPage.
  /// </summary>
  internal void UpdatePageSpreads(int pageIndex, BookPageMesh page, 
    float firstStandPercent, float secondStandPercent)
  {
    if (spreads == null) {
      Init();
    }

    var firstSetup = FirstSetup(pageIndex);
    var secondSetup = SecondSetup(pageIndex);

    if (firstSetup != null && firstSetup.right.elements != null) {
      foreach (PageElement pageElement in firstSetup.right.elements) {
        if (!pageElement.onLeftPage) {
          pageElement.UpdatePageElement(firstSetup, pageElement.HasParent ? defaultChildMaterial : defaultMaterial, 
            firstStandPercent);
        }
      }
    }

    if (secondSetup != null && secondSetup.left.elements != null) {
      foreach (PageElement pageElement in secondSetup.left.elements) {
        if (pageElement.onLeftPage) {
          pageElement.UpdatePageElement(secondSetup, pageElement.HasParent ? defaultChildMaterial : defaultMaterial, 
            secondStandPercent);
        }
      }
    }
  }

  /// <summary>
  /// Indices outside the list map to MainMenu.
  /// </summary>
  internal EBookSection GetSpreadSection(int currentSpread) {
    if (spreads.Count <= currentSpread || currentSpread < 0) {
      return EBookSection.MainMenu;
    }

    return spreads[currentSpread].section;
  }

  internal Text GetSpreadTitle(int currentSpread) {
    // Indices outside the list fall back to the game title text.
    if (spreads.Count <= currentSpread || currentSpread < 0) {
      return Text.GetText(EText.GameTitle);
    }

    return spreads[currentSpread].GetTitle();
  }

  /// <summary>
  /// The index must be in range; a null entry is skipped.
  /// </summary>
  internal void LaydownInstant(int spreadIndex) {
    var spread = spreads[spreadIndex];
    if (spread == null) {
      return;
    }

    foreach (var pageElement in spread.left.elements) {
      pageElement.LaydownInstant();
    }
    foreach (var pageElement in spread.right.elements) {
      pageElement.LaydownInstant();
    }
  }

  internal GameObject LeftElements(int spreadIndex){
    var spread = spreads[spreadIndex];
    if (spread == null) {
      return null;
    }
    return spread.left.gameObject;
  }

  internal GameObject RightElements(int spreadIndex) {
    var spread = spreads[spreadIndex];
    if (spread == null) {
      return null;
    }
    return spread.right.gameObject;
  }

  internal void AssignTexture(int spreadIndex, Texture texture, bool destroyOldTexture) {
    // AssignRenderedTexture always destroys the previous texture, but this method only does so
    // when destroyOldTexture is set.
    if (destroyOldTexture) {
      var oldTexture = spreads[spreadIndex].pageTexture;
      if (oldTexture != null) {
        Destroy(oldTexture);
      }
    }
    spreads[spreadIndex].pageTexture = texture;
  } 

  internal void AssignRenderedTexture(int spreadIndex, Texture texture) {
    var oldTexture = spreads[spreadIndex].renderedTexture;
    if (oldTexture != null) {
      Destroy(oldTexture);
    }
    spreads[spreadIndex].renderedTexture = texture;
  } 

  internal bool HasRenderedTexture(int spreadIndex) {
    return  spreads[spreadIndex].renderedTexture != null;
  }


  /// <summary>
  /// Changes the shader on the shared material itself, so every element drawn with it changes.
  /// </summary>
  internal void SetPageElementShader(Shader shader)
  {
    if (defaultMaterial != null && shader != null) {
      defaultMaterial.shader = shader;
    }
  }

  internal void SetPageElemenChildShader(Shader shader)
  {
    if (defaultChildMaterial != null && shader != null) {
      defaultChildMaterial.shader = shader;
    }
  }

  internal Texture BookTexture(int spreadIndex)
  {
    return spreads[spreadIndex].pageTexture;
  }
}
