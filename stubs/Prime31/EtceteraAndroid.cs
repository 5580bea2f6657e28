// Stand-in for Prime31's EtceteraAndroid (Android local notifications, part of the Etcetera
// plug-in): it keeps and logs the notifications the game schedules and cancels. Nothing is shown:
// there is no device here.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class EtceteraAndroid
{
	/// A notification as the game scheduled it.
	public sealed class ScheduledNotification
	{
		public int id { get; internal set; }
		public long secondsFromNow { get; internal set; }
		public DateTime scheduledAt { get; internal set; }
		public string title { get; internal set; }
		public string subtitle { get; internal set; }
		public string tickerText { get; internal set; }
		public string extraData { get; internal set; }
		public int requestCode { get; internal set; }

		public override string ToString()
		{
			return "#" + id + " in " + secondsFromNow + " s: '" + title + "' / '" + subtitle + "' / '" + tickerText + "'";
		}
	}

	private static readonly List<ScheduledNotification> s_lstScheduled = new List<ScheduledNotification>();
	private static int s_nNextID = 1;

	/// The notifications scheduled and not cancelled (read-only).
	public static IList<ScheduledNotification> scheduledNotifications { get { return s_lstScheduled.AsReadOnly(); } }

	/// Schedules a notification secondsFromNow seconds ahead and returns its id.
	public static int scheduleNotification(long secondsFromNow, string title, string subtitle, string tickerText, string extraData, int requestCode)
	{
		ScheduledNotification notification = new ScheduledNotification
		{
			id = s_nNextID++,
			secondsFromNow = secondsFromNow,
			scheduledAt = DateTime.Now,
			title = title,
			subtitle = subtitle,
			tickerText = tickerText,
			extraData = extraData,
			requestCode = requestCode,
		};
		s_lstScheduled.Add(notification);
		Debug.Log("EtceteraAndroid.scheduleNotification (stand-in): " + notification);
		return notification.id;
	}

	public static void cancelAllNotifications()
	{
		Debug.Log("EtceteraAndroid.cancelAllNotifications (stand-in): " + s_lstScheduled.Count + " cancelled.");
		s_lstScheduled.Clear();
	}
}
