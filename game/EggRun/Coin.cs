using UnityEngine;

namespace EggRun
{
    /// <summary>
    /// A pooled coin that spins while it waits to be taken. It stays Used from Setup until Reset,
    /// also after the egg has taken it and switched it off.
    /// </summary>
    public class Coin : MonoBehaviour
    {
        public bool Used { get; private set; }

        /// <summary>
        /// Puts the coin on the spawn position, turned rotationDelta degrees round from the others.
        /// </summary>
        public void Setup(Transform spawnPosition, float rotationDelta)
        {
            transform.parent = spawnPosition;
            transform.localPosition = Vector3.zero;
            transform.localRotation = Quaternion.Euler(0, rotationDelta, 0);
            gameObject.SetActive(true);

            Used = true;
        }

        public void Reset()
        {
            gameObject.SetActive(false);

            Used = false;
        }

        private void Update()
        {
            transform.Rotate(Vector3.up, MiniGameConstants.EggRun.COIN_ROTATION_SPEED * GameTime.DeltaTime);
        }
    }
}
