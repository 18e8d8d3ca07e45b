// Stand-in for the Unity engine (AudioSource, AudioClip, AudioListener): playback state and clip time, nothing is heard.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    // The game only copies a source's mode to another, so no mode is named here.
    public enum AudioRolloffMode { }

    public sealed class AudioClip : Object
    {
        // The asset's length in seconds, as its loader (the host or a test, with Engine.Set) gives it.
        float m_Length = 0f;

        public float length { get { return m_Length; } }
    }

    public sealed class AudioListener : Behaviour
    {
        static AudioListener() { Engine.ResetHooks.Add(() => { volume = 1f; pause = false; }); }

        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }

    public sealed class AudioSource : Behaviour
    {
        static readonly List<AudioSource> playing = new List<AudioSource>();

        static AudioSource()
        {
            Engine.ResetHooks.Add(() =>
            {
                foreach (AudioSource s in playing) s.listed = false;
                playing.Clear();
            });
        }

        float m_Volume = 1f;
        [NonSerialized] bool clipPlaying, listed;
        [NonSerialized] float clipTime, delay;
        [NonSerialized] List<float> oneShots = new List<float>();

        public AudioClip clip { get; set; }
        public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool ignoreListenerVolume { get; set; }
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;
        public AudioRolloffMode rolloffMode { get; set; }

        public bool isPlaying { get { return clipPlaying || oneShots.Count > 0; } }

        public void Play() { PlayDelayed(0f); }

        public void PlayDelayed(float delay)
        {
            if (clip == null) return;
            clipPlaying = true;
            clipTime = 0f;
            this.delay = Mathf.Max(0f, delay);
            Listen();
        }

        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }

        /// <summary>
        /// The volumeScale argument is ignored in this stub, whereas Unity plays the one-shot at
        /// the source's volume multiplied by it; here the shot only keeps the source playing for
        /// the clip's length.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null) return;
            oneShots.Add(clip.length);
            Listen();
        }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
        {
            if (clip == null) return;
            GameObject go = new GameObject("One shot audio");
            go.transform.position = position;
            AudioSource source = go.AddComponent<AudioSource>();
            source.clip = clip;
            source.volume = volume;
            source.Play();
            Object.Destroy(go, clip.length);
        }

        public void Stop()
        {
            clipPlaying = false;
            clipTime = delay = 0f;
            oneShots.Clear();
        }

        void Listen()
        {
            if (listed) return;
            listed = true;
            playing.Add(this);
        }

        // Sources advance by the clip's playing rate (pitch); all wait while the listener is paused.
        void Advance(float deltaTime)
        {
            float rate = Mathf.Abs(pitch);
            for (int i = oneShots.Count - 1; i >= 0; i--)
            {
                oneShots[i] -= deltaTime * rate;
                if (oneShots[i] <= 0f) oneShots.RemoveAt(i);
            }
            if (!clipPlaying) return;
            float span = deltaTime;
            if (delay > 0f)
            {
                delay -= span;
                if (delay > 0f) return;
                span = -delay;
                delay = 0f;
            }
            float length = clip == null ? 0f : clip.length;
            clipTime += span * rate;
            if (loop && clip != null)
            {
                if (length > 0f) clipTime %= length;
            }
            else if (clipTime >= length) Stop();
        }

        internal static void Tick(float deltaTime)
        {
            if (AudioListener.pause) return;
            for (int i = playing.Count - 1; i >= 0; i--)
            {
                AudioSource s = playing[i];
                if (s && s.enabled && s.gameObject.Live)
                {
                    s.Advance(deltaTime);
                    if (s.isPlaying) continue;
                }
                else s.Stop();
                s.listed = false;
                playing.RemoveAt(i);
            }
        }
    }
}
