// Stand-in for Unity's UnityEngine.SocialPlatforms.IUserProfile and ILocalUser: a player, and the
// player signed in on this device (Social.localUser).
using System;

namespace UnityEngine.SocialPlatforms
{
	public interface IUserProfile
	{
		string userName { get; }
		string id { get; }
	}

	public interface ILocalUser : IUserProfile
	{
		bool authenticated { get; }
		IUserProfile[] friends { get; }

		void Authenticate(Action<bool> callback);
		void LoadFriends(Action<bool> callback);
	}
}
