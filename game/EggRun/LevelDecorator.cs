/*
 * Fills a freshly placed level part with content: pooled barriers on randomly chosen spawn points,
 * coins on some barriers and on the part's coin cascades, and sometimes one magnet on a barrier.
 * GenerateBarriers runs these steps in that order, so a magnet can only land on a barrier created
 * in the same call. Everything created is recorded on the part or on its barrier, so
 * LevelPart.Unload can release it. The chance fields are passed to MathUtils.RandomChance.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace EggRun
{
    public class LevelDecorator : MonoBehaviour
    {
        [SerializeField]
        private int chanceToGenerateMagnet = 10;

        [SerializeField]
        private int chanceGenerateCoinOnBarriers = 80;
        [SerializeField]
        private int chanceGenerateCoinOnPart = 70;

        public void GenerateBarriers(LevelPart part, int generationDensityPercent)
        {
            int allBarriersCount = part.SpawnPoints.Count;
            // Integer percent of the available points, rounded down: 7 spawn points at 30 percent
            // give 2 barriers, and any density under 15 gives none for 7 points.
            int barriersCount = allBarriersCount * generationDensityPercent / 100;

            // Points already chosen in this call, so GetFreeRandomPoint never returns the same
            // point twice.
            List<SpawnPoint> pointsForSpawn = new List<SpawnPoint>();

            for (int i = 0; i < barriersCount; i++)
            {
                SpawnPoint spawnPoint = part.GetFreeRandomPoint(pointsForSpawn);
                pointsForSpawn.Add(spawnPoint);

                // These checks return from the whole method, so an unusable point also skips the
                // magnet and part-coin steps.
                if (spawnPoint == null)
                    return;

                if (spawnPoint.SpawnPoints == null)
                    return;

                if (spawnPoint.SpawnPoints.Count == 0)
                    return;

                if (spawnPoint.Barriers == null)
                    return;

                // One variant index selects matching entries from SpawnPoints, Barriers,
                // BarrierLineInfo and GeneratedBlock, so those lists are read as parallel by
                // position.
                int randomPointIndex = UnityEngine.Random.Range(0, spawnPoint.SpawnPoints.Count);

                Transform parent = spawnPoint.SpawnPoints[randomPointIndex];

                EBarrierType barrierType = spawnPoint.Barriers[randomPointIndex];

                BarrierLineInfo barrierLineInfo = spawnPoint.BarrierLineInfo[randomPointIndex];
                
                bool isBlockGenerated = spawnPoint.GeneratedBlock[randomPointIndex];

                // Reused or newly created by the pool for this barrier type.
                Barrier barrier = ObjectPool.Instance.GetFreeBarrier(barrierType);

                // Parented to the variant's transform with zeroed local position and rotation, so
                // the barrier takes that transform's placement.
                barrier.gameObject.transform.parent = parent;
                barrier.gameObject.transform.localPosition = Vector3.zero;
                barrier.gameObject.transform.localRotation = Quaternion.identity;
                barrier.gameObject.SetActive(true);

                // Variants marked as generated blocks get no coins.
                if (!isBlockGenerated)
                {
                    CoinGenerateIfChance(barrier, chanceGenerateCoinOnBarriers);
                }
                
                part.UsedBarriers.Add(barrier);

                // Overrides the detector's line info with this variant's, which can change the
                // part's ExitPartInfo and so the lanes the next generated part must overlap.
                if (barrierLineInfo.belongPartDetector != null)
                {
                    barrierLineInfo.belongPartDetector.LineInfo = barrierLineInfo.lineInfo;
                }
            }

            MagnetGenerateIfChance(part, chanceToGenerateMagnet);
            CoinGenerateOnPartIfChance(part, chanceGenerateCoinOnPart);
        }

        private void CoinGenerateIfChance(Barrier barrier, int chance)
        {
            if (MathUtils.RandomChance(chance))
            {
                float rotationDelta = 0;

                // Each coin's rotation offset is one COIN_START_ROTATION_DELTA larger than the
                // previous one's, so the k-th coin starts at k times that delta.
                foreach (Transform t in barrier.CoinPositionsSpawn)
                {
                    Coin coin = ObjectPool.Instance.GetFreeCoin();
                    coin.Setup(t, rotationDelta);
                    // Stored on the barrier, which releases them when the part unloads its
                    // barriers.
                    barrier.Coins.Add(coin);
                    rotationDelta += MiniGameConstants.EggRun.COIN_START_ROTATION_DELTA;
                }
            }
        }

        private void CoinGenerateOnPartIfChance(LevelPart part, int chance)
        {
            if(part.CoinSpawnPoints == null)
                return;

            foreach (CascadeCoin coinSpawnPoint in part.CoinSpawnPoints)
            {
                if (coinSpawnPoint.SpawnPositions == null)
                    continue;
                
                if(coinSpawnPoint.SpawnPositions.Length == 0)
                    continue;

                // The chance is rolled separately for each cascade, so a part can get coins on
                // some cascades and not others.
                if (!MathUtils.RandomChance(chance))
                    continue;
                
                float rotationDelta = 0;

                foreach (Transform t in coinSpawnPoint.SpawnPositions)
                {
                    Coin coin = ObjectPool.Instance.GetFreeCoin();
                    coin.Setup(t, rotationDelta);
                    // Stored on the part; LevelPart.Unload resets them.
                    part.UsedCoins.Add(coin);
                    rotationDelta += MiniGameConstants.EggRun.COIN_START_ROTATION_DELTA;
                }
            }
        }

        private void MagnetGenerateIfChance(LevelPart part, int chance)
        {
            if (!MathUtils.RandomChance(chance))
                return;
            
            if (part.UsedBarriers == null)
                return;

            if (part.UsedBarriers.Count == 0)
                return;

            int barrierIndex = Random.Range(0, part.UsedBarriers.Count - 1);
            Barrier barrier = part.UsedBarriers[barrierIndex];
            
            if (barrier.MagnetSpawnPoint == null)
                return;

            // Magnets are instantiated fresh rather than pooled; LevelPart.Unload destroys them.
            EggRunMagnetObject magnetPrefab = Instantiate(ObjectPool.Instance.MagnetPrefab) as EggRunMagnetObject;
            magnetPrefab.transform.parent = barrier.MagnetSpawnPoint;
            magnetPrefab.transform.localPosition = Vector3.zero;
            magnetPrefab.gameObject.SetActive(true);

            part.UsedMagnetObjects.Add(magnetPrefab);
        }
    }
}
