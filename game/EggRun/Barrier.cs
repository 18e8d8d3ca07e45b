using UnityEngine;
using System.Collections.Generic;

namespace EggRun
{
    /// <summary>
    /// An obstacle put on a part's spawn point; it may carry a row of coins and a magnet. It is
    /// free for reuse while switched off.
    /// </summary>
    public class Barrier : MonoBehaviour
    {
        [SerializeField]
        private List<Transform> coinPositionsSpawn = new List<Transform>();
        [SerializeField]
        private Transform magnetSpawnPoint;

        private List<Coin> coins = new List<Coin>();

        public List<Transform> CoinPositionsSpawn { get { return coinPositionsSpawn; } }
        public Transform MagnetSpawnPoint { get { return magnetSpawnPoint; } }
        public List<Coin> Coins { get { return coins; } }

        /// <summary>
        /// Gives the barrier's coins back to the pool.
        /// </summary>
        public void UnloadCoins()
        {
            foreach (Coin coin in coins)
            {
                if (coin != null)
                {
                    coin.Reset();
                }
            }

            coins.Clear();
        }
    }
}
