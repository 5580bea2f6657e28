/*
 * One friend row in the gifting list: it holds the friend's id, shows the name on its label, and
 * reports checkbox changes to the owning GiftingFriendsList, which keeps the set of checked ids.
 */
using UnityEngine;
/// <summary>
/// For gifting.
/// </summary>
public class FriendsListItem : CBaseComponent
{
    public FriendsListItem()
        : base()
    {
    }
	
	public UILabel m_nameLabel;
    public GiftingFriendsList m_giftingFriendsList;
	
	// Config
	private string m_friendId;
    private string m_friendName;
    private bool m_isChecked = true;
	
	// Getters
	public string friendId
	{
		get
		{
			return m_friendId;
		}

		set
		{
            m_friendId = value;
		}
	}

    public bool isChecked
    {
        get
        {
            return m_isChecked;
        }

        set
        {
            m_isChecked = value;
        }
    }

    // Setters
    public void SetName(string p_name)
    {
        m_friendName = p_name;
        m_nameLabel.text = m_friendName;
    }

    /// <summary>
    /// Stores the state first, because CheckEntry reads isChecked to decide between adding and
    /// removing friendId.
    /// </summary>
    private void OnActivate(bool isChecked)
    {
        m_isChecked = isChecked;
        m_giftingFriendsList.CheckEntry(this);
    }
}
