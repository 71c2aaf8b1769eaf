// Stand-in for Unity's immediate-mode GUI (UnityEngine.GUI, GUISkin, GUIStyle, GUIContent): nothing is drawn; each call hands back the value it was given.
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

        public static bool Button(Rect position, string text)
        {
            return false;
        }

        public static void Label(Rect position, string text)
        {
        }

        public static void Label(Rect position, string text, GUIStyle style)
        {
        }

        public static void Box(Rect position, string text)
        {
        }

        public static string TextArea(Rect position, string text)
        {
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
