/*
 * Keeps a fixed number of active mission slots filled from an inspector-assigned pool of missions,
 * and routes gameplay progress updates to missions by their lookup string. Awake registers the
 * single instance, gives each mission its array index and sizes the slot array. vLoad then puts
 * missions already marked active back into slots and calls vFillMissions. vFillMissions asks
 * RankManager for the next reward value and activates a random available, inactive mission with
 * that reward in each empty slot. The slot array and the initialized flag are static, so every
 * caller shares them through the class.
 */
using UnityEngine;

public class MissionManager : CBaseComponent
{
	//
	// member accessible:
	//

	public int m_MaxActiveMissions;
	/// <summary>
	/// Each mission's position here becomes its persistent index, and the PersistentData mission
	/// arrays are sized by this length.
	/// </summary>
	public Mission[] m_Missions;
	public MissionCompletePopup m_missionCompletePopup;


	//
	// statics:
	//

	private static MissionManager s_poSingleton = null;
	/// <summary>
	/// Length is m_MaxActiveMissions, set in Awake; a null entry marks an empty slot.
	/// </summary>
	private static Mission[] m_ActiveMissions = null;
	/// <summary>
	/// Set to true by the first vFillMissions that gets past the singleton check; nothing shown
	/// sets it back to false.
	/// </summary>
	private static bool m_ActiveMissionsInitialized = false;


	//
	// singleton access:
	//

	public static MissionManager poGetInstance()
	{
		return s_poSingleton;
	}	// poGetInstance


	/// <summary>
	/// Requires Awake to have set the singleton, since it reads the pool length through it. Arrays
	/// are allocated only when null, but every entry up to the pool length is then reset to
	/// inactive, available and zero progress.
	/// </summary>
	public static void vInitPersistentData()
	{
		// template is in Startup scene

		int nNumMissions = s_poSingleton.m_Missions.Length;
		if (PersistentData.m_MissionActive == null) {
			PersistentData.m_MissionActive = new bool[nNumMissions];
		}
		if (PersistentData.m_MissionAvailable == null) {
			PersistentData.m_MissionAvailable = new bool[nNumMissions];
		}
		if (PersistentData.m_MissionProgress == null) {
			PersistentData.m_MissionProgress = new float[nNumMissions];
		}
		for (int i = 0; i < nNumMissions; ++i) {
			PersistentData.m_MissionActive[i] = false;
			PersistentData.m_MissionAvailable[i] = true;
			PersistentData.m_MissionProgress[i] = 0.0f;
		}
	}	// vInitPersistentData


	//
	// interface:
	//

	private void Awake()
	{
		// A second instance destroys only its own component and returns before touching the static
		// slot array, so the first instance's slots survive.
		if (s_poSingleton) {
			Object.Destroy(this);
			return;
		}
		s_poSingleton = this;

		// required for later binding:
		for (int i = m_Missions.Length - 1; i >= 0; --i) {
			// Each mission gets its index so it can find its own entries in the PersistentData
			// arrays; the loop direction does not matter.
			m_Missions[i].vSetPersistentIndex(i);
		}

		// set-up active missions:
		m_ActiveMissions = new Mission[m_MaxActiveMissions];

		// final setup:
		enabled = false;
	}	// Awake


	/// <summary>
	/// Binds missions in pool order. For example, with three slots and missions 1, 4, 6 and 7
	/// reporting active, slots 0 to 2 get 1, 4 and 6, while 7 is logged and reset. vFillMissions
	/// then fills any slots still empty.
	/// </summary>
	public void vLoad()
	{
		// bind valid persistent missions:
		int nSlot = 0;
		foreach (Mission poMission in m_Missions)
		{
			if (poMission.bActive()) {
				if (nSlot < m_MaxActiveMissions) {
					m_ActiveMissions[nSlot++] = poMission;
				} else {
					// not supposed to happen:
					ELREBEXDebug.vLogError("MissionManager::vLoad: m_MaxActiveMissions exceeded");
					poMission.vReset();
				}
			}
		}
		vFillMissions();

		// session missions:
		vResetSessionMissions();
	}	// vLoad


	/// <summary>
	/// Resets every mission in the pool and clears every slot before refilling, so the refill
	/// starts from a blank state.
	/// </summary>
	public void vDelete()
	{
		foreach (Mission poMission in s_poSingleton.m_Missions) {
			poMission.vReset();
		}
		for (int i = m_ActiveMissions.Length - 1; i >= 0; --i) {
			m_ActiveMissions[i] = null;
		}
		vFillMissions();
	}	// vDelete


	/// <summary>
	/// These slot accessors return a neutral value (false, empty string, null or 0) for an empty or
	/// out-of-range slot instead of throwing.
	/// </summary>
	public static bool bComplete(int nSlot)
	{
		Mission poMission = poGetActiveMission(nSlot);
		if (poMission == null) {
			return (false);
		}
		return poMission.bComplete();
	}	// bComplete


	public static string szGetText(int nSlot)
	{
		Mission poMission = poGetActiveMission(nSlot);
		if (poMission == null) {
			return (string.Empty);
		}
		return poMission.szGetText();
	}	// szGetText


	public static UISprite poGetIcon(int nSlot)
	{
		Mission poMission = poGetActiveMission(nSlot);
		if (poMission == null) {
			return (null);
		}
		return poMission.m_Icon;
	}	// poGetIcon


	public static int nGetReward(int nSlot)
	{
		Mission poMission = poGetActiveMission(nSlot);
		if (poMission == null) {
			return (0);
		}
		return poMission.m_Reward;
	}	// nGetReward


	public static Mission poGetActiveMission(int nSlot)
	{
		// Comparing the singleton with false uses Unity's object-to-bool conversion, so a
		// destroyed instance also counts as not ready.
		if (s_poSingleton == false || nSlot < 0 || nSlot >= m_ActiveMissions.Length) {
			return (null);
		}
		return (m_ActiveMissions[nSlot]);
	}	// poGetActiveMission


	public static int nGetActiveMissions()
	{
		if (s_poSingleton == false) {
			return (0);
		}

		int nNumActive = 0;
		// Counts filled slots wherever they sit; it does not report which slots are filled.
		for (int i = m_ActiveMissions.Length - 1; i >= 0; --i) {
			if (m_ActiveMissions[i] != null) {
				++nNumActive;
			}
		}
		return (nNumActive);
	}	// nGetActiveMissions


	private static Mission poGetMission(Mission[] apoMissions, string szMission)
	{
		if (apoMissions == null) {
			return (null);
		}
		// Searches from the end, so when lookup strings repeat, the last matching mission wins.
		for (int i = apoMissions.Length - 1; i >= 0; --i) {
			if (apoMissions[i].m_Lookup == szMission) {
				return (apoMissions[i]);
			}
		}
		return (null);
	}	// poGetMission

	public static Mission poGetMission(string szMission)
	{
		if (s_poSingleton == false) {
			ELREBEXDebug.vLogError("MissionManager::poGetMission('" + szMission + "'): not ready");
			return (null);
		}

		// Logs both when the singleton is missing and when no mission in the pool has that lookup
		// string.
		Mission poMission = poGetMission(s_poSingleton.m_Missions, szMission);
		if (poMission == null) {
			ELREBEXDebug.vLogError("MissionManager::poGetMission('" + szMission + "'): unknown mission");
		}
		return (poMission);
	}	// poGetMission

	// handles caching
	private static void vGetMission(ref Mission poMission, string szMission)
	{
		// A null cached reference triggers a search by name, and the result is written back
		// through ref. The caller's field then holds it, so later calls skip the search.
		if (poMission == null) {
			poMission = poGetMission(szMission);
			if (poMission == null) {
				return;
			}
		} else {
			// A mismatched cached mission is only logged; it is still the mission the caller acts
			// on.
			if (poMission.m_Lookup != szMission) {
				ELREBEXDebug.vLogError("MissionManager::vGetMission: string mismatch (" + poMission.m_Lookup + " != " + szMission + ")");
			}
		}
	}	// vGetMission

	private static Mission poGetActiveMission(string szMission)
	{
		Mission poMission = poGetMission(m_ActiveMissions, szMission);
		if (poMission == null) {
			ELREBEXDebug.vLogError("MissionManager::poGetActiveMission('" + szMission + "'): unknown mission");
		}
		return (poMission);
	}	// poGetActiveMission


	//
	// /interface:
	//


	private static void vActivateNextMission(int nSlot)
	{
		// Does nothing when the slot is out of range or already filled, so vFillMissions can call
		// it for every slot.
		if (s_poSingleton == false || nSlot < 0 || nSlot >= m_ActiveMissions.Length || m_ActiveMissions[nSlot] != null) {
			return;
		}

		// The reward value from RankManager is the selection key; zero or less means no mission is
		// handed out.
		int nReward = RankManager.nGetNextMissionValue();
		if (nReward <= 0) {
			return;
		}

		// build mission list:
		Mission[] apoMissions = new Mission[s_poSingleton.m_Missions.Length];
		int nNumMissions = 0;
		foreach (Mission poMission in s_poSingleton.m_Missions)
		{
			if (poMission.bAvailable() && poMission.m_Reward == nReward && !poMission.bActive()) {
				apoMissions[nNumMissions++] = poMission;
			}
		}
		// With no candidates, missions of this reward that are not in a slot are reset and scanned
		// again. If there are still none, the slot stays empty.
		if (nNumMissions <= 0) {
			vResetMissions(nReward);
			foreach (Mission poMission in s_poSingleton.m_Missions)
			{
				if (poMission.bAvailable() && poMission.m_Reward == nReward && !poMission.bActive()) {
					apoMissions[nNumMissions++] = poMission;
				}
			}
		}
		if (nNumMissions <= 0) {
			return;
		}

		// activate random mission:
		Mission poNewMission = apoMissions[Random.Range(0, nNumMissions)];
		m_ActiveMissions[nSlot] = poNewMission;
		poNewMission.vActivate();
		// The rank is advanced only after a mission has actually been placed in the slot.
		RankManager.vAdvanceMission ();
	}	// vActivateNextMission


	public static void vDeactivateMission(int nSlot)
	{
		Mission poMission = poGetActiveMission(nSlot);
		if (poMission == null) {
			// it's ok, it might just have been empty
			return;
		}
		// The analytics event is logged before deactivation, keyed by the mission's lookup string.
		FlurryAgent.Instance.logEvent( "MissionCompleted", new System.Collections.Generic.Dictionary<string, string>(){{"Mission", poMission.m_Lookup}} );

		poMission.vDeactivate();
		// The slot must be cleared before vFillMissions, which only fills null slots; the refill
		// may draw a different reward value.
		m_ActiveMissions[nSlot] = null;
		vFillMissions();
	}	// vDeactivateMission


	public static void vFillMissions()
	{
		if (s_poSingleton == false) {
			return;
		}

		// Slots are filled in ascending order, and each successful activation advances
		// RankManager, so slot order decides which reward each slot gets.
		for (int nSlot = 0; nSlot < s_poSingleton.m_MaxActiveMissions; ++nSlot) {
			vActivateNextMission(nSlot);
		}

		m_ActiveMissionsInitialized = true;
	}	// vFillMissions


	private static void vResetMissions(int nReward)
	{
		if (s_poSingleton == false) {
			return;
		}

		foreach (Mission poMission in s_poSingleton.m_Missions)
		{
			if (!poMission.bActive() && poMission.m_Reward == nReward) {
				poMission.vReset();
			}
		}
	}	// vResetMissions


	public static void vResetSessionMissions()
	{
		if (m_ActiveMissions == null) {
			return;
		}

		// Only non-persistent missions currently in slots get a session reset; empty slots are
		// skipped.
		foreach (Mission poMission in m_ActiveMissions) {
			if (poMission == null || poMission.m_Persistent) {
				continue;
			}
			poMission.vResetSession();
		}
	}	// vResetSessionMissions


	public static bool bActiveMissionsInitialized()
	{
		return m_ActiveMissionsInitialized;
	}

	/// <summary>
	/// Callers pass a cached field by ref with the lookup string. The first call resolves and
	/// stores the mission, and an unresolved name just returns after vGetMission has logged it.
	/// </summary>
	public static void vSetComplete(ref Mission poMission, string szMission)
	{
		vGetMission(ref poMission, szMission);
		if (poMission == null) {
			// error was logged already
			return;
		}
		poMission.vSetComplete();
	}	// vSetComplete


	public static void vAdjustProgress(ref Mission poMission, string szMission, float fValue)
	{
		vGetMission(ref poMission, szMission);
		if (poMission == null) {
			// error was logged already
			return;
		}
		poMission.vAdjustProgress(fValue);
	}	// vAdjustProgress


	public static void vSetProgress(ref Mission poMission, string szMission, float fValue)
	{
		vGetMission(ref poMission, szMission);
		if (poMission == null) {
			// error was logged already
			return;
		}
		poMission.vSetProgress(fValue);
	}	// vSetProgress

	public static void vSetProgressIfBetter(ref Mission poMission, string szMission, float fValue)
	{
		vGetMission(ref poMission, szMission);
		if (poMission == null) {
			// error was logged already
			return;
		}
		poMission.vSetProgressIfBetter(fValue);
	}	// vSetProgressIfBetter


	public static void vLockProgress(ref Mission poMission, string szMission, bool bLock)
	{
		vGetMission(ref poMission, szMission);
		if (poMission == null) {
			// error was logged already
			return;
		}
		poMission.vLockProgress(bLock);
	}	// vLockProgress


	public static float fGetGoal(ref Mission poMission, string szMission)
	{
		vGetMission(ref poMission, szMission);
		if (poMission == null) {
			// error was logged already
			return (0.0f);
		}
		// Returns 0 when the mission cannot be resolved, so callers cannot tell that apart from a
		// real goal of 0.
		return (poMission.m_Goal);
	}	// fGetGoal


	/// <summary>
	/// Tell the popup about the new completed mission so it can create its label text.
	/// </summary>
	/// <param name="completedMission">Completed mission.</param>
	public static void ActivateMissionCompletePopup( Mission completedMission ) {
		// Uses Unity's bool conversion on the popup reference and logs an error when it is not
		// assigned.
		if( s_poSingleton.m_missionCompletePopup) {
			s_poSingleton.m_missionCompletePopup.NotifyCompletedMission(completedMission);
		} else {
			ELREBEXDebug.vLogError ("MissionManager does not have a valid MissionCompletePopup reference!  See Startup.unity.");
		}
	}

#region ELREBEX DEBUG FUNCTIONS
	
	/// <summary>
	/// Debug only, complete any one active mission.
	/// </summary>
	public static void vDebugCompleteOneActiveMission()
	{
		ELREBEXDebug.vLog("DEBUG: Completing one active mission...");
		int nNumActiveMissions = nGetActiveMissions();
		// Walks slot indices from 0 up to the number of filled slots and completes only the first
		// mission that is not yet complete.
		for (int i = 0; i < nNumActiveMissions; i++) {
			if (!poGetActiveMission(i).bComplete()) {
				poGetActiveMission(i).vSetComplete();
				return;
			}
		}
	}	// vDebugCompleteOneActiveMission

	
	/// <summary>
	/// Debug only, complete all active missions.
	/// </summary>
	public static void vDebugCompleteAllActiveMissions()
	{
		ELREBEXDebug.vLog("DEBUG: Completing all active missions...");
		int nNumActiveMissions = nGetActiveMissions();
		for (int i = 0; i < nNumActiveMissions; i++) {
			poGetActiveMission(i).vSetComplete();
		}
	}	// vDebugCompleteAllActiveMissions

#endregion

}	// MissionManager
