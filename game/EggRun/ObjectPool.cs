/*
 * Pools the runner's reusable objects: a fixed set of level parts, barriers grouped by type, and
 * coins. Barriers and coins are created on demand when every existing one is busy, so those pools
 * only grow; a barrier counts as free when inactive in the hierarchy, and a coin when its Used
 * flag is false. Parts are never created here: GetLineInputPart picks an unused part whose entry
 * lanes overlap the previous exit lanes, and UsePart places and activates it. Instance is
 * reassigned by every Awake.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace EggRun
{
	[System.Serializable]
	public class BarrierObject
	{
        [SerializeField]        
        private EBarrierType type;
        public EBarrierType BarrierType
	    {
		   get { return type; }
	    }
        [SerializeField]
        private Barrier barrier;
        public Barrier Barrier
	    {
		   get { return barrier; }
	    }
        
        /// <summary>
        /// Instances created so far for this type; starts empty and grows through AddBarrier.
        /// </summary>
        private List<Barrier> barriersPool = new List<Barrier>();

        public List<Barrier> BarriersPool { get { return barriersPool; } }

        /// <summary>
        /// Returns the first instance inactive in the hierarchy, so one whose parent part is hidden
        /// also counts as free; null means all are in use.
        /// </summary>
        public Barrier GetBarrier()
        {
            foreach (Barrier b in barriersPool)
            {
                if (b.gameObject.activeInHierarchy)
                    continue;
                
                return b;
            }
            
            return null;
        }

        public void AddBarrier(Barrier obj)
        {
            barriersPool.Add(obj);
        }
    }

    public class ObjectPool : MonoBehaviour
    {
	    public static ObjectPool Instance { get; private set; }

	    [SerializeField]
        private List<LevelPart> levelParts;
        [SerializeField]
        private List<BarrierObject> barrierObjects;
        [SerializeField]
        private Coin coinObject;
        /// <summary>
        /// Created lazily by CoinsPool, so it can be used before any coin is requested.
        /// </summary>
        private List<Coin> coinsPool;

        private List<Coin> CoinsPool
        {
	        get
	        {
		        if (coinsPool == null)
		        {
			        coinsPool = new List<Coin>();
		        }
		        return coinsPool;
	        }
            set { coinsPool = value; }
        }

        [SerializeField]
        private EggRunMagnetObject magnet;

        public EggRunMagnetObject MagnetPrefab
        {
            get { return magnet; }
        }
        
        /// <summary>
        /// Reuses the first coin whose Used flag is false; otherwise instantiates a copy of
        /// coinObject at the prefab's own position and rotation and adds it to the pool.
        /// </summary>
        public Coin GetFreeCoin()
        {
            foreach (Coin coin in CoinsPool)
            {
                if (coin.Used)
                    continue;
                
                return coin;
            }

            Coin newCoin = Instantiate(coinObject, coinObject.transform.position, coinObject.transform.rotation) as Coin;
            CoinsPool.Add(newCoin);
            return newCoin;
        }

        /// <summary>
        /// Uses the first BarrierObject of the requested type and grows only that pool; if no entry
        /// has that type, null is returned.
        /// </summary>
        public Barrier GetFreeBarrier(EBarrierType type)
        {
            Barrier barrier = null;

            foreach (BarrierObject barrierObject in barrierObjects)
            {
                if (barrierObject.BarrierType != type)
                    continue;
                
                barrier = barrierObject.GetBarrier();
                
                if(barrier == null)
                {
                    barrier = ExtendBarrierPool(barrierObject.Barrier);
                    barrierObject.AddBarrier(barrier);
                }
                
                break;
            }

            return barrier;
        }

        /// <summary>
        /// Random pick among unused parts; with every part in use the list is empty and the lookup
        /// throws, so the pool needs more parts than can be live at once.
        /// </summary>
        public LevelPart GetFreeRandomPart()
        {
            List<LevelPart> freeParts = new List<LevelPart>();
			
            foreach (LevelPart part in levelParts) {
                if (part.IsUsed) {
                    continue;
                }
                freeParts.Add(part);
            }
			
            int randomPartIndex = UnityEngine.Random.Range(0, freeParts.Count);
            return freeParts[randomPartIndex];
        }

        /// <summary>
        /// Keeps the unused parts whose entry lane range overlaps the base part's exit range, then
        /// picks one of them at random.
        /// </summary>
        public LevelPart GetLineInputPart(LevelPart basePart)
        {
            List<LevelPart> freeParts = new List<LevelPart>();
			
            foreach (LevelPart part in levelParts) {
                if (part.IsUsed) {
                    continue;
                }

                int newPartMaxLine = basePart.ExitPartInfo.maxLine;
                int newPartMinLine = basePart.ExitPartInfo.minLine;
                
                int partMinLine = part.InputPartInfo.minLine;
                int parttMaxLine = part.InputPartInfo.maxLine;

                if (CheckMultiplicity(newPartMinLine, newPartMaxLine, partMinLine, parttMaxLine)
                    && !freeParts.Contains(part)) 
                {
                    freeParts.Add(part);
                }
            }

            // With no overlapping part it falls back to any unused part, which can leave the lanes
            // discontinuous.
            if (freeParts.Count == 0)
            {
                Debug.Log("LevelGenerator: Not free parts!!! Add more parts in generator");

                return GetFreeRandomPart();
            }

            int randomPartIndex = UnityEngine.Random.Range(0, freeParts.Count);
            return freeParts[randomPartIndex];
        }

        /// <summary>
        /// Parts not in this pool's list are ignored.
        /// </summary>
        public void UsePart(LevelPart part, Vector3 position)
        {
            if(!levelParts.Contains(part))
                return;

            part.transform.position = position;
            part.IsUsed = true;
            // Detector line info is reset to its defaults before LevelDecorator applies barrier
            // overrides, so values from the part's previous use don't carry over.
            SetDefaultPartLine(part);
            part.gameObject.SetActive(true);
        }

        /// <summary>
        /// Linear search over all pooled coins, matching by GameObject; null if obj is not a pooled
        /// coin.
        /// </summary>
        public Coin CheckIsCoin(GameObject obj)
        {
            foreach (Coin coin in CoinsPool)
            {
                if (coin.gameObject == obj)
                {
                    return coin;
                }
            }
            return null;
        }
        
        private void SetDefaultPartLine(LevelPart part)
        {
            if (part.LevelPartDetectors != null)
            {
                foreach (PartLevelDetector detector in part.LevelPartDetectors)
                {
                    detector.SetDefaultLineInfo();
                }
            }
        }

        /// <summary>
        /// Overlap is tested by checking each end of one range against the other range, in both
        /// directions, so containment of one range in the other also counts.
        /// </summary>
        private bool CheckMultiplicity(int x1, int x2, int y1, int y2)
        {
            return MathUtils.InRange(x1, y1, y2)
                   || MathUtils.InRange(x2, y1, y2)
                   || MathUtils.InRange(y1, x1, x2)
                   || MathUtils.InRange(y2, x1, x2);
        }

        /// <summary>
        /// Clones the type's prefab at the prefab's own transform; the caller adds the clone to the
        /// pool.
        /// </summary>
        private Barrier ExtendBarrierPool(Barrier go)
        {
            return Instantiate(go, go.transform.position, go.transform.rotation) as Barrier;
        }

        void Awake () 
        {
            Instance = this;
        }
    }
}
