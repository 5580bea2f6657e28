using UnityEngine;

// Represents a panel in the challenge complete screen.
public class ChallengeCompletePanel : MonoBehaviour 
{
	// Icon sprite.
	public UISprite 			m_icon;
	// Description text.
	public UILabel 				m_descriptionLabel;
	// Challenger name text.
	public UILabel 				m_challengerNameLabel;
	// Reward amount text.
	public UILabel 				m_rewardAmountLabel;
	// Reference to challenge complete object.
	public ChallengeComplete	m_challengeComplete;
	private int 				m_slotID;
	private int					m_rewardAmount;
	private bool 				m_bHasAcceptedReward;
	
	// Init component -> set up color and texts.
	public void Init(Challenge p_challenge, int p_Slot)
	{
		// Resets the accept guard so a reused panel can pay out again.
		m_bHasAcceptedReward = false;
		if (p_challenge.m_Icon)
			m_icon.spriteName = p_challenge.m_Icon.spriteName;
		m_descriptionLabel.text = p_challenge.szGetText();
		m_challengerNameLabel.text = p_challenge.szGetChallengerName();
		m_rewardAmountLabel.text = p_challenge.m_Reward.ToString();
		m_rewardAmount = p_challenge.m_Reward;
		m_slotID = p_Slot;
	}

	// Called when accepting the challenge reward
	private void OnAcceptButton()
	{
		// The guard stops repeated presses from paying the reward twice or restarting the panel
		// sequence.
		if(m_bHasAcceptedReward == false)
		{
			// Deactivate mission on the current slot so to initiate a new one.
			ChallengeManager.vDeactivateMission(m_slotID);

			// Accept the reward.
			m_challengeComplete.AcceptReward(m_rewardAmount);	
			m_bHasAcceptedReward = true;
		}
	}
}
