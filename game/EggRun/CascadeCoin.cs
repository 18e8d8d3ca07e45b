using UnityEngine;

namespace EggRun
{
    /// <summary>
    /// A run of coin positions on a part, filled all together or not at all.
    /// </summary>
    public class CascadeCoin : MonoBehaviour
    {
        [SerializeField]
        private Transform[] spawnPositions;

        public Transform[] SpawnPositions { get { return spawnPositions; } }
    }
}
