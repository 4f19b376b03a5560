// Stand-in for InputSimulator (assembly WindowsInput), which the NuGet mirror does not serve. Only
// what the project calls: new InputSimulator().Keyboard.TextEntry(text). The text is typed into
// whatever control has the keyboard focus, through System.Windows.Forms.SendKeys.
using System.Text;
using System.Windows.Forms;

namespace WindowsInput
{
    public class InputSimulator
    {
        public InputSimulator()
        {
            Keyboard = new KeyboardSimulator();
        }

        public KeyboardSimulator Keyboard { get; private set; }
    }

    public class KeyboardSimulator
    {
        /// <summary>
        /// Types the text as key presses to the focused control and waits until they are
        /// processed.
        /// </summary>
        public void TextEntry(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return;
            }
            SendKeys.SendWait(EscapeForSendKeys(text));
        }

        /// <summary>
        /// SendKeys reads + ^ % ~ ( ) { } [ ] as commands; braces make them plain characters.
        /// A line break is sent as the Enter key.
        /// </summary>
        private static string EscapeForSendKeys(string text)
        {
            StringBuilder escaped = new StringBuilder(text.Length);
            foreach (char c in text)
            {
                switch (c)
                {
                    case '+':
                    case '^':
                    case '%':
                    case '~':
                    case '(':
                    case ')':
                    case '{':
                    case '}':
                    case '[':
                    case ']':
                        escaped.Append('{').Append(c).Append('}');
                        break;
                    case '\r':
                        break;
                    case '\n':
                        escaped.Append("{ENTER}");
                        break;
                    default:
                        escaped.Append(c);
                        break;
                }
            }
            return escaped.ToString();
        }
    }
}
