/*
 * Places four coins in a 2 by 2 grid of CoinSize cells and refuses when fewer than four objects
 * are offered.
 */
using UnityEngine;

namespace RabbitFlight
{
    public class QuadCoinSpawner : CoinSpawner, ISpawner
    {
        private const int SINE_LINE_AMPLITUDE = 3;
        private const int COINS_NUMBER = 4;

        public QuadCoinSpawner(Transform prefab, float chance)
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
        /// Two rows of two coins, one in the middle of each CoinSize cell.
        /// </summary>
        bool ISpawner.Spawn(Vector2 position, int objectsNumber, out Rect bounds)
        {
            // Bounds are set first because the out parameter needs a value even when the spawner
            // refuses.
            bounds = new Rect(position.x, position.y, 2 * this.CoinSize, 2 * this.CoinSize);
            if (objectsNumber < COINS_NUMBER)
            {
                return false;
            }

            for (var i = 0; i < COINS_NUMBER; i++)
            {
                // The column is i % 2 and the row is i / 2. With CoinSize 3 the coins sit at
                // offsets (1.5, 1.5), (4.5, 1.5), (1.5, 4.5) and (4.5, 4.5).
                var coinPosition = new Vector2(position.x + (i % 2 + 0.5f) * this.CoinSize, position.y + (i / 2 + 0.5f) * this.CoinSize);
                this.Prefab.Spawn(coinPosition, this.Prefab.rotation);
            }
            return true;
        }
    }
}
