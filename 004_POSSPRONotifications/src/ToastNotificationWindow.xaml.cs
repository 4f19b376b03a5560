/*
 * Shows a toast window with a title and message, colored and given an icon according to the
 * notification type, and closes it when the user clicks anywhere on its background border. The
 * native window handle is captured once the source is initialized, so ForceEnable does nothing if
 * it is called before that event.
 */
using FontAwesome.WPF;
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Interop;

namespace POSSPRO_Notifications
{
    /// <summary>
    /// Interaction logic for ToastNotificationWindow.xaml
    /// </summary>
    public partial class ToastNotificationWindow : Window
    {
        /// <summary>
        /// Stays IntPtr.Zero until SourceInitialized fires.
        /// </summary>
        private IntPtr _hwnd;

        /// <summary>
        /// Win32 call that turns mouse and keyboard input to the window on or off.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern bool EnableWindow(IntPtr hWnd, bool bEnable);

        public ToastNotificationWindow(string title, string message, ToastNotificationType type)
        {
            InitializeComponent();

            MessageTextBlock.Text = message;
            TitleTextBlock.Text = title;
            // Runs after the text is set; any value not listed in the switch gets a plain gray
            // background.
            SetNotificationType(type);

            // Store window handle
            SourceInitialized += (s, e) =>
                _hwnd = new WindowInteropHelper(this).Handle;

            // Handle the click event directly
            BackgroundBorder.PreviewMouseDown += (sender, e) =>
            {
                // PreviewMouseDown tunnels from the border toward its children, so marking it
                // handled keeps child elements from also getting the click.
                e.Handled = true;
                Close();
            };
        }

        // Method to force enable window
        public void ForceEnable()
        {
            try 
            {
                // Skips the native call while the handle has not yet been captured.
                if (_hwnd != IntPtr.Zero)
                {
                    EnableWindow(_hwnd, true);
                }
            }
            catch { }
        }

        private void SetNotificationType(ToastNotificationType type)
        {
            switch (type)
            {
                case ToastNotificationType.Success:
                    // Each case parses an ARGB hex string with FF alpha, so the brush is fully
                    // opaque.
                    Color color = (Color)ColorConverter.ConvertFromString("#FF15A436");
                    BackgroundBorder.Background = new SolidColorBrush(color);
                    IconTextBlock.Icon = FontAwesomeIcon.Check;
                    break;

                case ToastNotificationType.Information:
                    // Reuses the variable declared in the Success case, because all switch
                    // sections share one scope.
                    color = (Color)ColorConverter.ConvertFromString("#FF4D9CC7");
                    BackgroundBorder.Background = new SolidColorBrush(color);
                    IconTextBlock.Icon = FontAwesomeIcon.Info;
                    break;

                case ToastNotificationType.Error:
                    color = (Color)ColorConverter.ConvertFromString("#FFEE0000");
                    BackgroundBorder.Background = new SolidColorBrush(color);
                    IconTextBlock.Icon = FontAwesomeIcon.Close;
                    break;

                case ToastNotificationType.Warning:
                    color = (Color)ColorConverter.ConvertFromString("#FFF09800");
                    BackgroundBorder.Background = new SolidColorBrush(color);
                    IconTextBlock.Icon = FontAwesomeIcon.Exclamation;
                    break;

                default:
                    // The icon is left as it was, and only the background changes.
                    BackgroundBorder.Background = Brushes.LightGray;
                    break;
            }
        }
    }
}
