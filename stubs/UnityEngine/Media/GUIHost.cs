// Stand-in for Unity's IMGUI event loop: the OnGUI pass of each frame and the host's clicks and typing into it.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public static partial class Host
    {
        // After LateUpdate, as Unity's repaint: each live enabled behaviour draws its controls.
        static void GUIPass(List<MonoBehaviour> behaviours)
        {
            GUI.BeginPass();
            foreach (MonoBehaviour mb in behaviours)
                if (mb.started && mb.onEnableCalled && !mb.destroyed)
                    Call(mb, "OnGUI");
            GUI.EndPass();
        }

        // A GUI button drawn in the last pass with that label answers true in the next; "TextAreaN" takes the
        // keyboard focus with its cursor at the start, as a tap at its top-left corner.
        static bool GUIClick(string name)
        {
            if (GUI.drawn.Contains("[" + name + "]"))
            {
                GUI.clicks.Add(name);
                return true;
            }
            int index;
            if (name.StartsWith("TextArea") && int.TryParse(name.Substring(8), out index) && AreaDrawn(index))
            {
                GUI.focus = index;
                GUI.cursor = 0;
                return true;
            }
            return false;
        }

        // Typing over text area "TextAreaN": the next pass's GUI.TextArea call there returns the text.
        static bool GUIType(string name, string text)
        {
            int index;
            if (!name.StartsWith("TextArea") || !int.TryParse(name.Substring(8), out index) || !AreaDrawn(index))
                return false;
            GUI.typed[index] = text;
            return true;
        }

        static bool AreaDrawn(int index)
        {
            foreach (string line in GUI.drawn)
                if (line.StartsWith("{TextArea" + index + "} "))
                    return true;
            return false;
        }

        static void ListGUI(StringBuilder sb)
        {
            foreach (string line in GUI.drawn)
                sb.Append(line.Replace("\n", "\\n") + "\n");
        }
    }
}
