/*
 * Fills one mission row's icon, text, checkbox and row of point icons. When fields are unassigned,
 * Awake falls back to the first child sprite and label and to this object's checkbox.
 */
using UnityEngine;

[RequireComponent(typeof(UICheckbox))]
public class MissionListItem : CBaseComponent
{
	private UICheckbox	m_Status;
	public UISprite		m_Icon;
	public UILabel		m_Text;
	
	public UISprite[]	m_PointIcons;
	
	private int m_numPointsActive = 0;
	
	void Awake()
	{
		if (m_Icon == null)
		{
			m_Icon = GetComponentInChildren<UISprite>();
		}
		
		if (m_Text == null)
		{
			m_Text = GetComponentInChildren<UILabel>();
		}
		
		if(m_Status == null)
		{
			m_Status = GetComponent<UICheckbox>();
		}
	}
	
	public void vSetIcon(string szSpriteName)
	{
		if ( m_Icon )
		{
			m_Icon.spriteName = szSpriteName;
		}
	}
	
	public void vSetText(string szText)
	{
		if ( m_Text )
		{
			m_Text.text = szText;
		}
	}
	
	public void vSetStatus(bool bComplete)
	{
		if ( m_Status )
		{
			m_Status.isChecked = bComplete;
		}
	}
	
	public void vSetPointValue(int nValue)
	{
		// The value is stored unclamped, so GetCurrentPointValue can exceed the icon count.
		m_numPointsActive = nValue;
		
		// Lights the first nValue icons. With 3 icons and nValue 2, icons 0 and 1 are on and icon
		// 2 is off; zero or a negative value hides them all.
		for(int i = 0; i < m_PointIcons.Length; i++)
		{
			bool isActive = false;
			if(i < nValue)
			{
				isActive = true;
			}
			
			m_PointIcons[i].gameObject.SetActive(isActive);
		}
	}
	
	public int GetCurrentPointValue()
	{
		return m_numPointsActive;
	}
}
