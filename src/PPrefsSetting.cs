/*
 * ScriptableObject that hands out achievement definitions and leaderboards. It copies
 * SocialManager's definitions into a new list. It builds one Leaderboard, carrying only an id, for
 * each non-empty id among each stat's four leaderboard fields.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.Impl;

public class PPrefsSetting : ScriptableObject
{
	public List<AchievementDefinition> GetAchievementDescription()
	{
		// Callers get their own list, so adding or removing entries leaves the manager's
		// collection unchanged.
		return new List<AchievementDefinition>( SocialManager.poGetInstance().m_AchievementDefinitions );
	}

	public List<Leaderboard> GetLeaderboards()
	{
		List<UnityEngine.SocialPlatforms.Impl.Leaderboard> lstLeaderboards = new List<UnityEngine.SocialPlatforms.Impl.Leaderboard>();

		foreach ( Stat roStat in StatManager.poGetInstance().m_Stats )
		{
			// Each id field must be non-null. Empty ones are skipped, so a stat with only its two
			// non-Google ids set adds two leaderboards.
			if ( roStat.m_LeaderboardBest.Length > 0 )
			{
				var lb = new UnityEngine.SocialPlatforms.Impl.Leaderboard();
				lb.id = roStat.m_LeaderboardBest;
				lstLeaderboards.Add( lb );
			}

			if ( roStat.m_LeaderboardBestGoogle.Length > 0 )
			{
				var lb = new UnityEngine.SocialPlatforms.Impl.Leaderboard();
				lb.id = roStat.m_LeaderboardBestGoogle;
				lstLeaderboards.Add( lb );
			}

			if ( roStat.m_LeaderboardTotal.Length > 0 )
			{
				var lb = new UnityEngine.SocialPlatforms.Impl.Leaderboard();
				lb.id = roStat.m_LeaderboardTotal;
				lstLeaderboards.Add( lb );
			}

			if ( roStat.m_LeaderboardTotalGoogle.Length > 0 )
			{
				var lb = new UnityEngine.SocialPlatforms.Impl.Leaderboard();
				lb.id = roStat.m_LeaderboardTotalGoogle;
				lstLeaderboards.Add( lb );
			}
		}

		return lstLeaderboards;
	}
}
