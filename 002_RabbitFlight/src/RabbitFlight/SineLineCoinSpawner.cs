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
    }
}
