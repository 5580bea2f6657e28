// Stand-in for Unity's UnityEngine.Social: the game's front door to the device's social platform
// (see SocialPlatforms/LocalPlatform). Nobody is signed in unless a test's own call signs a player
// in (PlayGameServices.vTestSignIn); until then reports call back false and loads find nothing.
// Answers come back at once, the platform being in memory.
using System;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.Impl;

namespace UnityEngine
{
	public static class Social
	{
		public static ILocalUser localUser { get { return LocalPlatform.localUser; } }

		public static IAchievement CreateAchievement()
		{
			return new Achievement(string.Empty, 0.0);
		}

		public static ILeaderboard CreateLeaderboard()
		{
			return new Leaderboard();
		}

		public static void ReportScore(long score, string board, Action<bool> callback)
		{
			bool bSuccess = LocalPlatform.bReportScore(score, board);
			if (callback != null)
			{
				callback(bSuccess);
			}
		}

		public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			bool bSuccess = LocalPlatform.bReportProgress(achievementID, progress);
			if (callback != null)
			{
				callback(bSuccess);
			}
		}

		public static void LoadAchievements(Action<IAchievement[]> callback)
		{
			IAchievement[] achievements = LocalPlatform.aLoadAchievements();
			if (callback != null)
			{
				callback(achievements);
			}
		}

		public static void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback)
		{
			IAchievementDescription[] descriptions = LocalPlatform.aLoadAchievementDescriptions();
			if (callback != null)
			{
				callback(descriptions);
			}
		}

		public static void LoadScores(string leaderboardID, Action<IScore[]> callback)
		{
			IScore[] scores = LocalPlatform.aLoadScores(leaderboardID);
			if (callback != null)
			{
				callback(scores);
			}
		}
	}
}
