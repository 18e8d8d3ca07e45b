using UnityEngine;

namespace RabbitFlight
{
    /// <summary>
    /// Lays out coins along a sine wave with the given amplitude.
    /// </summary>
    public class SineLineCoinSpawner : CoinSpawner, ISpawner
    {
        private const int SINE_LINE_AMPLITUDE = 5;
        private const int COINS_DENSITY = 2;
        private const int COINS_NUMBER = 6;
        
        public SineLineCoinSpawner(Transform prefab, float chance) 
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
        /// One coin per CoinSize along the row, on a wave that COINS_DENSITY coins take to go from
        /// its middle to a crest; the wave's middle is an amplitude above the bottom of the bounds.
        /// </summary>
        bool ISpawner.Spawn(Vector2 position, int objectsNumber, out Rect bounds)
        {
            bounds = new Rect(position.x, position.y, COINS_NUMBER * this.CoinSize, 2 * SINE_LINE_AMPLITUDE + this.CoinSize);
            if (objectsNumber < COINS_NUMBER)
            {
                return false;
            }

            var middleY = position.y + SINE_LINE_AMPLITUDE + 0.5f * this.CoinSize;
            for (var i = 0; i < COINS_NUMBER; i++)
            {
                var coinPosition = new Vector2(
                    position.x + (i + 0.5f) * this.CoinSize,
                    middleY + SINE_LINE_AMPLITUDE * Mathf.Sin(i * Mathf.PI / (2 * COINS_DENSITY)));
                this.Prefab.Spawn(coinPosition, this.Prefab.rotation);
            }
            return true;
        }
    }
}
