using UnityEngine;

namespace RabbitFlight
{
    /// <summary>
    /// Loops the ambient sound of its AudioSource while its object is active; switching the object
    /// off silences it.
    /// </summary>
    [RequireComponent(typeof(AudioSource))]
    public class AmbientPlayer : MonoBehaviour
    {
        private void OnEnable()
        {
            audio.loop = true;
            audio.Play();
        }

        private void OnDisable()
        {
            audio.Stop();
        }
    }
}
