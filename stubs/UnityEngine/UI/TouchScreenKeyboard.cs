// Stand-in for Unity's TouchScreenKeyboard (UnityEngine): no keyboard shows; it holds the text it was opened with.
namespace UnityEngine
{
    public enum TouchScreenKeyboardType { Default = 0, ASCIICapable = 1, NumbersAndPunctuation = 2, URL = 3, NumberPad = 4, PhonePad = 5, NamePhonePad = 6, EmailAddress = 7 }

    public class TouchScreenKeyboard
    {
        public string text { get; set; }
        public bool done { get; set; }

        TouchScreenKeyboard(string text)
        {
            this.text = text;
        }

        public static TouchScreenKeyboard Open(string text)
        {
            return new TouchScreenKeyboard(text);
        }

        /// <summary>
        /// The keyboard type and flags are ignored here, while Unity applies them to the keyboard
        /// it shows.
        /// </summary>
        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure)
        {
            return new TouchScreenKeyboard(text);
        }
    }
}
