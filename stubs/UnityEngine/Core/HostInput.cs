// Stand-in for the Unity player's input feed: keys, text and taps handed to Input frame by frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public static partial class Host
    {
        static readonly List<KeyCode> pressed = new List<KeyCode>();
        static readonly List<KeyCode> released = new List<KeyCode>();
        static string typed = "";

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
            Input.held.Clear();
            Input.down.Clear();
            Input.up.Clear();
            Input.touchList.Clear();
            Input.inputString = "";
            Input.mousePosition = Vector3.zero;
            Screen.Reset();
        }

        static void InputFrame()
        {
            Input.down.Clear();
            Input.up.Clear();
            foreach (KeyCode key in released)
            {
                Input.held.Remove(key);
                Input.up.Add(key);
            }
            released.Clear();
            foreach (KeyCode key in pressed)
            {
                Input.held.Add(key);
                Input.down.Add(key);
                released.Add(key);
            }
            pressed.Clear();
            Input.inputString = typed;
            typed = "";
        }
    }
}
