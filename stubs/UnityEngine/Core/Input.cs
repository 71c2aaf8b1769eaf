// Stand-in for Unity's Input (UnityEngine): keys, text, taps, drags and the wheel the host hands in frame by frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> up = new HashSet<KeyCode>();
        internal static readonly List<Touch> touchList = new List<Touch>();

        public static string inputString { get; internal set; } = "";
        public static Vector3 mousePosition { get; internal set; }
        public static Vector3 acceleration { get; internal set; }
        internal static float scrollWheel;

        public static bool GetKey(KeyCode key)
        {
            return held.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return down.Contains(key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return up.Contains(key);
        }

        public static bool GetMouseButton(int button)
        {
            return held.Contains(KeyCode.Mouse0 + button);
        }

        public static bool GetMouseButtonDown(int button)
        {
            return down.Contains(KeyCode.Mouse0 + button);
        }

        public static bool GetMouseButtonUp(int button)
        {
            return up.Contains(KeyCode.Mouse0 + button);
        }

        public static float GetAxis(string axisName)
        {
            // Every other axis name gives 0 in this stub, unlike Unity, which returns values for
            // axes set up in the Input Manager and throws an ArgumentException for names that are
            // not set up.
            return axisName == "Mouse ScrollWheel" ? scrollWheel : 0f;
        }

        public static int touchCount
        {
            get { return touchList.Count; }
        }

        public static Touch GetTouch(int index)
        {
            return touchList[index];
        }

        public static Touch[] touches
        {
            get { return touchList.ToArray(); }
        }
    }
}
