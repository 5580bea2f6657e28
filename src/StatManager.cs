/*
 * Holds the scene's Stat list behind a static singleton and gives static helpers to look up, set,
 * adjust and read stats, reset them per level, and push them to analytics and leaderboards. The
 * getters and setters take a caller-owned ref Stat as a cache: the first call fills it by linear
 * search, and later calls reuse it. It also formats second counts as day, hour, minute and second
 * strings.
 */
using UnityEngine;


public class StatManager : CBaseComponent
{
	public bool					m_EnableFlurryDebugOutput					= false;
	public Stat[]				m_Stats;
	
	// singleton
	private static StatManager	s_poSingleton								= null;
	public static StatManager poGetInstance() { return s_poSingleton; }

	void	Awake()
	{
		// Runs before the duplicate check, so even a duplicate applies its own debug setting.
		Flurry.setDebugLogEnabled(m_EnableFlurryDebugOutput);

		// singleton management
		if (s_poSingleton != null)
		{
			// Only this component is destroyed on a duplicate; the first registered instance stays
			// the singleton.
			Destroy(this);
			return;
		}
		s_poSingleton = this;

		enabled = false;
	}

	//
	// initialization
	//

	public static void vInitPersistentData()
	{
		// initialize persistence
		for (int i = 60; i >= 0; i--)
		{
			// Clears slots 60 down to 0, 61 in each array, whether or not any Stat uses them, and
			// works without a registered singleton.
			PersistentData.m_StatsBest[i] = 0;
			PersistentData.m_StatsTotal[i] = 0;
		}
	}

	//
	// state management
	//

	public static void vResetLevel()
	{
		if (s_poSingleton == null)
			return;

		foreach (Stat stat in s_poSingleton.m_Stats)
			stat.vReset();
	}


	//
	// interface
	//

	public static Stat poGetStat(EStat eStat)
	{
		if (s_poSingleton == null)
			return null;

		// Linear search; if two entries share an EStat, the first one wins.
		foreach (Stat stat in s_poSingleton.m_Stats)
		{
			if (stat.m_Stat == eStat)
				return stat;
		}

		return null;
	}

	public static void vGetStat(ref Stat poStat, EStat eStat)
	{
		// A null ref is filled by lookup and written back to the caller's variable, so later calls
		// skip the search. A non-null ref with a different enum only logs an error and stays in
		// use.
		if (poStat == null)
		{
			poStat = poGetStat(eStat);
			if (poStat == null)
				return;
		}
		else if (poStat.m_Stat != eStat)
			ELREBEXDebug.vLogError("StatManager::vGetStat: enum mismatch (" + poStat.m_Stat.ToString() + " != " + eStat.ToString() + ")");
	}

	public static void vSetStat(ref Stat poStat, EStat eStat, float fValue)
	{
		vGetStat(ref poStat, eStat);

		if (poStat != null)
			poStat.vSetValue(fValue);
	}

	public static void vAdjustStat(ref Stat poStat, EStat eStat, float fValue)
	{
		vGetStat(ref poStat, eStat);

		if (poStat != null)
			poStat.vAdjustValue(fValue);
	}

	public static float fGetStatSession(ref Stat poStat, EStat eStat)
	{
		vGetStat(ref poStat, eStat);

		// Returns 0 both for a missing stat and for a missing singleton.
		return poStat != null ? poStat.fGetSessionValue() : 0;
    }

	public static float fGetStatBest(ref Stat poStat, EStat eStat)
	{
		vGetStat(ref poStat, eStat);

		return poStat != null ? poStat.fGetBestValue() : 0;
    }

	public static float fGetStatTotal(ref Stat poStat, EStat eStat)
	{
		vGetStat(ref poStat, eStat);

		return poStat != null ? poStat.fGetTotalValue() : 0;
	}

	public static void vReportToLeaderboards()
	{
		// Reads s_poSingleton directly, so a StatManager must have registered in Awake first.
		// Values are cast to long, dropping fractions.
		foreach (Stat stat in s_poSingleton.m_Stats)
		{
			if (stat.m_LeaderboardBest.Length > 0)
				SocialManager.ReportScore(stat.m_LeaderboardBest, (long)stat.fGetBestValue());

			if (stat.m_LeaderboardTotal.Length > 0)
				SocialManager.ReportScore(stat.m_LeaderboardTotal, (long)stat.fGetTotalValue());
		}
	}

	public static void	vFlurrySession()
	{
		// Like the leaderboard report, this needs a registered singleton.
		foreach (Stat stat in s_poSingleton.m_Stats)
			stat.vFlurrySession();
	}

	public static string szGetTimeString(int nValue, bool bLocalized)
	{
		// Example: 3725 gives "5s", then 62 gives "2m:5s", then 1 gives "1h:2m:5s", and the loop
		// stops when the quotient reaches 0. Fields are not zero-padded, days have no upper limit,
		// and the localized form needs Localization.instance to be set.
		string result = (nValue % 60).ToString() + (bLocalized ? Localization.instance.Get("UnitsSeconds") : "s");
		nValue /= 60;
		if (nValue <= 0)
			return result;

		result = (nValue % 60).ToString() + (bLocalized ? Localization.instance.Get("UnitsMinutes") : "m") + ":" + result;
		nValue /= 60;
		if (nValue <= 0)
			return result;

		result = (nValue % 24).ToString() + (bLocalized ? Localization.instance.Get("UnitsHours") : "h") + ":" + result;
		nValue /= 24;
		if (nValue <= 0)
			return result;
		
		result = nValue.ToString() + (bLocalized ? Localization.instance.Get("UnitsDays") : "d") + ":" + result;
		return result;
	}
}
