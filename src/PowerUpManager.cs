using UnityEngine;
using System.Collections;

/// <summary>
/// PowerUpManager class which holds all the powerUpData and slot definitions. This the main handler for any of the powerUp functions and in charge of activating powerups
/// </summary>
public class PowerUpManager : CBaseComponent
{
    /// The number of powerup slots vamp has
    private const int c_nPowerUpSlots = 2;

    /// <summary>
    /// Per-type settings. m_EverUsed is private and not marked serializable, so it lives only at
    /// runtime and is cleared by vReset.
    /// </summary>
    [System.Serializable]
    public class PowerUpData
    {
        public EPowerUp m_Type;						//Type of powerUp
        public float m_Time;						// How long the powerup is 
        public bool m_UseRealTime;					// Whether the powerup counts down in real time
        private bool m_EverUsed;					// If the powerup has ever been used

        public bool m_bEverUsed
        {
            get { return m_EverUsed; }
            set { m_EverUsed = value; }
        }

    }
    /// <summary>
    /// Every element must be non-null, because vReset and the achievement check read each one.
    /// Lookup matches on m_Type rather than on index, and the first entry of a type wins.
    /// </summary>
    public PowerUpData[] m_PowerUpData = new PowerUpData[(int)EPowerUp.Count];			//Array of alll power up data

	//power up data variables
    public int m_CoinMultiplierValue;
    public float m_JitterbeanTimeScale;
    /// <summary>
    /// Seconds a slot must have held its power-up before Update starts that type's tutorial hint.
    /// </summary>
    public float m_WaitTimeBeforeTutorial;
	
	//Sounds for each powerUp
    public AudioClip m_SoundBatPickup;
    public AudioClip m_SoundBatUse;
    public AudioClip m_SoundSunblockPickup;
    public AudioClip m_SoundSunblockUse;
    public AudioClip m_SoundHypnosisPickup;
    public AudioClip m_SoundHypnosisUse;
    public AudioClip m_SoundJitterbeanPickup;
    public AudioClip m_SoundJitterbeanUse;
    public AudioClip m_SoundCoinDoublerPickup;
    public AudioClip m_SoundCoinDoublerUse;
	


    /// <summary>
    /// A slot is empty while m_PowerUpData is null. It is held but unused while m_TimeRemaining is
    /// 0, and active while m_TimeRemaining is above 0.
    /// </summary>
    [System.Serializable]
    public class PowerUpSlot
    {
        public PowerUpData m_PowerUpData;		// Slot power up data
        public float m_TimeRemaining;			// Time remaining for the powerup	
        public float m_TimeSinceCollected;		// Time since powerup was collected

        public void vReset()
        {
            m_PowerUpData = null;
            m_TimeRemaining = 0.0f;
            m_TimeSinceCollected = 0.0f;
        }

    }

    private static PowerUpManager s_poSingleton = null;							// singular instance of our power up manager
    private static AudioSource m_AudioSource = null;							// Audio source
    private static AchievementDefinition m_AchivementFlockBlockNFeral = null;	// Achievement for using every powerup
    private static Mission m_MissionJitterbeanNDistance = null;		// Mission
    private static Mission m_MissionUsePowerup = null;				// Mission to use a powerup
    private static Mission m_MissionNoPowerupNDistance = null;		// Mission a different
    private static Challenge m_ChallengeJitterbeanNDistance = null;// Challenge that uses jitterbean and goes a mile
    private static Challenge m_ChallengeUsePowerup = null;			// Challenge that uses any powerup
    private static Challenge m_ChallengeNoPowerupNDistance = null;	// challenge 
    private static Stat m_StatPowerUpUsedBat = null;				// Stat
    private static Stat m_StatPowerUpUsedCoinMultiplier = null;
    private static Stat m_StatPowerUpUsedHypnosis = null;
    private static Stat m_StatPowerUpUsedJitterbean = null;
    private static Stat m_StatPowerUpUsedSunblock = null;
    private static Stat m_StatPowerupUsed = null;

    /// <summary>
    /// The slots are static and shared. Their elements stay null until the first instance's Awake
    /// fills them.
    /// </summary>
    private static PowerUpSlot[] m_PowerUpSlots = new PowerUpSlot[c_nPowerUpSlots];		// Slot system of powerups
    private static bool m_JitterbeanLastFrame = false;

    //Returns the singleton instance of this class.
    public static PowerUpManager poGetInstance()
    {
        return s_poSingleton;
    }

    // Returns the number of powerup slots.
    public static int nGetPowerUpSlots()
    {
        return c_nPowerUpSlots;
    }

    /// <summary>
    ///  initialize single ton, clean up any previous memory, set audio source, call reset
    /// </summary>
    private void Awake()
    {
        // A second instance removes only this component and returns before touching any shared
        // static state.
        if (s_poSingleton)
        {
            Destroy(this);
            return;
        }

        s_poSingleton = this;


        for (int i = 0; i < c_nPowerUpSlots; i++)
        {
            // This is the only place slots are allocated. bAnyPowerUpActive null-checks slots
            // because of that.
            m_PowerUpSlots[i] = new PowerUpSlot();
        }

        m_AudioSource = _audio;
        StartCoroutine(vRegisterAudioSources());
        // OnEnable follows Awake and calls vReset again, so at start-up the reset runs twice with
        // the same result.
        vReset();
    }

    private void OnEnable()
    {
        vReset();
    }

    /// <summary>
    /// reset all the power slots
    /// </summary>
    private void vReset()
    {
        //Reset the slots
        foreach (PowerUpSlot oPowerUpSlot in m_PowerUpSlots)
        {
            oPowerUpSlot.vReset();
        }

        // This reads the singleton's data rather than this instance's. A reset means the
        // achievement needs every type used again since then.
        foreach (PowerUpData powerUpData in s_poSingleton.m_PowerUpData)
        {
            powerUpData.m_bEverUsed = false;
        }



        if (PowerUpsHUDManager.poGetInstance())
        {
            PowerUpsHUDManager.poGetInstance().vResetHudPowerups();
        }
    }

	/// <summary>
	/// Reset the level if there is an instance
	/// </summary>
	public static void vResetLevel()
	{
		if (s_poSingleton)
		{
			s_poSingleton.vReset();
		}
	}

    /// <summary>
    /// update loop for all if the player is alive and each power up
    /// </summary>
    private void Update() {
        // Without a health object, no time passes for any slot, and both countdowns and hints are
        // frozen.
        if(!LeVamp.poGetHealth()) {
            return;
        }
        
        //Initialize
		bool bAlive = LeVamp.poGetHealth().bAlive();	
		
		float fRealDeltaTime = SessionData.fGetRealDeltaTime();
		
		foreach (PowerUpSlot oPowerUpSlot in m_PowerUpSlots)
		{
			PowerUpData oPowerUpData = oPowerUpSlot.m_PowerUpData;
			if (oPowerUpData == null)
			{
				continue;
			}
			
			EPowerUp ePowerUp = oPowerUpData.m_Type;
            // Time.deltaTime follows Time.timeScale. m_UseRealTime types use the session's real
            // delta instead, so they keep counting when game time is scaled.
            float fDeltaTime = oPowerUpData.m_UseRealTime ? fRealDeltaTime : Time.deltaTime;
            // The value before the decrement is kept so expiry can tell a slot that just ran out
            // from one that was never used.
            float fTimeCurrent = oPowerUpSlot.m_TimeRemaining;
            oPowerUpSlot.m_TimeRemaining = Mathf.Max(0.0f, oPowerUpSlot.m_TimeRemaining - fDeltaTime);
			oPowerUpSlot.m_TimeSinceCollected += fDeltaTime;
			
			// If the player died, powerup is expired, disable immediately
            if (!bAlive || (fTimeCurrent > 0.0f && oPowerUpSlot.m_TimeRemaining <= 0.0f))
			{
				// This fires on death for every filled slot, or on the one frame the timer crosses
				// from positive to 0. For example, 0.05 left with a delta of 0.1 clamps to 0 and
				// expires. A held-but-unused slot stays at 0 and is never expired by time.
				oPowerUpSlot.vReset();
				LeVamp.poGetInstance().vPowerUpEnable(ePowerUp, false);

                // The Jitterbean audio end is played only when the power-up ran out, not when the
                // player died.
                if (oPowerUpData.m_Type == EPowerUp.Jitterbean && bAlive)
                {
                    AudioManager.vFinishJitterbeanAudioEvent();
                }
			}
            // Allow showing hints for powerups after m_WaitTimeBeforeTutorial seconds
			else if( oPowerUpSlot.m_TimeSinceCollected >= m_WaitTimeBeforeTutorial )
			{
				// Once the wait has passed, the hint is started again on every frame the slot is
				// held or active.
				switch (ePowerUp)
				{
				case EPowerUp.Bat:
					TutorialManager.vInitTutorial( null, ETutorialObject.Bat );
					break;
				case EPowerUp.CoinMultiplier:
					TutorialManager.vInitTutorial( null, ETutorialObject.CoinMultiplier );
					break;
				case EPowerUp.Hypnosis:
					TutorialManager.vInitTutorial( null, ETutorialObject.Hypnosis );
					break;
				case EPowerUp.Jitterbean:
					TutorialManager.vInitTutorial( null, ETutorialObject.Jitterbean );
					break;
				case EPowerUp.Sunblock:
					TutorialManager.vInitTutorial( null, ETutorialObject.Sunblock );
					break;
				}
			}
		}

        if (bAlive)
        {
            if (bPowerUpActive(EPowerUp.Jitterbean))
            {
                m_JitterbeanLastFrame = true;
            }
            else if (!bPowerUpActive(EPowerUp.Jitterbean) && m_JitterbeanLastFrame)
            {
                m_JitterbeanLastFrame = false;
            }
        }
	}

	
    /// <summary>
    /// Add a power up to a power up slot. Play the sound as well
    /// </summary>
    public static void vAddPowerUp( EPowerUp ePowerUp ) {
        // The pickup is ignored, without sound, when there is no manager or no entry for this
        // type.
        PowerUpData oPowerUpData = poGetPowerUpData(ePowerUp);
		if (oPowerUpData == null)
		{
			return;
		}
		
        // The sound plays before the slot search, so it also plays when every slot is full and the
        // pickup is dropped.
        vPlayPowerupPickupSound(ePowerUp);
		
        //Add it to the first empty slot
        foreach (PowerUpSlot oPowerUpSlot in m_PowerUpSlots)
        {
            // The pickup takes the first empty slot. Both slots may hold the same type.
            if (oPowerUpSlot.m_PowerUpData != null)
            {
                continue;
            }
            
            oPowerUpSlot.m_PowerUpData = oPowerUpData;
            break;
        }
    }
	
	/// <summary>
	/// handle using the power up. verify if the tutorial is finished to be able to use it
	/// </summary>
	public static bool bUsePowerUp( int nSlot )
	{
        // Cancel if this component isn't active.
        if (!s_poSingleton || nSlot < 0 || nSlot >= c_nPowerUpSlots)
		{
			return false;
		}

		PowerUpSlot oPowerUpSlot = m_PowerUpSlots[ nSlot ];
		PowerUpData oPowerUpData = oPowerUpSlot.m_PowerUpData;
        if (oPowerUpData == null)
        {
            return false;
        }
        EPowerUp ePowerUp = oPowerUpData.m_Type;

        // Pressing on powerup - will cancel any tutorials and will continue activating powerup
        if (bPowerUpActive(ePowerUp))
		{
			// A type already running in any slot cannot be started again. This slot keeps its
			// power-up.
			return false;
		}
		
		// Ensure we're not skipping any tutorials
		ETutorialObject eObject = ETutorialObject.None;
		switch( ePowerUp )
		{
		case EPowerUp.Bat:				eObject = ETutorialObject.Bat;				break;
		case EPowerUp.CoinMultiplier:	eObject = ETutorialObject.CoinMultiplier;	break;
		case EPowerUp.Hypnosis:			eObject = ETutorialObject.Hypnosis;			break;
		case EPowerUp.Jitterbean:		eObject = ETutorialObject.Jitterbean;		break;
		case EPowerUp.Sunblock:			eObject = ETutorialObject.Sunblock;			break;
		}

		// Use is refused while another type's tutorial object is shown and this type's tutorial is
		// not yet complete.
		if ( TutorialManager.poGetTutorialObject() && TutorialManager.poGetTutorialObject().activeInHierarchy &&
        	 eObject != ETutorialObject.None && !PersistentData.m_TutorialComplete[(int)eObject] &&
			 TutorialManager.eGetTutorialObject() != eObject )
		{
			return false;
		}
		
		// Use is also refused while any tutorial other than this type's is current.
		if ( TutorialManager.eGetTutorialObject() != ETutorialObject.None &&  
			 TutorialManager.eGetTutorialObject() != eObject )
		{
			return false;
		}
		
		// Make sure the tutorial for this powerup is either already complete, or we're currently
		// in the tutorial for this powerup.
        bool bTutorialComplete = TutorialManager.bTutorialComplete(eObject);
        bool bTutorialPaused = TutorialManager.bTutorialPaused();
        // Only a completed tutorial, or a paused one such as this type's own, lets use go ahead.
        if( !bTutorialComplete && !bTutorialPaused )
		{
			return false;
		}

        // The duration below is the base m_Time plus this type's upgrade value.
        TutorialManager.vExitTutorial(eObject);
	
       	//Set powerup values
        oPowerUpSlot.m_TimeRemaining = fGetPowerUpDuration(ePowerUp);

        // Enable power up
        LeVamp.poGetInstance().vPowerUpEnable(ePowerUp, true /* bEnable */);

        // Sounds for powerup use
        vPlayPowerupUseSound(ePowerUp);


        // Update stats and missions
        switch (ePowerUp)
        {
        	case EPowerUp.Bat:				StatManager.vAdjustStat(ref m_StatPowerUpUsedBat            , EStat.PowerUpUsedBat           , 1.0f);    break;
        	case EPowerUp.CoinMultiplier:	StatManager.vAdjustStat(ref m_StatPowerUpUsedCoinMultiplier , EStat.PowerUpUsedCoinMultiplier, 1.0f);    break;
        	case EPowerUp.Hypnosis:			StatManager.vAdjustStat(ref m_StatPowerUpUsedHypnosis       , EStat.PowerUpUsedHypnosis      , 1.0f);    break;
        	case EPowerUp.Jitterbean:		StatManager.vAdjustStat(ref m_StatPowerUpUsedJitterbean     , EStat.PowerUpUsedJitterbean    , 1.0f);    break;
        	case EPowerUp.Sunblock:			StatManager.vAdjustStat(ref m_StatPowerUpUsedSunblock       , EStat.PowerUpUsedSunblock      , 1.0f);    break;
        }
        StatManager.vAdjustStat(ref m_StatPowerupUsed, EStat.PowerUpUsed, 1.0f);

        // If jitterbean powerup, adjust camera animation speed to match duration
        if (ePowerUp == EPowerUp.Jitterbean )
        {
            // Stopping first makes Play restart the clip from its start.
            Camera.main.animation.Stop("JitterbeanOn");
            // The speed below assumes the clip length equals the base m_Time.
            if (Camera.main.animation["JitterbeanOn"].length != oPowerUpData.m_Time)
            {
                ELREBEXDebug.vLogWarning("Warning! JitterbeanOn camera animation and base Jitterbean time are not equal!");
            }
            // Speed is the base time over the upgraded duration. For example, m_Time 5 with 7.5
            // remaining gives a speed of about 0.667, so a 5-second clip lasts 7.5 seconds.
            Camera.main.animation["JitterbeanOn"].speed = oPowerUpData.m_Time / oPowerUpSlot.m_TimeRemaining;
            Camera.main.animation.Play("JitterbeanOn");

            AudioManager.vStartJitterbeanAudioEvent();

            // Check mission distance using jitterbean method
			if ( Treadmill.poGetInstance().fGetTotalDistance() >= MissionManager.fGetGoal( ref m_MissionJitterbeanNDistance, "MissionJitterbeanNDistance" ) )
			{
				// The distance goal is checked only at the moment Jitterbean is used.
				MissionManager.vSetComplete( ref m_MissionJitterbeanNDistance, "MissionJitterbeanNDistance" );
			}
			if ( Treadmill.poGetInstance().fGetTotalDistance() >= ChallengeManager.fGetGoal( ref m_ChallengeJitterbeanNDistance, "MissionJitterbeanNDistance" ) )
			{
				ChallengeManager.vSetComplete( ref m_ChallengeJitterbeanNDistance, "MissionJitterbeanNDistance" );
			}
        }

        // Set powerup mission to completed
        MissionManager.vSetComplete( ref m_MissionUsePowerup, "MissionUsePowerup" );
        ChallengeManager.vSetComplete( ref m_ChallengeUsePowerup, "MissionUsePowerup" );

        // Force no powerup use mission to locked at zero progress for level
        MissionManager.vLockProgress( ref m_MissionNoPowerupNDistance, "MissionNoPowerupNDistance", true );
        // Any power-up use this level freezes the "no power-up" goal at zero progress.
        ChallengeManager.vLockProgress( ref m_ChallengeNoPowerupNDistance, "MissionNoPowerupNDistance", true );
		
		// Achievements
        if ( !oPowerUpData.m_bEverUsed )
		{
            // Only the first use of a type since the last reset triggers the achievement check.
            // That check passes once every entry is flagged, and a duplicate entry of a type is
            // never flagged because lookup returns the first.
            oPowerUpData.m_bEverUsed = true;

            bool bAchievementComplete = true;

            foreach (PowerUpData powerUpData in s_poSingleton.m_PowerUpData)
            {
                if (powerUpData.m_bEverUsed == false)
                {
                    bAchievementComplete = false;
                    break;
                }
            }

            if (bAchievementComplete)
            {
                SocialManager.vEarnAchievement(ref m_AchivementFlockBlockNFeral, EAchievement.FlockBlockNFeral);
            }
        }
		return true;
	}
	
	/// <summary>
	/// gets a power ups info
	/// </summary>
    private static PowerUpData poGetPowerUpData( EPowerUp ePowerUp ) {
		if ( !s_poSingleton)
		{
			return null;
		}
		// This returns the first entry with a matching type, or null when there is none.
		foreach (PowerUpData powerUpData in s_poSingleton.m_PowerUpData)
		{
			if (powerUpData.m_Type != ePowerUp)
            {
                continue;
            }
            return powerUpData;
		}
		return null;
    }
	
	/// <summary>
	/// gets a power up slot used and timeremaining
	/// </summary>
    private static PowerUpSlot poGetPowerUpSlot( EPowerUp ePowerUp ) {
        // Return the first matching slot that is still active,
        // otherwise the last matching slot.
        
        PowerUpSlot oResult = null;
		// The first active matching slot wins. If none is active, the last matching held slot is
		// returned, and null if no slot holds the type.
		foreach (PowerUpSlot oPowerUpSlot in m_PowerUpSlots)
		{
			if (oPowerUpSlot.m_PowerUpData == null || oPowerUpSlot.m_PowerUpData.m_Type != ePowerUp)
			{
				continue;
			}
			
	        // The slot is active
			if (oPowerUpSlot.m_TimeRemaining > 0.0f)
			{
				return oPowerUpSlot;
			}
			
	        // The slot is not active
			oResult = oPowerUpSlot;
		}
		
		return oResult;
    }
	
	/// <summary>
	/// Wrapper function for If a power up slot has been used
	/// </summary>
	public static bool bHasPowerUp( EPowerUp ePowerUp )
	{
		// This is true for a held type whether it is active or not.
		return poGetPowerUpSlot(ePowerUp) != null;
	}

    public static EPowerUp eGetPowerUpInSlot(int nSlot)
    {
        if (!s_poSingleton || nSlot < 0 || nSlot >= c_nPowerUpSlots || m_PowerUpSlots[nSlot].m_PowerUpData == null)
        {
            return EPowerUp.None;
        }
        return m_PowerUpSlots[nSlot].m_PowerUpData.m_Type;
    }

    /// <summary>
    /// Gets the time remaining of the powerup in a slot
    /// </summary>
    public static float fGetPowerUpTimeRemaining(int nSlot)
    {
        if (!s_poSingleton || nSlot < 0 || nSlot >= c_nPowerUpSlots || m_PowerUpSlots[nSlot].m_PowerUpData == null)
        {
            return 0.0f;
        }
        return m_PowerUpSlots[nSlot].m_TimeRemaining;
    }
	
	/// <summary>
	/// gets the time remaining of a ppower ups 
	/// </summary>
	public static float fGetPowerUpTimeRemaining( EPowerUp ePowerUp )
	{
		PowerUpSlot oSlot = poGetPowerUpSlot( ePowerUp );
		return (oSlot != null ? oSlot.m_TimeRemaining : 0.0f);
	}
	
	

    /// <summary>
    /// Return the duration of a given powerup.
    /// </summary>
    public static float fGetPowerUpDuration(EPowerUp ePowerUp)
    {
        PowerUpData oPowerUpData = poGetPowerUpData(ePowerUp);
        if (oPowerUpData == null)
        {
            return 0.0f;
        }
        Upgrade oUpgrade = poGetUpgradeForPowerUp(ePowerUp);
        // The upgrade amount is added to the base seconds.
        float fAmount = oPowerUpData.m_Time + UpgradeManager.fGetUpgradeValue(oUpgrade);
        return fAmount;
    }

    /// <summary>
    /// Return the duration of a given powerup.
    /// </summary>
    public static float fGetPowerUpDuration(int nSlot)
    {
        // An empty or out-of-range slot maps to EPowerUp.None, which returns 0 unless an entry
        // uses that type.
        return fGetPowerUpDuration(eGetPowerUpInSlot(nSlot));
    }

    /// <summary>
    /// Return the upgrade for a given powerup.
    /// </summary>
    public static Upgrade poGetUpgradeForPowerUp(EPowerUp ePowerUp)
    {
        switch (ePowerUp)
        {
        case EPowerUp.Bat:
            return UpgradeManager.poGetUpgrade("UpgradeBatForm");
        case EPowerUp.Sunblock:
            return UpgradeManager.poGetUpgrade("UpgradeSunblock");
        case EPowerUp.Jitterbean:
            return UpgradeManager.poGetUpgrade("UpgradeJitterbean");
        case EPowerUp.CoinMultiplier:
            return UpgradeManager.poGetUpgrade("UpgradeCoinMultiplier");
        case EPowerUp.Hypnosis:
            return UpgradeManager.poGetUpgrade("UpgradeHypnosis");
        default:
            return null;
        }
    }
	
	/// <summary>
	/// verify if the power ups are maxed out 
	/// </summary>
    public static bool bPowerUpsMaxedOut()
	{
		if (!s_poSingleton)
		{
			return false;
		}
		
		// Slots count as full when each holds a power-up, active or not.
		foreach (PowerUpSlot oPowerUpSlot in m_PowerUpSlots)
		{
			if (oPowerUpSlot.m_PowerUpData == null)
			{
				return false;
			}
		}

        return true;
	}

    /// <summary>
	/// Check if the given power up is active 
	/// </summary>
	public static bool bPowerUpActive( EPowerUp ePowerUp )
	{
		PowerUpSlot oSlot = poGetPowerUpSlot( ePowerUp );
		return ( oSlot != null ? oSlot.m_TimeRemaining > 0.0f : false );
	}
	
	/// <summary>
	/// Checks if ANY of the power up slots are active
	/// </summary>
	public static bool bAnyPowerUpActive()
	{
		foreach (PowerUpSlot oPowerUpSlot in m_PowerUpSlots)
		{
			// Slots can be null here before the first Awake has filled them.
			if (oPowerUpSlot != null && oPowerUpSlot.m_TimeRemaining > 0.0f )
			{
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Play power up pickup sound
	/// </summary>
    private static void vPlayPowerupPickupSound(EPowerUp ePowerUp)
	{
		if ( !m_AudioSource)
		{
			return;
		}
		
		AudioClip oSoundPowerUp = null;
		switch( ePowerUp )
		{
		case EPowerUp.Bat:				oSoundPowerUp = s_poSingleton.m_SoundBatPickup;				break;
		case EPowerUp.Sunblock:			oSoundPowerUp = s_poSingleton.m_SoundSunblockPickup;		break;
		case EPowerUp.Hypnosis:			oSoundPowerUp = s_poSingleton.m_SoundHypnosisPickup;		break;
		case EPowerUp.Jitterbean:		oSoundPowerUp = s_poSingleton.m_SoundJitterbeanPickup;		break;
		case EPowerUp.CoinMultiplier:	oSoundPowerUp = s_poSingleton.m_SoundCoinDoublerPickup;		break;
		}
		if ( oSoundPowerUp != null )
		{
			// 0.75 is the volume scale for PlayOneShot.
			m_AudioSource.PlayOneShot( oSoundPowerUp, 0.75f );
		}
	}
	
	/// <summary>
	/// play power up use sound
	/// </summary>
	private static void vPlayPowerupUseSound( EPowerUp ePowerUp )
	{
		if ( !m_AudioSource)
		{
			return;
		}
		
		AudioClip oSoundPowerUp = null;
		switch( ePowerUp )
		{
        case EPowerUp.Bat:              oSoundPowerUp = s_poSingleton.m_SoundBatUse;               break;
        case EPowerUp.Sunblock:         oSoundPowerUp = s_poSingleton.m_SoundSunblockUse;          break;
        case EPowerUp.Hypnosis:         oSoundPowerUp = s_poSingleton.m_SoundHypnosisUse;          break;
        case EPowerUp.Jitterbean:       oSoundPowerUp = s_poSingleton.m_SoundJitterbeanUse;       break;
        case EPowerUp.CoinMultiplier:   oSoundPowerUp = s_poSingleton.m_SoundCoinDoublerUse;       break;
		}
		if ( oSoundPowerUp != null )
		{
			m_AudioSource.PlayOneShot( oSoundPowerUp, 0.75f );
		}
	}
	
	/// <summary>
	/// register all the audio sources
	/// </summary>
	IEnumerator vRegisterAudioSources()
	{
		// This polls once per frame until AudioManager exists, then registers the shared static
		// source.
		while ( AudioManager.poGetInstance() == null )
		{
			yield return true;
		}
		
		AudioManager.vRegisterAudioSource( m_AudioSource );
	}
}
