// Stand-in for the Unity engine (Screen): a screen of the size the host sets.
namespace UnityEngine
{
    public static class Screen
    {
        internal static int screenWidth = 1280, screenHeight = 720;

        public static int width { get { return screenWidth; } }
        public static int height { get { return screenHeight; } }
        public static int sleepTimeout { get; set; }
    }
}
