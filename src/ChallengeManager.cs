using UnityEngine;

public class ChallengeManager : CBaseComponent
{
	//
	// member accessible:
	//

	public int m_MaxActiveChallenges;
	public Challenge[] m_Challenges;
	public MissionCompletePopup m_missionCompletePopup;


	//
	// statics:
	//

	private static ChallengeManager s_poSingleton = null;
	private static Challenge[] m_ActiveChallenges = null;
	private static bool m_ActiveChallengesInitialized = false;


	//
	// singleton access:
	//

	public static ChallengeManager poGetInstance()
	{
		return s_poSingleton;
	}	// poGetInstance


	/// <summary>
	/// Needs Awake to have run, since it reads s_poSingleton. Every challenge ends up inactive and
	/// at zero progress, whether or not the arrays already existed.
	/// </summary>
	public static void vInitPersistentData()
	{
		// template is in Startup scene

		int nNumChallenges = s_poSingleton.m_Challenges.Length;
		if (PersistentData.m_ChallengeActive == null) {
			PersistentData.m_ChallengeActive = new bool[nNumChallenges];
		}
		if (PersistentData.m_ChallengeProgress == null) {
			PersistentData.m_ChallengeProgress = new float[nNumChallenges];
		}
		for (int i = 0; i < nNumChallenges; ++i) {
			PersistentData.m_ChallengeActive[i] = false;
			PersistentData.m_ChallengeProgress[i] = 0.0f;
		}
	}	// vInitPersistentData


	//
	// interface:
	//

	private void Awake()
	{
		// A second instance removes only this component and leaves the first singleton in place.
		if (s_poSingleton) {
			Object.Destroy(this);
			return;
		}
		s_poSingleton = this;

		// required for later binding:
		for (int i = m_Challenges.Length - 1; i >= 0; --i) {
			// The index is the challenge's position in m_Challenges, which is also its position in
			// the PersistentData arrays sized in vInitPersistentData.
			m_Challenges[i].vSetPersistentIndex(i);
		}

		// set-up active challenges:
		m_ActiveChallenges = new Challenge[m_MaxActiveChallenges];

		// final setup:
		enabled = false;
	}	// Awake


	public void vLoad()
	{
		// bind valid persistent challenges:
		int nSlot = 0;
		foreach (Challenge poChallenge in m_Challenges)
		{
			// Active challenges are bound to slots in m_Challenges order first. Any beyond
			// m_MaxActiveChallenges are reset instead of bound.
			if (poChallenge.bActive()) {
				if (nSlot < m_MaxActiveChallenges) {
					m_ActiveChallenges[nSlot++] = poChallenge;
				} else {
					// not supposed to happen:
					ELREBEXDebug.vLogError("ChallengeManager::vLoad: m_MaxActiveChallenges exceeded");
					poChallenge.vReset();
				}
			}
		}
		// Each goes back to the slot it was accepted into, since the end times are kept per slot.
		for (int i = 0; i < m_MaxActiveChallenges; ++i) {
			Challenge poSaved = poGetChallenge(m_Challenges, PlayerPrefs.GetString("challengeSlot" + i + "_Challenge"));
			int j = System.Array.IndexOf(m_ActiveChallenges, poSaved);
			if (poSaved != null && j >= 0) {
				m_ActiveChallenges[j] = m_ActiveChallenges[i];
				m_ActiveChallenges[i] = poSaved;
			}
		}
		// Unlike missions, empty slots stay empty: only a friend's challenge, once accepted, fills one.
		m_ActiveChallengesInitialized = true;

		// session challenges:
		vResetSessionChallenges();
	}	// vLoad


	public void vDelete()
	{
		foreach (Challenge poChallenge in s_poSingleton.m_Challenges) {
			poChallenge.vReset();
		}
		for (int i = m_ActiveChallenges.Length - 1; i >= 0; --i) {
			m_ActiveChallenges[i] = null;
		}
		m_ActiveChallengesInitialized = true;
	}	// vDelete


	public static bool bComplete(int nSlot)
	{
		Challenge poChallenge = poGetActiveChallenges(nSlot);
		if (poChallenge == null) {
			return (false);
		}
		return poChallenge.bComplete();
	}	// bComplete


	public static string szGetText(int nSlot)
	{
		Challenge poChallenge = poGetActiveChallenges(nSlot);
		if (poChallenge == null) {
			return (string.Empty);
		}
		return poChallenge.szGetText();
	}	// szGetText


	public static UISprite poGetIcon(int nSlot)
	{
		Challenge poChallenge = poGetActiveChallenges(nSlot);
		if (poChallenge == null) {
			return (null);
		}
		return poChallenge.m_Icon;
	}	// poGetIcon


	public static Challenge poGetActiveChallenges(int nSlot)
	{
		// Comparing the singleton with false uses Unity's object check, which also catches a
		// destroyed instance.
		if (s_poSingleton == false || nSlot < 0 || nSlot >= m_ActiveChallenges.Length) {
			return (null);
		}
		return (m_ActiveChallenges[nSlot]);
	}	// poGetActiveChallenges


	/// <summary>
	/// Slots can be empty anywhere, so this counts non-null entries rather than assuming a prefix.
	/// </summary>
	public static int nGetActiveChallenges()
	{
		if (s_poSingleton == false) {
			return (0);
		}

		int nNumActive = 0;
		for (int i = m_ActiveChallenges.Length - 1; i >= 0; --i) {
			if (m_ActiveChallenges[i] != null) {
				++nNumActive;
			}
		}
		return (nNumActive);
	}	// nGetActiveChallenges


	private static Challenge poGetChallenge(Challenge[] apoChallenges, string szChallenge)
	{
		if (apoChallenges == null) {
			return (null);
		}
		for (int i = apoChallenges.Length - 1; i >= 0; --i) {
			// The search runs backwards, so with duplicate lookup strings the last one in the
			// array wins.
			if (apoChallenges[i].m_Lookup == szChallenge) {
				return (apoChallenges[i]);
			}
		}
		return (null);
	}	// poGetChallenge

	public static Challenge poGetChallenge(string szChallenge)
	{
		if (s_poSingleton == false) {
			ELREBEXDebug.vLogError("ChallengeManager::poGetChallenge('" + szChallenge + "'): not ready");
			return (null);
		}

		Challenge poChallenge = poGetChallenge(s_poSingleton.m_Challenges, szChallenge);
		if (poChallenge == null) {
			ELREBEXDebug.vLogError("ChallengeManager::poGetChallenge('" + szChallenge + "'): unknown challenge");
		}
		return (poChallenge);
	}	// poGetChallenge

	// handles caching
	private static void vGetChallenge(ref Challenge poChallenge, string szChallenge)
	{
		// The caller keeps the resolved challenge in its ref variable. Only the first call looks it
		// up by name, and later calls only check that the name still matches.
		if (poChallenge == null) {
			poChallenge = poGetChallenge(szChallenge);
			if (poChallenge == null) {
				return;
			}
		} else {
			if (poChallenge.m_Lookup != szChallenge) {
				ELREBEXDebug.vLogError("ChallengeManager::vGetChallenge: string mismatch (" + poChallenge.m_Lookup + " != " + szChallenge + ")");
			}
		}
	}	// vGetChallenge


	//
	// /interface:
	//


	/// <summary>
	/// Starts a challenge accepted from a friend: it takes the first empty slot and starts from zero
	/// progress. Returns the slot, or -1 when the challenge is unknown, already active (one
	/// challenge never fills two slots) or every slot is taken.
	/// </summary>
	public static int nActivateChallenge(string szChallenge)
	{
		Challenge poChallenge = poGetChallenge(szChallenge);
		if (poChallenge == null || poChallenge.bActive()) {
			return (-1);
		}

		for (int nSlot = 0; nSlot < m_ActiveChallenges.Length; ++nSlot) {
			if (m_ActiveChallenges[nSlot] == null) {
				m_ActiveChallenges[nSlot] = poChallenge;
				poChallenge.vActivate();
				return (nSlot);
			}
		}
		return (-1);
	}	// nActivateChallenge


	public static void vDeactivateMission(int nSlot)
	{
		Challenge poChallenge = poGetActiveChallenges(nSlot);
		if (poChallenge == null) {
			// it's ok, it might just have been empty
			return;
		}

		poChallenge.vDeactivate();
		// The slot stays empty until another challenge is accepted.
		m_ActiveChallenges[nSlot] = null;
	}	// vDeactivateMission


	public static void vResetSessionChallenges()
	{
		if (m_ActiveChallenges == null) {
			return;
		}

		foreach (Challenge poChallenge in m_ActiveChallenges) {
			// Persistent challenges keep their progress across sessions, and empty slots are
			// skipped.
			if (poChallenge == null || poChallenge.m_Persistent) {
				continue;
			}
			poChallenge.vResetSession();
		}
	}	// vResetSessionChallenges


	public static bool bActiveChallengesInitialized()
	{
		return m_ActiveChallengesInitialized;
	}

	public static void vSetComplete(ref Challenge poChallenge, string szChallenge)
	{
		vGetChallenge(ref poChallenge, szChallenge);
		if (poChallenge == null) {
			// error was logged already
			return;
		}
		poChallenge.vSetComplete();
	}	// vSetComplete


	public static void vAdjustProgress(ref Challenge poChallenge, string szChallenge, float fValue)
	{
		vGetChallenge(ref poChallenge, szChallenge);
		if (poChallenge == null) {
			// error was logged already
			return;
		}
		poChallenge.vAdjustProgress(fValue);
	}	// vAdjustProgress


	public static void vSetProgress(ref Challenge poChallenge, string szChallenge, float fValue)
	{
		vGetChallenge(ref poChallenge, szChallenge);
		if (poChallenge == null) {
			// error was logged already
			return;
		}
		poChallenge.vSetProgress(fValue);
	}	// vSetProgress

	public static void vSetProgressIfBetter(ref Challenge poChallenge, string szChallenge, float fValue)
	{
		vGetChallenge(ref poChallenge, szChallenge);
		if (poChallenge == null) {
			// error was logged already
			return;
		}
		poChallenge.vSetProgressIfBetter(fValue);
	}	// vSetProgressIfBetter


	public static void vLockProgress(ref Challenge poChallenge, string szChallenge, bool bLock)
	{
		vGetChallenge(ref poChallenge, szChallenge);
		if (poChallenge == null) {
			// error was logged already
			return;
		}
		poChallenge.vLockProgress(bLock);
	}	// vLockProgress


	public static float fGetGoal(ref Challenge poChallenge, string szChallenge)
	{
		vGetChallenge(ref poChallenge, szChallenge);
		if (poChallenge == null) {
			// error was logged already
			return (0.0f);
		}
		return (poChallenge.m_Goal);
	}	// fGetGoal


	/// <summary>
	/// Tell the popup about the new completed challenge so it can create its label text. The popup is
	/// the MissionCompletePopup of the Startup scene, which shows missions and challenges.
	/// </summary>
	/// <param name="completedChallenge">Completed challenge.</param>
	public static void ActivateChallengeCompletePopup( Challenge completedChallenge ) {
		if( s_poSingleton.m_missionCompletePopup) {
			s_poSingleton.m_missionCompletePopup.NotifyCompletedChallenge(completedChallenge);
		} else {
			ELREBEXDebug.vLogError ("ChallengeManager does not have a valid MissionCompletePopup reference!  See Startup.unity.");
		}
	}

}	// ChallengeManager
