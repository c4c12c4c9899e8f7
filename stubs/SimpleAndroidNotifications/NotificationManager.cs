// Stand-in for the Simple Android Notifications asset's NotificationManager (namespace
// Assets.SimpleAndroidNotifications). It schedules nothing on a device: it records what is
// scheduled and cancelled, and logs it. The asset's NotificationParams (with its enums) is in the
// game's own tree (001_DBData/src/Assets/SimpleAndroidNotifications/), which the stand-ins cannot
// reference, so SendCustom takes it as an object and reads its public fields by name (dynamic).
using System.Collections.Generic;
using UnityEngine;

namespace Assets.SimpleAndroidNotifications
{
	public static class NotificationManager
	{
		/// <summary>
		/// The NotificationParams now scheduled, by id; sending again with the same id replaces one.
		/// </summary>
		public static readonly Dictionary<int, object> Scheduled = new Dictionary<int, object>();

		public static void SendCustom(object notificationParams)
		{
			dynamic p = notificationParams;
			int id = p.Id;
			Scheduled[id] = notificationParams;
			Debug.Log("Notification " + id + " scheduled in " + p.Delay + ": " + p.Title + " / " + p.Message);
		}

		public static void Cancel(int id)
		{
			Scheduled.Remove(id);
			Debug.Log("Notification " + id + " cancelled");
		}
	}
}
