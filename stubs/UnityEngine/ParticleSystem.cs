// Stand-in for UnityEngine.ParticleSystem (Unity engine): plays, pauses and stops; no particles are
// simulated (Emit only counts them).
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public struct Particle
        {
            public Vector3 position { get; set; }
            public float startSize { get; set; }
            public Color32 startColor { get; set; }
        }

        public bool isPlaying { get; private set; }
        public bool isPaused { get; private set; }
        public float startSize { get; set; } = 1f;
        public int maxParticles { get; set; } = 1000;
        public void Play() { isPlaying = true; isPaused = false; }
        public void Pause() { if (isPlaying) { isPlaying = false; isPaused = true; } }
        public void Stop() { isPlaying = false; isPaused = false; }
        public bool IsAlive() { return isPlaying; }
        public int GetParticles(Particle[] particles) { return 0; }
        /// <summary>Particles emitted so far.</summary>
        public int particleCount { get; private set; }
        public void Emit(int count) { particleCount += count; }
    }
}
