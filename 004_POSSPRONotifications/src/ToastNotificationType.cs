namespace POSSPRO_Notifications
{
    /// <summary>
    /// The kinds of toast the ToastNotificationWindow knows how to colour.
    /// </summary>
    public enum ToastNotificationType
    {
        Success,
        Information,
        Error,
        Warning
    }
}
