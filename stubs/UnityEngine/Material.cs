// Stand-in for the Unity engine (Material): a shader and its property values, kept in dictionaries.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        Shader shaderValue;
        int customRenderQueue = -1;
        Dictionary<string, Color> colors = new Dictionary<string, Color>();
        Dictionary<string, float> floats = new Dictionary<string, float>();
        Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
        Dictionary<string, Vector2> scales = new Dictionary<string, Vector2>();

        public Material(Shader shader)
        {
            shaderValue = shader;
            name = shader != null ? shader.name : string.Empty;
        }

        public Material(Material source)
        {
            name = source.name;
            shaderValue = source.shaderValue;
            customRenderQueue = source.customRenderQueue;
            colors = new Dictionary<string, Color>(source.colors);
            floats = new Dictionary<string, float>(source.floats);
            textures = new Dictionary<string, Texture>(source.textures);
            offsets = new Dictionary<string, Vector2>(source.offsets);
            scales = new Dictionary<string, Vector2>(source.scales);
        }

        public Shader shader { get { return shaderValue; } set { shaderValue = value; } }

        // The shader's own queue is not known here: geometry (2000) unless one was set.
        public int renderQueue
        {
            get { return customRenderQueue >= 0 ? customRenderQueue : 2000; }
            set { customRenderQueue = value; }
        }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }

        /// <summary>
        /// This is true only for a name that has been given a value here. Unity asks the material's
        /// shader instead, so a property the shader declares but that was never set counts in Unity
        /// and not in this stub.
        /// </summary>
        public bool HasProperty(string propertyName)
        {
            return colors.ContainsKey(propertyName) || floats.ContainsKey(propertyName) || textures.ContainsKey(propertyName)
                || offsets.ContainsKey(propertyName) || scales.ContainsKey(propertyName);
        }

        public Color GetColor(string propertyName)
        {
            Color c;
            return colors.TryGetValue(propertyName, out c) ? c : new Color(0f, 0f, 0f, 0f);
        }

        public void SetColor(string propertyName, Color color) { colors[propertyName] = color; }

        public void SetFloat(string propertyName, float value) { floats[propertyName] = value; }

        public Texture GetTexture(string propertyName)
        {
            Texture t;
            return textures.TryGetValue(propertyName, out t) ? t : null;
        }

        public void SetTexture(string propertyName, Texture texture) { textures[propertyName] = texture; }

        public Vector2 GetTextureOffset(string propertyName)
        {
            Vector2 v;
            return offsets.TryGetValue(propertyName, out v) ? v : Vector2.zero;
        }

        public void SetTextureOffset(string propertyName, Vector2 offset)
        {
            offsets[propertyName] = offset;
        }

        public void SetTextureScale(string propertyName, Vector2 scale)
        {
            scales[propertyName] = scale;
        }
    }
}
