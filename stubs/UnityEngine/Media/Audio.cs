// Stand-in for Unity's AudioSource and AudioClip (UnityEngine): nothing is heard; a source plays for its clip's length in game time.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            AudioClip clip = new AudioClip();
            clip.name = name;
            clip.length = frequency > 0 ? (float)lengthSamples / frequency : 0f;
            return clip;
        }
    }

    public sealed class AudioSource : Behaviour
    {
        float m_Volume = 1f;
        bool m_Playing;
        float m_StartTime;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float pitch { get; set; } = 1f;

        public float volume
        {
            get { return m_Volume; }
            set { m_Volume = Mathf.Clamp01(value); }
        }

        /// <summary>
        /// Keeps counting past the clip's end, even when looping, unlike Unity's playback position
        /// within the clip.
        /// </summary>
        public float time
        {
            get { return m_Playing ? (Time.time - m_StartTime) * Mathf.Abs(pitch) : 0f; }
        }

        public bool isPlaying
        {
            get
            {
                if (!m_Playing || clip == null)
                    return false;
                if (loop)
                    return true;
                return time < clip.length;
            }
        }

        public void Play()
        {
            if (clip == null)
                return;
            m_Playing = true;
            m_StartTime = Time.time;
        }

        public void Stop()
        {
            m_Playing = false;
        }

        /// <summary>
        /// Plays nothing, while Unity spawns a temporary source at that point.
        /// </summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
        {
        }
    }
}
