/*
 * Holds a button label, an action, an optional colour and stored arguments; Click runs the action
 * with those arguments unless locked is set.
 */
using UnityEngine;

namespace Tin.Editor
{
    [System.Serializable]
    public class QuickButton
    {
        public System.Action<object[]> OnClick;
        public string Name;
        object[] Args;
        public Color? col;
        public bool locked;

        public QuickButton(string n, System.Action<object[]> c = null, params object[] args)
        {
            Name = n;
            OnClick = c;
            Args = args;
            col = new Color?();
        }
        public QuickButton(string n, System.Action<object[]> c = null, Color? _col = null, params object[] args)
        {
            Name = n;
            OnClick = c;
            col = _col;
            Args = args;
        }
        /// <summary>
        /// Wraps the parameterless action so Click can pass Args, which stays null here and is
        /// ignored by the wrapper.
        /// </summary>
        public QuickButton(string n, System.Action c = null, Color? _col = null)
        {
            Name = n;
            OnClick = (o) => c();
            col = _col;
        }
        public void Click()
        {
            if (!locked)
            {
                OnClick(Args);
            }
        }
    }
}
