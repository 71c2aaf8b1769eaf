// Stand-in for Unity's Screen (UnityEngine): a fixed-size screen the host can resize.
namespace UnityEngine
{
    public enum ScreenOrientation { Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4 }

    public enum DeviceOrientation { Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4 }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }

        /// <summary>
        /// The rate is always written as 60Hz, whereas Unity prints the mode's actual refresh rate.
        /// </summary>
        public override string ToString()
        {
            return width + " x " + height + " @ 60Hz";
        }
    }

    public sealed class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        static ScreenOrientation m_Orientation = ScreenOrientation.Portrait;

        public static int width { get; internal set; } = 1080;
        public static int height { get; internal set; } = 1920;
        public static float dpi { get; internal set; } = 420f;
        public static bool fullScreen { get; set; } = true;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static bool autorotateToPortrait { get; set; } = true;
        public static bool autorotateToPortraitUpsideDown { get; set; } = true;
        public static bool autorotateToLandscapeLeft { get; set; } = true;
        public static bool autorotateToLandscapeRight { get; set; } = true;
        public static bool lockCursor { get; set; }

        public static ScreenOrientation orientation
        {
            get { return m_Orientation; }
            set
            {
                m_Orientation = value;
                bool landscape = value == ScreenOrientation.LandscapeLeft || value == ScreenOrientation.LandscapeRight;
                if (landscape != (width > height))
                {
                    int w = width;
                    width = height;
                    height = w;
                }
            }
        }

        public static Resolution currentResolution
        {
            get { return new Resolution { width = width, height = height }; }
        }

        // The display modes of a desktop monitor and the current size, ascending as Unity lists them.
        public static Resolution[] resolutions
        {
            get
            {
                var modes = new System.Collections.Generic.List<Resolution>();
                foreach (int[] m in new[] { new[] { 1024, 768 }, new[] { 1280, 720 }, new[] { 1280, 1024 }, new[] { 1366, 768 }, new[] { 1600, 900 }, new[] { 1920, 1080 } })
                    modes.Add(new Resolution { width = m[0], height = m[1] });
                if (!modes.Contains(currentResolution)) modes.Add(currentResolution);
                modes.Sort((a, b) => a.width != b.width ? a.width.CompareTo(b.width) : a.height.CompareTo(b.height));
                return modes.ToArray();
            }
        }

        /// <summary>
        /// The refresh rate is dropped here, while Unity uses it as the preferred rate.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate)
        {
            SetResolution(width, height, fullscreen);
        }

        /// <summary>
        /// The new size applies at once, whereas Unity switches resolution only when the current
        /// frame ends.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }

        internal static void Reset()
        {
            width = 1080;
            height = 1920;
            dpi = 420f;
            fullScreen = true;
            m_Orientation = ScreenOrientation.Portrait;
        }
    }
}
