// Stand-in for Prime31's PlayGameServices (Google Play Games plug-in). Nobody is signed in to Play
// Games on this device: authenticate reports failure through GPGManager.authenticationFailedEvent,
// on a frame after the call. A test's own call, PlayGameServices.vTestSignIn, signs a player in;
// then authenticate succeeds, and UnityEngine.Social's local user is the same player, so the scores
// and achievement progress the game reports (through Social) are kept and read back.
// The achievements and leaderboards screens can't be shown here: asking for them is logged.
using UnityEngine;
using UnityEngine.SocialPlatforms;

public static class PlayGameServices
{
	/// The game passes its OAuth client id and three options (false, true, true); the options
	/// change nothing here.
	public static void init(string clientID, bool option1, bool option2 = true, bool option3 = true)
	{
		Debug.Log("PlayGameServices.init (stand-in): client " + clientID + ", options " + option1 + ", " + option2 + ", " + option3);
	}

	public static void authenticate()
	{
		if (LocalPlatform.bSignedIn)
		{
			string strID = LocalPlatform.localUser.id;
			Debug.Log("PlayGameServices.authenticate (stand-in): signed in as " + LocalPlatform.localUser.userName + " (" + strID + ").");
			PluginMessages.vPost(() => GPGManager.vRaiseAuthenticationSucceeded(strID));
		}
		else
		{
			const string c_strError = "No player is signed in to Google Play Games on this device.";
			Debug.Log("PlayGameServices.authenticate (stand-in): fails: " + c_strError);
			PluginMessages.vPost(() => GPGManager.vRaiseAuthenticationFailed(c_strError));
		}
	}

	public static void showAchievements()
	{
		Debug.Log("PlayGameServices.showAchievements (stand-in): the achievements screen can't be shown here.");
	}

	public static void showLeaderboards()
	{
		Debug.Log("PlayGameServices.showLeaderboards (stand-in): the leaderboards screen can't be shown here.");
	}

	/// For tests only: signs a player in on this device, for Play Games and UnityEngine.Social
	/// alike. From then on authenticate succeeds and Social keeps what is reported.
	public static void vTestSignIn(string playerID, string playerName)
	{
		LocalPlatform.vSignIn(playerID, playerName);
	}

	/// For tests only: a friend of the player, as Social.localUser's friends list them.
	public static void vTestAddFriend(string friendID, string friendName)
	{
		LocalPlatform.vAddFriend(friendID, friendName);
	}

	/// For tests only: an achievement set up for the game on Play Games, which
	/// Social.LoadAchievementDescriptions then describes to the signed-in player.
	public static void vTestAddAchievement(string achievementID)
	{
		LocalPlatform.vAddAchievement(achievementID);
	}

	/// For tests only: nobody signed in, and every kept score and achievement, friend and
	/// achievement set up forgotten.
	public static void vTestReset()
	{
		LocalPlatform.vReset();
	}
}
