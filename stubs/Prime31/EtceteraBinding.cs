// Stand-in for Prime31's EtceteraBinding (iOS local notifications, part of the Etcetera plug-in;
// the game calls it only in its iOS build): it keeps and logs the notifications scheduled and
// cancelled.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class EtceteraBinding
{
	/// A notification as the game scheduled it.
	public sealed class LocalNotification
	{
		public DateTime fireDate { get; internal set; }
		public string text { get; internal set; }
		public int badgeCount { get; internal set; }

		public override string ToString()
		{
			return fireDate + ": '" + text + "' (badge " + badgeCount + ")";
		}
	}

	private static readonly List<LocalNotification> s_lstScheduled = new List<LocalNotification>();

	/// The notifications scheduled and not cancelled (read-only).
	public static IList<LocalNotification> scheduledNotifications { get { return s_lstScheduled.AsReadOnly(); } }

	public static void scheduleLocalNotification(DateTime fireDate, string text, int badgeCount)
	{
		LocalNotification notification = new LocalNotification { fireDate = fireDate, text = text, badgeCount = badgeCount };
		s_lstScheduled.Add(notification);
		Debug.Log("EtceteraBinding.scheduleLocalNotification (stand-in): " + notification);
	}

	public static void cancelAllLocalNotifications()
	{
		Debug.Log("EtceteraBinding.cancelAllLocalNotifications (stand-in): " + s_lstScheduled.Count + " cancelled.");
		s_lstScheduled.Clear();
	}
}
