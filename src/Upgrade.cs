/*
 * Describes an upgrade as an ordered array of levels, each with a lookup, cost and value. Progress
 * is kept by index in PersistentData.m_UpgradeLevelsAcquired. Until vSetPersistentIndex is called,
 * the upgrade reads as level -1 and vAcquire does nothing.
 */
using System;

[Serializable]
public class UpgradeLevel
{
	public string m_Lookup;
	public int m_Cost;
	public float m_Value;
	
	public UpgradeLevel()
	{
	}
}

[Serializable]
public class Upgrade
{
	public string m_Lookup;
	public UpgradeLevel[] m_Levels;
	public UISprite m_Icon;
	public bool m_IsPowerup;
	public bool m_IsIAP;
	public String m_MaxDescriptionLookup;

	private int m_PersistentIndex = -1;
	
	public Upgrade()
	{
	}
	
	public void vSetPersistentIndex(int nIndex)
	{
		m_PersistentIndex = nIndex;
	}
	
	private int nGetLevelsAcquired()
	{
		if (PersistentData.m_UpgradeLevelsAcquired == null || m_PersistentIndex < 0)
		{
			return 0;
		}
		else
		{
			return PersistentData.m_UpgradeLevelsAcquired[m_PersistentIndex];
		}
	}
		
	public int nGetLevel()
	{
		// Turns the acquired count into an index: 0 acquired gives -1 (none), and 3 acquired gives
		// m_Levels[2].
		return nGetLevelsAcquired()-1;
	}
	
	public UpgradeLevel poGetLevel(int nLevel)
	{
		if (nLevel < 0 || nLevel >= m_Levels.Length)
		{
			return null;
		}
		else
		{
			return m_Levels[nLevel];
		}
	}
	
	public void vAcquire()
	{
		if (PersistentData.m_UpgradeLevelsAcquired == null || m_PersistentIndex < 0)
		{
			return;
		}
		
		// Caps the acquired count at the number of levels; with 3 levels, it stops at 3.
		if (PersistentData.m_UpgradeLevelsAcquired[m_PersistentIndex] >= m_Levels.Length)
		{
			return;
		}
		
		PersistentData.m_UpgradeLevelsAcquired[m_PersistentIndex]++;
	}
}
