// Stand-in for UnityEngine.TouchScreenKeyboard (Unity engine): the host's `type TEXT` finishes the open keyboard.
namespace UnityEngine
{
    public enum TouchScreenKeyboardType { Default, ASCIICapable, NumbersAndPunctuation, URL, NumberPad, PhonePad, NamePhonePad, EmailAddress }

    public class TouchScreenKeyboard
    {
        internal static TouchScreenKeyboard current;

        public string text { get; set; }

        public bool done { get; internal set; }

        public bool active { get { return !done; } set { if (!value) done = true; } }

        /// <summary>
        /// Only the text is kept; the other options are ignored here.
        /// </summary>
        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType type = TouchScreenKeyboardType.Default, bool autocorrection = true, bool multiline = false, bool secure = false, bool alert = false)
        {
            current = new TouchScreenKeyboard { text = text };
            Engine.Write("Keyboard open");
            return current;
        }
    }
}
