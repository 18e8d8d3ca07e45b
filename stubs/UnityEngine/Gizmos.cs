// Stand-in for the Unity engine (Gizmos): editor-only drawing aids; the colour is kept, nothing is drawn.
namespace UnityEngine
{
    public static class Gizmos
    {
        static Color gizmoColor = Color.white;

        static Gizmos() { Engine.ResetHooks.Add(() => gizmoColor = Color.white); }

        public static Color color { get { return gizmoColor; } set { gizmoColor = value; } }

        public static void DrawIcon(Vector3 center, string name) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }
}
