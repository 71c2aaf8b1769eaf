// Stand-in for Unity's UnityEngine.UI.InputField: the text and its edit events; focus is a flag.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        [Serializable]
        public class OnChangeEvent : UnityEvent<string> { }
        [Serializable]
        public class SubmitEvent : UnityEvent<string> { }

        string m_Text = "";

        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
        public bool isFocused { get; private set; }

        public string text
        {
            get { return m_Text; }
            set
            {
                string v = value ?? "";
                if (m_Text == v)
                    return;
                m_Text = v;
                onValueChanged.Invoke(v);
            }
        }

        public void ActivateInputField()
        {
            // Focus is set at once here, while Unity sets isFocused only on the next update after
            // ActivateInputField.
            isFocused = true;
        }

        public void DeactivateInputField()
        {
            isFocused = false;
        }
    }
}
