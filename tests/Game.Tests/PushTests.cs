using System.Threading;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// PushNotificationManager and the push server's stand-in.
	public class PushTests : World
	{
		private readonly PushServer m_Server = new PushServer();
		private readonly string m_szConnectionTestHost = FacebookManager.m_szConnectionTestHost;

		public PushTests()
		{
			m_Server.Start();
			FacebookManager.m_szConnectionTestHost = "localhost";
		}

		public override void Dispose()
		{
			m_Server.Stop();
			FacebookManager.m_szConnectionTestHost = m_szConnectionTestHost;
			base.Dispose();
		}

		[Fact]
		public void RegistrationTokenIsPostedToThePushServer()
		{
			// The persistent managers of the Startup scene: nobody is logged in to Facebook, and the
			// push manager's addresses are set before Awake, as the inspector would.
			new GameObject("FacebookManager").AddComponent<FacebookManager>();
			GameObject go = new GameObject("PushNotificationManager");
			go.SetActive(false);
			PushNotificationManager push = go.AddComponent<PushNotificationManager>();
			push.m_databaseRegisterURL = m_Server.RegisterURL;
			push.m_pushNotifRequestURL = m_Server.SendURL;
			go.SetActive(true);

			// GCM answers the registration on a frame; the form goes out over real HTTP.
			Assert.True(FrameLoop.RunUntil(() => { Thread.Sleep(5); return m_Server.PostedForms.Count > 0; }, 1000));

			PushServer.PostedForm form = m_Server.PostedForms[0];
			Assert.Equal(PushServer.c_strRegisterPath, form.path);
			Assert.NotNull(GCM.GetRegistrationId());
			Assert.Equal(GCM.GetRegistrationId(), form.fields["deviceToken"]);
		}
	}
}
