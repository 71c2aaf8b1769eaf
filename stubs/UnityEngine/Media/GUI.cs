// Stand-in for Unity's immediate-mode GUI (UnityEngine.GUI, GUISkin, GUIStyle, GUIContent): nothing is drawn; each pass records its controls for the screen, and a button the host clicked or a text area it typed into answers so.
using System.Collections.Generic;

namespace UnityEngine
{
    public class GUIContent
    {
        public string text { get; set; }

        public GUIContent(string text)
        {
            this.text = text;
        }

        public GUIContent(string text, string tooltip)
        {
            this.text = text;
        }
    }

    public class GUIStyle
    {
        public string name { get; set; }
        public TextAnchor alignment { get; set; }
        public int fontSize { get; set; }

        // One line per newline and per wrap, at a fixed character width of half the line height.
        public float CalcHeight(GUIContent content, float width)
        {
            float lineHeight = fontSize > 0 ? fontSize * 1.2f : 16f;
            int perLine = Mathf.Max(1, (int)(width / (lineHeight * 0.5f)));
            int lines = 0;
            foreach (string line in (content.text ?? "").Split('\n'))
                lines += Mathf.Max(1, (line.Length + perLine - 1) / perLine);
            return lines * lineHeight;
        }
    }

    public class GUISkin : ScriptableObject
    {
        readonly Dictionary<string, GUIStyle> styles = new Dictionary<string, GUIStyle>();

        public GUIStyle textArea
        {
            get { return GetStyle("textarea"); }
        }

        public GUIStyle GetStyle(string styleName)
        {
            string key = styleName.ToLowerInvariant();
            GUIStyle style;
            if (!styles.TryGetValue(key, out style))
            {
                style = new GUIStyle();
                style.name = styleName;
                styles[key] = style;
            }
            return style;
        }
    }

    public static class GUI
    {
        static GUISkin s_Skin;

        public static GUISkin skin
        {
            get
            {
                if (s_Skin == null)
                    s_Skin = ScriptableObject.CreateInstance<GUISkin>();
                return s_Skin;
            }
            set { s_Skin = value; }
        }

        // What the last pass drew, for the screen; the clicks and typing the host handed to the next pass.
        internal static readonly List<string> drawn = new List<string>();
        internal static readonly List<string> clicks = new List<string>();
        internal static readonly Dictionary<int, string> typed = new Dictionary<int, string>();
        internal static int focus, cursor;
        static int areas;

        internal static void BeginPass()
        {
            drawn.Clear();
            areas = 0;
        }

        internal static void EndPass()
        {
            clicks.Clear();
            typed.Clear();
        }

        public static bool Button(Rect position, string text)
        {
            drawn.Add("[" + text + "]");
            return clicks.Remove(text);
        }

        public static void Label(Rect position, string text)
        {
            if (!string.IsNullOrEmpty(text))
                drawn.Add(text);
        }

        public static void Label(Rect position, string text, GUIStyle style)
        {
            Label(position, text);
        }

        public static void Box(Rect position, string text)
        {
            Label(position, text);
        }

        // A focused text area takes the frame's typed characters at its cursor: '\n' or the Return key is a new line, '\b' deletes back.
        public static string TextArea(Rect position, string text)
        {
            int index = ++areas;
            string value;
            if (typed.TryGetValue(index, out value))
                text = value;
            text = text ?? "";
            if (index == focus)
            {
                cursor = Mathf.Min(cursor, text.Length);
                string keys = Input.inputString;
                if (keys.IndexOf('\n') < 0 && (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter)))
                    keys += "\n";
                foreach (char c in keys)
                {
                    if (c == '\b')
                    {
                        if (cursor > 0)
                            text = text.Remove(--cursor, 1);
                    }
                    else
                        text = text.Insert(cursor++, c == '\r' ? "\n" : c.ToString());
                }
            }
            drawn.Add("{TextArea" + index + "} " + text);
            return text;
        }

        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect)
        {
            return scrollPosition;
        }

        public static void EndScrollView()
        {
        }
    }
}
