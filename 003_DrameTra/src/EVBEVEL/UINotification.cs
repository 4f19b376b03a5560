/*
 * Shows the application's toast notifications and modal message boxes. ShowNotification maps a
 * Notification.Wpf type to a background brush, a FontAwesome icon and a display time, then shows
 * the toast on the UI thread; errors and warnings also play a system sound. ShowMessageBox wraps
 * WpfMessageBoxLibrary and returns the clicked button as a string, which UserValidatedAction uses
 * for yes/no confirmation. Both swallow exceptions.
 */
using System;
using System.Windows;
using System.Windows.Media;
using FontAwesome.WPF;
using System.Media;

namespace EVBEVEL
{
    public class UINotification
    {
        /// <summary>
        /// Shared by every ShowNotification call and overwritten on each one, these fields hold the
        /// brush and icon of the most recent toast.
        /// </summary>
        public static SolidColorBrush backgroundColor = new SolidColorBrush();
        public static ImageSource icon = null;

        /// <summary>
        /// Any unknown name, including the empty string, gives gray.
        /// </summary>
        private static SolidColorBrush GetColor(string color)
        {
            BrushConverter converter = new BrushConverter();
            switch (color)
            {
                case "red":
                    return (SolidColorBrush)converter.ConvertFromString("#FFEE0000");
                case "blue":
                    return (SolidColorBrush)converter.ConvertFromString("#FF4D9CC7");
                case "green":
                    return (SolidColorBrush)converter.ConvertFromString("#FF15A436");
                case "orange":
                    return (SolidColorBrush)converter.ConvertFromString("#FFF09800");
                default:
                    return new SolidColorBrush(Colors.Gray);
            }
        }

        /// <summary>
        /// Icons are white glyphs at size 10. Any unmatched name, such as "exclamation", gives the
        /// plain Exclamation icon.
        /// </summary>
        private static ImageSource GetIcon(string icon)
        {
            switch (icon)
            {
                case "times":
                    return ImageAwesome.CreateImageSource(FontAwesomeIcon.Times, Brushes.White, 10);

                case "infoCircle":
                    return ImageAwesome.CreateImageSource(FontAwesomeIcon.InfoCircle, Brushes.White, 10);

                case "check":
                    return ImageAwesome.CreateImageSource(FontAwesomeIcon.Check, Brushes.White, 10);

                case "exclamationTriangle":
                    return ImageAwesome.CreateImageSource(FontAwesomeIcon.ExclamationTriangle, Brushes.White, 10);

                default:
                    return ImageAwesome.CreateImageSource(FontAwesomeIcon.Exclamation, Brushes.White, 10);
            }
        }

        /// <summary>
        /// Any failure, including a missing Application.Current, is discarded without logging.
        /// </summary>
        public static void ShowNotification(string title, string message, Notification.Wpf.NotificationType type, double expiresAfter = 5)
        {
            try
            {
                // Dispatcher.Invoke runs the body synchronously on the UI thread, so callers on
                // background threads can use this method; they wait until the body has run.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    var notificationManager = new Notification.Wpf.NotificationManager();
                    if (type == Notification.Wpf.NotificationType.Error)
                    {
                        backgroundColor = GetColor("red");
                        icon = GetIcon("times");
                    }
                    else if (type == Notification.Wpf.NotificationType.Notification)
                    {
                        backgroundColor = GetColor("blue");
                        icon = GetIcon("infoCircle");
                    }
                    else if (type == Notification.Wpf.NotificationType.Information)
                    {
                        backgroundColor = GetColor("blue");
                        icon = GetIcon("infoCircle");
                    }
                    else if (type == Notification.Wpf.NotificationType.Success)
                    {
                        backgroundColor = GetColor("green");
                        icon = GetIcon("check");
                    }
                    else if (type == Notification.Wpf.NotificationType.Warning)
                    {
                        backgroundColor = GetColor("orange");
                        icon = GetIcon("exclamationTriangle");
                    }
                    else
                    {
                        backgroundColor = GetColor("");
                        icon = GetIcon("exclamation");
                    }

                    //-- Screen Position
                    Notification.Wpf.Constants.NotificationConstants.MessagePosition = Notification.Wpf.Controls.NotificationPosition.TopCenter;

                    //-- Expiration
                    if (expiresAfter == 5)
                    {
                        // Only the default of 5 seconds is replaced, so an explicit 5 is treated
                        // the same way. For example, an Error with the default shows for 15
                        // seconds, while an Error passed 3 keeps 3; Notification and other types
                        // keep 5.
                        if (type == Notification.Wpf.NotificationType.Error)
                        {
                            expiresAfter = 15; //-- Error message for 15 seconds
                        }
                        else if (type == Notification.Wpf.NotificationType.Warning)
                        {
                            expiresAfter = 10; //-- Warning message for 10 seconds
                        }
                        else if (type == Notification.Wpf.NotificationType.Information)
                        {
                            expiresAfter = 10; //-- Information messages for 10 seconds
                        }
                        else if (type == Notification.Wpf.NotificationType.Success)
                        {
                            expiresAfter = 5; //-- Success messages for 5 seconds
                        }
                    }

                    var model = new Notification.Wpf.NotificationContent
                    {
                        Title = title,
                        Message = message,
                        Type = type,
                        Background = backgroundColor,
                        Icon = icon
                    };

                    // Shown with an empty area name, the computed lifetime in seconds, and
                    // DoNothing for both callbacks.
                    notificationManager.Show(model, "", TimeSpan.FromSeconds(expiresAfter), () => DoNothing(), () => DoNothing(), true, false);

                    if (type == Notification.Wpf.NotificationType.Error || type == Notification.Wpf.NotificationType.Warning)
                    {
                        SystemSounds.Asterisk.Play();
                    }
                }));
            }
            catch { /* Do Nothing */ }
        }

        public static void DoNothing(){/* Do Nothing */}
        
        /// <summary>
        /// Returns the name of the MessageBoxResult, such as "Yes", "No", "OK" or "Cancel", or an
        /// empty string if showing the box throws. The title argument becomes the Header, and the
        /// window Title stays empty.
        /// </summary>
        public static string ShowMessageBox(Window owner, string message, string title, MessageBoxButton messageBoxButton, MessageBoxImage messageBoxImage, string okText = "OK", string cancelText = "Cancel", string yesText = "Yes", string noText = "No", bool copyButtonVisible = false)
        {
            try
            {
                WpfMessageBoxLibrary.WpfMessageBoxProperties properties = new WpfMessageBoxLibrary.WpfMessageBoxProperties
                {
                    Header = title,
                    Title = "",
                    Text = message,
                    Image = messageBoxImage,
                    Button = messageBoxButton,
                    ButtonCancelText = cancelText,
                    ButtonOkText = okText,
                    ButtonNoText = noText,
                    ButtonYesText = yesText,
                    IsCheckBoxChecked = false,
                    IsCheckBoxVisible = false,
                    IsTextBoxVisible = false,
                    TextBoxText = "",
                    CheckBoxText = "",
                    copyButtonVisible = copyButtonVisible
                };

                // properties is passed by ref, so the library can write back into it; only the
                // returned result is used here.
                MessageBoxResult result = WpfMessageBoxLibrary.WpfMessageBox.Show(owner, ref properties);

                return result.ToString();
            }
            catch { return string.Empty; }
        }

        /// <summary>
        /// Asks a Yes/No question. Only the answer "No" returns false; any other result, including
        /// the empty string from a box that failed, returns true.
        /// </summary>
        public static bool UserValidatedAction(string questionMessage, System.Windows.Window ownerWindow, object sender = null)
        {
            bool is_sender_null = sender == null;
            System.Windows.Controls.Button val_button = is_sender_null ? null : sender as System.Windows.Controls.Button;
            var user_answer = ShowMessageBox(ownerWindow, questionMessage, "Confirm Action", MessageBoxButton.YesNo, MessageBoxImage.Question, "", "", "Yes", "No");
            if (user_answer == "No")
            {
                // On No, a Button passed as sender is re-enabled. On any other answer, or when
                // sender is not a Button, nothing changes.
                if (val_button != null)
                {
                    val_button.IsEnabled = true;
                }
                return false;
            }
            else
            {
                return true;
            }
        }
    }
}
