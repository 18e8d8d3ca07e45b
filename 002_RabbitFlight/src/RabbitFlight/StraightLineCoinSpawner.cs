using UnityEngine;

namespace RabbitFlight
{
    /// <summary>
    /// Lays out a straight row of coins between the minimum and maximum coin counts.
    /// </summary>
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
    }
}
