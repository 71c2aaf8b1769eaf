/*
 * Bundles an on/off state, a GUIContent label with tooltip, and an action; the copy constructor
 * shares the same GUIContent and action objects.
 */
using UnityEngine;

namespace Tin.Editor
{
    public class ToggleData
    {
        public bool state;
        public GUIContent content;
        public System.Action routine;

        public ToggleData(bool s, string title, string tooltip, System.Action _routine)
        {
            state = s;
            content = new GUIContent(title, tooltip);
            routine = _routine;
        }

        public ToggleData(ToggleData d)
        {
            state = d.state;
            content = d.content;
            routine = d.routine;
        }
    }
}
