using UnityEngine;
using System.Collections.Generic;

namespace EggRun
{
    /// <summary>
    /// A place on a part where a barrier may stand: the lists hold one entry per slot (its
    /// position, barrier type, lane range and whether the slot is a generated block), so they
    /// must be of the same length.
    /// </summary>
    public class SpawnPoint : MonoBehaviour
    {
        [SerializeField]
        private List<Transform> spawnPoints = new List<Transform>();
        [SerializeField]
        private List<EBarrierType> barriers = new List<EBarrierType>();
        [SerializeField]
        private List<BarrierLineInfo> barrierLineInfo = new List<BarrierLineInfo>();
        [SerializeField]
        private List<bool> generatedBlock = new List<bool>();

        public List<Transform> SpawnPoints { get { return spawnPoints; } }
        public List<EBarrierType> Barriers { get { return barriers; } }
        public List<BarrierLineInfo> BarrierLineInfo { get { return barrierLineInfo; } }
        public List<bool> GeneratedBlock { get { return generatedBlock; } }
    }
}
