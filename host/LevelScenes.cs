// The levels' scenes (one builder serves every level of the catalogue) and the ability tutorial reels, as the
// engine's loader would build them from the scene files (which did not ship).
using UnityEngine;

internal static class LevelScenes
{
    internal static void Register()
    {
    }
}
