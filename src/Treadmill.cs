/*
 * Moves the level under a runner and turns that motion into distance for stats, missions,
 * challenges and an achievement. Awake records the singleton, the runner's start position and the
 * optional anchor. OnEnable resets per-run state. Once the session is ready, Update derives a
 * horizontal displacement from the runner's drift, from a set velocity or from the anchor's
 * movement. When the session asks the treadmill to move, Update shifts every direct child by that
 * displacement, then feeds its length to the progress counters. Mission, challenge, stat and
 * last-frame health fields are static, so all instances share them.
 */
using UnityEngine;

public class Treadmill : CBaseComponent
{
	// Level Designer-Assigned Variables
	public GameObject m_Runner;
	public GameObject m_GameplayAnchor;
	
	// Initialized Variables
	private static Treadmill s_poSingleton = null;
	private Transform m_Transform;
	private Transform m_RunnerTransform;
	private Transform m_GameplayAnchorTransform;
	private Vector3 m_vecStartRunnerPosition;
	private Vector3 m_vecLastMovement = new Vector3(0.0f, 0.0f, 0.0f);
	private Vector3 m_vecVelocity = new Vector3(0.0f, 0.0f, 0.0f);
	private Vector3 m_vecLastGameplayAnchorPos = new Vector3(0.0f, 0.0f, 0.0f);
	
	// Statics Variables
	//		Mission and Challenge Handled
	private static float m_LastFrameHealth;
	
	//		Achievement Handled
	private static AchievementDefinition m_AchievementLetsBeFranc = null;
	
	//		Mission Handled
	private static Mission m_MissionPowerupNDistance = null;
	private static Mission m_Mission1HPNDistance = null;
	private static Mission m_MissionMinToMaxHealth = null;
	private static Mission m_MissionFlyNDistance = null;
	
	//		Challenge Handled
	private static Challenge m_ChallengePowerupNDistance = null;
	private static Challenge m_Challenge1HPNDistance = null;
	private static Challenge m_ChallengeMinToMaxHealth = null;
	private static Challenge m_ChallengeFlyNDistance = null;
	
	//		Stat Handled
	private static Stat m_StatMostDistanceTravelled = null;
	
	// Other Variables
	private float m_DistanceAllCoins;
	/// <summary>
	/// Set once health sits at exactly 1.0 past the mission distance goal. A later health drop
	/// clears it; while it is set, a full health percent completes the mission.
	/// </summary>
	private bool m_TrackingMissionMinToMaxHealth;
	
	// Functions
	public static Treadmill poGetInstance()
	{
		return s_poSingleton;
	}
	
	public static Transform poGetTransform()
	{
		// Returns null before any instance has run Awake.
		return ( s_poSingleton ) ? s_poSingleton.m_Transform : null;
	}
	
	public float fGetTotalDistance()
	{
		// Reads the session value of the distance stat that Update adds to. It gives 0 until
		// StatManager has filled the reference that Update passes by ref.
		return ( m_StatMostDistanceTravelled != null ) ? m_StatMostDistanceTravelled.fGetSessionValue() : 0.0f;
	} // fGetTotalDistance()
	
	public Vector3 vecGetLastMovement()
	{
		return m_vecLastMovement;
	}
	
	public void vSetVelocity(Vector3 vecVelocity)
	{
		m_vecVelocity = vecVelocity;
	}
	
	public Vector3 vecGetVelocity()
	{
		return m_vecVelocity;
	} // vecGetVelocity()
	
	// MonoBehaviour Overrides
	void Awake()
	{
		
		// Each Awake overwrites the singleton, so the last instance to wake is the one returned.
		s_poSingleton = this;
		
		m_Transform = this.transform;
		
		if ( m_Runner )
		{
			m_RunnerTransform = m_Runner.transform;
			// Kept as the fixed point Update measures the runner's drift from. Without a runner,
			// Update falls back to the velocity.
			m_vecStartRunnerPosition = m_RunnerTransform.position;
		}
		
		m_GameplayAnchorTransform = ( m_GameplayAnchor ) ? m_GameplayAnchor.transform : null;
		
	} // Awake()
	
	void OnEnable()
	{
		vReset();
	} // OnEnable()
	
	// Custom Functions
	void vReset()
	{
		m_vecLastMovement.Set(0.0f, 0.0f, 0.0f);
		m_vecVelocity.Set(0.0f, 0.0f, 0.0f);
		
		if ( m_GameplayAnchorTransform )
		{
			// Snapshots the anchor so the first anchor delta in Update is the movement since
			// enabling, not the anchor's whole position.
			m_vecLastGameplayAnchorPos = m_GameplayAnchorTransform.position;
		}
		else
		{
			m_vecLastGameplayAnchorPos.Set(0.0f, 0.0f, 0.0f);
		}
		
		vResetDistanceAllCoins();
		
		// Static, so enabling any instance clears the health history shared by all.
		m_LastFrameHealth = 0.0f;
		m_TrackingMissionMinToMaxHealth = false;
	}
	
	// MonoBehaviour Overrides
	void Update()
	{
		if ( !SessionData.bGameReady() )
		{
			return;
		}
		
		Vector3 vecPositionChange = new Vector3(0.0f, 0.0f, 0.0f);
		
		if ( m_RunnerTransform )
		{
			Vector3 vecRunnerPosition = m_RunnerTransform.position;
			// A runner still at its start position gives a frame with no stat, mission or
			// achievement update at all.
			if ( vecRunnerPosition == m_vecStartRunnerPosition )
			{
				return;
			}
			
			Vector3 vecMovement = ( vecRunnerPosition - m_vecStartRunnerPosition );
			// The drift is applied reversed. For example, a runner moved from (0,0,0) to (0,1,2)
			// gives (0,-1,-2); the y reset below flattens that to (0,0,-2), a distance of 2.
			vecPositionChange = -( vecMovement );
		}
		else
		{
			// Without a runner, the displacement is the set velocity over this frame. For example,
			// velocity (0,0,-10) at 0.02 s gives (0,0,-0.2).
			vecPositionChange += m_vecVelocity * Time.deltaTime;
		}
		
		vecPositionChange.y = 0.0f;
		
		if( SessionData.poGetInstance().m_MoveTreadmill )
		{
			// i holds the child count, read once; only direct children are shifted.
			for ( int i = m_Transform.childCount, j = 0; j < i; ++j )
			{
				m_Transform.GetChild( j ).position += vecPositionChange;
			}
		}	
		else if ( m_GameplayAnchorTransform )
		{
			// When the treadmill is held still, the distance comes from how far the anchor moved
			// since last frame, with the same reversed sign. The y flattening does not apply to
			// this value.
			vecPositionChange = m_vecLastGameplayAnchorPos - m_GameplayAnchorTransform.position;
			m_vecLastGameplayAnchorPos = m_GameplayAnchorTransform.position;
		}
		
		float fDistance = ( vecPositionChange ).magnitude;
		StatManager.vAdjustStat( ref m_StatMostDistanceTravelled, EStat.DistanceTravelled, fDistance );
		
		m_vecLastMovement = vecPositionChange;
		
		// MissionManager updating
		if ( PowerUpManager.bAnyPowerUpActive() )
		{
			MissionManager.vAdjustProgress( ref m_MissionPowerupNDistance, "MissionPowerupNDistance", fDistance );
			ChallengeManager.vAdjustProgress( ref m_ChallengePowerupNDistance, "MissionPowerupNDistance", fDistance );
		}
		
		// Exact float compare: only a health of precisely 1.0 counts.
		if ( LeVamp.poGetHealth().fGetHealth() == 1.0f )
		{
			MissionManager.vAdjustProgress( ref m_Mission1HPNDistance, "Mission1HPNDistance", fDistance );
			ChallengeManager.vAdjustProgress( ref m_Challenge1HPNDistance, "Mission1HPNDistance", fDistance );
		}
		
		if ( LeVamp.bInBatVariant() )
		{
			MissionManager.vAdjustProgress( ref m_MissionFlyNDistance, "MissionFlyNDistance", fDistance );
			ChallengeManager.vAdjustProgress( ref m_ChallengeFlyNDistance, "MissionFlyNDistance", fDistance );
		}
		
		// MissionMinToMaxHealth Management
		if ( m_MissionMinToMaxHealth == null )
		{
			// Looked up by name every frame until the mission is found. The challenge is fetched
			// alongside under the same name.
			m_MissionMinToMaxHealth = MissionManager.poGetMission("MissionMinToMaxHealth");
			m_ChallengeMinToMaxHealth = ChallengeManager.poGetChallenge("MissionMinToMaxHealth");
		}
		
		if ( m_MissionMinToMaxHealth != null && m_MissionMinToMaxHealth.bActive() && !m_MissionMinToMaxHealth.bComplete() )
		{
			// Nothing is tracked until the session distance passes the mission goal.
			if ( fGetTotalDistance() > m_MissionMinToMaxHealth.m_Goal )
			{
				float fHealth = LeVamp.poGetHealth().fGetHealth();
				if ( fHealth == 1.0f )
				{
					if ( !m_TrackingMissionMinToMaxHealth )
					{
						m_TrackingMissionMinToMaxHealth = true;
					}
				}
				else if ( m_TrackingMissionMinToMaxHealth )
				{
					// Any drop since the last tracked frame breaks the climb from 1 HP to full,
					// and tracking must restart at 1.0.
					if ( fHealth < m_LastFrameHealth )
					{
						m_TrackingMissionMinToMaxHealth = false;
					}
					else if ( LeVamp.poGetHealth().fGetHealthPercent() == 1.0f )
					{
						m_MissionMinToMaxHealth.vSetComplete();
						m_ChallengeMinToMaxHealth.vSetComplete();
					}
				}
				
				// Only updated past the distance goal, so the drop check compares against the last
				// frame that reached this branch.
				m_LastFrameHealth = fHealth;
			}
		}
		
		// LetsBeFranc Management
		if ( m_DistanceAllCoins > 0 )
		{
			// Counts down the distance left for the achievement. For example, a goal of 500
			// reaches 0 after 500 units; from then on, every frame calls vEarnAchievement until
			// vResetDistanceAllCoins refills the counter.
			m_DistanceAllCoins -= fDistance;
		}
		else
		{
			SocialManager.vEarnAchievement( ref m_AchievementLetsBeFranc, EAchievement.LetsBeFranc );
		}
		
	} // Update()
	
	public void vResetDistanceAllCoins()
	{
		// Refills the countdown with the achievement's goal. vReset calls it, and it is public so
		// other code can reset it too.
		m_DistanceAllCoins = (float) SocialManager.fGetAchievementGoal( ref m_AchievementLetsBeFranc, EAchievement.LetsBeFranc );
	}
}
