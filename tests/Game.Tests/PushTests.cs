using System.Threading;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// PushNotificationManager and the push server's stand-in.
	public class PushTests : World
	{
		[Fact]
		public void RegistrationTokenIsPostedToThePushServer()
		{
			// The persistent managers of the Startup scene: nobody is logged in to Facebook, and the
			// push manager's addresses are set before Awake, as the inspector would.
			new GameObject("FacebookManager").AddComponent<FacebookManager>();
			GameObject go = new GameObject("PushNotificationManager");
			go.SetActive(false);
			PushNotificationManager push = go.AddComponent<PushNotificationManager>();
			push.m_databaseRegisterURL = m_PushServer.RegisterURL;
			push.m_pushNotifRequestURL = m_PushServer.SendURL;
			go.SetActive(true);

			// GCM answers the registration on a frame; the form goes out over real HTTP.
			Assert.True(FrameLoop.RunUntil(() => { Thread.Sleep(5); return m_PushServer.PostedForms.Count > 0; }, 1000));

			PushServer.PostedForm form = m_PushServer.PostedForms[0];
			Assert.Equal(PushServer.c_strRegisterPath, form.path);
			Assert.NotNull(GCM.GetRegistrationId());
			Assert.Equal(GCM.GetRegistrationId(), form.fields["deviceToken"]);
		}
	}
}
