/*
 * Shows one received challenge: the mission's icon and text plus the sender's name, keeps its IDs
 * for read-only access, and passes itself to the menu manager on click.
 */
using UnityEngine;

public class NewChallengeItem : MonoBehaviour {
	public UISprite m_icon;
	public UILabel m_descriptionLabel;
	public UILabel m_senderNameLabel;
	public ChallengeMenuManager m_challengeMenuManager;
	private string m_uniqueID;
	private string m_challengeID;
	private string m_senderName;

	public string uniqueID{
		get{return m_uniqueID;}
	}

	public string challengeID{
		get{return m_challengeID;}
	}

	public string senderName{
		get{return m_senderName;}
	}

	public void Init(string p_uniqueID, string p_challengeID, string p_name){
		Mission[] missions = MissionManager.poGetInstance ().m_Missions;

		// The challenge ID is a mission index in text form and must parse within the mission
		// array.
		m_descriptionLabel.text = missions [int.Parse (p_challengeID)].szGetText();
		m_icon.spriteName = missions [int.Parse (p_challengeID)].m_Icon.spriteName;
		m_senderNameLabel.text = p_name;
		
		m_uniqueID = p_uniqueID;
		m_challengeID = p_challengeID;
		m_senderName = p_name;
	}

	private void OnEntryClick(){
		m_challengeMenuManager.OnEntryClick (this);
	}
}
