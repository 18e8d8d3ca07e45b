using UnityEngine;

/// <summary>
/// Set volume to audio source due to music or sound setting
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class SetVolume : MonoBehaviour {
	[SerializeField]
	bool isSound = true;

	/// <summary>
	/// Read once at start. Later setting changes do not reach this source.
	/// </summary>
	void Start() {
		GetComponent<AudioSource>().volume = isSound ? AudioManager.Instance.SoundVolume : AudioManager.Instance.MusicVolume;
	}
}
