/*
 * One friend row: holds the friend's ID and shown name and forwards each checkbox toggle to the
 * owning list.
 */
using UnityEngine;

public class ChallengeFriendsListItem : CBaseComponent {
	public UILabel m_nameLabel;
	public ChallengeFriendsList m_challengeFriendsList;
	private string m_friendId;
	private string m_friendName;
	private bool m_isChecked = true;

	public string friendId{
		get{ return m_friendId; }
		set{ m_friendId = value; }
	}

	public bool isChecked{
		get{ return m_isChecked; }
		set{ m_isChecked = value; }
	}

	// Set the name inside the label prefab.
	public void SetName(string p_name){
		m_friendName = p_name;
		m_nameLabel.text = m_friendName;
	}

	/// <summary>
	/// State is stored first because CheckEntry reads isChecked to add or remove this ID.
	/// </summary>
	void OnActivate(bool isChecked){
		m_isChecked = isChecked;
		m_challengeFriendsList.CheckEntry(this);
	}
}
