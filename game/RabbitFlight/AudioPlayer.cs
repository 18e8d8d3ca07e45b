using UnityEngine;

namespace RabbitFlight
{
    /// <summary>
    /// Plays the flight's tunes on its own AudioSource.
    /// </summary>
    [RequireComponent(typeof(AudioSource))]
    public class AudioPlayer : MonoBehaviour
    {
        [SerializeField]
        private AudioClip _victoryClip;

        public void Victory()
        {
            audio.PlayOneShot(_victoryClip);
        }
    }
}
