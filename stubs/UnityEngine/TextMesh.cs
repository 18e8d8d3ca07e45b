// Stand-in for the Unity engine (TextMesh, Font, CharacterInfo, TextAnchor): text and glyph tables; nothing is drawn.
namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public struct CharacterInfo
    {
        public int index;
        public float width;
    }

    public sealed class Font : Object
    {
        // The font asset's glyphs, as its loader (the host or a test, with Engine.Set) gives them.
        CharacterInfo[] glyphs = new CharacterInfo[0];

        public Font(string name) { this.name = name; }

        public bool GetCharacterInfo(char ch, out CharacterInfo info)
        {
            foreach (CharacterInfo g in glyphs)
            {
                if (g.index != ch) continue;
                info = g;
                return true;
            }
            info = default(CharacterInfo);
            return false;
        }
    }

    [RequireComponent(typeof(MeshRenderer))]
    public sealed class TextMesh : Component
    {
        string textValue = string.Empty;
        Font fontValue;
        bool rich = true;
        float spacing = 1f;

        public string text { get { return textValue; } set { textValue = value; } }
        public Font font { get { return fontValue; } set { fontValue = value; } }
        public bool richText { get { return rich; } set { rich = value; } }
        public float lineSpacing { get { return spacing; } set { spacing = value; } }
    }
}
