// Stand-in for the Facebook SDK's FB (Unity SDK 5.x/6.x surface the game calls). Every answer
// comes back through its callback on a frame after the call (see PluginMessages), as the SDK's do.
// - Init calls back its InitDelegate. The SDK's own screens (login, request dialogs) are never
//   shown, so the HideUnityDelegate is never called.
// - Nobody is logged in until a test's own call (FB.vTestLogIn). Login then answers with that
//   user; without one, it answers an Error: the user cancelled the login.
// - API and AppRequest, once a user is logged in, answer from what is kept in memory (see
//   FacebookGraph): an app request sent to a friend is found in that friend's /me/apprequests, and
//   a DELETE of the request's id removes it. Without a logged-in user they answer an Error.
// Test hooks: vTestLogIn (log in, or switch to, a user), vTestAddFriend (a friend of the logged-in
// user), vTestLogOut, vTestReset.
using System.Collections.Generic;
using UnityEngine;

public static class FB
{
	private static bool s_bInitialized;

	public static bool IsLoggedIn { get { return FacebookGraph.strLoggedInUserID != null; } }

	public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null, string authResponse = null)
	{
		Debug.Log("FB.Init (stand-in)");
		s_bInitialized = true;
		if (onInitComplete != null)
		{
			PluginMessages.vPost(() => onInitComplete());
		}
	}

	public static void Login(string scope = "", FacebookDelegate callback = null)
	{
		FBResult result;
		if (!s_bInitialized)
		{
			result = FacebookGraph.poError("FB.Init has not been called.");
		}
		else if (!IsLoggedIn)
		{
			result = new FBResult("{\"is_logged_in\":false,\"cancelled\":true}", "User cancelled login: no Facebook account is logged in on this device.");
		}
		else
		{
			string strID = FacebookGraph.strLoggedInUserID;
			result = new FBResult(Facebook.MiniJSON.Json.Serialize(new Dictionary<string, object>
			{
				{ "is_logged_in", true },
				{ "user_id", strID },
				{ "access_token", "stand-in-token-" + strID },
				{ "granted_scopes", scope ?? string.Empty },
			}));
		}
		Debug.Log("FB.Login(" + scope + ") (stand-in): " + (result.Error ?? "logged in as " + FacebookGraph.strLoggedInUserID));
		vAnswer(callback, result);
	}

	public static void API(string query, HttpMethod method, FacebookDelegate callback = null, Dictionary<string, string> formData = null)
	{
		FBResult result = s_bInitialized ? FacebookGraph.poGraph(query, method, formData) : FacebookGraph.poError("FB.Init has not been called.");
		Debug.Log("FB.API " + method + " " + query + " (stand-in): " + (result.Error != null ? "error: " + result.Error : "ok"));
		vAnswer(callback, result);
	}

	public static void AppRequest(string message, OGActionType actionType, string objectId, string[] to, string data = "", string title = "", FacebookDelegate callback = null)
	{
		FBResult result = s_bInitialized ? FacebookGraph.poAppRequest(message, actionType, objectId, to, data, title) : FacebookGraph.poError("FB.Init has not been called.");
		if (result.Error != null)
		{
			Debug.Log("FB.AppRequest (stand-in): error: " + result.Error);
		}
		vAnswer(callback, result);
	}

	/// For tests only: logs this user in (registering them if new), or switches to them from the
	/// user logged in before.
	public static void vTestLogIn(string userID, string userName)
	{
		FacebookGraph.vLogIn(userID, userName);
	}

	/// For tests only: registers a user as a friend of the logged-in user (and the logged-in user
	/// as theirs).
	public static void vTestAddFriend(string friendID, string friendName)
	{
		FacebookGraph.vAddFriend(friendID, friendName);
	}

	/// For tests only: nobody logged in; the users, friendships and requests are kept.
	public static void vTestLogOut()
	{
		FacebookGraph.vLogOut();
	}

	/// For tests only: not initialized, nobody logged in, no users, friendships or requests.
	public static void vTestReset()
	{
		s_bInitialized = false;
		FacebookGraph.vReset();
	}

	private static void vAnswer(FacebookDelegate callback, FBResult result)
	{
		if (callback != null)
		{
			PluginMessages.vPost(() => callback(result));
		}
	}
}
