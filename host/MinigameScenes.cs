// The minigames' scenes ("EggRun", "RabbitFlight") and their configuration assets, as the engine's loader would
// build them from the scene files (which did not ship).
using UnityEngine;

internal static partial class Scenes
{
    static void RegisterMinigames()
    {
    }
}
