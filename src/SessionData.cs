/*
 * Holds the state of one play session, mostly in static fields: difficulty, coins, score and combo
 * multiplier, game and real time, kill counters and distance or coin based missions and
 * challenges. Awake makes the first instance the singleton and resets everything, and each
 * OnEnable starts a coroutine that waits for the power-up, charm-curse and stat managers before
 * resetting them too. Once vSetGameReady(true) is called, Update advances time and time scale
 * every frame and, while the player is alive, difficulty, score, gameplay time and missions.
 * Coroutines count time windows for achievements and for the blood-pig mission and challenge.
 */
using System.Collections;

using UnityEngine;

#pragma warning disable 108

public class SessionData : CBaseComponent
{
	private static SessionData s_poSingleton;
	
	/// <summary>
	/// Fractional progress toward the next whole multiplier; each vIncreaseMultiplier adds 0.25, so
	/// four calls raise the multiplier by 1.
	/// </summary>
	private static float m_multiplierStep;
	
	private static float m_Multiplier = 1.0f;
	
	/// <summary>
	/// Whether vOneHPTimer is running, so Update starts or stops it only once per change.
	/// </summary>
	private static bool m_OneHPRunning = false;
	
	public float m_DifficultyRate		 = 0.0f;
	public float m_DifficultySineRate	 = 0.0f;
	public float m_DifficultySineAmplitude = 0.0f;
	
	/// <summary>
	/// Base difficulty climbs at m_DifficultyRate per second; the final value adds a sine wobble on
	/// top, both kept in 0..1.
	/// </summary>
	private static float m_DifficultyBaseValue  = 0.0f;
	private static float m_DifficultySineAngle  = 0.0f;
	private static float m_DifficultyFinalValue = 0.0f;
	
	public float m_WorldToScreen;
	
	private static int m_Sunblocks = 0;
	
	private static int m_Coins = 0;
	
	private static Mission m_MissionCollectNFrancs = null;
	private static Mission m_MissionCollectNFrancsInOneGame = null;
	private static Mission m_MissionNFrancsWithDoubler = null;
	
    private static Challenge m_ChallengeCollectNFrancs = null;
    private static Challenge m_ChallengeCollectNFrancsInOneGame = null;
    private static Challenge m_ChallengeNFrancsWithDoubler = null;

	/// <summary>
	/// Coins collected within the InTheGroove time window; vCoinTimer removes each batch once its
	/// window ends.
	/// </summary>
	private static int m_CoinsCollectedStreak = 0;

	private static AchievementDefinition m_AchievementInTheGroove = null;
	
	private static Stat m_StatFrancCollected = null;

	public float m_MultiMax;
	
	public float m_PointsPerMeter;
	private static float m_CurseScoreBonus;
	private static float m_UpgradeBonus;
	
	/// <summary>
	/// Score from entities, added to the distance score in vUpdateScore.
	/// </summary>
	private static float m_EntityScore = 0.0f;
	
	private static Stat m_StatScore = null;
	private static Upgrade m_UpgradeScoreMulti;
	
	private static Mission m_MissionMulti = null;
	
    private static Challenge m_ChallengeMulti = null;
	
	private static bool m_bEnableMultiResetSound = false;

	private static bool m_bPauseMenuActive = false;
	
	private static float m_TotalGameWorldTime = 0.0f;
	private static float m_TotalRealWorldTime = 0.0f;
	
	private static Stat m_StatTimeSpentInGame = null;
	
	private int m_BloodPigKills	= 0;
	private int m_LeWurstKills	= 0;
	private int m_SpudzyKills	= 0;
	private int m_TreeKills		= 0;
	private float m_GameplayTime		= 0.0f;
	
	private static Challenge m_ChallengeReachNDistance = null;
	private static Challenge m_ChallengeNDistanceNoFrancs = null;
	private static Challenge m_ChallengeNDistanceGetSpudzy = null;
	private static Challenge m_ChallengeClovisNDistance = null;
	private static Challenge m_ChallengeDrainAllLeWurstNDistance = null;
	private static Challenge m_ChallengeNBloodPigsNTime = null;
	

	private static Mission m_MissionReachNDistance		 = null;
	private static Mission m_MissionNDistanceNoFrancs	 = null;
	private static Mission m_MissionNDistanceGetSpudzy   = null;
	private static Mission m_MissionClovisNDistance		 = null;
	private static Mission m_MissionDrainAllLeWurstNDistance	 = null;
	private static Mission m_MissionNBloodPigsNTime		 = null;

	/// <summary>
	/// Counters cleared by vResetMissions and read and written elsewhere.
	/// </summary>
	public static int m_BloodPigsFleeing  = 0;
	public static int m_GarlicPigsFleeing = 0;
	public static int m_ClovisesRunning   = 0;
	
	public bool m_MoveTreadmill = false;
	
	/// <summary>
	/// Set back to 1 on every session reset.
	/// </summary>
	public static int RejuvenationPotionCost = 1;
	
	public static Camera m_Camera;
	
	public static SessionData poGetInstance() { return s_poSingleton; }

	private static void vResetDifficulty()
	{
		m_DifficultyBaseValue  = 0.0f;
		m_DifficultySineAngle  = 0.0f;
		m_DifficultyFinalValue = 0.0f;
	}

	public static float fGetDifficulty() { return m_DifficultyFinalValue; }
	public static float fGetBaseDifficulty() { return m_DifficultyBaseValue; }
	
	/// <summary>
	/// Example: rate 0.01 and a 0.02 s frame add 0.0002 to the base; the sine rate is in degrees
	/// per second, so with base 0.5, amplitude 0.2 and angle 90 degrees the final value is 0.7.
	/// </summary>
	private static void vUpdateDifficulty()
	{
		m_DifficultyBaseValue = Mathf.Clamp( m_DifficultyBaseValue + ( s_poSingleton.m_DifficultyRate ) * Time.deltaTime, 0.0f, 1.0f );

		m_DifficultySineAngle += s_poSingleton.m_DifficultySineRate * Mathf.Deg2Rad * Time.deltaTime;

		m_DifficultyFinalValue = Mathf.Clamp( m_DifficultyBaseValue + s_poSingleton.m_DifficultySineAmplitude * Mathf.Sin( m_DifficultySineAngle ), 0.0f, 1.0f );
	}

	private static void vResetCoins()
	{
		m_Coins = 0;
		m_CoinsCollectedStreak = 0;
	}
	
	public static int nGetCoins() { return m_Coins; }
	public static int nGetCoinsCollectedStreak() { return m_CoinsCollectedStreak; }
	
	/// <summary>
	/// Adds coins to the streak and earns InTheGroove once the streak reaches the goal, stopping
	/// pending timers; otherwise starts a timer that subtracts this batch after goal/10 seconds, so
	/// with goal 50 only coins from the last 5 seconds count. Does nothing once the achievement is
	/// complete or can't be found.
	/// </summary>
	public void vStartCoinTimer(int iCoinsCollected)
	{
		

		if (m_AchievementInTheGroove == null)
		{
			m_AchievementInTheGroove = SocialManager.poGetAchievementDefinition(EAchievement.InTheGroove);
		}
		
		if ( m_AchievementInTheGroove == null || m_AchievementInTheGroove.bCompleted() )
			return;
		
		m_CoinsCollectedStreak += iCoinsCollected;

		if (m_CoinsCollectedStreak >= SocialManager.fGetAchievementGoal(ref m_AchievementInTheGroove, EAchievement.InTheGroove))
		{
			SocialManager.vEarnAchievement(ref m_AchievementInTheGroove, EAchievement.InTheGroove);
			StopCoroutine( "vCoinTimer" );
		}
		else
		{
			StartCoroutine( "vCoinTimer", iCoinsCollected );
		}
	}
	
	private IEnumerator vCoinTimer( int iCoinsCollected )
	{
		yield return new WaitForSeconds( (float)m_AchievementInTheGroove.m_Goal / 10.0f );
		m_CoinsCollectedStreak -= iCoinsCollected;
	}
	
	/// <summary>
	/// Ignores calls without an instance or with nValue of 0 or less. The coin doubler multiplies
	/// first, so session coins, persistent coins, the stat and every mission see the multiplied
	/// amount: 3 coins with a multiplier of 2 add 6.
	/// </summary>
	public static void vAddCoins( int nValue )
	{
		if ( !s_poSingleton ) return;
		
		if ( nValue <= 0 ) return;
		
		if ( PowerUpManager.bPowerUpActive( EPowerUp.CoinMultiplier ) )
		{
			nValue *= PowerUpManager.poGetInstance().m_CoinMultiplierValue;
			MissionManager.vAdjustProgress( ref m_MissionNFrancsWithDoubler, "MissionNFrancsWithDoubler", nValue );
			ChallengeManager.vAdjustProgress( ref m_ChallengeNFrancsWithDoubler, "MissionNFrancsWithDoubler", nValue);
		}
		
		m_Coins += nValue;
		
		PersistentData.vAdjustCoins( nValue );
	
		StatManager.vAdjustStat( ref m_StatFrancCollected, EStat.FrancCollected, nValue );
	
		MissionManager.vAdjustProgress( ref m_MissionCollectNFrancs, "MissionCollectNFrancs", nValue );
        ChallengeManager.vAdjustProgress(ref m_ChallengeCollectNFrancs, "MissionCollectNFrancs", nValue);

		MissionManager.vAdjustProgress(ref m_MissionCollectNFrancsInOneGame, "MissionCollectNFrancsInOneGame", nValue);
        ChallengeManager.vAdjustProgress(ref m_ChallengeCollectNFrancsInOneGame, "MissionCollectNFrancsInOneGame", nValue);
	}

	/// <summary>
	/// The standard multiplier and curse bonus never read below 1; the cap is at least 2 plus the
	/// curse bonus, so an upgrade bonus of 3 and curse bonus of 0.5 give 3.5.
	/// </summary>
	public static float fGetStandardMultiplier() { return Mathf.Max( m_Multiplier, 1.0f ); }
	public static float fGetMultiplierStep() { return m_multiplierStep; }
	public static float fGetCurseBonus() { return Mathf.Max( m_CurseScoreBonus, 1.0f ); }
	public static float fGetMaxMultiplier() { return Mathf.Max(m_UpgradeBonus, 2.0f) + m_CurseScoreBonus; }

	private static void vResetScore()
	{
		m_EntityScore = 0.0f;
		vResetMulti();
	}
	
	/// <summary>
	/// Score is set, not added, each frame: 120 m at 10 points per meter plus 300 entity points
	/// gives 1500.
	/// </summary>
	private static void vUpdateScore()
	{
		if ( !s_poSingleton || !Treadmill.poGetInstance() ) return;
		
		float fScore = ( Treadmill.poGetInstance().fGetTotalDistance() * s_poSingleton.m_PointsPerMeter ) + m_EntityScore;
		
		StatManager.vSetStat( ref m_StatScore, EStat.Score, fScore );
	}
	
	/// <summary>
	/// The change is scaled by the current multiplier (at least 1): 50 points at multiplier 3 add
	/// 150, and the floating text shows the value truncated to an int.
	/// </summary>
	public static void vEntitySetScore( float fScoreChange, Vector3 vecTextPosition )
	{
		float fValue = fScoreChange * Mathf.Max( m_Multiplier, 1 );
		
		m_EntityScore += fValue;
		
		FloatingText.vSpawn( ( (int)fValue ).ToString(), vecTextPosition, Quaternion.identity, Treadmill.poGetTransform(), ComboMultiplierNotification.m_cCurMultColor );
	}
	
	/// <summary>
	/// Does nothing at the cap. Otherwise every fourth call raises the multiplier by 1, keeping any
	/// leftover step, plays the max or increase sound, arms the reset sound, completes the multi
	/// mission and challenge when their goal is reached, and clamps to the current bounds.
	/// </summary>
	public static void vIncreaseMultiplier()
	{
		if ( fGetStandardMultiplier() >= fGetMaxMultiplier() ) return;
		
		m_multiplierStep += 0.25f;
		
		if ( m_multiplierStep < 1.0f ) return;
		
		m_Multiplier++;

		m_multiplierStep--;
		
		if ( m_Multiplier == fGetMaxMultiplier() )
		{
			AudioManager.vPlayMaxMultiplierSound();
		}
		else
		{
			AudioManager.vPlayMultiplierIncreaseSound( m_Multiplier );
		}

		m_bEnableMultiResetSound = true;
		
		if ( m_Multiplier >= MissionManager.fGetGoal( ref m_MissionMulti, "MissionMulti" ) )
			MissionManager.vSetComplete( ref m_MissionMulti, "MissionMulti" );
        if (m_Multiplier >= ChallengeManager.fGetGoal(ref m_ChallengeMulti, "MissionMulti"))
			ChallengeManager.vSetComplete( ref m_ChallengeMulti, "MissionMulti" );

		vClampMultiplier();
	}
	
	public static void vResetStepper()
	{
		m_multiplierStep = 0.0f;
	}
	
	/// <summary>
	/// The reset sound plays only if the multiplier rose since the last reset; the multiplier then
	/// restarts at the curse bonus, at least 1.
	/// </summary>
	public static void vResetMulti()
	{
		if ( m_bEnableMultiResetSound )
		{
			AudioManager.vPlayMultiplierResetSound();
			m_bEnableMultiResetSound = false;
		}
		
		m_CurseScoreBonus = CharmCurseManager.rGetScoreBonus();
		
		// After a reset the multiplier starts at the curse bonus, and at least at 1.
		m_Multiplier = fGetCurseBonus();

		m_multiplierStep = 0.0f;
	}
	
	/// <summary>
	/// Refreshes the cap from the current level of the max combo upgrade, caching the upgrade after
	/// its first successful lookup, then clamps the multiplier between the curse bonus and the cap;
	/// needs the singleton when the upgrade is found.
	/// </summary>
	public static void vClampMultiplier()
	{
		if (m_UpgradeScoreMulti == null) {
			m_UpgradeScoreMulti = UpgradeManager.poGetUpgrade("UpgradeMaxComboMultiplier");
		}
		
		if (m_UpgradeScoreMulti != null) {
			UpgradeLevel level = m_UpgradeScoreMulti.poGetLevel(m_UpgradeScoreMulti.nGetLevel());
			if (level != null) {
				s_poSingleton.m_MultiMax = level.m_Value;
				m_UpgradeBonus = level.m_Value;
			}
		}
		
		m_CurseScoreBonus = CharmCurseManager.rGetScoreBonus();
		
		m_Multiplier = Mathf.Clamp(m_Multiplier, fGetCurseBonus(), fGetMaxMultiplier() );
	}

	public static void vResetTime()
	{
		vSetPauseMenuActive( false );
		
		m_TotalGameWorldTime = 0.0f;
		m_TotalRealWorldTime = 0.0f;
	}
	
	/// <summary>
	/// Game time uses the scaled delta and real time the unscaled one; time-spent stats count only
	/// while the pause menu is closed.
	/// </summary>
	private static void vUpdateTime()
	{
		m_TotalGameWorldTime += Time.deltaTime;
		
		float fTime = fGetRealDeltaTime();
		
		m_TotalRealWorldTime += fTime;
		
		if ( !m_bPauseMenuActive )
			StatManager.vAdjustStat( ref m_StatTimeSpentInGame, EStat.TimeSpentInGame, fTime );
	}

	public static bool bGetPauseMenuActive() { return m_bPauseMenuActive; }
	
	public static float fGetTotalGameWorldTime() { return m_TotalGameWorldTime; }
	public static float fGetTotalRealWorldTime() { return m_TotalRealWorldTime; }

	/// <summary>
	/// Undoes time scaling: a 0.01 s delta at scale 0.5 gives 0.02 s. At scale 0 it returns 0, so
	/// real-time totals and countdowns freeze while paused.
	/// </summary>
	public static float fGetRealDeltaTime()
	{
		float fTime = ( Time.timeScale > 0.0f ) ? ( Time.deltaTime / Time.timeScale ) : 0.0f;
		
		return fTime;
	}

	/// <summary>
	/// Audio pause is applied on every call, but music restart and time scale are updated only when
	/// the state changes.
	/// </summary>
	public static void vSetPauseMenuActive( bool bActive )
	{
		AudioListener.pause = bActive;
		
		if ( bActive == m_bPauseMenuActive ) return;
		
		m_bPauseMenuActive = bActive;
		
		if ( !bActive )
		{
			AudioManager.vRestartSuspendedMusic();
		}
		
		vUpdateTimeScale();
	}
	
	
	/// <summary>
	/// Pause menu or tutorial pause freezes time. During Jitterbean while alive, scale = min(1,
	/// base + (elapsed/duration)^2): with base 0.5 at half duration it is 0.75, ramping back to 1.
	/// </summary>
	private static void vUpdateTimeScale()
	{
		if ( m_bPauseMenuActive || TutorialManager.bTutorialPaused() )
		{
			Time.timeScale = 0.0f;
			
			return;
		}
	
		if ( PowerUpManager.bPowerUpActive( EPowerUp.Jitterbean ) && LeVamp.poGetHealth().bAlive() )
		{
			float fDuration = PowerUpManager.fGetPowerUpDuration( EPowerUp.Jitterbean );
			float fElapsed = fDuration - PowerUpManager.fGetPowerUpTimeRemaining( EPowerUp.Jitterbean );
			float fJTB = PowerUpManager.poGetInstance().m_JitterbeanTimeScale;
			
			Time.timeScale = Mathf.Min( 1.0f, fJTB + ( Mathf.Pow( fElapsed / fDuration, 2 ) ) );
		}		
		else
		{
			Time.timeScale = 1.0f;
		}
	}

	public float fGetWorldToScreen() { return m_WorldToScreen; }
	
	/// <summary>
	/// Resets every per-session value and session missions and challenges.
	/// </summary>
	private static void vReset()
	{
		// Also reset CharmCurseManager.
		CharmCurseManager.vResetLevel();
		
		vResetScore();
		
		vResetCoins();
		
		vResetDifficulty();		// sets baseline difficulty
		
		vResetStats();
		
		vResetTime();			// resets delta time (for pausing)
		
		MissionManager.vResetSessionMissions();   // incomplete missions
		ChallengeManager.vResetSessionChallenges();   // incomplete challenges
		
		vResetSunblocks();		// used w/ achievement
		
		m_OneHPRunning = false;	// one health running

		RejuvenationPotionCost = 1;			//for determining the cost of rejuvenation potions
	}
	
	/// <summary>
	/// Recycles every Recycled component under the treadmill, inactive ones included.
	/// </summary>
	public static void vResetObjects()
	{
		if ( !Treadmill.poGetInstance() ) return;

		Recycled[] a_poRecycled = Treadmill.poGetTransform().GetComponentsInChildren<Recycled>( true );
		
		for ( int i = 0, n = a_poRecycled.Length; i < n; i++ )
			Recycler.vRecycle( a_poRecycled[i] );
	}

	/// <summary>
	/// Each wait yields one frame at a time until that manager's instance exists, so the managers
	/// are reset in this order whenever they appear.
	/// </summary>
	private IEnumerator vResetLevel()
	{
		vReset();
		
		vResetMissions();
		
		while ( !PowerUpManager.poGetInstance() )
			yield return true;

		PowerUpManager.vResetLevel();
		
		while ( !CharmCurseManager.poGetInstance() )
			yield return true;

		CharmCurseManager.vResetLevel();

		while ( !StatManager.poGetInstance() )
			yield return true;

		StatManager.vResetLevel();
	}
	
	private static void vResetStats()
	{
		if ( !s_poSingleton ) return;
		
		s_poSingleton.m_BloodPigKills = 0;
		s_poSingleton.m_LeWurstKills = 0;
		s_poSingleton.m_SpudzyKills = 0;
		s_poSingleton.m_TreeKills = 0;
		
		s_poSingleton.m_GameplayTime = 0.0f;
	}
	
	private static void vUpdateStats()
	{
		if ( !s_poSingleton ) return;
		
		s_poSingleton.m_GameplayTime += fGetRealDeltaTime();
	}
	
	public static int nGetBloodPigKills() { return ( s_poSingleton ? s_poSingleton.m_BloodPigKills : 0 ); }
	public static int nGetLeWurstKills() { return ( s_poSingleton ? s_poSingleton.m_LeWurstKills : 0 ); }
	public static int nGetSpudzyKills() { return ( s_poSingleton ? s_poSingleton.m_SpudzyKills : 0 ); }
	public static int nGetTreeKills() { return ( s_poSingleton ? s_poSingleton.m_TreeKills : 0 ); }
	public static float fGetGameplayTime() { return ( s_poSingleton ? s_poSingleton.m_GameplayTime : 0 ); }

	public static void vResetMissions()
	{
		m_BloodPigsFleeing = 0;
		m_GarlicPigsFleeing = 0;
		m_ClovisesRunning = 0;
	}
	
	/// <summary>
	/// Checked every frame while alive; a goal completes as soon as the treadmill distance reaches
	/// it, and the no-francs goals count only while 5 coins or fewer are held.
	/// </summary>
	private static void vUpdateMissions()
	{
		float fDistance = Treadmill.poGetInstance().fGetTotalDistance();

		if ( fDistance >= MissionManager.fGetGoal( ref m_MissionReachNDistance, "MissionReachNDistance" ) )
			MissionManager.vSetComplete( ref m_MissionReachNDistance, "MissionReachNDistance" );
		
		if ( m_Coins <= 5 )
		if ( fDistance >= MissionManager.fGetGoal( ref m_MissionNDistanceNoFrancs, "MissionNDistanceNoFrancs" ) )
			MissionManager.vSetComplete( ref m_MissionNDistanceNoFrancs, "MissionNDistanceNoFrancs" );
		
		if ( fDistance >= MissionManager.fGetGoal( ref m_MissionNDistanceGetSpudzy, "MissionNDistanceGetSpudzy" ) )
			MissionManager.vSetComplete( ref m_MissionNDistanceGetSpudzy, "MissionNDistanceGetSpudzy" );

		if ( fDistance >= MissionManager.fGetGoal( ref m_MissionClovisNDistance, "MissionClovisNDistance" ) )
			MissionManager.vSetComplete( ref m_MissionClovisNDistance, "MissionClovisNDistance" );

		if ( fDistance >= MissionManager.fGetGoal( ref m_MissionDrainAllLeWurstNDistance, "MissionDrainAllLeWurstNDistance" ) )
			MissionManager.vSetComplete( ref m_MissionDrainAllLeWurstNDistance, "MissionDrainAllLeWurstNDistance" );
		
		if (fDistance >= ChallengeManager.fGetGoal(ref m_ChallengeReachNDistance, "MissionReachNDistance"))
			ChallengeManager.vSetComplete(ref m_ChallengeReachNDistance, "MissionReachNDistance");
		
		if (m_Coins <= 5)
			if (fDistance >= ChallengeManager.fGetGoal(ref m_ChallengeNDistanceNoFrancs, "MissionNDistanceNoFrancs"))
				ChallengeManager.vSetComplete(ref m_ChallengeNDistanceNoFrancs, "MissionNDistanceNoFrancs");
		
		if (fDistance >= ChallengeManager.fGetGoal(ref m_ChallengeNDistanceGetSpudzy, "MissionNDistanceGetSpudzy"))
			ChallengeManager.vSetComplete(ref m_ChallengeNDistanceGetSpudzy, "MissionNDistanceGetSpudzy");
		
		if (fDistance >= ChallengeManager.fGetGoal(ref m_ChallengeClovisNDistance, "MissionClovisNDistance"))
			ChallengeManager.vSetComplete(ref m_ChallengeClovisNDistance, "MissionClovisNDistance");
		
		if (fDistance >= ChallengeManager.fGetGoal(ref m_ChallengeDrainAllLeWurstNDistance, "MissionDrainAllLeWurstNDistance"))
			ChallengeManager.vSetComplete(ref m_ChallengeDrainAllLeWurstNDistance, "MissionDrainAllLeWurstNDistance");
		
	}

	/// <summary>
	/// A second instance logs, destroys itself and leaves the first one's state untouched.
	/// </summary>
	private void Awake()
	{
		if ( s_poSingleton )
		{
			ELREBEXDebug.vLogError( "SessionData::Awake(): multiple instances" );
			
			Destroy( this );
			
			return;
		}
		
		s_poSingleton = this;
		
		m_Camera = Camera.main;
		
		vReset();
	}

	/// <summary>
	/// Every enable restarts the level reset coroutine.
	/// </summary>
	private void OnEnable()
	{
		StartCoroutine( vResetLevel() );
	}
	
	/// <summary>
	/// Restores normal time scale so a pause or slow-down can't outlive the session, and recycles
	/// treadmill objects.
	/// </summary>
	private void OnDisable()
	{
		Time.timeScale = 1.0f;

		vResetObjects();
	}
	
	/// <summary>
	/// Gate for Update; nothing advances until it is set true.
	/// </summary>
	private static bool m_GameReady = false;
	public static void vSetGameReady( bool bReady ) { m_GameReady = bReady; }
	public static bool bGameReady() { return m_GameReady; }
	
	/// <summary>
	/// Time and time scale update even after death; difficulty, score, stats and missions only
	/// while alive.
	/// </summary>
	private void Update()
	{
		if ( !bGameReady() ) return;
		
		vUpdateTime();

		vUpdateTimeScale();
		
		if ( LeVamp.poGetHealth().bAlive() )
		{
			vUpdateDifficulty();
			vUpdateScore();
			vUpdateStats();
			vUpdateMissions();
		}

		if (m_AchievementLeisurelyStroll == null)
		{
			m_AchievementLeisurelyStroll = SocialManager.poGetAchievementDefinition(EAchievement.LeisurelyStroll);
		}
		
		// The LeisurelyStroll timer runs only while health is exactly 1.0 and the achievement is
		// open; leaving that state stops it, so a later return starts the countdown over.
		if ( LeVamp.poGetHealth().fGetHealth() == 1.0f && m_AchievementLeisurelyStroll != null && !m_AchievementLeisurelyStroll.bCompleted() ) {
			if ( !m_OneHPRunning ) {
				StartCoroutine( "vOneHPTimer" );
				m_OneHPRunning = true;
			}
		} else {
			if ( m_OneHPRunning ) {
				StopCoroutine( "vOneHPTimer" );
				m_OneHPRunning = false;
			}
		}
	}
	
	/// <summary>
	/// Counts the achievement goal down in real seconds, skipping paused time, then earns the
	/// achievement.
	/// </summary>
	private IEnumerator vOneHPTimer()
	{
		double fTimer = SocialManager.fGetAchievementGoal( ref m_AchievementLeisurelyStroll, EAchievement.LeisurelyStroll );
		
		while ( fTimer > 0.0 )
		{
			fTimer -= fGetRealDeltaTime();
			yield return true;
		}
		SocialManager.vEarnAchievement( m_AchievementLeisurelyStroll );
		
		yield return true;
	}
	
	private static AchievementDefinition m_AchievementLeisurelyStroll = null;	
	
	/// <summary>
	/// Stops the JitterbeanShake animation on the camera captured in Awake.
	/// </summary>
	private void vStopJitterbeanShake()
	{
		m_Camera.animation.Stop("JitterbeanShake");
	}
	
	private static AchievementDefinition m_AchievementImNotWalkingOnSunshine = null;
	
	/// <summary>
	/// Each call adds 1 to the mission and starts a countdown that takes that 1 back after m_Goal
	/// real seconds, so progress counts only recent calls; completing the mission stops the pending
	/// countdowns.
	/// </summary>
	public void vPigTimer()
	{
		if (m_MissionNBloodPigsNTime == null)
		{
			m_MissionNBloodPigsNTime = MissionManager.poGetMission( "MissionNBloodPigsNTime" );
		}
		
		if ( m_MissionNBloodPigsNTime == null || !m_MissionNBloodPigsNTime.bActive() || m_MissionNBloodPigsNTime.bComplete() )
			return;
		
		m_MissionNBloodPigsNTime.vAdjustProgress( 1 );
		
		if ( m_MissionNBloodPigsNTime.bComplete() )
		{
			StopCoroutine( "vPTimer" );
		}
		else
		{
			StartCoroutine( "vPTimer" );
		}
	}
	
	/// <summary>
	/// Countdown length is the mission's m_Goal, measured with fGetRealDeltaTime.
	/// </summary>
	private IEnumerator vPTimer()
	{
		float fCountdown = m_MissionNBloodPigsNTime.m_Goal;
		
		while ( fCountdown > 0.0f )
		{
			fCountdown -= fGetRealDeltaTime();
			yield return true;
		}
		
		m_MissionNBloodPigsNTime.vAdjustProgress( -1 );
		
		yield return true;
	}
	
	/// <summary>
	/// Same sliding window as vPigTimer, applied to the matching challenge.
	/// </summary>
	public void vPigTimerChallenge()
	{
		if (m_ChallengeNBloodPigsNTime == null)
		{
			m_ChallengeNBloodPigsNTime = ChallengeManager.poGetChallenge("MissionNBloodPigsNTime");
		}
		
		if ( m_ChallengeNBloodPigsNTime == null || !m_ChallengeNBloodPigsNTime.bActive() || m_ChallengeNBloodPigsNTime.bComplete() )
			return;
		
		m_ChallengeNBloodPigsNTime.vAdjustProgress( 1 );
		
		if (m_ChallengeNBloodPigsNTime.bComplete())
		{
			StopCoroutine( "vPTimerChallenge" );
		}
		else
		{
			StartCoroutine( "vPTimerChallenge" );
		}
	}
	
	private IEnumerator vPTimerChallenge()
	{
		float fCountdown = m_ChallengeNBloodPigsNTime.m_Goal;
		
		while ( fCountdown > 0.0f )
		{
			fCountdown -= fGetRealDeltaTime();
			yield return true;
		}
		
		m_ChallengeNBloodPigsNTime.vAdjustProgress( -1 );
		
		yield return true;
	}
	
	/// <summary>
	/// Earns the achievement only on the second increment since the last reset; later ones don't
	/// trigger it again.
	/// </summary>
	public static void vIncSunblocks()
	{
		if ( ++m_Sunblocks == 2 )
		{
			SocialManager.vEarnAchievement( ref m_AchievementImNotWalkingOnSunshine, EAchievement.ImNotWalkingOnSunshine );
		}
	}
	
	public static void vResetSunblocks() { m_Sunblocks = 0; }
}
