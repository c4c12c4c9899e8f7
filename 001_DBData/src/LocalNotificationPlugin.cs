/*
 * Static wrapper that schedules and cancels local notifications through the
 * SimpleAndroidNotifications manager. It uses the numeric value of a NotificationTypes member as
 * the notification id, so scheduling and cancelling the same type address the same id.
 */
using System;

using Assets.SimpleAndroidNotifications;

using UnityEngine;

public class LocalNotificationPlugin {
    public static void CancelNotification(NotificationTypes type, string message)
    {
		CancelNotification(type);
    }

    public static void SetupNotification(NotificationTypes type, int seconds, string title, string message)
	{
		AndroidNotification((int)type, seconds, title, message);
	}

	private static void CancelNotification(NotificationTypes type)
    {
        NotificationManager.Cancel((int) type);
    }

    private static void AndroidNotification(int id, int seconds, string title, string message)
    {
        // The seconds become a TimeSpan delay; for example, 3600 yields one hour.
        var delay = new TimeSpan(0, 0, seconds);

        var notificationParams = new NotificationParams
        {
            Id = id,
            Delay = delay,
            Title = title,
            Message = message,
            Ticker = string.Empty,
            Sound = true,
            Vibrate = true,
            Light = true,
            SmallIcon = NotificationIcon.Heart,
            SmallIconColor = new Color(0, 0.5f, 0),
            LargeIcon = "app_icon"
        };

        NotificationManager.SendCustom(notificationParams);
    }
}
