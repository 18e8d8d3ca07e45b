// Stand-in for the Unity engine (RenderSettings): the scene's lighting settings, held only.
namespace UnityEngine
{
    public static class RenderSettings
    {
        static Color ambient;

        static RenderSettings()
        {
            Clear();
            Engine.ResetHooks.Add(Clear);
        }

        static void Clear() { ambient = new Color(0.2f, 0.2f, 0.2f, 1f); }

        public static Color ambientLight { get { return ambient; } set { ambient = value; } }
    }
}
