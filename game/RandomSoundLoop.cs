using UnityEngine;

/// <summary>
/// Plays its clips one after another in random order (never the same one twice running) from Play
/// until Stop, e.g. the rustle of pages while the book turns.
/// </summary>
[RequireComponent(typeof(AudioSource))]
class RandomSoundLoop : MonoBehaviour
{
    [SerializeField]
    AudioClip[] clips;

    AudioSource source;
    bool playing;
    int lastClip = -1;

    void Awake()
    {
        source = GetComponent<AudioSource>();
    }

    public void Play()
    {
        if (playing)
        {
            return;
        }
        playing = true;
        PlayNext();
    }

    public void Stop()
    {
        if (!playing)
        {
            return;
        }
        playing = false;
        source.Stop();
    }

    void Update()
    {
        if (playing && !source.isPlaying)
        {
            PlayNext();
        }
    }

    void PlayNext()
    {
        if (clips == null || clips.Length == 0)
        {
            return;
        }
        int next = Random.Range(0, clips.Length);
        if (clips.Length > 1 && next == lastClip)
        {
            next = (next + 1) % clips.Length;
        }
        lastClip = next;
        source.clip = clips[next];
        source.Play();
    }
}
