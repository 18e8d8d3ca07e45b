// Stand-in for the Unity engine (Input): keys, mouse and touches as the host or a test sets them through
// Engine; the "this frame" states last one frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        internal static readonly HashSet<KeyCode> keysHeld = new HashSet<KeyCode>(), keysDown = new HashSet<KeyCode>(), keysUp = new HashSet<KeyCode>();
        internal static Vector3 mouse;
        internal static bool mouseHeld, mouseDown, mouseUp;
        internal static Touch[] touchList = new Touch[0];

        public static bool GetKey(KeyCode key) { return keysHeld.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return keysUp.Contains(key); }
        public static Vector3 mousePosition { get { return mouse; } }
        public static bool GetMouseButton(int button) { return button == 0 && mouseHeld; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && mouseDown; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && mouseUp; }
        public static int touchCount { get { return touchList.Length; } }
        public static Touch[] touches { get { return (Touch[])touchList.Clone(); } }
        public static Touch GetTouch(int index) { return touchList[index]; }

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
            touchList = new Touch[0];
        }
    }

    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public struct Touch
    {
        public Touch(int fingerId, Vector2 position, Vector2 deltaPosition, TouchPhase phase) : this()
        {
            this.fingerId = fingerId;
            this.position = position;
            this.deltaPosition = deltaPosition;
            this.phase = phase;
            tapCount = 1;
        }

        public int fingerId { get; private set; }
        public Vector2 position { get; private set; }
        public Vector2 deltaPosition { get; private set; }
        public float deltaTime { get { return Time.deltaTime; } }
        public int tapCount { get; private set; }
        public TouchPhase phase { get; private set; }
    }

    public enum KeyCode
    {
        None = 0, Escape = 27, A = 97, D = 100, H = 104, J = 106, Q = 113, R = 114, W = 119,
        Mouse0 = 323, Mouse1 = 324, Mouse2 = 325
    }
}
