using UnityEngine;

namespace RabbitFlight
{
    /// <summary>
    /// Places a small group of four coins.
    /// </summary>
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
    }
}
