using UnityEngine;

/// <summary>
/// Maps an achievement to its platform IDs and to its slot in persistent progress.
/// </summary>
[System.Serializable]
public class AchievementDefinition
{
    public EAchievement m_AchievementEnum;          //Unique Enum
	public string m_GameCenterID;           // Unique ID that corresponds to the key we receive from Game Center
	public string m_GooglePlayID;			// Unique ID that corresponds to our google play csv
	public double m_Goal;

	public const double c_fAchievementMaxValue = 100.0;

    /// <summary>
    /// Until an index is set, every progress call is ignored and reads as zero or not complete.
    /// </summary>
    private int m_PersistentIndex = -1;	// -1 signifies this achievement has not been initiatized

    public void vSetPersistentIndex(int nIndex)
    {
        m_PersistentIndex = nIndex;
    }

	public void vSetProgress(double fProgress)
	{
		if (PersistentData.m_AchievementProgress == null || m_PersistentIndex < 0)
			return;
		
		// Progress is kept within 0 to 100; 150 is stored as 100.
		if (fProgress < 0.0)
			fProgress = 0.0;
		
		else if (fProgress > c_fAchievementMaxValue)
			fProgress = c_fAchievementMaxValue;
		
		PersistentData.m_AchievementProgress[m_PersistentIndex] = fProgress;
	}

	public double fGetProgress()
	{
		if (PersistentData.m_AchievementProgress == null || m_PersistentIndex < 0)
			return 0.0;
		
		return PersistentData.m_AchievementProgress[m_PersistentIndex];
	}

	public bool bCompleted()
	{
		if (PersistentData.m_AchievementProgress == null || m_PersistentIndex < 0)
			return false;
		
		// Complete only once progress reaches exactly the 100 cap.
		return PersistentData.m_AchievementProgress[m_PersistentIndex] >= c_fAchievementMaxValue;
	}
}
