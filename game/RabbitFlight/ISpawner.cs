/*
 * Spawner contract that exposes a prefab and a chance, and spawns at a position while returning
 * bounds through an out parameter.
 */
using UnityEngine;

namespace RabbitFlight {
    public interface ISpawner {
        Transform Prefab { get; }
        float Chance { get; }

        bool Spawn( Vector2 position, int objectsNumber, out Rect bounds );
    }
}
