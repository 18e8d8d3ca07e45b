/*
 * Spawns one prefab instance centred in a footprint taken from its collider. The constructor looks
 * for a collider on the prefab and then on its direct children, and reads a 2D size from a box, a
 * sphere, or an X or Y capsule. If no collider is found, or the capsule runs along Z, the chance
 * is set to 0, so DynamicSpawner's weighted pick never lands on this spawner.
 */
using UnityEngine;

namespace RabbitFlight
{
    public class SingleObjectSpawner : BaseSpawner, ISpawner
    {
        public SingleObjectSpawner(Transform prefab, float chance)
            : base(prefab, chance)
        {
            var collider = prefab.collider;
            if (collider == null)
            {
                // Iterating a Transform visits only its direct children, and the first child with
                // a collider is used.
                foreach (var t in prefab)
                {
                    collider = ((Transform)t).collider;
                    if (collider != null)
                    {
                        break;
                    }
                }
            }

            if (collider == null)
            {
                this.Chance = 0;

                Debug.LogError("Collider not found: " + prefab.name + ". Object won't be spawned");
                return;
            }

            if (collider is BoxCollider)
            {
                var box = (BoxCollider)collider;
                // The box's x and y sizes are used, and z is dropped.
                this.Size = box.size;
            }
            else if (collider is SphereCollider)
            {
                var sphere = (SphereCollider)collider;
                // A sphere gets a square footprint whose side is its diameter.
                this.Size = Vector2.one * sphere.radius * 2;
            }
            else if (collider is CapsuleCollider)
            {
                var capsule = (CapsuleCollider)collider;
                switch (capsule.direction)
                {
                    case 0: // X
                        {
                            this.Size = new Vector2(capsule.height, capsule.radius);
                            break;
                        }

                    case 1: // Y
                        {
                            this.Size = new Vector2(capsule.radius, capsule.height);
                            break;
                        }

                    case 2: // Z
                        {
                            this.Chance = 0;
                            Debug.LogError("This collider should be replaced with sphere collider: " + prefab.name + ". Object won't be spawned");
                            return;
                        }
                }
            }
        }

        /// <summary>
        /// Collider size in the collider's local units. Collider types not handled above leave it
        /// at zero.
        /// </summary>
        protected Vector2 Size { get; set; }

        Transform ISpawner.Prefab
        {
            get { return this.Prefab; }
        }

        float ISpawner.Chance
        {
            get { return this.Chance; }
        }

        /// <summary>
        /// The footprint starts at the position and the object stands in its middle.
        /// </summary>
        bool ISpawner.Spawn(Vector2 position, int objectsNumber, out Rect bounds)
        {
            bounds = new Rect(position.x, position.y, this.Size.x, this.Size.y);
            // One pooled object is enough.
            if (objectsNumber < 1)
            {
                return false;
            }

            this.Prefab.Spawn(new Vector2(bounds.x + bounds.width / 2, bounds.y + bounds.height / 2), this.Prefab.rotation);
            return true;
        }
    }
}
