/*
 * Shows one mission's icon and text and, when activated, hands its ID to the owning issue screen.
 */
using UnityEngine;

public class ChallengeIssueItem : MonoBehaviour {

	public UISprite m_icon;
	public UILabel m_description;
	public ChallengeIssue m_challengeIssue;
	private string m_challengeID;

	public void Init(string p_id){
		m_challengeID = p_id;

		Mission[] missions = MissionManager.poGetInstance ().m_Missions;
		// p_id must parse to a valid mission array index.
		m_icon.spriteName = missions [int.Parse (p_id)].m_Icon.spriteName;
		m_description.text = missions [int.Parse (p_id)].szGetText ();
	}

	void OnActivate(bool isChecked){
		m_challengeIssue.SetChallengeID(m_challengeID);
	}
}
