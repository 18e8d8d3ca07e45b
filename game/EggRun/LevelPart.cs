/*
 * Represents one pooled track segment: its serialized length, barrier spawn points, coin cascades
 * and lane detectors, plus lists of what LevelDecorator placed on it. Its entry and exit lane
 * ranges come from the first and last PartLevelDetector, and ObjectPool uses them to chain parts.
 * Unload hides the part, marks it free for reuse and releases its barriers, coins and magnets.
 * LineInfo is the min/max lane pair shared by parts, detectors and barriers.
 */
using UnityEngine;
using System.Collections.Generic;

namespace EggRun
{
    [System.Serializable]
    public class LineInfo
    {
        public int minLine;
        public int maxLine;
    }

    public class LevelPart : MonoBehaviour
    {
        [SerializeField]
        private float levelLenght;

        /// <summary>
        /// Written by PartLevelDetector when a character enters a detector; also the fallback exit
        /// range when the part has no detectors.
        /// </summary>
        public LineInfo LineInfo
        {
            get {
                return lineInfo;
            }
            set {
                lineInfo = value;
            }
        }

        public LineInfo InputPartInfo
        {
            get
            {
                // Reads the first detector, so a part needs at least one detector to be matched as
                // a next part.
                return levelPartDetectors[0].LineInfo;
            }
        }

        public LineInfo ExitPartInfo
        {
            get
            {
                if (levelPartDetectors.Count == 0)
                {
                    return lineInfo;
                }
                // The last detector's info, which a barrier variant may have overridden during
                // generation.
                return levelPartDetectors[levelPartDetectors.Count - 1].LineInfo;
            }
        }
        
        [SerializeField]
        private LineInfo lineInfo;
        [SerializeField]
        private List<SpawnPoint> spawnPoints;
        [SerializeField]
        private List<PartLevelDetector> levelPartDetectors;
        public List<PartLevelDetector> LevelPartDetectors { get { return levelPartDetectors; } }
        
        [SerializeField]
        private List<CascadeCoin> coinSpawnPoints;
        
        /// <summary>
        /// Reference point for the characters' light-probe anchors in GameController.
        /// </summary>
        public Vector3 BasePosition { get; set; }

        [HideInInspector]
        public List<Barrier> UsedBarriers = new List<Barrier>();
        [HideInInspector]
        public List<Coin> UsedCoins = new List<Coin>();
        [HideInInspector]
        public List<EggRunMagnetObject> UsedMagnetObjects = new List<EggRunMagnetObject>();
        /// <summary>
        /// Set by ObjectPool.UsePart and cleared in Unload; the pool's searches skip parts with it
        /// set.
        /// </summary>
        public bool IsUsed { get; set; }


        public List<SpawnPoint> SpawnPoints { get { return spawnPoints; } }
        public List<CascadeCoin> CoinSpawnPoints { get { return coinSpawnPoints; } }

        public float GetLevelLenght()
        {
            return levelLenght;
        }

        /// <summary>
        /// After this the part can be picked again by ObjectPool; barriers return to their pool
        /// simply by being deactivated, since the pool treats inactive barriers as free.
        /// </summary>
        public void Unload()
        {
            gameObject.SetActive(false);

            IsUsed = false;

            UnloadBarriers();
            UnloadCoins();
            UnloadMagnets();
        }

        public SpawnPoint GetFreeRandomPoint(List<SpawnPoint> pointsForSpawn)
        {
            List<SpawnPoint> freeSpawnPoints = new List<SpawnPoint>();
			
            foreach (SpawnPoint spawnPoint in SpawnPoints) 
            {
                if (!pointsForSpawn.Contains(spawnPoint)) 
                {
                    freeSpawnPoints.Add(spawnPoint);
                }
            }
			
            // Integer Random.Range excludes the upper bound, so every free point can be chosen;
            // callers must not ask for more points than exist, as an empty free list makes the
            // lookup throw.
            int randomPointIndex = UnityEngine.Random.Range(0, freeSpawnPoints.Count);
            return freeSpawnPoints[randomPointIndex];
        }

        private void UnloadBarriers()
        {
            if (UsedBarriers != null)
            {
                foreach (Barrier barrier in UsedBarriers)
                {
                    if (barrier != null)
                    {
                        barrier.gameObject.SetActive(false);
                        barrier.UnloadCoins();
                    }
                }

                UsedBarriers.Clear();
            }
        }

        private void UnloadCoins()
        {
            if (UsedCoins != null)
            {
                foreach (Coin coin in UsedCoins)
                {
                    if (coin != null)
                    {
                        coin.Reset();
                    }
                }

                // Cleared so a reused part starts with empty lists.
                UsedCoins.Clear();
            }
        }

        private void UnloadMagnets()
        {
            if (UsedMagnetObjects != null)
            {
                foreach (EggRunMagnetObject magnet in UsedMagnetObjects)
                {
                    if (magnet != null)
                    {
                        Destroy(magnet.gameObject);
                    }
                }

                UsedMagnetObjects.Clear();
            }
        }
    }
}
