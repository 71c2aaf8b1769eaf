// Stand-in for Unity's ParticleSystem (UnityEngine): nothing is drawn; it is alive while playing.
namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }

        public bool IsAlive(bool withChildren)
        {
            return isPlaying;
        }

        public void Emit(int count)
        {
        }
    }
}
