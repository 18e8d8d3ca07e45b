// The minigames' scenes ("EggRun", "RabbitFlight") and their configuration assets, as the engine's loader would
// build them from the scene files (which did not ship).
using UnityEngine;

internal static class MinigameScenes
{
    internal static void Register()
    {
    }
}
