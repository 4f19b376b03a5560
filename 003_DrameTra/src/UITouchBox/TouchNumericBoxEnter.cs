using System.Threading.Tasks;

namespace UITouchBox
{
    /// <summary>
    /// The numeric touch box that presses Enter once its keypad's OK has filled it, as
    /// TouchAlphaNumericBoxEnter does for text, so the window's Enter handling takes the value.
    /// </summary>
    public class TouchNumericBoxEnter : TouchNumericBox
    {
        protected override void OnKeypadConfirmed()
        {
            Task.Delay(100).ContinueWith(_ => System.Windows.Forms.SendKeys.SendWait("{ENTER}"));
        }
    }
}
