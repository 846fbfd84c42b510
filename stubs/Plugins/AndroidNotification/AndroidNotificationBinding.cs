// Stand-in for the Android local-notification plugin's AndroidNotificationBinding: notifications added, then scheduled on commit, kept in static lists.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class AndroidNotificationBinding
{
	public static readonly List<AndroidNotification> Pending = new List<AndroidNotification>();
	public static readonly List<AndroidNotification> Scheduled = new List<AndroidNotification>();

	public static void AddNotification(AndroidNotification n)
	{
		Pending.Add(n);
	}

	public static void CommitNotifications()
	{
		foreach (AndroidNotification n in Pending)
		{
			Scheduled.Add(n);
			Debug.Log("Notification " + n.notificationId + " scheduled for " + DateTimeOffset.FromUnixTimeMilliseconds(n.notifyTime).UtcDateTime.ToString("u") + ": " + n.title + " - " + n.alertBody);
		}
		Pending.Clear();
	}

	public static void PurgeNotifications(int notificationId)
	{
		int removed = Scheduled.RemoveAll(n => n.notificationId == notificationId) + Pending.RemoveAll(n => n.notificationId == notificationId);
		if (removed > 0)
			Debug.Log("Notifications " + notificationId + " purged: " + removed);
	}
}
