/*
 * Shows completed missions and completed challenges one at a time as slide-in items. Each kind has
 * its own FIFO queue, position tween and real-time countdown. A notify call enqueues the item and
 * displays it at once only when it lands at the head of the queue; otherwise it waits. When the
 * countdown run by Update reaches zero, the hide step reverses the tween, drops the shown item
 * from the queue and sets a finish callback on the tween. That callback shows the next queued item
 * or deactivates the widget. Timers use the base class's real-time delta, so popups keep advancing
 * while the game is paused.
 */
using UnityEngine;
using System.Collections.Generic;

public class MissionCompletePopup : IgnoreTimeScale
{
	public AudioHelper.AudioClipContainer		m_SoundAchievement;

	public float		m_missionDisplayTime	= 1f;
	public float		m_challengeDisplayTime	= 1f;

	/// <summary>
	/// The head of each queue is the item on screen, or the one about to be shown. It stays queued
	/// until its hide step begins.
	/// </summary>
	private Queue<Mission> m_completedMissionQueue = new Queue<Mission>();
	private Queue<Challenge> m_completedChallengeQueue = new Queue<Challenge>();
	/// <summary>
	/// Above zero means a popup is showing. Update counts it down, hides at or below zero, and the
	/// hide step leaves it at zero, which means idle.
	/// </summary>
	private float		m_missionDisplayTimer;
	private float		m_challengeDisplayTimer;

	public TweenPosition m_missionTweenPos;
	public TweenPosition m_challengeTweenPos;

	public MissionListItem	m_missionDetails;
	public ChallengeListItem m_challengeDetails;

	public bool m_Show = false;

	void Start()
	{
		if(m_missionDetails)
		{
			// Turns off the button so the popup item cannot be clicked.
			if(m_missionDetails.GetComponent<UIButton>() )
				m_missionDetails.GetComponent<UIButton>().enabled = false;
			m_missionDetails.gameObject.SetActive(false);
		}
		
	}

	void Update()
	{
		float realTimeDelta = UpdateRealTimeDelta();
		if (m_missionDisplayTimer > 0)
		{
			m_missionDisplayTimer -= realTimeDelta;
			if (m_missionDisplayTimer <= 0)
			{
				HidePopupMission();
			}
		}

		if (m_challengeDisplayTimer > 0)
		{
			m_challengeDisplayTimer -= realTimeDelta;
			if (m_challengeDisplayTimer <= 0)
			{
				HidePopupChallenge();
			}
		}
		
	}
	
	public void NotifyCompletedMission(Mission completedMission)
	{
		if(completedMission != null)
		{
			m_completedMissionQueue.Enqueue(completedMission);
			
			// This reference compare is true when the queue was empty before this call, for
			// example after a hide already dequeued the last item. It is also true when the same
			// object is already at the head, which restarts its display. Any other arrival waits
			// for HidePopupFinished.
			if(m_completedMissionQueue.Peek() == completedMission)
			{
				SetCompletedMissionDetails(completedMission);
			}
		}
	}
	
	public void NotifyCompletedChallenge(Challenge completedChallenge)
	{
		if(completedChallenge != null)
		{
			m_completedChallengeQueue.Enqueue(completedChallenge);
			
			if(m_completedChallengeQueue.Peek() == completedChallenge)
			{
				SetCompletedChallengeDetails(completedChallenge);
			}
		}
	}
	
	private void SetCompletedMissionDetails(Mission completedMission)
	{
		if( completedMission != null && m_missionDetails != null)
		{
			if(completedMission.m_Icon)
				m_missionDetails.vSetIcon(completedMission.m_Icon.spriteName);
			
			// Only missions show a reward count; the challenge path sets just the icon, text and
			// status.
			m_missionDetails.vSetPointValue(completedMission.m_Reward);
			m_missionDetails.vSetText(completedMission.szGetText());
			m_missionDetails.vSetStatus(true);
			
			ShowPopupMission();
		}
	}
	
	private void SetCompletedChallengeDetails(Challenge completedChallenge)
	{
		if(completedChallenge != null && m_challengeDetails != null)
		{
			if(completedChallenge.m_Icon)
				m_challengeDetails.vSetIcon(completedChallenge.m_Icon.spriteName);
			
			m_challengeDetails.vSetText( completedChallenge.szGetText() );
			m_challengeDetails.vSetStatus(true);
			
			ShowPopupChallenge();
		}
	}
	
	private void ShowPopupMission()
	{
		m_missionDetails.gameObject.SetActive(true);
		
		m_missionTweenPos.Play(true);
		// Clearing the finish callback matters when a new item appears while a hide tween is still
		// running. The reversed tween is replaced, and HidePopupFinished must not fire and act on
		// top of it.
		m_missionTweenPos.eventReceiver = null;
		m_missionTweenPos.callWhenFinished = string.Empty;
		
		AudioManager.vPlayUISound(m_SoundAchievement.getAudioClip(), 0.7f, 1f);
		
		// Arming the countdown here is what lets Update schedule the hide.
		m_missionDisplayTimer = m_missionDisplayTime;
	}
	
	private void HidePopupMission()
	{
		m_missionTweenPos.Play(false);
		m_missionTweenPos.eventReceiver = gameObject;
		// The tween calls this method by name on this object once the slide-out ends.
		m_missionTweenPos.callWhenFinished = "HidePopupFinished";
		
		m_missionDisplayTimer = 0;
		
		if(m_completedMissionQueue.Count > 0)
		{
			// The dequeue happens when the hide starts, not when it finishes, so during the
			// slide-out the head is already the next item.
			m_completedMissionQueue.Dequeue();
		}
	}
	
	private void HidePopupFinished()
	{
		if(m_completedMissionQueue.Count > 0)
		{
			// This uses Peek, not Dequeue, so the next item stays at the head until its own hide.
			SetCompletedMissionDetails(m_completedMissionQueue.Peek());
		}
		else
		{
			m_missionDetails.gameObject.SetActive(false);
		}
	}
	
	private void ShowPopupChallenge()
	{
		m_challengeDetails.gameObject.SetActive(true);
		
		m_challengeTweenPos.Play(true);
		m_challengeTweenPos.eventReceiver = null;
		m_challengeTweenPos.callWhenFinished = string.Empty;
		
		AudioManager.vPlayUISound(m_SoundAchievement.getAudioClip(), 0.7f, 1f);
		
		m_challengeDisplayTimer = m_challengeDisplayTime;
	}
	
	private void HidePopupChallenge()
	{
		m_challengeTweenPos.Play(false);
		m_challengeTweenPos.eventReceiver = gameObject;
		m_challengeTweenPos.callWhenFinished = "HidePopupChallengeFinished";
		
		m_challengeDisplayTimer = 0;
		
		if(m_completedChallengeQueue.Count > 0)
		{
			m_completedChallengeQueue.Dequeue();
		}
	}
	
	private void HidePopupChallengeFinished()
	{
		if(m_completedChallengeQueue.Count > 0)
		{
			SetCompletedChallengeDetails(m_completedChallengeQueue.Peek());
		}
		else
		{
			m_challengeDetails.gameObject.SetActive(false);
		}
	}
}
