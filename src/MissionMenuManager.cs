/*
 * Fills the mission menu's active mission rows from MissionManager and toggles a notifier for
 * unseen challenges. Setup is deferred: Update polls every frame until MissionManager reports its
 * active missions are ready, then runs Init once. OnEnable clears the flag, so each re-enable
 * rebuilds the rows. Row index i maps directly to MissionManager slot i.
 */
using UnityEngine;

public class MissionMenuManager : CBaseComponent
{
	public MissionListItem[]	m_activeMissions;
	public MissionListItem[]	m_newMissions;

	public GameObject			m_challengesNotifier;


	private bool				m_initialized = false;
	private bool				m_introAnimationComplete = false;
	

	enum eMode
	{
		Frontend,
		Pause,
		AAR
	}

	private void OnEnable()
	{
		//reinitialize if this menu is re-enabled
		m_initialized = false;
	}

	void Update()
	{
		// The ready flag is checked every frame, so the rows keep their authored state until the
		// data exists.
		if(!m_initialized && MissionManager.bActiveMissionsInitialized())
		{	
			Init();

			m_initialized = true;
		}
	}

	private void SetIntroAnimationComplete()
	{
		if(!m_introAnimationComplete)
		{
			m_introAnimationComplete = true;	
		}
	}

	void Init()
	{
		InitializeActiveMissions();
		UpdateChallengesNotifier();
	}

	public void UpdateChallengesNotifier()
	{
		if(m_challengesNotifier == null)
		{
			return;
		}

		int countChallengesNotCheckedMissionList = 0;
		string [] challengeIdList = FacebookManager.GetChallengeIDList();

		// A challenge counts as unseen when its per-ID PlayerPrefs key is absent or holds 1; any
		// other stored value counts as seen. For example, IDs a and b, with a unset and b stored
		// as 0, give one unseen challenge, so the notifier shows.
		foreach(string challengeID in challengeIdList)
		{
			if(!PlayerPrefs.HasKey(challengeID + "_IsNew_MissionsList"))
			{
				countChallengesNotCheckedMissionList+= 1;
			}
			else if(PlayerPrefs.GetInt(challengeID + "_IsNew_MissionsList") == 1) // challenge not yet checked in the mission list
			{
				countChallengesNotCheckedMissionList+= 1;
			}
		}
		
		m_challengesNotifier.SetActive(countChallengesNotCheckedMissionList > 0);
	}


	/// <summary>
	/// Create the actual active mission list 
	/// </summary>
	void InitializeActiveMissions()
	{
		for(int i = 0; i < m_activeMissions.Length; i++)
		{
			InitializeActiveMission(i);
		}
	}
	
	void InitializeActiveMission(int missionIndex)
	{
		Mission activeMission = MissionManager.poGetActiveMission(missionIndex);
		
		// Slots with no mission are hidden rather than left showing old content.
		if(activeMission != null)
		{
			m_activeMissions[missionIndex].gameObject.SetActive(true);
			
			UISprite icon = MissionManager.poGetIcon(missionIndex);
			if(icon)
			{
				m_activeMissions[missionIndex].vSetIcon(icon.spriteName);
			}
			
			string text = MissionManager.szGetText(missionIndex);
			m_activeMissions[missionIndex].vSetText(text);
			
			bool isComplete = MissionManager.bComplete(missionIndex);
			m_activeMissions[missionIndex].vSetStatus(isComplete);
			
			int pointValue = MissionManager.nGetReward(missionIndex);
			m_activeMissions[missionIndex].vSetPointValue(pointValue);
		}
		else
		{
			m_activeMissions[missionIndex].gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Call this when a mission completes to update the status of the active mission
	/// </summary>
	public void UpdateActiveMission(int missionIndex)
	{
        // Calls made before the data is ready do nothing; the later Init from Update fills every
        // row anyway.
        if (MissionManager.bActiveMissionsInitialized())
        {
            InitializeActiveMission(missionIndex);
        }
	}
}
