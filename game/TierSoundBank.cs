using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The sounds of the current tier, on the sound bank prefab the level's GameScript instantiates; the
/// static calls play through the bank of the level, and are silent while there is none.
/// </summary>
public class TierSoundBank : MonoBehaviour
{
    [Serializable]
    public class SoundEntry
    {
        public EGameSound sound;
        public AudioClip clip;
    }

    private static TierSoundBank Instance { get; set; }

    [SerializeField]
    private List<SoundEntry> sounds = new List<SoundEntry>();

    /// <summary>
    /// The tier's ambience loop.
    /// </summary>
    [SerializeField]
    private AudioSource ambient;

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// The clip of a sound in the current bank, or null when there is no bank or the bank has none.
    /// </summary>
    public static AudioClip Clip(EGameSound sound)
    {
        if (Instance == null)
        {
            return null;
        }
        foreach (SoundEntry entry in Instance.sounds)
        {
            if (entry.sound == sound)
            {
                return entry.clip;
            }
        }
        return null;
    }

    public static void Play(EGameSound sound, float pitch = 1f)
    {
        AudioClip clip = Clip(sound);
        if (clip == null)
        {
            return;
        }
        AudioSource source = Instance.audio;
        source.pitch = pitch;
        source.PlayOneShot(clip, AudioListener.volume);
    }

    public static void PlayDeathSound(EGameSound sound, Vector3 position)
    {
        AudioClip clip = Clip(sound);
        if (clip == null)
        {
            return;
        }
        AudioSource.PlayClipAtPoint(clip, position, AudioListener.volume);
    }

    /// <summary>
    /// A hit of the ball on the ball's own source: the skin's hit sound if it has one, else the
    /// bank's wall or ground hit, as loud as the hit is hard.
    /// </summary>
    public static void PlayCollisionSound(AudioSource source, AudioClip customClip, float collisionMagnitude, GameObject other, Vector3 point)
    {
        AudioClip clip = customClip;
        if (clip == null)
        {
            clip = Clip(LayerManager.IsWall(other) ? EGameSound.HitWall : EGameSound.HitGround);
        }
        if (clip == null)
        {
            return;
        }
        source.PlayOneShot(clip, Mathf.Clamp01(collisionMagnitude) * AudioListener.volume);
    }

    public static void LevelStarted()
    {
        Play(EGameSound.LevelStart);
        if (Instance != null && Instance.ambient != null && !Instance.ambient.isPlaying)
        {
            Instance.ambient.Play();
        }
    }

    public static void LevelCompleted()
    {
        Play(EGameSound.LevelCompleted);
    }

    public static void MuteAmbient(bool mute)
    {
        if (Instance == null || Instance.ambient == null)
        {
            return;
        }
        Instance.ambient.mute = mute;
    }
}
