/*
 * Persistent audio singleton. Sound volume is applied through AudioListener.volume, while music
 * plays on a dedicated source set to ignore the listener volume, which keeps the two settings
 * independent. Both volume properties read and write Persistence, so stored values carry over, and
 * Awake applies the stored sound volume again. Static helpers create a new GameObject with an
 * AudioSource, either for a one-shot sound at a world position or for a looping sound attached to
 * a target.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class AudioManager : MonoBehaviour
{
    [SerializeField]
    private AudioSource musicAudioSource;

    public float SoundVolume
    {
        get { return Persistence.SoundVolume; }
        set 
        { 
			Persistence.SoundVolume = value; 
			AudioListener.volume = value;
        }
    }

    public float MusicVolume
    {
        get { return Persistence.MusicVolume; }
        set
        {
			Persistence.MusicVolume = value;
            musicAudioSource.volume = value;
        }
    }
        
    public static AudioManager Instance { get; private set; }

    public void Awake()
    {
        if (Instance != null)
        {
            Destroy(this);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(this);

        if (musicAudioSource == null)
        {
            musicAudioSource = GetComponent<AudioSource>();
			// Only the default source gets this flag; an assigned source keeps its own setting and
			// is also scaled by the sound volume.
			musicAudioSource.ignoreListenerVolume = true;
            DontDestroyOnLoad(musicAudioSource);
        }
        else
        {
            Debug.LogWarning("Audio source is not default");
        }

        AudioListener.volume = SoundVolume;
    }

    public void PlayMusic(AudioClip clip)
    {
        if (musicAudioSource.isPlaying)
        {
            StopMusic();
        }
        // The stored music volume is applied again on every play.
        musicAudioSource.volume = MusicVolume;
        musicAudioSource.clip = clip;
        musicAudioSource.loop = true;
        musicAudioSource.Play();
    }

    public void ConfigureSound(float volume)
    {
        SoundVolume = volume;
    }



    public void StopMusic()
    {
        if (musicAudioSource && musicAudioSource.isPlaying)
        {
            musicAudioSource.Stop();
        }
    }

    public static void PlaySoundAtPosition(AudioClip clip, Vector3 position)
    {
        if (!clip)
        {
            Debug.LogWarning("Clip==null in AudioManager");
            return;
        }
        AudioSource source = new GameObject().AddComponent<AudioSource>();
        source.transform.position = position;
        source.PlayOneShot(clip);
        Destroy(source, clip.length);
    }

    public static void PlayLoopAttachTo(AudioClip clip, GameObject gameObject)
    {
        if (!clip)
        {
            Debug.LogWarning("Clip==null in AudioManager");
            return;
        }
        // Parented with zero offset and unit scale, so the loop moves with the target; it keeps
        // playing until other code stops or destroys it.
        AudioSource source = new GameObject().AddComponent<AudioSource>();
        source.transform.parent = gameObject.transform;
        source.transform.localPosition = Vector3.zero;
        source.transform.localScale = Vector3.one;
        source.clip = clip;
        source.loop = true;
        source.Play();
    }
}
