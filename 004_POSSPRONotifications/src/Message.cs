using System;
using System.Windows;
using System.Windows.Controls;

namespace POSSPRO_Notifications
{
    /// <summary>
    /// Message boxes, toasts and yes/no confirmations for every part of the program. Calls coming
    /// from other threads are marshalled onto the UI dispatcher. This assembly sits below the
    /// models, so nothing here may log through LorroNia.
    /// </summary>
    public static class Message
    {
        /// <summary>
        /// Shows the message box and returns the pressed button's MessageBoxResult name ("OK",
        /// "Yes", "No", "Cancel"), or an empty string if the box could not be shown.
        /// </summary>
        public static string Show(Window owner, string message, string title = "", MessageBoxButton button = MessageBoxButton.OK, MessageBoxImage image = MessageBoxImage.None, string OK_button_text = "OK", string Cancel_button_text = "Cancel", string Yes_button_text = "Yes", string No_button_text = "No", bool copyButtonVisible = false)
        {
            try
            {
                WpfMessageBoxLibrary.WpfMessageBoxProperties properties = new WpfMessageBoxLibrary.WpfMessageBoxProperties
                {
                    Header = title,
                    Title = "",
                    Text = message,
                    Image = image,
                    Button = button,
                    ButtonOkText = OK_button_text,
                    ButtonCancelText = Cancel_button_text,
                    ButtonYesText = Yes_button_text,
                    ButtonNoText = No_button_text,
                    copyButtonVisible = copyButtonVisible
                };

                if (Application.Current == null || Application.Current.Dispatcher.CheckAccess())
                {
                    return WpfMessageBoxLibrary.WpfMessageBox.Show(owner, ref properties).ToString();
                }

                string result = string.Empty;
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    result = WpfMessageBoxLibrary.WpfMessageBox.Show(owner, ref properties).ToString();
                }));
                return result;
            }
            catch { return string.Empty; }
        }

        /// <summary>
        /// The same box with one caption for its OK button.
        /// </summary>
        public static string Show(Window owner, string message, string title, MessageBoxButton button, MessageBoxImage image, string BTN1TXT)
        {
            return Show(owner, message, title, button, image, BTN1TXT, "Cancel", "Yes", "No", false);
        }

        /// <summary>
        /// With showImmediately false the box is queued on the UI dispatcher and the caller goes on
        /// at once (the result is then empty); with true it is shown before the call returns.
        /// </summary>
        public static string Show(Window owner, string message, string title, MessageBoxButton button, MessageBoxImage image, bool showImmediately)
        {
            if (showImmediately || Application.Current == null)
            {
                return Show(owner, message, title, button, image, "OK", "Cancel", "Yes", "No", false);
            }
            Application.Current.Dispatcher.BeginInvoke(new Action(() => Show(owner, message, title, button, image, "OK", "Cancel", "Yes", "No", false)));
            return string.Empty;
        }

        /// <summary>
        /// Shows a toast that closes itself; it never blocks the caller and never throws.
        /// </summary>
        public static void Notify(string message, string title, ToastNotificationType type)
        {
            try
            {
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        ToastNotificationWindow toast = new ToastNotificationWindow(title, message, type);
                        toast.ShowActivated = false;
                        toast.Topmost = true;
                        toast.WindowStyle = WindowStyle.None;
                        toast.ResizeMode = ResizeMode.NoResize;
                        toast.ShowInTaskbar = false;
                        toast.Loaded += (s, e) =>
                        {
                            toast.Left = (SystemParameters.WorkArea.Width - toast.ActualWidth) / 2;
                            toast.Top = SystemParameters.WorkArea.Top + 10;
                        };
                        toast.Show();
                        toast.ForceEnable();

                        // Errors stay longest, as the other notification helpers of the program do.
                        int seconds = type == ToastNotificationType.Error ? 15 : type == ToastNotificationType.Success ? 5 : 10;
                        System.Windows.Threading.DispatcherTimer timer = new System.Windows.Threading.DispatcherTimer { Interval = TimeSpan.FromSeconds(seconds) };
                        timer.Tick += (s, e) => { timer.Stop(); toast.Close(); };
                        timer.Start();
                    }
                    catch { /* a toast never breaks the caller */ }
                }));
            }
            catch { /* no application, e.g. a background run */ }
        }

        /// <summary>
        /// Only an explicit "No" counts as refusal; the button that triggered the action is then
        /// enabled again.
        /// </summary>
        public static bool UserValidatedAction(string question, Window owner, Button sender = null)
        {
            string answer = Show(owner, question, "Confirm Action", MessageBoxButton.YesNo, MessageBoxImage.Question, "", "", "Yes", "No");
            if (answer == "No")
            {
                if (sender != null)
                {
                    sender.IsEnabled = true;
                }
                return false;
            }
            return true;
        }
    }
}
