// Stand-in for Prime31's GPGManager (Google Play Games plug-in): the static events through which
// Play Games' answers reach the game. The stand-in's PlayGameServices raises the authentication
// events, on a frame after the call; the game reports scores and achievements through
// UnityEngine.Social, so nothing here raises the other events.
using System;
using System.Collections.Generic;

public static class GPGManager
{
	public static event Action<string> authenticationSucceededEvent;
	public static event Action<string> authenticationFailedEvent;
#pragma warning disable 67 // declared for the game's listeners; no called member of the plug-in raises them
	public static event Action<string, Dictionary<string, object>> submitScoreSucceededEvent;
	public static event Action<string, string> submitScoreFailedEvent;
	public static event Action<List<GPGScore>> loadScoresSucceededEvent;
	public static event Action<string, string> loadScoresFailedEvent;
	public static event Action<string, bool> unlockAchievementSucceededEvent;
	public static event Action<string, string> unlockAchievementFailedEvent;
#pragma warning restore 67

	internal static void vRaiseAuthenticationSucceeded(string playerID) { authenticationSucceededEvent?.Invoke(playerID); }
	internal static void vRaiseAuthenticationFailed(string error) { authenticationFailedEvent?.Invoke(error); }
}
