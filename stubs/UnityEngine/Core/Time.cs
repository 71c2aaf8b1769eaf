// Stand-in for Unity's Time (UnityEngine): simulated time advanced by Host.Step.
namespace UnityEngine
{
    public static class Time
    {
        internal static float levelLoadTime;
        static double m_Time;
        static double m_UnscaledTime;

        public static float time
        {
            get { return (float)m_Time; }
        }

        /// <summary>
        /// Sums the host's simulated steps without scaling; Unity's is wall-clock time and also
        /// moves within a frame.
        /// </summary>
        public static float realtimeSinceStartup
        {
            get { return (float)m_UnscaledTime; }
        }

        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float timeScale { get; set; } = 1f;

        public static float timeSinceLevelLoad
        {
            get { return time - levelLoadTime; }
        }

        internal static void Reset()
        {
            m_Time = 0;
            m_UnscaledTime = 0;
            deltaTime = 0f;
            unscaledDeltaTime = 0f;
            frameCount = 0;
            timeScale = 1f;
            levelLoadTime = 0f;
        }

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            m_UnscaledTime += (double)(decimal)dt;
            deltaTime = dt * timeScale;
            m_Time += (double)(decimal)dt * timeScale;
        }
    }
}
