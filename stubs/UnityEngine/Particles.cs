// Stand-in for the Unity engine (ParticleSystem, ParticleEmitter): emission at the system's rate and particles
// that move and age each frame, in the system's local space; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        public struct Particle
        {
            internal Vector3 velocity;

            public Vector3 position { get; set; }
            public float lifetime { get; set; }
        }

        static readonly List<ParticleSystem> running = new List<ParticleSystem>();

        static ParticleSystem()
        {
            Engine.ResetHooks.Add(() =>
            {
                foreach (ParticleSystem ps in running) ps.listed = false;
                running.Clear();
            });
        }

        float m_Duration = 5f, m_StartLifetime = 5f, m_StartSpeed = 5f;
        bool m_Loop = true;
        int m_MaxParticles = 1000;
        [NonSerialized] bool playing, listed;
        [NonSerialized] float m_Time, pendingEmission;
        [NonSerialized] List<Particle> particles = new List<Particle>();

        public float duration { get { return m_Duration; } }
        public float time { get { return m_Time; } }
        public float emissionRate { get; set; } = 10f;
        public bool enableEmission { get; set; } = true;
        public bool playOnAwake { get; set; } = true;
        public float startRotation { get; set; }
        /// <summary>
        /// This value and startRotation are only kept. New particles take no colour or rotation
        /// from them, unlike Unity, where each emitted particle starts with these values.
        /// </summary>
        public Color startColor { get; set; } = new Color(1f, 1f, 1f, 1f);

        public void Play()
        {
            foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>(true))
            {
                if (ps.playing) continue;
                ps.playing = true;
                ps.m_Time = ps.pendingEmission = 0f;
                ps.Listen();
            }
        }

        // Emission stops; the particles already out live their lifetime.
        public void Stop()
        {
            foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>(true))
            {
                ps.playing = false;
                ps.m_Time = ps.pendingEmission = 0f;
            }
        }

        public bool IsAlive() { return IsAlive(true); }

        public bool IsAlive(bool withChildren)
        {
            if (playing || particles.Count > 0) return true;
            if (!withChildren) return false;
            foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>(true))
                if (ps.playing || ps.particles.Count > 0) return true;
            return false;
        }

        public int GetParticles(Particle[] particles)
        {
            int count = Math.Min(particles.Length, this.particles.Count);
            this.particles.CopyTo(0, particles, 0, count);
            return count;
        }

        public void SetParticles(Particle[] particles, int size)
        {
            this.particles.Clear();
            for (int i = 0; i < size && i < particles.Length && i < m_MaxParticles; i++) this.particles.Add(particles[i]);
            if (this.particles.Count > 0) Listen();
        }

        void Listen()
        {
            if (listed) return;
            listed = true;
            running.Add(this);
        }

        void Advance(float deltaTime)
        {
            for (int i = particles.Count - 1; i >= 0; i--)
            {
                Particle p = particles[i];
                p.lifetime -= deltaTime;
                if (p.lifetime <= 0f) { particles.RemoveAt(i); continue; }
                p.position += p.velocity * deltaTime;
                particles[i] = p;
            }
            if (!playing) return;
            float span = deltaTime;
            m_Time += deltaTime;
            if (m_Time >= m_Duration)
            {
                if (m_Loop && m_Duration > 0f) m_Time %= m_Duration;
                else
                {
                    span -= m_Time - m_Duration;
                    m_Time = m_Duration;
                    playing = false;
                }
            }
            if (!enableEmission || span <= 0f) return;
            pendingEmission += Mathf.Max(0f, emissionRate) * span;
            int count = (int)pendingEmission;
            pendingEmission -= count;
            for (int i = Math.Min(count, m_MaxParticles - particles.Count); i > 0; i--)
            {
                // Every new particle starts at the local origin and heads straight along +z at
                // startSpeed. Unity spreads particles over its emitter shape, by default a cone,
                // so positions and directions here differ from the engine's.
                Particle p = new Particle();
                p.lifetime = m_StartLifetime;
                p.velocity = Vector3.forward * m_StartSpeed;
                particles.Add(p);
            }
        }

        internal static void Tick(float deltaTime)
        {
            for (int i = running.Count - 1; i >= 0; i--)
            {
                ParticleSystem ps = running[i];
                if (ps)
                {
                    if (!ps.gameObject.Live) continue;
                    ps.Advance(deltaTime);
                    if (ps.playing || ps.particles.Count > 0) continue;
                }
                ps.listed = false;
                running.RemoveAt(i);
            }
        }
    }

    public class ParticleEmitter : Component
    {
        public bool emit { get; set; } = true;
    }
}
