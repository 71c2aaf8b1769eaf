// Stand-in for the Unity player's input feed: keys, text, taps, drags and the wheel handed to Input frame by frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public static partial class Host
    {
        static readonly List<KeyCode> pressed = new List<KeyCode>();
        static readonly List<KeyCode> released = new List<KeyCode>();
        static string typed = "";
        static readonly Queue<Vector3> path = new Queue<Vector3>();
        static float scroll;

        // The key goes down in the next frame and up in the frame after; Return and Backspace also type, as in Unity.
        public static void PressKey(KeyCode key)
        {
            pressed.Add(key);
            if (key == KeyCode.Return || key == KeyCode.KeypadEnter)
                typed += "\n";
            else if (key == KeyCode.Backspace)
                typed += "\b";
        }

        // The text is Input.inputString in the next frame.
        public static void TypeString(string text)
        {
            typed += text;
        }

        // The mouse goes down at that screen point (pixels, origin bottom-left) in the next frame and up in the frame after.
        public static void Tap(Vector2 screenPosition)
        {
            Input.mousePosition = screenPosition;
            pressed.Add(KeyCode.Mouse0);
        }

        // The mouse goes down at from in the next frame, moves to to over that many frames, and goes up in the frame after;
        // the UI object under it gets the drag events (DragFrame).
        public static void Drag(Vector2 from, Vector2 to, int frames)
        {
            for (int i = 0; i <= frames; i++)
                path.Enqueue(Vector2.Lerp(from, to, (float)i / Mathf.Max(frames, 1)));
            pressed.Add(KeyCode.Mouse0);
        }

        // The amount is Input.GetAxis("Mouse ScrollWheel") in the next frame.
        public static void Scroll(float amount)
        {
            scroll += amount;
        }

        public static void SetScreen(int width, int height)
        {
            Screen.SetResolution(width, height, true);
            Screen.orientation = width > height ? ScreenOrientation.LandscapeLeft : ScreenOrientation.Portrait;
        }

        static void ResetInput()
        {
            pressed.Clear();
            released.Clear();
            typed = "";
            path.Clear();
            scroll = 0;
            Input.held.Clear();
            Input.down.Clear();
            Input.up.Clear();
            Input.touchList.Clear();
            Input.inputString = "";
            Input.scrollWheel = 0;
            Input.mousePosition = Vector3.zero;
            dragged = null;
            Screen.Reset();
        }

        static void InputFrame()
        {
            Input.down.Clear();
            Input.up.Clear();
            // A dragged button stays held until its path is walked.
            released.RemoveAll(key =>
            {
                if (key == KeyCode.Mouse0 && path.Count > 0) return false;
                Input.held.Remove(key);
                Input.up.Add(key);
                return true;
            });
            foreach (KeyCode key in pressed)
            {
                Input.held.Add(key);
                Input.down.Add(key);
                released.Add(key);
            }
            pressed.Clear();
            Input.inputString = typed;
            typed = "";
            if (path.Count > 0) Input.mousePosition = path.Dequeue();
            Input.scrollWheel = scroll;
            scroll = 0;
            DragFrame();
        }
    }
}
