/*
 * Fills one leaderboard row's rank, name, date and score labels. Each setter does nothing when its
 * label is unassigned.
 */
using UnityEngine;

public class LeaderboardListItem : MonoBehaviour
{
	public UILabel m_name;
	public UILabel m_rank;
	public UILabel m_date;
	public UILabel m_score;

	public LeaderboardMenu m_menu;

	public void SetName( string name )
	{
		if ( m_name )
		{
			m_name.text = name;
			m_name.MarkAsChanged();
		}
	}

	public void SetRank( int rank )
	{
		if ( m_rank )
		{
			// Example: rank 3 shows as "3.".
			m_rank.text = rank + ".";
			m_rank.MarkAsChanged();
		}
	}

	public void SetDate( System.DateTime date )
	{
		if ( m_date )
		{
			// Shown as month/day/year, with no zero padding on month or day.
			m_date.text = date.Month + "/" + date.Day + "/" + date.Year;
			m_date.MarkAsChanged();
		}
	}

	public void SetScore( long score )
	{
		if ( m_score )
		{
			m_score.text = score.ToString();
			m_score.MarkAsChanged();
		}
	}
}
