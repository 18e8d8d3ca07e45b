/*
 * Places one coin in the middle of a CoinSize square whose lower-left corner is the given
 * position, and reports that square as the bounds even when it refuses.
 */
using UnityEngine;

namespace RabbitFlight
{
    /// <summary>
    /// Places one coin.
    /// </summary>
    public class SingleCoinSpawner : CoinSpawner, ISpawner
    {
        public SingleCoinSpawner(Transform prefab, float chance) 
            : base(prefab, chance)
        {
        }

        Transform ISpawner.Prefab
        {
            get { return this.Prefab; }
        }

        float ISpawner.Chance
        {
            get { return this.Chance; }
        }

        /// <summary>
        /// Refuses only when objectsNumber is below 1; at (10, 2) with CoinSize 1 the coin goes to
        /// (10.5, 2.5).
        /// </summary>
        bool ISpawner.Spawn(Vector2 position, int objectsNumber, out Rect bounds)
        {
            bounds = new Rect(position.x, position.y, this.CoinSize, this.CoinSize);
            if (objectsNumber < 1)
            {
                return false;
            }

            this.Prefab.Spawn(new Vector2(bounds.x + bounds.width / 2, bounds.y + bounds.height / 2), this.Prefab.rotation);
            return true;
        }
    }
}
