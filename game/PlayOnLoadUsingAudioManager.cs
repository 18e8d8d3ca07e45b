/*
 * On start, unpauses audio and plays the assigned clip as looping music; on destroy, stops the
 * music if the manager still exists.
 */
using UnityEngine;

public class PlayOnLoadUsingAudioManager : MonoBehaviour 
{
	public AudioClip music;
	
	// Use this for initialization
	void Start () 
	{
        AudioListener.pause = false;
		AudioManager.Instance.PlayMusic(music);
	}

    void OnDestroy()
    {
        if (AudioManager.Instance)
        {
            AudioManager.Instance.StopMusic();
        }
    }
	
}
