/*
 * Spawns one jumper like any single object; DynamicSpawner allows one per column.
 */
using UnityEngine;

namespace RabbitFlight
{
    public class JumperSpawner : SingleObjectSpawner, ISpawner
    {
        public JumperSpawner(Transform prefab, float chance)
            : base(prefab, chance)
        {
        }
    }
}
