// Part of the engine stand-in: ParticleSystem; it keeps its values and emits nothing.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public Color startColor { get; set; } = Color.white;

        public float startSpeed { get; set; } = 5f;

        public float startLifetime { get; set; } = 5f;

        public float startSize { get; set; } = 1f;

        public int maxParticles { get; set; } = 1000;

        public void Play()
        {
        }

        public void Stop()
        {
        }

        public void Clear()
        {
        }

        public void Emit(int count)
        {
        }

        public void Simulate(float t)
        {
        }
    }
}
