// Stand-in for the social platform behind UnityEngine.Social on this device: it keeps, in memory,
// the scores and achievement progress that the signed-in player reports, and reads them back, and
// the game's achievements and the player's friends as a test sets them up (PlayGameServices).
// Nobody is signed in until a test's own call (PlayGameServices.vTestSignIn, which signs in the
// device's one player for Play Games and Social alike); before that, reports fail and loads find
// nothing. A leaderboard keeps each player's best score.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms.Impl;

namespace UnityEngine.SocialPlatforms
{
	internal static class LocalPlatform
	{
		private sealed class KeptScore
		{
			public string m_strUserID;
			public long m_nValue;
			public DateTime m_Date;
		}

		private static LocalUser s_LocalUser = new LocalUser();
		private static readonly Dictionary<string, List<KeptScore>> s_dictScores = new Dictionary<string, List<KeptScore>>();
		private static readonly Dictionary<string, double> s_dictAchievements = new Dictionary<string, double>();
		private static readonly List<string> s_lstAchievementIDs = new List<string>();

		internal static ILocalUser localUser { get { return s_LocalUser; } }
		internal static bool bSignedIn { get { return s_LocalUser.authenticated; } }

		internal static void vSignIn(string strID, string strUserName)
		{
			s_LocalUser.id = strID;
			s_LocalUser.userName = strUserName;
			s_LocalUser.authenticated = true;
			Debug.Log("Social (stand-in): player " + s_LocalUser + " is signed in on this device.");
		}

		/// Signs the player out and forgets every kept score and achievement, and the friends and
		/// the game's achievements set up.
		internal static void vReset()
		{
			s_LocalUser = new LocalUser();
			s_dictScores.Clear();
			s_dictAchievements.Clear();
			s_lstAchievementIDs.Clear();
		}

		internal static void vAddFriend(string strID, string strUserName)
		{
			List<IUserProfile> lstFriends = new List<IUserProfile>(s_LocalUser.friends);
			lstFriends.Add(new UserProfile(strID, strUserName));
			s_LocalUser.friends = lstFriends.ToArray();
		}

		/// An achievement set up for the game on the platform.
		internal static void vAddAchievement(string strAchievementID)
		{
			s_lstAchievementIDs.Add(strAchievementID);
		}

		/// The game's achievements set up on the platform; none before sign-in.
		internal static IAchievementDescription[] aLoadAchievementDescriptions()
		{
			List<IAchievementDescription> lstResult = new List<IAchievementDescription>();
			if (bSignedIn)
			{
				foreach (string strID in s_lstAchievementIDs)
				{
					lstResult.Add(new AchievementDescription(strID));
				}
			}
			return lstResult.ToArray();
		}

		internal static bool bReportScore(long nScore, string strBoard)
		{
			if (!bSignedIn)
			{
				Debug.Log("Social.ReportScore (stand-in): " + nScore + " to '" + strBoard + "' fails: nobody is signed in.");
				return false;
			}
			List<KeptScore> lstBoard;
			if (!s_dictScores.TryGetValue(strBoard, out lstBoard))
			{
				lstBoard = new List<KeptScore>();
				s_dictScores[strBoard] = lstBoard;
			}
			KeptScore kept = lstBoard.Find(s => s.m_strUserID == s_LocalUser.id);
			if (kept == null)
			{
				kept = new KeptScore { m_strUserID = s_LocalUser.id, m_nValue = nScore, m_Date = DateTime.Now };
				lstBoard.Add(kept);
			}
			else if (nScore > kept.m_nValue)
			{
				kept.m_nValue = nScore;
				kept.m_Date = DateTime.Now;
			}
			Debug.Log("Social.ReportScore (stand-in): " + nScore + " to '" + strBoard + "' kept; best " + kept.m_nValue + ".");
			return true;
		}

		internal static bool bReportProgress(string strAchievementID, double fProgress)
		{
			if (!bSignedIn)
			{
				Debug.Log("Social.ReportProgress (stand-in): '" + strAchievementID + "' " + fProgress + "% fails: nobody is signed in.");
				return false;
			}
			double fKept;
			if (!s_dictAchievements.TryGetValue(strAchievementID, out fKept) || fProgress > fKept)
			{
				s_dictAchievements[strAchievementID] = fProgress;
			}
			Debug.Log("Social.ReportProgress (stand-in): '" + strAchievementID + "' " + fProgress + "% kept.");
			return true;
		}

		internal static IAchievement[] aLoadAchievements()
		{
			List<IAchievement> lstResult = new List<IAchievement>();
			if (bSignedIn)
			{
				foreach (KeyValuePair<string, double> pair in s_dictAchievements)
				{
					lstResult.Add(new Achievement(pair.Key, pair.Value));
				}
			}
			return lstResult.ToArray();
		}

		/// Every score of the board, best first, ranked from 1; none before sign-in.
		internal static IScore[] aLoadScores(string strBoard)
		{
			return lstRanked(strBoard, null, TimeScope.AllTime).ToArray();
		}

		/// The leaderboard's query: its board, user scope, time scope and range.
		internal static bool bLoadScores(ILeaderboard leaderboard, out IScore[] aScores)
		{
			aScores = new IScore[0];
			if (!bSignedIn)
			{
				Debug.Log("ILeaderboard.LoadScores (stand-in): '" + leaderboard.id + "' fails: nobody is signed in.");
				return false;
			}
			HashSet<string> users = null;
			if (leaderboard.userScope == UserScope.FriendsOnly)
			{
				users = new HashSet<string> { s_LocalUser.id };
				foreach (IUserProfile friend in s_LocalUser.friends)
				{
					users.Add(friend.id);
				}
			}
			List<IScore> lstAll = lstRanked(leaderboard.id, users, leaderboard.timeScope);
			int nFrom = Math.Max(1, leaderboard.range.from);
			int nCount = leaderboard.range.count > 0 ? leaderboard.range.count : lstAll.Count;
			aScores = lstAll.FindAll(s => s.rank >= nFrom && s.rank < nFrom + nCount).ToArray();
			return true;
		}

		private static List<IScore> lstRanked(string strBoard, HashSet<string> users, TimeScope timeScope)
		{
			List<IScore> lstResult = new List<IScore>();
			List<KeptScore> lstBoard;
			if (!bSignedIn || strBoard == null || !s_dictScores.TryGetValue(strBoard, out lstBoard))
			{
				return lstResult;
			}
			DateTime since = timeScope == TimeScope.Today ? DateTime.Now.AddDays(-1) : timeScope == TimeScope.Week ? DateTime.Now.AddDays(-7) : DateTime.MinValue;
			List<KeptScore> lstSorted = lstBoard.FindAll(s => (users == null || users.Contains(s.m_strUserID)) && s.m_Date >= since);
			lstSorted.Sort((a, b) => b.m_nValue.CompareTo(a.m_nValue));
			for (int i = 0; i < lstSorted.Count; ++i)
			{
				lstResult.Add(new Score(strBoard, lstSorted[i].m_nValue, lstSorted[i].m_strUserID, lstSorted[i].m_Date, i + 1));
			}
			return lstResult;
		}
	}
}
