// Stand-in for the Unity engine (Animation, AnimationState, AnimationClip, AnimationCurve, AnimationEvent, Animator):
// clips with lengths and events, states whose time advances each frame until they end, sending the events they
// pass to the Animation's object; nothing is posed.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Loop = 2 }

    public enum AnimationBlendMode { Blend = 0, Additive = 1 }

    // A curve as far as a clip needs it: when its last key is. Nothing is posed, so values are not kept.
    [Serializable]
    public sealed class AnimationCurve
    {
        float m_End;

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            return new AnimationCurve { m_End = Mathf.Max(timeStart, timeEnd) };
        }

        internal float end { get { return m_End; } }
    }

    // A function of the Animation's object that its clip calls at a time, with its string parameter if it has one.
    public sealed class AnimationEvent
    {
        public string functionName { get; set; }
        public string stringParameter { get; set; }
        public float time { get; set; }
    }

    public sealed class AnimationClip : Object
    {
        Dictionary<string, AnimationCurve> curves = new Dictionary<string, AnimationCurve>();
        internal List<AnimationEvent> events = new List<AnimationEvent>();

        public WrapMode wrapMode { get; set; }

        // A clip runs from 0 to its latest key.
        public float length
        {
            get
            {
                float end = 0f;
                foreach (AnimationCurve c in curves.Values) end = Mathf.Max(end, c.end);
                return end;
            }
        }

        public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
        {
            string key = relativePath + "/" + type.FullName + "." + propertyName;
            curves[key] = curve;
        }

        public void AddEvent(AnimationEvent evt) { events.Add(evt); }
    }

    public sealed class AnimationState
    {
        internal Animation animation;
        internal AnimationClip clip;
        float m_Speed = 1f;
        [NonSerialized] bool m_Enabled;
        [NonSerialized] float m_Time, fadeTarget, fadeSpeed;
        [NonSerialized] bool fading;

        internal AnimationState(Animation animation, AnimationClip clip, string name)
        {
            this.animation = animation;
            this.clip = clip;
            this.name = name;
            wrapMode = clip == null ? WrapMode.Default : clip.wrapMode;
        }

        public string name { get; set; }
        public float weight { get; set; }
        public int layer { get; set; }
        public WrapMode wrapMode { get; set; }
        public AnimationBlendMode blendMode { get; set; }
        public float speed { get { return m_Speed; } set { m_Speed = value; } }
        public float time { get { return m_Time; } set { m_Time = value; } }
        public float length { get { return clip == null ? 0f : clip.length; } }

        public float normalizedTime
        {
            get { return length > 0f ? m_Time / length : 0f; }
            set { m_Time = value * length; }
        }

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                m_Enabled = value;
                if (value) animation.Listen();
            }
        }

        internal void Halt()
        {
            m_Enabled = false;
            fading = false;
            m_Time = 0f;
        }

        internal void FadeTo(float target, float fadeLength)
        {
            if (fadeLength <= 0f || weight == target)
            {
                fading = false;
                weight = target;
                if (target == 0f) Halt();
                return;
            }
            fading = true;
            fadeTarget = target;
            fadeSpeed = Mathf.Abs(target - weight) / fadeLength;
        }

        // Sends the events between the time the state was at (left out) and the time it is at, both within the clip,
        // so that a state that ends this frame passes the events at its end.
        void SendEvents(float from)
        {
            if (clip == null) return;
            float to = Mathf.Clamp(m_Time, 0f, length);
            from = Mathf.Clamp(from, 0f, length);
            foreach (AnimationEvent e in clip.events)
                if (e.time != from && e.time >= Mathf.Min(from, to) && e.time <= Mathf.Max(from, to)) animation.gameObject.SendMessage(e.functionName, e.stringParameter);
        }

        // Default states stop and rewind at their end; Loop states play on.
        internal void Advance(float deltaTime)
        {
            if (!m_Enabled) return;
            if (fading)
            {
                weight = Mathf.MoveTowards(weight, fadeTarget, fadeSpeed * deltaTime);
                if (weight == fadeTarget)
                {
                    fading = false;
                    if (fadeTarget == 0f) { Halt(); return; }
                }
            }
            float from = m_Time;
            m_Time += deltaTime * m_Speed;
            SendEvents(from);
            if (wrapMode != WrapMode.Default) return;
            if (m_Speed > 0f && m_Time >= length || m_Speed < 0f && m_Time <= 0f) Halt();
        }
    }

    public sealed class Animation : Behaviour, IEnumerable
    {
        static readonly List<Animation> playing = new List<Animation>();

        static Animation()
        {
            Engine.ResetHooks.Add(() =>
            {
                foreach (Animation a in playing) a.listed = false;
                playing.Clear();
            });
        }

        List<AnimationState> states = new List<AnimationState>();
        [NonSerialized] List<AnimationState> queue = new List<AnimationState>();
        [NonSerialized] bool listed;

        public AnimationClip clip { get; set; }
        public bool playAutomatically { get; set; } = true;

        public bool isPlaying
        {
            get
            {
                foreach (AnimationState s in states)
                    if (s.enabled) return true;
                return false;
            }
        }

        public AnimationState this[string name] { get { return states.Find(s => s.name == name); } }

        public IEnumerator GetEnumerator() { return states.ToArray().GetEnumerator(); }

        public void AddClip(AnimationClip clip, string newName)
        {
            states.RemoveAll(s => s.name == newName);
            states.Add(new AnimationState(this, clip, newName));
        }

        public bool Play()
        {
            if (clip == null) return false;
            AnimationState state = states.Find(s => s.clip == clip);
            if (state == null) AddClip(clip, clip.name);
            return Play(state == null ? clip.name : state.name);
        }

        // Stops the other states of its layer and plays this one at full weight, from where its time is.
        public bool Play(string animation)
        {
            AnimationState state = this[animation];
            if (state == null) return false;
            foreach (AnimationState s in states)
                if (s != state && s.layer == state.layer) s.Halt();
            state.FadeTo(1f, 0f);
            state.enabled = true;
            return true;
        }

        public void CrossFade(string animation) { CrossFade(animation, 0.3f); }

        public void CrossFade(string animation, float fadeLength)
        {
            AnimationState state = this[animation];
            if (state == null) return;
            foreach (AnimationState s in states)
                if (s != state && s.layer == state.layer && s.enabled) s.FadeTo(0f, fadeLength);
            if (!state.enabled) state.weight = 0f;
            state.enabled = true;
            state.FadeTo(1f, fadeLength);
        }

        // Starts the state from its beginning once no other state plays (QueueMode.CompleteOthers).
        public AnimationState PlayQueued(string animation)
        {
            AnimationState state = this[animation];
            if (state == null) return null;
            queue.Add(state);
            StartQueued();
            return state;
        }

        public void Stop()
        {
            foreach (AnimationState s in states) s.Halt();
            queue.Clear();
        }

        public void Stop(string name)
        {
            AnimationState state = this[name];
            if (state != null) state.Halt();
        }

        // Poses the object at the states' times: nothing is posed in the stand-in.
        public void Sample() { }

        internal void Listen()
        {
            if (listed) return;
            listed = true;
            playing.Add(this);
        }

        void StartQueued()
        {
            if (queue.Count > 0 && !isPlaying)
            {
                AnimationState q = queue[0];
                queue.RemoveAt(0);
                q.time = q.speed < 0f ? q.length : 0f;
                q.FadeTo(1f, 0f);
                q.enabled = true;
            }
        }

        internal static void Tick(float deltaTime)
        {
            for (int i = playing.Count - 1; i >= 0; i--)
            {
                Animation a = playing[i];
                if (a)
                {
                    if (!a.enabled || !a.gameObject.Live) continue;
                    foreach (AnimationState s in a.states.ToArray()) s.Advance(deltaTime);
                    a.StartQueued();
                    if (a.isPlaying || a.queue.Count > 0) continue;
                }
                a.listed = false;
                playing.RemoveAt(i);
            }
        }
    }

    public sealed class Animator : Behaviour
    {
        public float speed { get; set; } = 1f;

        // Nothing is animated, so the parameters go nowhere.
        public void SetBool(string name, bool value) { }
        public void SetTrigger(string name) { }
    }
}
