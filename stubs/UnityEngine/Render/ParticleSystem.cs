// Stand-in for UnityEngine.ParticleSystem: main module settings and emitted particles kept; nothing is simulated.
using System.Collections.Generic;

namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public struct Particle
        {
            public Color32 startColor { get; set; }
        }

        public struct MinMaxGradient
        {
            public MinMaxGradient(Color color) { this.color = color; }
            public Color color { get; set; }
            public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
        }

        /// <summary>The main module: a view on its system's settings (writes go to the system, as in Unity).</summary>
        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }
            public bool loop { get { return ps.loop; } set { ps.loop = value; } }
            public float simulationSpeed { get { return ps.simulationSpeed; } set { ps.simulationSpeed = value; } }
            public int maxParticles { get { return ps.maxParticles; } set { ps.maxParticles = value; } }
            public MinMaxGradient startColor { get { return ps.startColor; } set { ps.startColor = value; } }
        }

        bool loop = true;
        float simulationSpeed = 1f;
        int maxParticles = 1000;
        MinMaxGradient startColor = Color.white;
        List<Particle> particles = new List<Particle>();

        public MainModule main { get { return new MainModule(this); } }

        internal override Component CloneFor(GameObject go)
        {
            var p = (ParticleSystem)base.CloneFor(go);
            p.particles = new List<Particle>(particles);
            return p;
        }

        IEnumerable<ParticleSystem> Tree(bool withChildren) { return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this }; }

        public void Play() { Play(true); }
        /// <summary>
        /// Play, Stop and Pause do nothing in this stub; in Unity they start, stop or pause the
        /// system's simulation.
        /// </summary>
        public void Play(bool withChildren) { }
        public void Stop() { Stop(true); }
        public void Stop(bool withChildren) { }
        public void Pause(bool withChildren) { }
        public void Clear() { Clear(true); }
        public void Clear(bool withChildren) { foreach (var p in Tree(withChildren)) p.particles.Clear(); }

        /// <summary>Adds count particles at the system's position, up to maxParticles.</summary>
        public void Emit(int count)
        {
            for (int i = 0; i < count && particles.Count < maxParticles; i++)
                particles.Add(new Particle { startColor = startColor.color });
        }
        public int GetParticles(Particle[] result)
        {
            int n = System.Math.Min(result.Length, particles.Count);
            particles.CopyTo(0, result, 0, n);
            return n;
        }
        public void SetParticles(Particle[] newParticles, int size)
        {
            particles = new List<Particle>();
            for (int i = 0; i < size && i < newParticles.Length && i < maxParticles; i++) particles.Add(newParticles[i]);
        }
    }
}
