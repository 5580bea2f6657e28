using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// The "come back" notification (LocalNotificationManager, in the Startup scene): scheduled
	/// through Etcetera when the game goes to the background or quits, cancelled when it comes back
	/// or starts.
	public class LocalNotificationTests : World
	{
		private const long ThreeDays = 3 * 24 * 60 * 60;

		/// What the platform sends the game's objects when the app is paused, resumed or quit.
		private static void Send(string message, object value = null)
		{
			GameObject.Find("LocalNotificationManager").SendMessage(message, value);
		}

		[Fact]
		public void PauseSchedulesComeBackAndPlayThreeDaysLater()
		{
			apoStartGame();

			Send("OnApplicationPause", true);

			EtceteraAndroid.ScheduledNotification notification = Assert.Single(EtceteraAndroid.scheduledNotifications);
			Assert.Equal(ThreeDays, notification.secondsFromNow);
			Assert.Equal("Come back and play!", notification.subtitle);
		}

		[Fact]
		public void ResumeAndTheNextStartCancelIt()
		{
			apoStartGame();
			Send("OnApplicationPause", true);

			Send("OnApplicationPause", false);
			Assert.Empty(EtceteraAndroid.scheduledNotifications);

			// Paused, then quit: one notification, not two.
			Send("OnApplicationPause", true);
			Send("OnApplicationQuit");
			Assert.Single(EtceteraAndroid.scheduledNotifications);

			// The next start cancels it.
			vRestart();
			apoStartGame();
			Assert.Empty(EtceteraAndroid.scheduledNotifications);
		}
	}
}
