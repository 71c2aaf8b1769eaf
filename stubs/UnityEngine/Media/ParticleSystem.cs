// Stand-in for Unity's ParticleSystem (UnityEngine): nothing is drawn; it counts what it was asked to emit.
namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public int particleCount { get; private set; }

        public void Play()
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }

        public void Emit(int count)
        {
            particleCount += count;
        }
    }
}
