/*
 * Tracks a player rank and its point balance in PersistentData, using an inspector-set array of
 * Rank entries. The scene instance becomes the singleton in Awake and gives each Rank its array
 * position, which indexes PersistentData.m_RankManagerRankValueIndex, the per-rank count of
 * missions advanced. Static calls then add points to climb ranks, read names and rewards, and step
 * through mission values. Rank numbers keep growing while lookups wrap over the array with modulo;
 * vInitPersistentData needs the singleton to exist first.
 */
using UnityEngine;

public class RankManager : CBaseComponent
{
	[System.Serializable]
	public class Rank
	{
		public string	m_Lookup;
		public int[]	m_MissionValues;
		public int		m_Reward;

		private int m_PersistentIndex = -1;

		public void vSetPersistentIndex( int nIndex ) { m_PersistentIndex = nIndex; }
		
		/// <summary>
		/// Rewinds this rank's mission progress to 0 when the rank is passed, so its missions start
		/// over if ranks wrap around.
		/// </summary>
		public void vReset()
		{								// nothing to reset
			if ( PersistentData.m_RankManagerRankValueIndex == null ||	// uninitialized
				m_PersistentIndex < 0 ) return;							// uninitialized
			
			PersistentData.m_RankManagerRankValueIndex[m_PersistentIndex] = 0;
		}
		
		/// <summary>
		/// Example: mission values {10, 20, 30} need 60 points.
		/// </summary>
		public int nGetRequirement()
		{
			int nRequirement = 0;
			
			foreach( int nAddPoints in m_MissionValues )
			{
				nRequirement += nAddPoints;
			}
			
			return nRequirement;
		}
		
		/// <summary>
		/// Returns the mission value at this rank's progress index, or 0 before setup or once the
		/// index reaches the array length.
		/// </summary>
		public int nGetNextMissionValue()
		{								// uninitialized
			if ( PersistentData.m_RankManagerRankValueIndex == null ||	// uninitialized
				m_PersistentIndex < 0 ) return 0;						// uninitialized
			
			if ( PersistentData.m_RankManagerRankValueIndex[m_PersistentIndex] >= m_MissionValues.Length )
				return 0;
			
			return m_MissionValues[PersistentData.m_RankManagerRankValueIndex[m_PersistentIndex]];
		}

		public void vAdvanceMission()
		{								// nothing to advance
			if ( PersistentData.m_RankManagerRankValueIndex == null ||	// uninitialized
				 m_PersistentIndex < 0 ) return;						// uninitialized
			
			PersistentData.m_RankManagerRankValueIndex[m_PersistentIndex]++;
		}
	}

	public Rank[] m_Ranks;

	private static RankManager s_poSingleton = null;
	
	public static RankManager poGetInstance() { return s_poSingleton; }

	/// <summary>
	/// Zeros rank, points and every progress slot; the slot array is allocated with one entry per
	/// rank only when none exists yet.
	/// </summary>
	public static void vInitPersistentData()
	{
        PersistentData.m_RankManagerRank = 0;
		PersistentData.m_RankManagerPoints = 0;
		
		int nRankCount = s_poSingleton.m_Ranks.Length;
		
		if ( PersistentData.m_RankManagerRankValueIndex == null )
		{
			PersistentData.m_RankManagerRankValueIndex = new int[nRankCount];
		}
		
		for ( int i = 0; i < nRankCount; i++ )
		{
			PersistentData.m_RankManagerRankValueIndex[i] = 0;
		}
	}

	private void Awake()
	{
		if ( s_poSingleton )
		{
			Destroy( this );
			return;
		}
		
		s_poSingleton = this;
		
		for ( int i = m_Ranks.Length - 1; i >= 0; --i )
		{
			m_Ranks[i].vSetPersistentIndex( i );
		}
		
		// The static methods read m_Ranks from the instance whether or not the component is
		// enabled.
		enabled = false;
	}
	
	/// <summary>
	/// Negative points count as 0. Example: rank 0 needs 100, rank 1 needs 200, 350 points banked:
	/// rank 0 is passed leaving 250, rank 1 leaving 50, and the loop stops at rank 2; each pass
	/// resets that rank's missions and logs a RankIncreased event with the new rank.
	/// </summary>
	public static void vAddPoints( int nPoints )
	{
		PersistentData.m_RankManagerPoints += Mathf.Max( 0, nPoints );
		
		while ( true )
		{
			Rank poRank = poGetRank( PersistentData.m_RankManagerRank );
			
			if ( poRank == null ) break;
			
			int nRequirement = poRank.nGetRequirement();
			
			if ( PersistentData.m_RankManagerPoints < nRequirement ) break;

			PersistentData.m_RankManagerPoints -= nRequirement;
			PersistentData.m_RankManagerRank++;
			
			poRank.vReset();
			//Analytics
			FlurryAgent flurry = FlurryAgent.Instance;
			string eventName = "RankIncreased";
			flurry.logEvent(eventName, new System.Collections.Generic.Dictionary<string, string> 
			{{"Rank", PersistentData.m_RankManagerRank.ToString()},});
		}
	}
	
	public static int nGetRank() { return PersistentData.m_RankManagerRank; }

	/// <summary>
	/// Example: with 5 ranks, rank 7 maps to entry 2.
	/// </summary>
	public static int nGetModdedRank() { return PersistentData.m_RankManagerRank % s_poSingleton.m_Ranks.Length; }
	public static int nGetMaxRank() { return s_poSingleton.m_Ranks.Length - 1; }
	
	public static string szGetRank() { return szGetRank( PersistentData.m_RankManagerRank ); }
	/// <summary>
	/// Falls back to the raw lookup key without a Localization instance, and to an empty string
	/// when the rank can't be resolved.
	/// </summary>
	public static string szGetRank( int nRank )
	{
		Rank poRank = poGetRank( nRank );
		
		if ( poRank == null )
			return string.Empty;
		
		if ( !Localization.instance )
			return poRank.m_Lookup;
		
		return Localization.instance.Get( poRank.m_Lookup );
	}

	public static int nGetPoints() { return PersistentData.m_RankManagerPoints; }

	public static int nGetPointsRequiredForRank( int nRank )
	{
		Rank poRank = poGetRank( nRank );
		
		if ( poRank == null ) return 0;
		
		return poRank.nGetRequirement();
	}
	
	public static int nGetRewardForCurrentRank()
	{
		Rank poRank = poGetRank( PersistentData.m_RankManagerRank );
		
		if ( poRank == null ) return 0;
		
		return poRank.m_Reward;
	}
	
	public static int nGetRewardForRank( int nRank )
	{
		Rank poRank = poGetRank( nRank );
		
		if ( poRank == null ) return 0;
		
		return poRank.m_Reward;
	}
	
	/// <summary>
	/// Scans from the current rank's entry to the end of the array, without wrapping, returning the
	/// first pending mission value; 0 means none remains.
	/// </summary>
	public static int nGetNextMissionValue()
	{
		if ( !s_poSingleton ) return 0;
		
		int nRankCount = s_poSingleton.m_Ranks.Length;
		
		for ( int i = PersistentData.m_RankManagerRank % nRankCount; i < nRankCount; i++ )
		{
			int nNextRankMissionValue = s_poSingleton.m_Ranks[i].nGetNextMissionValue();
			
			if ( nNextRankMissionValue > 0 )
			{
				return nNextRankMissionValue;
			}
		}
		
		return 0;
	}
	
	/// <summary>
	/// Same scan as nGetNextMissionValue, so it advances the rank whose value that method would
	/// return.
	/// </summary>
	public static void vAdvanceMission()
	{
		if ( !s_poSingleton ) return;
		
		int nRankCount = s_poSingleton.m_Ranks.Length;
		for ( int i = PersistentData.m_RankManagerRank % nRankCount; i < nRankCount; i++ )
		{
			int nNextRankMissionValue = s_poSingleton.m_Ranks[i].nGetNextMissionValue();
			
			if ( nNextRankMissionValue > 0 )
			{
				s_poSingleton.m_Ranks[i].vAdvanceMission();
				return;
			}
		}
	}
	
	/// <summary>
	/// Logs and returns null with no singleton or a negative rank; otherwise wraps, so with 4 ranks
	/// rank 9 gives entry 1.
	/// </summary>
	private static Rank poGetRank( int nRank )
	{
		if ( !s_poSingleton || nRank < 0 )
		{
			ELREBEXDebug.vLogError( "RankManager::poGetRank(" + nRank + "): OOB" );
			
			return null;
		}
		
		nRank %= s_poSingleton.m_Ranks.Length;
		
		return s_poSingleton.m_Ranks[nRank];
	}
}
