// Stand-in for Unity's UnityEngine.SocialPlatforms.Impl.UserProfile and LocalUser: a player, and
// the player of this device, who is signed in only after a test's own call
// (PlayGameServices.vTestSignIn). Made only by the stand-in.
using System;

namespace UnityEngine.SocialPlatforms.Impl
{
	internal class UserProfile : IUserProfile
	{
		public string userName { get; internal set; }
		public string id { get; internal set; }

		internal UserProfile(string id, string userName)
		{
			this.id = id;
			this.userName = userName;
		}

		public override string ToString()
		{
			return id + " - " + userName;
		}
	}

	internal sealed class LocalUser : UserProfile, ILocalUser
	{
		internal const string c_strNobodyID = "0";

		internal LocalUser() : base(c_strNobodyID, string.Empty)
		{
			friends = new IUserProfile[0];
		}

		public bool authenticated { get; internal set; }
		public IUserProfile[] friends { get; internal set; }

		public void Authenticate(Action<bool> callback)
		{
			Debug.Log("Social.localUser.Authenticate (stand-in): " + (authenticated ? "signed in as " + this : "nobody is signed in on this device"));
			if (callback != null)
			{
				callback(authenticated);
			}
		}

		/// The friends a test gave the player (none unless asked): this succeeds for a signed-in
		/// player.
		public void LoadFriends(Action<bool> callback)
		{
			if (callback != null)
			{
				callback(authenticated);
			}
		}
	}
}
