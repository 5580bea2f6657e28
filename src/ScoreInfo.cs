/*
 * Holds a copy of one leaderboard score's fields and orders scores by value. The built-in
 * CompareTo and the descending comparer put higher values first, and the ascending comparer puts
 * lower values first. The comparers are non-generic, for sorts that take an IComparer.
 */
using UnityEngine;
using System;
using System.Collections;
using UnityEngine.SocialPlatforms;


public class ScoreInfo : IComparable, IScore
{
	public ScoreInfo(IScore score)
	{
		leaderboardID = score.leaderboardID;
		value = score.value;
		date = score.date;
		formattedValue = score.formattedValue;
		userID = score.userID;
		rank = score.rank;
	}
	
	/// <summary>
	/// Empty strings and zeros, with the date set to the current local time.
	/// </summary>
	public ScoreInfo()
	{
		leaderboardID = string.Empty;
		value = 0;
		date = DateTime.Now;
		formattedValue = string.Empty;
		userID = string.Empty;
		rank = 0;
	}
	
	/// <summary>
	/// A non-ScoreInfo argument throws InvalidCastException, and null throws when other.value is
	/// read.
	/// </summary>
	int IComparable.CompareTo(object obj)
	{
		ScoreInfo other = (ScoreInfo)obj;
		
		if(this.value < other.value)
		{
			return 1;
		}
		
		if(this.value > other.value)
		{
			return -1;
		}
		
		return 0;
	}
		
	/// <summary>
	/// For values 5 and 9, Compare(5, 9) returns 1, so 9 sorts ahead of 5.
	/// </summary>
	private class sortScoreDescendingHelper : IComparer
	{
		int IComparer.Compare(object a, object b)
		{
			ScoreInfo first = (ScoreInfo)a;
			ScoreInfo second = (ScoreInfo)b;
			if (first.value < second.value) {
				return 1;
			}
			if (first.value > second.value) {
				return -1;
			}
			return 0;
		}
	}
	
	private class sortScoreAscendingHelper : IComparer
	{
		int IComparer.Compare(object a, object b)
		{
			ScoreInfo first = (ScoreInfo)a;
			ScoreInfo second = (ScoreInfo)b;
			if (first.value > second.value) {
				return 1;
			}
			if (first.value < second.value) {
				return -1;
			}
			return 0;
		}
	}
	
	public static IComparer sortScoreAscending()
	{
		return new sortScoreAscendingHelper();
	}
	
	public static IComparer sortScoreDescending()
	{
		return new sortScoreDescendingHelper();
	}
	
	public string leaderboardID {get; set; }
	public long value {get; set;}
	public DateTime date {get; set;}
	public string formattedValue {get; set;}
	public string userID {get; set;}
	public int rank {get; set;}

}
