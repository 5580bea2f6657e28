// Stand-in for Unity's UnityEngine.SocialPlatforms.ILeaderboard, IScore, Range, UserScope and
// TimeScope: a leaderboard query (which board, whose scores, which ranks, how far back) and the
// scores it loads.
using System;

namespace UnityEngine.SocialPlatforms
{
	public enum UserScope
	{
		Global,
		FriendsOnly
	}

	public enum TimeScope
	{
		Today,
		Week,
		AllTime
	}

	/// The ranks to load: count ranks from rank from (the first rank is 1).
	public struct Range
	{
		public int from;
		public int count;

		public Range(int fromValue, int valueCount)
		{
			from = fromValue;
			count = valueCount;
		}
	}

	public interface IScore
	{
		string leaderboardID { get; }
		long value { get; }
		DateTime date { get; }
		string formattedValue { get; }
		string userID { get; }
		int rank { get; }
	}

	public interface ILeaderboard
	{
		string id { get; set; }
		UserScope userScope { get; set; }
		Range range { get; set; }
		TimeScope timeScope { get; set; }
		IScore[] scores { get; }

		void LoadScores(Action<bool> callback);
	}
}
