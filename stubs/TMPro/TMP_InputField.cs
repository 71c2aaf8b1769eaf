// Stand-in for TextMesh Pro's TMP_InputField (TMPro): the text and its edit events.
using System;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>
    /// There is no typing here: text changes only through its setter, and onEndEdit and onSubmit
    /// never fire.
    /// </summary>
    public class TMP_InputField : Selectable
    {
        [Serializable]
        public class OnChangeEvent : UnityEvent<string> { }
        [Serializable]
        public class SubmitEvent : UnityEvent<string> { }

        string m_Text = "";

        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
        public SubmitEvent onSubmit { get; set; } = new SubmitEvent();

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
    }
}
