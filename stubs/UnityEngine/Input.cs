// Stand-in for the Unity engine (Input): keys and mouse as the host or a test sets them through Engine (no
// touches: a desktop); the "this frame" states last one frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        internal static readonly HashSet<KeyCode> keysHeld = new HashSet<KeyCode>(), keysDown = new HashSet<KeyCode>(), keysUp = new HashSet<KeyCode>();
        internal static Vector3 mouse;
        internal static bool mouseHeld, mouseDown, mouseUp;

        public static bool GetKey(KeyCode key) { return keysHeld.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return keysUp.Contains(key); }
        public static Vector3 mousePosition { get { return mouse; } }
        /// <summary>
        /// Buttons other than 0 always read false in this stub, unlike Unity, which also reports
        /// the right and middle buttons.
        /// </summary>
        public static bool GetMouseButton(int button) { return button == 0 && mouseHeld; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && mouseDown; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && mouseUp; }
        public static int touchCount { get { return 0; } }

        internal static void EndFrame()
        {
            keysDown.Clear();
            keysUp.Clear();
            mouseDown = mouseUp = false;
        }

        internal static void Clear()
        {
            EndFrame();
            keysHeld.Clear();
            mouse = Vector3.zero;
            mouseHeld = false;
        }
    }

    public enum KeyCode
    {
        None = 0, Escape = 27, A = 97, D = 100, H = 104, J = 106, Q = 113, R = 114, W = 119,
        Mouse0 = 323, Mouse1 = 324, Mouse2 = 325
    }
}
