/*
 * Runs the post-mission award ceremony: it moves each completed mission's reward points into the
 * player's rank one at a time, ticks a coin reward into persistent data whenever the rank goes up,
 * then replaces completed missions in the active list and moves on to the next scene. OnEnable
 * takes a snapshot of rank, coins and the completed mission ids. The Continue button, or Escape,
 * advances an AwardCeremonyState machine in RefreshInternalState, and Continue then starts the
 * matching animation clip. The Ceremony_ methods, marked for use in events, chain the later steps:
 * point movement, the coin ticker driven by Update, the rank-update clip, the per-mission
 * active-list updates and the outro. Progress is shared through m_currentMissionIndex,
 * m_completedMissionsAwarded, m_pointsToBeAwarded and m_rank, so the methods that read them depend
 * on the order in which the clips and Continue call them.
 */
using System.Collections.Generic;
using UnityEngine;

public class MissionCompleteScreen : CBaseComponent
{
	private enum AwardCeremonyState : int
	{
		Intro,
		AwardingPoints,
		UpdatingCompletedMission,
		UpdatingRank,
		UpdatingActiveMissions,
		Outro
	}

	private const string c_localizationKeyContinue 	= "Continue";
	private const string c_localizationKeyNext		= "Next";
	private const string m_aarSceneName 			= "AAR";
	private const string m_challengeCompleteSceneName 			= "ChallengeComplete";
	
	// Only used for debug purposes
	private const int c_debugMaxPointsPerMission	= 3;
	/// <summary>
	/// Seconds the coin ticker in Update takes to add a whole rank reward, before per-frame
	/// rounding up.
	/// </summary>
	private const float c_fCoinTickerCountDuration = 2.0f;
	
	public MissionMenuManager m_activeMissionList;
	
	public MissionListItem m_currentMissionListItem;
	public MissionListItem m_nextMissionListItem;
	public UIButton m_continueButton;
	public GameObject m_currentRankIndicatorPlaceholder;
	public RankIndicator[] m_rankIndicatorPrefabs;
	public Transform[] m_splashVFXContainers;
	/// <summary>
	/// Next splash container to show. OnEnable leaves it at -1, and AwardPointToRank wraps any
	/// out-of-range value back to 0.
	/// </summary>
	private int m_splashIndex;
	public Coins m_missionRewardCounter;
	
	/// <summary>
	/// Coin total when the current reward started ticking. Update stops once PersistentData.nCoins
	/// reaches this plus m_currentRankReward.
	/// </summary>
	private int m_startingCoins;
	private int m_currentRankReward;
	private bool m_updatingRankReward;
	private RankIndicator m_currentRankIndicator;
	/// <summary>
	/// Ids of the missions being awarded, in ascending id order.
	/// Ceremony_StartActiveMissionsUpdates may replace it with every id from 0 to
	/// m_MaxActiveMissions - 1.
	/// </summary>
	private List<int> m_completedMissionIndices;
	/// <summary>
	/// Position in m_completedMissionIndices. It is advanced by Continue during awarding and by
	/// UpdateActiveMission during list updates, and Continue resets it to 0 between the two phases.
	/// </summary>
	private int m_currentMissionIndex;
	/// <summary>
	/// Points still to move from the shown mission to the rank. MovePointToRank uses it to choose
	/// the Point1/2/3 clip.
	/// </summary>
	private int m_pointsToBeAwarded;
	private int m_completedMissionsAwarded;
	private int m_completedMissionsDeactivated;
	/// <summary>
	/// The initial value means that the first Continue press, after the first mission's points, is
	/// counted as finishing a mission's awards.
	/// </summary>
	private AwardCeremonyState m_state = AwardCeremonyState.AwardingPoints;
	/// <summary>
	/// Rank as of the last rank update. Ceremony_PointMovementFinished compares it with the live
	/// rank to detect a rank-up.
	/// </summary>
	private int m_rank;
	/// <summary>
	/// Modded rank at enable time, used to detect that the rank has wrapped back to 0.
	/// </summary>
	private int m_initialModdedRank;
	private bool m_refreshAllMissions;

    public AudioClip m_SoundAwardStar;
    public AudioClip m_SoundLevelUp;
    public AudioClip m_SoundNextMissionToAward;
    public AudioClip m_SoundNewMission;
    public AudioSource m_SoundCounterLoop;
    public AudioClip m_SoundCounterHit;
    public AudioClip m_SoundInvokeMissionList;
    public AudioClip m_SoundDismissMissionList;

	private void Start()
	{
		AudioManager.vRegisterAudioSource(m_SoundCounterLoop);
	}

	private void OnEnable()
	{
		// The two possible next scenes are loaded up front, so that Ceremony_OutroFinished can
		// switch to either one.
		if (!SceneManager.isSceneLoaded(m_aarSceneName))
		{
			SceneManager.LoadScene(m_aarSceneName);
		}
		
		if (!SceneManager.isSceneLoaded(m_challengeCompleteSceneName))
		{
			SceneManager.LoadScene(m_challengeCompleteSceneName);
		}

		//Music
		AudioManager.vPlayLoopingMusicCue(AudioManager.LoopingMusicCue.AAR);

		m_rank = RankManager.nGetRank();
		m_initialModdedRank = RankManager.nGetModdedRank();
		
		InitializeRankIndicators();
		
		m_completedMissionsDeactivated = 0;
		InitializeCompletedMissionIndices();
		UpdateCompletedMissionItem(m_currentMissionListItem);
		SetContinueButtonActive(false);
		
		// Hides every splash container from the last down. The loop leaves m_splashIndex at -1.
		m_splashIndex = m_splashVFXContainers.Length - 1;
		while (m_splashIndex >= 0)
		{
			m_splashVFXContainers[m_splashIndex].gameObject.SetActive(false);
			m_splashIndex--;
		}

		SetRewardCounterActive(false);
		
		// First set the text that the reward counter displays with the current amount of coins
		m_startingCoins = PersistentData.nCoins;
		m_currentRankReward = RankManager.nGetRewardForRank(m_rank);
	}

	//---------------Initialization functions---------------//
	
	private void InitializeRankIndicators()
	{
		InitializeCurrentRankIndicator();
	}
	
	//-----
	
	private void InitializeCurrentRankIndicator()
	{
		// Get all the information from the placeholder
		GameObject currentTransformHolder = null;
		Vector3 currentTransformPosition = Vector3.zero;
		Vector3 currentTransformLocalScale = Vector3.zero;
		
		GameObject currentTransformContainer = null;
		
		int moddedRank = RankManager.nGetModdedRank();
		// The modded rank indexes the prefab array directly, so the array needs one entry per
		// modded rank value.
		RankIndicator rankIndicatorPrefab = m_rankIndicatorPrefabs[moddedRank];
		
		// The first time, the new indicator takes the placeholder's place. Later calls, such as
		// after a rank-up, replace the indicator built last time.
		if (m_currentRankIndicator == null)
		{
			currentTransformHolder = m_currentRankIndicatorPlaceholder;
		}
		else
		{
			currentTransformHolder = m_currentRankIndicator.gameObject;
		}
		
		Transform currentTransform = currentTransformHolder.transform;
		currentTransformPosition = currentTransform.localPosition;
		currentTransformLocalScale = currentTransform.localScale;
		
		currentTransformContainer = currentTransform.parent.gameObject;
		
		//-----

		if (m_currentRankIndicatorPlaceholder)
		{
			m_currentRankIndicatorPlaceholder.SetActive(false);
		}
		
		if (rankIndicatorPrefab != null && currentTransformContainer != null)
		{
			GameObject go = NGUITools.AddChild(currentTransformContainer, rankIndicatorPrefab.gameObject);
			if (go)
			{
				// The new indicator takes over the old object's name, and the old one gets an
				// "_OLD" suffix before it is destroyed, so the two never share a name.
				go.name = currentTransformHolder.name;
				
				currentTransformHolder.name += "_OLD";
				
				go.transform.localPosition = currentTransformPosition;
				go.transform.localScale = currentTransformLocalScale;
				
				m_currentRankIndicator = go.GetComponent<RankIndicator>();
				if (m_currentRankIndicator != null)
				{
					m_currentRankIndicator.UpdateAllRankInfo();
				}
				
				NGUITools.Destroy(currentTransformHolder);
			}
		}
	}
	
	//-----

	void InitializeCompletedMissionIndices()
	{
		int numMissionsToComplete = MissionManager.nGetActiveMissions();
		if (m_completedMissionIndices == null)
		{
			m_completedMissionIndices = new List<int>(numMissionsToComplete);
		}
		else
		{
			m_completedMissionIndices.Clear();
		}
			
		MissionManager manager = MissionManager.poGetInstance();
		// Scans every mission slot from 0 to m_MaxActiveMissions - 1 and keeps only the ids
		// reported complete.
		for (int i = manager.m_MaxActiveMissions, id = 0; id < i; ++id)
		{
			if (MissionManager.bComplete(id))
			{
				m_completedMissionIndices.Add(id);
			}
		}

		// When no mission is complete, mission data is re-initialised and reloaded, and ids 1, 2
		// and 3 are queued instead, so the ceremony still has entries to show.
		if(m_completedMissionIndices.Count == 0)
		{
			MissionManager.vInitPersistentData();
			MissionManager.poGetInstance().vLoad();
			
			m_completedMissionIndices.Add(1);
			m_completedMissionIndices.Add(2);
			m_completedMissionIndices.Add(3);
		}
		
		m_completedMissionIndices.TrimExcess();
	}
	
	//-----------------Helper Methods-----------------//
	
	void Update()
	{
		// Escape acts as Continue only while the button is shown, or when no button is assigned.
		if (Input.GetKeyDown(KeyCode.Escape) &&
			(m_continueButton == null || m_continueButton.gameObject.activeSelf))
		{
			Continue();
			return;
		}
		
		if (m_updatingRankReward == true)
		{
			int finalCoins = m_startingCoins + m_currentRankReward;
			if (PersistentData.nCoins < finalCoins)
			{
				// Adds coins at reward/duration per second, capped at the amount still missing.
				// For example, with a reward of 1000 and a 0.02 s frame, 1000 / 2 * 0.02 = 10
				// coins. Because of CeilToInt, a small reward still adds at least 1 coin per
				// frame.
				float coinsToAdd = UnityEngine.Time.deltaTime * (m_currentRankReward / c_fCoinTickerCountDuration);
				coinsToAdd = Mathf.Min(coinsToAdd, finalCoins - PersistentData.nCoins);
				PersistentData.vAdjustCoins(Mathf.CeilToInt(coinsToAdd));
			}
			else
			{				
				m_updatingRankReward = false;
				m_SoundCounterLoop.Stop();
				// Once the full reward is paid, the looping counter sound stops and the rank-up
				// animation begins.
				Ceremony_StartRankUpdate();
			}
		}
	}
	
	//-----
	
	// This is called whenever the completed mission is updated and when the result list is initiated.
	private void UpdateCompletedMissionItem(MissionListItem item)
	{
		// Skips filling the item once every completed mission has been awarded. The mission shown
		// is taken from m_currentMissionIndex, not from the awarded count.
		if (m_completedMissionIndices.Count > m_completedMissionsAwarded)
		{
			int index = m_completedMissionIndices[m_currentMissionIndex];
			if (item != null)
			{
				item.vSetStatus(true);
				UISprite sprite = MissionManager.poGetIcon(index);
				if (sprite)
				{
					item.vSetIcon(sprite.spriteName);
				}
				
				string missionText = MissionManager.szGetText(index);
				if (missionText != string.Empty)
				{
					item.vSetText(missionText);
				}
				
				// Unlike UpdateNextActiveMissionItem, this reward is not clamped. A reward above 3
				// would name a point clip that the rewind loop below does not cover.
				m_pointsToBeAwarded = MissionManager.nGetReward(index);
				
				// Set animations back to the start
				for (int i = 3; i > 0; --i)
				{
					string clipName = "Point" + i + "AwardAnimation";
					AnimationState state = animation[clipName];
					if (state != null)
					{
						state.normalizedTime = 0;
					}
				}
				
				item.vSetPointValue(m_pointsToBeAwarded);
			}
		}
	}
	
	//-----
	
	private void UpdateNextActiveMissionItem(int newMissionIndex)
	{
		int index = m_completedMissionIndices[newMissionIndex];
		if (m_nextMissionListItem != null)
		{
			m_nextMissionListItem.vSetStatus(false);
			UISprite sprite = MissionManager.poGetIcon(index);
			if (sprite)
			{
				m_nextMissionListItem.vSetIcon(sprite.spriteName);
			}
			
			string missionText = MissionManager.szGetText(index);
			if (missionText != string.Empty)
			{
				m_nextMissionListItem.vSetText(missionText);
			}
			
			m_pointsToBeAwarded = MissionManager.nGetReward(index);
			// Keeps the value within the three point clips. For example, a reward of 5 shows 3 and
			// a reward of 0 shows 1.
			m_pointsToBeAwarded = Mathf.Clamp(m_pointsToBeAwarded, 1, 3);
			
			m_nextMissionListItem.vSetPointValue(m_pointsToBeAwarded);
		}
	}
	
	//-----
	
	// This is called when pressing the "Continue" button to award a point from the current mission to the current
	// rank indicator.
	private void MovePointToRank()
	{
		if (m_currentMissionListItem)
		{
			// Plays the clip for the highest remaining point. For example, with 3 points left it
			// plays Point3AwardAnimation.
			string clipName = "Point" + m_pointsToBeAwarded + "AwardAnimation";
			AudioManager.vPlayUISound(m_SoundAwardStar, 0.6f, 1.0f);
			if (!animation.Play(clipName))
			{
				NGUIDebug.Log("ERROR: could not find/play animation clip named " + animation.clip.name);
			}
		}
	}
	
	//-------------Ceremony functions (for use in events)-------------//
	
	private void Ceremony_IntroFinished()
	{
		if (m_state == AwardCeremonyState.Intro)
		{
			m_state = AwardCeremonyState.AwardingPoints;
		}
	}
	
	private void Ceremony_AwardPoints()
	{
		// This is coming from the "Continue" button, which is currently hidden.
		// This should not be acccessible until it becomes visible again.
		
		m_state = AwardCeremonyState.AwardingPoints;
		MovePointToRank();
		
		// Reset animation speed for awarding points in UpdateRank animation.
		AnimationState state = animation["UpdateCompletedMission"];
		if (state != null)
		{
			// Freezes UpdateCompletedMission at its first frame while points are moving.
			state.speed = 0;
			state.normalizedTime = 0;
		}
	}
	
	private void Ceremony_PointMovementFinished()
	{
		// The point is deducted before the rank is credited. If points remain after that, another
		// movement is chained without pressing Continue.
		DeductPointFromMission();
		AwardPointToRank();
		
		// Rank changed
		if (m_rank != RankManager.nGetRank())
		{
			Ceremony_DisplayRankReward();
		}
		// Rank is the same, but this mission should still have another point awarded
		else if (m_pointsToBeAwarded > 0)
		{
			MovePointToRank();
		}
	}
	
	private void Ceremony_DisplayRankReward()
	{		
		m_startingCoins = PersistentData.nCoins;
		// m_rank still holds the rank just left, so the reward paid is the one for the completed
		// rank. Ceremony_StartRankUpdate refreshes m_rank afterwards.
		m_currentRankReward = RankManager.nGetRewardForRank(m_rank);
		
		SetRewardCounterActive(true);

		UITweener[] tweenArray = m_missionRewardCounter.transform.parent.gameObject.GetComponentsInChildren<UITweener>();

		for(int i = 0; i < tweenArray.Length; i++)
		{
			tweenArray[i].enabled = true;
			// Restarts every tween under the counter's parent, so the counter intro replays on
			// each rank-up.
			tweenArray[i].Reset();
		}
		
		SetRewardCounterValue(m_currentRankReward);
		m_updatingRankReward = true;
		m_SoundCounterLoop.Play();
		AudioManager.vPlayUISound(m_SoundCounterHit, 0.5f, 1.0f);
	}
	
	private void Ceremony_StartRankUpdate()
	{
		SetRewardCounterActive(false);
		
		// Stop tweening the "Points!" label		
		AnimationState state = animation[animation.clip.name];
		if (state != null)
		{
			state.normalizedTime = 1;
			animation.Sample();
		}
		
		float uiCameraAspect = UICamera.mainCamera.aspect;
		string animationClipName = "UpdateRank";
		// On a 4:3 camera the UpdateRank_4x3 variant is used, for example at 1024x768. Other
		// aspects use UpdateRank.
		if (Mathf.Approximately(uiCameraAspect, 4.0f / 3.0f))
		{
			animationClipName += "_4x3";
		}
		
		animation.clip = animation.GetClip(animationClipName);
		
		if (animation.clip != null)
		{
			state = animation[animation.clip.name];
			
			if (state != null)
			{
				// Reset animation speed/time for UpdatingRank animation.
				state.speed = 1;
				state.normalizedTime = 0;
			}
			
			if (!animation.Play())
			{
				NGUIDebug.Log("ERROR: could not find/play animation clip named " + animation.clip.name);
			}
			
			// Accepting the new rank here makes later comparisons in
			// Ceremony_PointMovementFinished and ResetTrailAlphaTween detect only further
			// rank-ups.
			m_rank = RankManager.nGetRank();
			m_state = AwardCeremonyState.UpdatingRank;
		}
	}
	
	private void Ceremony_CompletedMissionUpdated()
	{
		UpdateCompletedMissionItem(m_currentMissionListItem);
	}
	
	private void Ceremony_UpdateRank()
	{
		// Rebuilds the indicator from the prefab for the new modded rank.
		InitializeRankIndicators();
		
		AudioManager.vPlayUISound(m_SoundLevelUp, 0.6f, 1.0f);
	}
	
	private void Ceremony_RankUpdateFinished()
	{
		SetContinueButtonActive(true);
	}
	
	private void Ceremony_StartActiveMissionsUpdates()
	{
		int moddedRank = RankManager.nGetModdedRank();
		int numActiveMissions = MissionManager.nGetActiveMissions();
		// Hack -- if we are back at rank 0, that means all missions have been completed, so we need to refresh
		// _all_ missions, not just the completed ones.
		if (m_initialModdedRank != moddedRank && moddedRank == 0 && numActiveMissions == m_completedMissionIndices.Count 
			&& !m_refreshAllMissions)
		{
			for (int i = 0; i < m_completedMissionIndices.Count; ++i)
			{
				MissionManager.vDeactivateMission(m_completedMissionIndices[i]);
			}
			
			MissionManager manager = MissionManager.poGetInstance();
			int numPossibleMissions = manager.m_MaxActiveMissions;
			
			m_completedMissionIndices.Clear();
			
			for (int i = 0; i < numPossibleMissions; ++i)
			{
				m_completedMissionIndices.Add(i);
			}
			
			m_refreshAllMissions = true;
			m_currentMissionIndex = 0;
		}
		else if (!m_refreshAllMissions)
		{
			int index = m_completedMissionIndices[m_currentMissionIndex];
			MissionManager.vDeactivateMission(index);
		}
		
		// Clip names are 1-based. For example, mission id 0 plays UpdateActiveMission1.
		string clipName = "UpdateActiveMission" + (m_completedMissionIndices[m_currentMissionIndex] + 1);
		if (!animation.Play(clipName))
		{
			NGUIDebug.Log("ERROR: Could not find/play animation clip named " + animation.clip.name);
		}
		AudioManager.vPlayUISound(m_SoundNewMission, 0.6f, 1.0f);
	}
	
	private void Ceremony_UpdateActiveMission()
	{
		int index = m_completedMissionIndices[m_currentMissionIndex];
		UpdateActiveMission(index);
	}
	
	private void Ceremony_ActiveMissionUpdated()
	{
		// This loops once per entry in m_completedMissionIndices. For example, with two completed
		// missions it makes two passes, and the button appears only after the second.
		if (m_completedMissionsDeactivated < m_completedMissionIndices.Count)
		{
			Ceremony_StartActiveMissionsUpdates();
		}
		else
		{
			SetContinueButtonActive(true);
		}
	}
	
	private void Ceremony_OutroFinished()
	{
		string nextSceneName = m_aarSceneName;
		// Goes to the ChallengeComplete scene when any active challenge slot reports complete, and
		// to the AAR scene otherwise.
		if (ChallengeManager.nGetActiveChallenges() > 0)
		{
			for (int i = ChallengeManager.poGetInstance().m_MaxActiveChallenges, id = 0; id < i; ++id)
			{
				if (ChallengeManager.bComplete(id))
				{
					nextSceneName = m_challengeCompleteSceneName;
					break;
				}
			}
		}
		
		SceneManager.LoadScene(nextSceneName);
		SceneManager.EnableScene(nextSceneName);
		SceneManager.UnloadScene("MissionCompleteScreen");
		
		if (EnvironmentManager.poGetInstance())
		{
			EnvironmentManager.poGetInstance().gameObject.SetActive(false);
		}
	}
	
	//-----------------Helper methods used in events-----------------//
	
	private void UpdateActiveMission(int completedMissionIndex)
	{
		if (m_activeMissionList)
		{
			m_activeMissionList.UpdateActiveMission(completedMissionIndex);
			
			// After the list entry updates, its checkbox tick is hidden.
			m_activeMissionList.m_activeMissions[completedMissionIndex].
				GetComponent<UICheckbox>().checkSprite.enabled = false;
		}
		
		// These two counters advance together, and they drive the loop in
		// Ceremony_ActiveMissionUpdated.
		m_currentMissionIndex++;
		m_completedMissionsDeactivated++;
	}
	
	//-----
	
	private void ResetTrailAlphaTween(TweenAlpha tween)
	{
		ResetTween(tween);
		
		if (tween.GetComponent<UISprite>())
		{
			tween.GetComponent<UISprite>().enabled = false;
		}
		
		// The button appears only when the mission has no points left, no rank-up clip is playing
		// and no rank-up is pending.
		if (m_pointsToBeAwarded == 0 && !animation.IsPlaying("UpdateRank") &&
			m_rank == RankManager.nGetRank())
		{
			SetContinueButtonActive(true);
		}
	}
	
	//-----
	
	private void ResetTween(UITweener tween)
	{
		if (tween)
		{
			tween.enabled = false;
			tween.Reset();
		}
	}
	
	//-----
	
	private void ResetSplashTweens(UITweener tween)
	{
		if (tween)
		{
			tween.enabled = false;
			
			// Disables every tween on the same object as the given one, not only that tween.
			UITweener[] tweens = tween.GetComponents<UITweener>();
			for (int i = 0; i < tweens.Length; ++i)
			{
				tweens[i].enabled = false;
			}
		}
	}
	
	//-----
	
	private void DeductPointFromMission()
	{
		m_pointsToBeAwarded--;
		
		if (m_currentMissionListItem)
		{
			m_currentMissionListItem.vSetPointValue(m_pointsToBeAwarded);
		}
		
		if (m_nextMissionListItem)
		{
			m_nextMissionListItem.vSetPointValue(m_pointsToBeAwarded);
		}
	}
	
	//-----
	
	private void AwardPointToRank()
	{		
		RankManager.vAddPoints(1);
		
		m_currentRankIndicator.UpdatePoints();
		
		// Wraps the index back to 0 from -1 after OnEnable, or after the last container is used.
		// For example, with 3 containers, after index 2 the next call uses 0.
		if (m_splashIndex < 0 || m_splashIndex > m_splashVFXContainers.Length - 1)
		{
			m_splashIndex = 0;
		}
		
		if (m_splashVFXContainers[m_splashIndex] != null)
		{
			m_splashVFXContainers[m_splashIndex].gameObject.SetActive(true);
			
			Vector3 point = m_currentRankIndicator.GetLastEnabledPointPosition();
			// A zero position is treated as no lit point, and the splash keeps its current place.
			if (point != Vector3.zero)
			{
				m_splashVFXContainers[m_splashIndex].position = point;
			}
			
			UITweener[] tweenArray = m_splashVFXContainers[m_splashIndex].GetComponentsInChildren<UITweener>();
			for(int i = 0; i < tweenArray.Length; i++)
			{
				tweenArray[i].enabled = true;
				tweenArray[i].Reset();
			}
			
			m_splashIndex++;
		}
	}
	
	//---------------Clicking the "Continue" button---------------//
	
	private void RefreshInternalState()
	{
		// From AwardingPoints, a press finishes the current mission. For example, with 3 missions,
		// a first press makes the count 1 of 3 and moves to the next mission, and a third press
		// moves to the active-list updates.
		if (m_state == AwardCeremonyState.AwardingPoints)
		{
			m_completedMissionsAwarded++;
			if (m_completedMissionsAwarded >= m_completedMissionIndices.Count)
			{
				m_state = AwardCeremonyState.UpdatingActiveMissions;
			}
			else
			{
				m_state = AwardCeremonyState.UpdatingCompletedMission;
			}
		}

		else if (m_state == AwardCeremonyState.UpdatingActiveMissions)
		{
			m_state = AwardCeremonyState.Outro;
		}
		
		else if (m_state == AwardCeremonyState.UpdatingRank)
		{
			// If the rank-up happened with points still left, the press resumes awarding the same
			// mission. Otherwise it finishes the mission as in the AwardingPoints branch.
			if (m_pointsToBeAwarded > 0)
			{
				m_state = AwardCeremonyState.AwardingPoints;
			}
			else
			{
				m_completedMissionsAwarded++;
				if (m_completedMissionsAwarded >= m_completedMissionIndices.Count)
				{
					m_state = AwardCeremonyState.UpdatingActiveMissions;
				}
				else
				{
					m_state = AwardCeremonyState.UpdatingCompletedMission;
				}
			}
		}
	}
	
	private void Continue()
	{
		RefreshInternalState();
		
		if (m_state == AwardCeremonyState.AwardingPoints)
		{
			MovePointToRank();
		}
		
		else if (m_state == AwardCeremonyState.UpdatingCompletedMission)
		{
			// The awarded count is synced to the shown position, so both refer to the mission that
			// UpdateCompletedMissionItem fills next.
			m_currentMissionIndex++;
			m_completedMissionsAwarded = m_currentMissionIndex;
			UpdateCompletedMissionItem(m_nextMissionListItem);
			
			// Reset animation speed/time for UpdatingCompletedMission animation.
			AnimationState state = animation["UpdateCompletedMission"];
			if (state != null)
			{
				state.speed = 1;
				state.normalizedTime = 0;
			}
			
			if (m_nextMissionListItem)
			{
				m_nextMissionListItem.gameObject.SetActive(true);
			}
			
			AudioManager.vPlayUISound(m_SoundNextMissionToAward, 0.6f, 1.0f);

			animation.clip = animation.GetClip("UpdateCompletedMission");
			if (!animation.Play())
			{
				NGUIDebug.Log("ERROR: could not find/play animation clip named " + animation.clip.name);
			}
		}
		
		else if (m_state == AwardCeremonyState.UpdatingActiveMissions)
		{
			// The active-list pass restarts at the first entry, since
			// Ceremony_StartActiveMissionsUpdates and UpdateActiveMission walk the list with this
			// index.
			m_currentMissionIndex = 0;
			
			animation.clip = animation.GetClip("ShowActiveMissionsList");
			if (!animation.Play())
			{
				NGUIDebug.Log("ERROR: could not find/play animation clip named " + animation.clip.name);
			}
			AudioManager.vPlayUISound(m_SoundInvokeMissionList, 0.5f, 1.0f);
			
			if (m_nextMissionListItem)
			{
				m_nextMissionListItem.gameObject.SetActive(false);
			}
		}
		
		else if (m_state == AwardCeremonyState.Outro)
		{
			animation.clip = animation.GetClip("CeremonyOutro");
			if (!animation.Play())
			{
				NGUIDebug.Log("ERROR: could not find/play animation clip named " + animation.clip.name);
			}
			AudioManager.vPlayUISound(m_SoundDismissMissionList, 1.0f, 1.0f);
		}
		// Every press hides the button. Later events, such as ResetTrailAlphaTween,
		// Ceremony_RankUpdateFinished or Ceremony_ActiveMissionUpdated, show it again.
		SetContinueButtonActive(false);
	}
	
	//-------------------Set continue button text-------------------//
	
	private void SetContinueButtonTextContinue()
	{
		SetContinueButtonText(c_localizationKeyContinue);
	}

	private void SetContinueButtonTextNext()
	{
		SetContinueButtonText(c_localizationKeyNext);
	}

	private void SetContinueButtonText(string text)
	{
		if (m_continueButton)
		{
			// Using UILabel.text instead of UILocalize to modify the text because 
			// UILocalize stops functioning when using the arrow key multiple times:
			// Ex. UP, DOWN, UP, DOWN would stop all calls to UILocalize after the 
			// second keypress.
			UILabel label = m_continueButton.GetComponent<UILabel>();
			if (label)
			{
				// The localization key is first written as the label's raw text, and Localize is
				// then asked to resolve it on that label.
				label.text = text;
				UILocalize localize = label.GetComponent<UILocalize>();
				if (localize)
				{
					localize.Localize();
				}
			}
		}	
	}
	    
    //-------------------Show/hide the button-------------------//
    
    private void SetContinueButtonActive(bool active)
    {
    	if (m_continueButton)
    	{
    		m_continueButton.gameObject.SetActive(active);
    	}
    }
    
    //-------------------Counter functions-------------------//
    
    private void SetRewardCounterValue(int reward)
    {
    	if (m_missionRewardCounter)
    	{
    		m_missionRewardCounter.SetMissionRewardValue(reward);
    	}
    }
    
    private void SetRewardCounterActive(bool active)
    {
    	if (m_missionRewardCounter)
    	{
    		// The parent object is toggled, so the counter's tweened siblings in
    		// Ceremony_DisplayRankReward are shown and hidden together with it.
    		m_missionRewardCounter.transform.parent.gameObject.SetActive(active);
    	}
    }
    
    //-------------------------------------------------------//
}
