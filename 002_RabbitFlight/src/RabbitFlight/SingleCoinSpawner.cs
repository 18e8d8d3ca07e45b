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
    }
}
