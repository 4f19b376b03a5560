// Stand-in for Notification.Wpf (toast notifications for WPF), which the NuGet mirror does not
// serve: the content of one toast.
using System.Windows.Media;

namespace Notification.Wpf
{
    public enum NotificationType
    {
        Error,
        Notification,
        Information,
        Success,
        Warning
    }

    public class NotificationContent
    {
        public string Title { get; set; }

        public string Message { get; set; }

        public NotificationType Type { get; set; }

        /// <summary>
        /// Background of the toast; null leaves the type's own colour.
        /// </summary>
        public Brush Background { get; set; }

        /// <summary>
        /// Picture shown left of the text; null shows none.
        /// </summary>
        public ImageSource Icon { get; set; }
    }
}
