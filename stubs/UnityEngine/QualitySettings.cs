// Stand-in for the Unity engine (QualitySettings): the current quality level; nothing changes how anything looks.
namespace UnityEngine
{
    public static class QualitySettings
    {
        static int level;

        static QualitySettings() { Engine.ResetHooks.Add(() => level = 0); }

        public static void SetQualityLevel(int index) { level = index < 0 ? 0 : index; }
        public static int GetQualityLevel() { return level; }
    }
}
