// Stand-in for the Unity engine (GUIElement, GUIText): screen-space text; it holds its state, nothing is drawn.
namespace UnityEngine
{
    public class GUIElement : Behaviour { }

    public sealed class GUIText : GUIElement
    {
        string textValue = string.Empty;
        Material textMaterial;

        public string text { get { return textValue; } set { textValue = value; } }

        // The material the text would be drawn with; one is made for this text on first use.
        public Material material
        {
            get
            {
                if (textMaterial == null) textMaterial = new Material((Shader)null) { name = "Font Material" };
                return textMaterial;
            }
            set { textMaterial = value; }
        }
    }
}
