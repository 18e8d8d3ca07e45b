/*
 * Applies one quality preset when the scene starts: page and element shaders, the menu quality
 * flag, the shadow type of lights that already cast shadows, the edge page count and the
 * render-to-texture settings. It runs in Awake, so the values are set before BookMesh.Start builds
 * its pages.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(BookMesh))]
public class BookMeshQualityConfig : MonoBehaviour {
    [SerializeField]
    public List<int> indexForGeneration = new List<int>();
    [SerializeField]
    public int defaultQualityIndex = 2;
    [SerializeField]
    public List<BookMeshQuality> quality = new List<BookMeshQuality>();

    BookMesh bookMesh;
    BookSpreadsSetup bookSpreads;

    void Awake() {
        BookMeshQuality bookMeshQualityConfig = DetermineQuality();

        if (bookMeshQualityConfig == null)
        {
            Debug.LogWarning("Book quality error");
            return;
        }

        bookMesh = GetComponent<BookMesh>();
        bookSpreads = bookMesh.Spreads;

        bookMesh.SetPageShader(bookMeshQualityConfig.pageShader);
        bookSpreads.SetPageElementShader(bookMeshQualityConfig.pageElementShader);
        bookSpreads.SetPageElemenChildShader(bookMeshQualityConfig.pageElementChildShader);

        SceneManager.SetMenuQuality(bookMeshQualityConfig.highQuality);

        Light[] lights = FindObjectsOfType<Light>();
        foreach(Light light in lights)
        {
            // Lights with shadows switched off stay off; only the type of existing shadows
            // changes.
            if(light.shadows != LightShadows.None)
            {
                light.shadows = bookMeshQualityConfig.shadows;
            }
        }
        bookMesh.SetAdditionalPagesCount(bookMeshQualityConfig.maxAdditionalPages);

        bookMesh.SetRenderParams(bookMeshQualityConfig.renderToTexture, bookMeshQualityConfig.renderTextureQuality);
    }

    /// <summary>
    /// Takes the entry at defaultQualityIndex. An index outside the list throws, and a null entry
    /// makes Awake log a warning and skip everything.
    /// </summary>
    BookMeshQuality DetermineQuality() {
        return quality[defaultQualityIndex];
    }

    [Serializable]
    public class BookMeshQuality {
        const int MIN_QUALITY = 3;
        const int MAX_QUALITY = 10;
        public Shader pageShader;
        public Shader pageElementShader;
        public Shader pageElementChildShader;
        public LightShadows shadows = LightShadows.Hard;
        public int maxAdditionalPages = 8;
        public bool renderToTexture = true;
        public bool highQuality = true;

        /// <summary>
        /// The inspector limits the quality to the range 3 to 10.
        /// </summary>
        [Range(MIN_QUALITY, MAX_QUALITY)]
        public int renderTextureQuality = 8;

        public bool DrawInEditor() {
            return false;
        }
    }
}
