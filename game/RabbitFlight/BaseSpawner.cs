/*
 * Holds the prefab and selection weight that the spawner classes share; subclasses may change
 * either after construction.
 */
using UnityEngine;

namespace RabbitFlight
{
    public abstract class BaseSpawner
    {
        protected BaseSpawner(Transform prefab, float chance)
        {
            this.Prefab = prefab;
            this.Chance = chance;
        }

        public Transform Prefab { get; protected set; }

        public float Chance { get; protected set; }
    }
}
