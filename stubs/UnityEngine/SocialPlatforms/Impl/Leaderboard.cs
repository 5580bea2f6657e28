// Stand-in for Unity's UnityEngine.SocialPlatforms.Impl.Leaderboard: a leaderboard query whose
// LoadScores reads the scores kept by the local platform (see LocalPlatform): nothing before a
// player is signed in.
using System;

namespace UnityEngine.SocialPlatforms.Impl
{
	public class Leaderboard : ILeaderboard
	{
		private IScore[] m_Scores = new IScore[0];

		public Leaderboard()
		{
			id = "Invalid";
			userScope = UserScope.Global;
			range = new Range(1, 10);
			timeScope = TimeScope.AllTime;
		}

		public string id { get; set; }
		public UserScope userScope { get; set; }
		public Range range { get; set; }
		public TimeScope timeScope { get; set; }
		public IScore[] scores { get { return m_Scores; } }

		public void LoadScores(Action<bool> callback)
		{
			IScore[] loaded;
			bool bSuccess = LocalPlatform.bLoadScores(this, out loaded);
			m_Scores = loaded;
			if (callback != null)
			{
				callback(bSuccess);
			}
		}

		public override string ToString()
		{
			return "ID: '" + id + "' user scope: " + userScope + " range: [" + range.from + "," + range.count + "] time scope: " + timeScope + " scores: " + m_Scores.Length;
		}
	}
}
