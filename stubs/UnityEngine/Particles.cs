// Stand-in for ParticleSystem: keeps state (emission, main values, emitted particles) without simulating.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public struct Particle
        {
            public Vector3 position { get; set; }
            public Vector3 velocity { get; set; }
            public Color32 startColor { get; set; }
            public float startSize { get; set; }
            public float remainingLifetime { get; set; }
            public float startLifetime { get; set; }
        }

        public struct EmissionModule
        {
            internal ParticleSystem ps;
            public bool enabled { get { return ps.emissionEnabled; } set { ps.emissionEnabled = value; } }
        }

        public struct MainModule
        {
            internal ParticleSystem ps;
            public int maxParticles { get { return ps.maxParticles; } set { ps.maxParticles = value; } }
            public float duration { get { return ps.duration; } set { ps.duration = value; } }
            public bool loop { get { return ps.loop; } set { ps.loop = value; } }
            public float startSizeMultiplier { get { return ps.startSizeMultiplier; } set { ps.startSizeMultiplier = value; } }
        }

        internal bool emissionEnabled = true;
        internal int maxParticles = 1000;
        internal float duration = 5f;
        internal bool loop = true;
        internal float startSizeMultiplier = 1f;
        internal float startLifetime = 5f;
        [NonSerialized] List<Particle> particles = new List<Particle>();
        [NonSerialized] bool playing;

        /// <summary>Total particles emitted with Emit (for tests).</summary>
        [NonSerialized] public int emittedCount;

        public EmissionModule emission { get { return new EmissionModule { ps = this }; } }
        public MainModule main { get { return new MainModule { ps = this }; } }
        public bool isPlaying { get { return playing; } }

        public void Play() { Play(true); }
        /// <summary>
        /// withChildren is ignored, so only this system plays; in Unity, passing true also plays
        /// its child particle systems.
        /// </summary>
        public void Play(bool withChildren) { playing = true; }
        public void Stop() { playing = false; }
        public void Stop(bool withChildren) { playing = false; }
        public void Clear() { particles.Clear(); }

        /// <summary>
        /// Unity simulates emitted particles, but here they sit at the transform's position with
        /// zero velocity, white colour and startSizeMultiplier as size, and they never move or age.
        /// </summary>
        public void Emit(int count)
        {
            emittedCount += count;
            for (int i = 0; i < count && particles.Count < maxParticles; i++)
                particles.Add(new Particle { position = transform.position, startColor = new Color32(255, 255, 255, 255), startSize = startSizeMultiplier, remainingLifetime = startLifetime, startLifetime = startLifetime });
        }

        public int GetParticles(Particle[] array)
        {
            int n = Math.Min(array.Length, particles.Count);
            for (int i = 0; i < n; i++) array[i] = particles[i];
            return n;
        }

        public void SetParticles(Particle[] array, int size)
        {
            particles.Clear();
            for (int i = 0; i < size && i < array.Length; i++) particles.Add(array[i]);
        }
    }
}
