using UnityEngine;

/** Manages a mission instance. Data is serialized to PersistentData.
 *  Public members need to be filled in externally (ie MissionManager).
 */
[System.Serializable]
public class Mission
{
    public float m_Goal;                // progress threshold
	public bool m_Persistent;			// determines Mission Menu placement
	public UISprite m_Icon;				// Mission icon .. for mission special cases
	
	private bool m_TextInitialized;		// has the initial limit search concluded
	private bool m_LockProgress;        // determines whether progress may be set
	private string m_Text = string.Empty;			// text displayed to user.. changes when progress.
	
	private static string m_ProgressString = null;
	
    public string m_Lookup = string.Empty;      // display string lookup
    public int m_Reward = 1;            // points awarded
    public int m_PersistentIndex = -1;  // index into PersistentData member arrays
    private static Stat m_StatMissionCompleted;   // keeps track of user's best accomplishment

    /** Specify a search index for persistent data.
     *  
     *  @param nIndex: index value for PersistentData data structures
     */
    public void vSetPersistentIndex(int nIndex)
    {
        m_PersistentIndex = nIndex;
    }

    /**
     * Resets the mission to deactivated, unavailable, and zero progress.
     */
    public void vReset()
    {
        if(PersistentData.m_MissionProgress != null && m_PersistentIndex >= 0)
        {
            PersistentData.m_MissionActive[ m_PersistentIndex ] = false;
            PersistentData.m_MissionAvailable[ m_PersistentIndex ] = true;
            PersistentData.m_MissionProgress[ m_PersistentIndex ] = 0f;
        }
        
        m_LockProgress = false;
    }
	
	
	public void vResetSession()
	{
		m_LockProgress = false;
		vSetProgress(0f);
	}

    /** Set the progress towards the specified mission.
     * 
     *  @param fValue: current progress value
     */
    public void vSetProgress(float fValue)
    {
        // Progress is ignored while the persistent arrays are unset, the index is unassigned, the
        // mission is inactive, or progress is locked.
        if(PersistentData.m_MissionProgress == null || m_PersistentIndex < 0 || !PersistentData.m_MissionActive[ m_PersistentIndex ] ||
		   m_LockProgress) { return; }
        
        float fOldProgress = PersistentData.m_MissionProgress[ m_PersistentIndex ];
        // Stored progress is held between 0 and m_Goal, so an overshoot saves as the goal.
        float fNewProgress = Mathf.Clamp( fValue, 0f, m_Goal );
        
        PersistentData.m_MissionProgress[ m_PersistentIndex ] = fNewProgress;
        
        vUpdateText();
        Debug.Log("Mission Progress Updated: " + m_Text);
        
        // OK to set progress .. report that a mission has been completed
		
        if( fOldProgress < m_Goal && fNewProgress >= m_Goal )
        {
            vLockProgress( true );
			
			StatManager.vAdjustStat(ref m_StatMissionCompleted, EStat.MissionCompleted, 1f);
            Debug.Log("Mission Completed: " + m_Text);
            MissionManager.ActivateMissionCompletePopup(this);

        }
    }

    /** Set the progress towards the specified mission (if the new value is greater than old).
     *  Typically used for statistical accomplishments.
     * 
     *  @param fValue: current progress value
     */
    public void vSetProgressIfBetter(float fValue)
    {
        if(fValue > fGetProgress())
        {
            vSetProgress(fValue);
        }
    }

    /** Adjusts the progress towards the specified mission.
     * 
     *  @param fValue: current progress value
     */
    public void vAdjustProgress(float fValue)
    {
        if(PersistentData.m_MissionProgress == null || m_PersistentIndex < 0) { return; }
        
        // This adds to the stored value, and vSetProgress clamps the sum, so a negative adjustment
        // can lower progress but not below 0.
        vSetProgress(PersistentData.m_MissionProgress[ m_PersistentIndex ] + fValue);
    }

    /** Forces completion of the mission.
     */
    public void vSetComplete()
    {
        vSetProgress(m_Goal);
    }

    /** Locks out the ability to set the progress.
     * 
     *  @param bLock: locks/unlocks banning the ability to set progress
     */
    public void vLockProgress(bool bLock)
    {
        m_LockProgress = bLock;
    }

    /** Whether mission progress is locked.
     */
    public bool bLocked()
    {
        return m_LockProgress;
    }

    /** Retrieves the progress towards the specified mission. 0 if persistent is not set or fails.
     *  @return progress with respect to Goal
     */
    public float fGetProgress()
    {
        if(PersistentData.m_MissionProgress == null || m_PersistentIndex < 0) { return 0f; }
        return PersistentData.m_MissionProgress[ m_PersistentIndex ];
    }

    /** Whether the mission is complete.
     *  @return whether mission has been complete
     */
    public bool bComplete()
    {
        if(PersistentData.m_MissionProgress == null || m_PersistentIndex < 0) { return false; }
        return PersistentData.m_MissionProgress[ m_PersistentIndex ] >= m_Goal; // concurrency safe
    }

    /** Whether the mission has been activated.
     *  @return whether mission has been activated
     */
    public bool bActive()
    {
        if(PersistentData.m_MissionProgress == null || m_PersistentIndex < 0) { return false; }
        return PersistentData.m_MissionActive[ m_PersistentIndex ];
    }

    /** Whether the mission is available to activate.
     *  
     *  @return whether the mission is available
     */
    public bool bAvailable()
    {
        if(PersistentData.m_MissionProgress == null || m_PersistentIndex < 0) { return false; }
        return PersistentData.m_MissionAvailable[ m_PersistentIndex ];
    }

    /** Activates the mission. Resets the progress to 0.
     */
    public void vActivate()
    {
        if(PersistentData.m_MissionProgress == null || m_PersistentIndex < 0) { return; }
        
        PersistentData.m_MissionActive[ m_PersistentIndex ] = true;
        // Activation uses up availability; only vReset makes the mission available again.
        PersistentData.m_MissionAvailable[ m_PersistentIndex ] = false; // once active, it can't reactivate again unless reset (unavailable)
        vLockProgress(false);
        // The unlock must come first, or vSetProgress would ignore the reset to 0.
        vSetProgress(0f);
		
		FlurryAgent.Instance.logEvent("MissionActivated", new System.Collections.Generic.Dictionary<string, string>() 
		{ { "Mission", m_Lookup } });
    }

    /** Deactivates the mission.
     */
    public void vDeactivate()
    {
        if(PersistentData.m_MissionProgress == null || m_PersistentIndex < 0) { return; }
        
        PersistentData.m_MissionActive[ m_PersistentIndex ] = false;
        PersistentData.m_MissionAvailable[ m_PersistentIndex ] = false; // once active, it can't reactivate again unless reset
        // Locking stops any further progress from being written after deactivation.
        vLockProgress(true);
    }
    
    /** Retrieves the text associated with the mission.
     * 
     *  @return text associated with the mission
     */
    public string szGetText()
    {
        if(!m_TextInitialized) { vUpdateText(); }
        
        return m_Text;
    }

    /** Update the text of this mission.
     */
    private void vUpdateText()
    {
        if(PersistentData.m_MissionProgress == null || m_PersistentIndex < 0 || !Localization.instance) { return; }
        
        m_Text = Localization.instance.Get( m_Lookup );
        if(!m_TextInitialized)
        {
            // When Localization returns the key itself, the lookup is taken as not yet loaded, and
            // the text is retried on the next call.
            if(m_Text == m_Lookup)
            {
                return;
            }
            else
            {
                m_TextInitialized = true;
            }
        }

        // interpolate goal amount and total progress
        m_Text = m_Text.Replace("<G>", ((int)m_Goal).ToString());

        // This is the amount still needed, rounded up: with a goal of 10 and progress 7.2, <P>
        // becomes 3.
        int nNeeded = Mathf.CeilToInt(m_Goal - PersistentData.m_MissionProgress[ m_PersistentIndex ]);
        if(nNeeded > 0)
        {
            m_Text = m_Text.Replace( "<P>", nNeeded.ToString() );
        }
        else // blank out progress
        {
            // The "MissionProgress" string is fetched once and shared by all missions; when
            // nothing is needed, that fragment is removed from the text.
            if(m_ProgressString == null)
            {
                m_ProgressString = Localization.instance.Get( "MissionProgress" );
            }

            if(m_ProgressString != null)
            {
                m_Text = m_Text.Replace( m_ProgressString, string.Empty );
            }
        }
    }
}
