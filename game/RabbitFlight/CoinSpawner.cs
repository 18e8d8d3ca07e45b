/*
 * Coin spawners share a cell size taken from the prefab renderer's width as floor(width + 2), so a
 * width of 1.6 gives 3. Without a renderer the size is 5.
 */
using UnityEngine;

namespace RabbitFlight
{
    public abstract class CoinSpawner : BaseSpawner
    {
        protected CoinSpawner(Transform prefab, float chance) : base(prefab, chance)
        {
            if (prefab.renderer)
            {
                CoinSize = Mathf.FloorToInt(prefab.renderer.bounds.size.x + 2);
                Debug.Log("Coin size: " + CoinSize);
            }
            else
            {
                CoinSize = 5;
            }
        }

        protected int CoinSize { get; set; }
    }
}
