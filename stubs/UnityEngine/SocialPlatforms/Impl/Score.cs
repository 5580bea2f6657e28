// Stand-in for Unity's UnityEngine.SocialPlatforms.Impl.Score, Achievement and
// AchievementDescription: a score, an achievement's progress and an achievement set up for the
// game, as the local platform keeps them (see LocalPlatform).
using System;

namespace UnityEngine.SocialPlatforms.Impl
{
	internal sealed class Score : IScore
	{
		public string leaderboardID { get; internal set; }
		public long value { get; internal set; }
		public DateTime date { get; internal set; }
		/// <summary>
		/// Always value's plain digits here; Unity's Score stores a separate formatted string.
		/// </summary>
		public string formattedValue { get { return value.ToString(); } }
		public string userID { get; internal set; }
		public int rank { get; internal set; }

		internal Score(string leaderboardID, long value, string userID, DateTime date, int rank)
		{
			this.leaderboardID = leaderboardID;
			this.value = value;
			this.userID = userID;
			this.date = date;
			this.rank = rank;
		}

		public override string ToString()
		{
			return "Rank: '" + rank + "' Value: '" + value + "' Category: '" + leaderboardID + "' PlayerID: '" + userID + "' Date: '" + date + "'";
		}
	}

	internal sealed class Achievement : IAchievement
	{
		public string id { get; set; }
		public double percentCompleted { get; set; }
		/// <summary>
		/// Derived from progress of at least 100 here; Unity stores completed separately.
		/// </summary>
		public bool completed { get { return percentCompleted >= 100.0; } }

		internal Achievement(string id, double percentCompleted)
		{
			this.id = id;
			this.percentCompleted = percentCompleted;
		}

		public override string ToString()
		{
			return id + " - " + percentCompleted + " - " + completed;
		}
	}

	internal sealed class AchievementDescription : IAchievementDescription
	{
		public string id { get; private set; }

		internal AchievementDescription(string id)
		{
			this.id = id;
		}

		public override string ToString()
		{
			return id;
		}
	}
}
