// Stand-in for the Unity engine (GUI, GUILayout, GUIStyle, GUISkin): immediate-mode calls draw nothing and change
// nothing; GUI's buttons answer from the mouse (a Button on the frame it is released inside, a RepeatButton while it is
// held inside), GUILayout's press nothing.
namespace UnityEngine
{
    /// <summary>
    /// GUI keeps its colors, depth and skin in static fields that each Engine reset returns to
    /// white, zero and null; the skin getter then makes a new one on its next read.
    /// </summary>
    public class GUIStyle
    {
        public GUIStyle() { name = string.Empty; }

        public string name { get; set; }
    }

    public sealed class GUISkin : ScriptableObject
    {
        GUIStyle boxStyle = new GUIStyle { name = "box" };

        public GUIStyle box { get { return boxStyle; } set { boxStyle = value; } }
    }

    public static class GUI
    {
        static Color tint, content, background;
        static int guiDepth;
        static GUISkin currentSkin;

        static GUI()
        {
            Clear();
            Engine.ResetHooks.Add(Clear);
        }

        static void Clear()
        {
            tint = content = background = Color.white;
            guiDepth = 0;
            currentSkin = null;
        }

        public static Color color { get { return tint; } set { tint = value; } }
        public static Color contentColor { get { return content; } set { content = value; } }
        public static Color backgroundColor { get { return background; } set { background = value; } }
        public static int depth { get { return guiDepth; } set { guiDepth = value; } }

        public static GUISkin skin
        {
            get
            {
                if (currentSkin == null) currentSkin = new GUISkin { name = "GameSkin" };
                return currentSkin;
            }
            set { currentSkin = value; }
        }

        public static void Box(Rect position, string text) { }
        public static void Label(Rect position, string text) { }
        public static void DrawTexture(Rect position, Texture image) { }
        /// <summary>
        /// True when button 0 is released inside the rect, even if the press began elsewhere,
        /// unlike Unity, which also needs the press to start on the button.
        /// </summary>
        public static bool Button(Rect position, string text) { return Input.GetMouseButtonUp(0) && MouseIn(position); }
        public static bool Button(Rect position, Texture image, GUIStyle style) { return Input.GetMouseButtonUp(0) && MouseIn(position); }
        public static bool RepeatButton(Rect position, Texture image, GUIStyle style) { return Input.GetMouseButton(0) && MouseIn(position); }

        // GUI rects count y down from the top of the screen, the mouse up from the bottom.
        static bool MouseIn(Rect position)
        {
            float x = Input.mousePosition.x, y = Screen.height - Input.mousePosition.y;
            return x >= position.xMin && x < position.xMax && y >= position.yMin && y < position.yMax;
        }
    }

    // Layout is not done, so an option keeps nothing.
    public sealed class GUILayoutOption
    {
        internal GUILayoutOption()
        {
        }
    }

    public static class GUILayout
    {
        public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }
        public static GUILayoutOption MinWidth(float minWidth) { return new GUILayoutOption(); }
        public static GUILayoutOption ExpandWidth(bool expand) { return new GUILayoutOption(); }

        public static void BeginArea(Rect screenRect) { }
        public static void EndArea() { }
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void BeginHorizontal(GUIStyle style, params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        public static void BeginVertical(params GUILayoutOption[] options) { }
        public static void EndVertical() { }
        public static void FlexibleSpace() { }
        public static void Label(string text, params GUILayoutOption[] options) { }
        public static bool Button(string text, params GUILayoutOption[] options) { return false; }
        /// <summary>
        /// Gives back value unchanged, unlike Unity, where a click on the toggle flips it.
        /// </summary>
        public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { return value; }
        /// <summary>
        /// Gives back text unchanged, unlike Unity, where it returns the user's edits.
        /// </summary>
        public static string TextField(string text, params GUILayoutOption[] options) { return text; }
    }
}
