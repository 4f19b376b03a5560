/*
 * Shows toast notifications and modal message boxes for a WPF app, running both through the
 * application dispatcher so they execute on the UI thread. ShowNotification maps the notification
 * type to a colour and icon via GetColor and GetIcon, stores them in the two static fields, then
 * hands them to a notification manager with a type-dependent lifetime. ShowMessageBox builds a
 * property set for the message box library, shows it synchronously and returns the chosen button
 * as a string. Both methods swallow any exception, so callers get no error signal beyond an empty
 * result from ShowMessageBox.
 */
using FontAwesome.WPF;
using Notification.Wpf;
using Notification.Wpf.Controls;
using Notification.Wpf.Constants;
using System;
using System.Windows.Media;
using WpfMessageBoxLibrary;
using System.Windows;

namespace EVBEVEL
{
    public class ClassLibraryNotification
    {
        /// <summary>
        /// Shared by every ShowNotification call. It is overwritten with the type's brush just
        /// before being read into the notification content, so between calls it holds the last
        /// type's brush.
        /// </summary>
        public static SolidColorBrush backgroundColor = new SolidColorBrush();
        public static ImageSource icon = null;

        /// <summary>
        /// Maps a colour name to a brush. Names are case-sensitive, and any name not listed,
        /// including a different casing, falls back to gray.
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
        /// Builds a white 10-unit FontAwesome glyph for the given name. Any unlisted name yields
        /// the plain exclamation glyph, which is how the unrecognised-type branch gets its icon.
        /// </summary>
        private static ImageSource GetIcon(string icon)
        {
            switch (icon)
            {

                case "times":
                    return ImageAwesome.CreateImageSource(FontAwesomeIcon.Close, Brushes.White, 10);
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

        public static void ShowNotification(string title, string message, NotificationType type, double expiresAfter = 5)
        {
            try
            {
                // Invoke blocks until the lambda finishes on the UI thread, so this method can be
                // called from worker threads. If no Application exists, the resulting exception is
                // caught below and nothing is shown.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    var notificationManager = new NotificationManager(null);



                    // Information and Notification share the blue info look. Only types not listed
                    // here get gray with an exclamation glyph.
                    if (type == NotificationType.Error)
                    {
                        backgroundColor = ClassLibraryNotification.GetColor("red");
                        icon = ClassLibraryNotification.GetIcon("times");
                    }
                    else if (type == NotificationType.Information)
                    {
                        backgroundColor = ClassLibraryNotification.GetColor("blue");
                        icon = ClassLibraryNotification.GetIcon("infoCircle");
                    }
                    else if (type == NotificationType.Notification)
                    {
                        backgroundColor = ClassLibraryNotification.GetColor("blue");
                        icon = ClassLibraryNotification.GetIcon("infoCircle");
                    }
                    else if (type == NotificationType.Success)
                    {
                        backgroundColor = ClassLibraryNotification.GetColor("green");
                        icon = ClassLibraryNotification.GetIcon("check");
                    }
                    else if (type == NotificationType.Warning)
                    {
                        backgroundColor = ClassLibraryNotification.GetColor("orange");
                        icon = ClassLibraryNotification.GetIcon("exclamationTriangle");
                    }
                    else
                    {
                        backgroundColor = ClassLibraryNotification.GetColor("");
                        icon = ClassLibraryNotification.GetIcon("exclamation");
                    }

                    // The position is assigned to a static member, so it is not tied to this
                    // manager instance.
                    NotificationConstants.MessagePosition = NotificationPosition.BottomRight;

                    // An expiry of exactly 5 is treated as the default and replaced per type:
                    // Error becomes 15 seconds, Warning and Information become 10, and Success and
                    // Notification keep 5. A caller who passes 5 explicitly gets the same
                    // replacement, while any other value is used as given.
                    if (expiresAfter == 5)
                    {
                        if (type == NotificationType.Error)
                            expiresAfter = 15;
                        else if (type == NotificationType.Warning)
                            expiresAfter = 10;
                        else if (type == NotificationType.Information)
                            expiresAfter = 10;
                        else if (type == NotificationType.Success)
                            expiresAfter = 5;
                    }

                    // DoNothing supplies both callback arguments, so neither callback has any
                    // effect.
                    notificationManager.Show(new NotificationContent() { Title = title, Message = message, Type = type, Background = ClassLibraryNotification.backgroundColor, Icon = ClassLibraryNotification.icon }, "", TimeSpan.FromSeconds(expiresAfter), () => DoNothing(), () => DoNothing(), true, false);

                    // Only Error and Warning get the system asterisk sound, which plays after Show
                    // returns.
                    if (type == NotificationType.Error || type == NotificationType.Warning)
                        System.Media.SystemSounds.Asterisk.Play();
                });
            }
            catch
            {
            }
        }

        /// <summary>
        /// Empty action passed to the notification manager as both callbacks in ShowNotification.
        /// </summary>
        public static void DoNothing() { }






        /// <summary>
        /// Returns the chosen button as the name of the MessageBoxResult value, such as "OK" or
        /// "Yes". Returns an empty string if showing the box throws.
        /// </summary>
        public static string ShowMessageBox(Window owner, string message, string title, MessageBoxButton messageBoxButton, MessageBoxImage messageBoxImage
           , string okText = "OK", string cancelText = "Cancel", string yesText = "Yes", string noText = "No", bool copyButtonVisible = false)
        {
            string result = string.Empty;
            try
            {
                // Declared outside the lambda so the dispatcher call can write the result back.
                // Invoke is synchronous, so the value is set before it is read below.
                MessageBoxResult messageBoxResult = MessageBoxResult.None;
                Application.Current.Dispatcher.Invoke(() =>
                {
                    // The caller's title goes into Header and Title is left blank. The checkbox
                    // and text box are hidden, so only the buttons and the optional copy button
                    // take input.
                    WpfMessageBoxProperties wpfMessageBoxProperties = new WpfMessageBoxProperties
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
                    // The ref parameter lets the library update the property set, but only the
                    // returned result is used here.
                    messageBoxResult = WpfMessageBox.Show(owner, ref wpfMessageBoxProperties);
                });
                result = messageBoxResult.ToString();
            }
            catch
            {
                result = string.Empty;
            }
            return result;
        }

    }
}
