using UnityEngine;

namespace EggRun
{
    /// <summary>
    /// A magnet pickup on a barrier: the egg that runs into it pulls in coins for a while.
    /// </summary>
    public class EggRunMagnetObject : MonoBehaviour
    {
        private void OnTriggerEnter(Collider other)
        {
            EggCharacterSimple egg = other.GetComponent<EggCharacterSimple>();
            if (egg == null)
                return;

            egg.StartMagnet();
            gameObject.SetActive(false);
        }
    }
}
