// Stand-in for Notification.Wpf (toast notifications for WPF), which the NuGet mirror does not
// serve: where on the screen toasts appear.
namespace Notification.Wpf.Controls
{
    public enum NotificationPosition
    {
        TopCenter,
        BottomRight
    }
}

namespace Notification.Wpf.Constants
{
    using Notification.Wpf.Controls;

    public static class NotificationConstants
    {
        /// <summary>
        /// Screen corner or edge of the toasts shown after it is set; it applies to the whole
        /// process.
        /// </summary>
        public static NotificationPosition MessagePosition { get; set; } = NotificationPosition.BottomRight;
    }
}
