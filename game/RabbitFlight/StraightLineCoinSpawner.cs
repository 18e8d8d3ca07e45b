/*
 * Places a horizontal row of 5 to 8 coins, one per CoinSize cell, drawing the count anew on every
 * call.
 */
using UnityEngine;

namespace RabbitFlight
{
    public class StraightLineCoinSpawner : CoinSpawner, ISpawner
    {
        private const int COINS_DENSITY = 2;
        private const int MIN_COINS_NUMBER = 5;
        private const int MAX_COINS_NUMBER = 8;
        
        public StraightLineCoinSpawner(Transform prefab, float chance) 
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
        /// One coin in the middle of each CoinSize cell of the row.
        /// </summary>
        bool ISpawner.Spawn(Vector2 position, int objectsNumber, out Rect bounds)
        {
            // Integer Random.Range excludes its upper bound, hence the + 1.
            int coinsNumber = Random.Range(MIN_COINS_NUMBER, MAX_COINS_NUMBER + 1);
            // With CoinSize 3 and 6 coins the bounds are 18 by 3. The coins sit at x offsets 1.5,
            // 4.5 and so on up to 16.5, all at y offset 1.5.
            bounds = new Rect(position.x, position.y, coinsNumber * this.CoinSize, this.CoinSize);
            // After a refusal, a retry may ask for a different count.
            if (objectsNumber < coinsNumber)
            {
                return false;
            }

            for (var i = 0; i < coinsNumber; i++)
            {
                var coinPosition = new Vector2(position.x + (i + 0.5f) * this.CoinSize, position.y + 0.5f * this.CoinSize);
                this.Prefab.Spawn(coinPosition, this.Prefab.rotation);
            }
            return true;
        }
    }
}
