/*
 * Declares the notification icon choices and the scheduling modes: plain scheduling, exact timing,
 * or exact timing allowed while the device idles.
 */
namespace Assets.SimpleAndroidNotifications
{
    /// <summary>
    /// Icon for notifications.
    /// </summary>
    public enum NotificationIcon
    {
        Bell,
        Clock,
        Event,
        Heart,
        Message,
        Star
    }

    public enum NotificationExecuteMode
    {
        Schedule,
        Exact,
        ExactAndAllowWhileIdle
    }
}
