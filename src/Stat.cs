/*
 * Tracks one serializable statistic: a per-level session value plus a persisted best and running
 * total kept in PersistentData arrays indexed by the EStat value. Increases come through
 * vAdjustValue, either directly or as a delta from vSetValue. vAdjustValue updates the total and
 * best and sends one analytics event per whole unit added. vFlurrySession sends the whole session
 * value at once, and vReset clears the session state for a new level.
 */
using System;
using UnityEngine;


[Serializable]
public class Stat
{
	// formatting used when converting stat to string
	private const string	m_LocalizationPrefix			 		= "Stat";
	private const string	m_CategoryLocalizationPrefix	 		= "StatCategory";

	// editor data
	public	EStat			m_Stat					 				= EStat.None;
	public	EStatCategory	m_Category				 				= EStatCategory.None;
	public	bool			m_FlurryEach			 				= false;
	public	bool			m_FlurryEachWithParameter				= false;
	public	bool			m_FlurrySession			 				= false;
	public	bool			m_FlurrySessionWithParameter			= false;
	public	bool			m_Profile				 				= false;
	public	EProfileFormat	m_ProfileFormat			 				= EProfileFormat.None;
	public	string			m_FlurryParameterEvent	 				= string.Empty;
	public	string			m_FlurryParameterCategory				= string.Empty;
	public	string			m_FlurryParameterValue	 				= string.Empty;
	public	string			m_LeaderboardBest		 				= string.Empty;
	public	string			m_LeaderboardTotal		 				= string.Empty;
	public	string			m_LeaderboardBestGoogle	 				= string.Empty;
	public	string			m_LeaderboardTotalGoogle 				= string.Empty;
	public	string			m_ProfileUnitsLookup		 			= string.Empty;

	// level data
	private	float			m_SessionValue							= 0;
	/// <summary>
	/// Set once the session beats the stored best and stays true until vReset, even if the best is
	/// later raised again.
	/// </summary>
	private	bool			m_Improved								= false;

	public string m_Text
	{
		get
		{
			// When Localization.instance tests false, the raw key such as "Stat" plus the enum
			// name is returned unlocalized.
			return Localization.instance ? Localization.instance.Get(m_LocalizationPrefix + m_Stat.ToString()) :
											m_LocalizationPrefix + m_Stat.ToString();
		}
	}

	public bool m_bImproved
	{
		get
		{
			return m_Improved;
		}
	}

	/// <summary>
	/// Uses m_Category to build the lookup key, so two stats sharing a category get
	/// the same key.
	/// </summary>
	public string m_CategoryText
	{
		get
		{
			return Localization.instance ? Localization.instance.Get(m_CategoryLocalizationPrefix + m_Category.ToString()) :
											m_CategoryLocalizationPrefix + m_Category.ToString();
		}
	}

	public void	vReset()
	{
		m_SessionValue = 0;
		m_Improved = false;
	}

	public float fGetSessionValue()
	{
		return m_SessionValue;
	}

	public float fGetBestValue()
	{
		// Both persisted arrays are indexed by the enum's integer value, so that value must lie
		// inside their bounds.
		return PersistentData.m_StatsBest[(int)m_Stat];
	}

	public float fGetTotalValue()
	{
		return PersistentData.m_StatsTotal[(int)m_Stat];
	}

	public void vSetValue(float fValue)
	{
		// Turns an absolute value into a delta. With a session value of 5, setting 8 adds 3, but
		// setting 3 gives -2, which vAdjustValue ignores, so the value never goes down.
		vAdjustValue(fValue - m_SessionValue);
	}

	public void vAdjustValue(float fValue)
	{
		// Zero and negative deltas are dropped before anything is recorded, so session, total and
		// best only grow.
		if (fValue <= 0)
			return;
		
		m_SessionValue += fValue;
		
		PersistentData.m_StatsTotal[(int)m_Stat] += fValue;

		// Compares the whole session value, not the delta, so the best tracks the largest
		// single-session value.
		if (m_SessionValue > PersistentData.m_StatsBest[(int)m_Stat])
		{
			PersistentData.m_StatsBest[(int)m_Stat] = m_SessionValue;
			m_Improved = true;
		}

		if (m_FlurryEach)
		{
			// Sends one event per whole unit: a delta of 2.7 sends 2 and 0.5 sends none, though
			// the full value was still added above.
			for (int i = (int)fValue; i > 0; i--)
				ELREBEX_Analytics.track(m_Stat.ToString());
		}

		if (m_FlurryEachWithParameter)
		{
			// Both the event name and category must be non-empty; otherwise an error is logged and
			// nothing is sent.
			if (m_FlurryParameterEvent.Length <= 0)
				ELREBEXDebug.vLogError("Stat::vAdjustValue('" + m_Stat.ToString() + "'): FlurryParameterEvent empty");
			else if (m_FlurryParameterCategory.Length <= 0)
				ELREBEXDebug.vLogError("Stat::vAdjustValue('" + m_Stat.ToString() + "'): FlurryParameterCategory empty");
			else
			{
				string[] parameters = new string[2];
				parameters[0] = m_FlurryParameterCategory;
				// An empty parameter value falls back to the enum name.
				parameters[1] = m_FlurryParameterValue.Length > 0 ? m_FlurryParameterValue : m_Stat.ToString();

				for (int i = (int)fValue; i > 0; i--)
					ELREBEX_Analytics.track(m_FlurryParameterEvent, parameters);
			}
		}
	}

	public void vFlurrySession()
	{
		if (m_FlurrySession)
		{
			// Sends the truncated session total in one pass, for example 3.9 gives three events,
			// independent of what vAdjustValue already sent.
			for (int i = (int)m_SessionValue; i > 0; i--)
				ELREBEX_Analytics.track(m_Stat.ToString());
		}

		if (m_FlurrySessionWithParameter)
		{
			if (m_FlurryParameterEvent.Length <= 0)
				ELREBEXDebug.vLogError("Stat::vFlurrySession('" + m_Stat.ToString() + "'): FlurryParameterEvent empty");
			else if (m_FlurryParameterCategory.Length <= 0)
				ELREBEXDebug.vLogError("Stat::vFlurrySession('" + m_Stat.ToString() + "'): FlurryParameterCategory empty");
			else
			{
				string[] parameters = new string[2];
				parameters[0] = m_FlurryParameterCategory;
				parameters[1] = m_FlurryParameterValue.Length > 0 ? m_FlurryParameterValue : m_Stat.ToString();

				for (int i = (int)m_SessionValue; i > 0; i--)
					ELREBEX_Analytics.track(m_FlurryParameterEvent, parameters);
			}
		}
	}
}
