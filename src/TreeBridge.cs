/*
 * Runs a tree bridge that a horizontal swipe cuts, then rewards LeVamp for passing its escape
 * range without drowning. Awake wires the escape triggers, the TreeBridgeStateMachine,
 * animation-event callbacks and audio. OnEnable starts vGetReady, which waits for the model,
 * resolves the animation and trail bone, and computes the escape x-range once per left or right
 * variant into static fields. It then waits for LeVamp and the session and begins the state
 * machine. The state machine calls vStateInit and vStateExit, a swipe picks Success or Fail, and
 * each state's update coroutine polls vUpdateTriggerEscape every frame to award the crossing at
 * most once.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

[RequireComponent( typeof( TreeBridgeStateMachine ) )]
public class TreeBridge : CBaseComponent, ICallbackListener, IStateMachineOwner, ITouchable, ITriggerListener
{
	// Level Designer-Assigned Variables
	public float					m_Points;
	public Vector3					m_FloatingTextOffset;
	/// <summary>
	/// Largest swipe angle from horizontal, in degrees, that vOnFingerExit accepts.
	/// </summary>
	public float					m_SwipeAngleMax;
	
	public AnimationClip			m_AnimSuccess;
	public AnimationClip			m_AnimFail;
	
	public AudioHelper.AudioClipContainer	m_SoundCut;
	public AudioHelper.AudioClipContainer	m_SoundSplash;
	public AudioHelper.AudioSourceContainer	m_SoundSFX;
	
	public GameObject	m_VFXSuccessTrail;
	public string		m_SuccessTrailBone;	
	
	/// <summary>
	/// Added to the bridge x. LeVamp left of that point at swipe time gives Success; otherwise the
	/// swipe gives Fail.
	/// </summary>
	public float		m_SuccessOffsetX;
	
	// Initialized Variables
	private Transform	m_Transform;
	private Animation	m_Animation;
	private AnimationEventList m_AnimationEventList;
	private Collider	m_ColliderTouch;
	/// <summary>
	/// The child named BridgeCollision. It is inactive while Idle and activated on Success.
	/// </summary>
	private GameObject	m_ColliderEnvironmentObject;
	private TreeBridgeStateMachine m_StateMachine;
	private Transform	m_SuccessTrailParentTransform;
		
	// Statics Variables
	//		Mission Handled
	private static Mission	m_MissionNStreams				= null;
	private static Mission	m_MissionCutNTreesInStream		= null;
	private static Mission	m_MissionGetNPigsOverStreams	= null;
	
	//		Challenge Handled
	private static Challenge	m_ChallengeNStreams 			= null;
	private static Challenge	m_ChallengeCutNTreesInStream	= null;
	private static Challenge	m_ChallengeGetNPigsOverStreams	= null;
	
	//		Achievement Handled
	private static AchievementDefinition	m_AchievementLumberJacques = null;
	
	//		Stat Handled
	private static Stat		m_StatTreeCut = null;
	
	// Other Variables
	private TriggerDirect	m_TriggerEscape;
	private TriggerDirect	m_TriggerPigEscape;
	
	private static bool		m_InitializedTriggerLeftDistances = false;
	/// <summary>
	/// Static and keyed only by left or right variant. The first bridge of each variant to compute
	/// a range fixes it, and every later bridge of that variant copies it.
	/// </summary>
	private static float	m_TriggerEscapeLeftEnterDistanceX = 0.0f;
	private static float	m_TriggerEscapeLeftExitDistanceX = 0.0f;
	
	private static bool		m_InitializedTriggerRightDistances = false;
	private static float	m_TriggerEscapeRightEnterDistanceX = 0.0f;
	private static float	m_TriggerEscapeRightExitDistanceX = 0.0f;
	
	/// <summary>
	/// Per-instance copy of the variant's range, as offsets from the bridge x.
	/// </summary>
	private float		m_TriggerEscapeEnterDistanceX = 0.0f;
	private float		m_TriggerEscapeExitDistanceX = 0.0f;
	
	/// <summary>
	/// Set when LeVamp drowns inside the escape range; it blocks the crossing reward.
	/// </summary>
	private bool		m_LeVampHurt;
	/// <summary>
	/// Set on the first escape exit, so scoring and polling happen at most once per enable.
	/// </summary>
	private bool		m_LeVampEscaped;
	
	private Model		m_Model;

	// MonoBehaviour Overrides
	void Awake()
	{
		m_Transform			= this.transform;
		m_ColliderTouch		= this.collider;
		
		Transform oCollisionTransform = m_Transform.FindChild( "BridgeCollision" );
		
		// Both trigger children report to this object through the ITriggerListener methods. The
		// escape trigger is also polled by x position in vUpdateTriggerEscape.
		m_TriggerEscape = TriggerDirect.poSetListener( "Trigger_Escape", m_Transform, this, true );
		m_TriggerPigEscape = TriggerDirect.poSetListener( "Trigger_PigEscape", m_Transform, this, true );
		
		if ( oCollisionTransform )
		{
			m_ColliderEnvironmentObject	= oCollisionTransform.gameObject;
		}
		
		m_StateMachine = GetComponent<TreeBridgeStateMachine>();
		m_StateMachine.vSetOwner( this, this );
		
		m_Model				= _gameobject.GetComponent<Model>();
		
		m_AnimationEventList = _gameobject.GetComponent<AnimationEventList>();
		// Animation events come back through vCallback.
		m_AnimationEventList.vSetListener( this );
		
		AudioManager.vRegisterAudioSource( m_SoundSFX.m_AudioSource );
	} // Awake()
	
	void OnEnable()
	{
		m_LeVampHurt	= false;
		// Cleared on every enable so each activation can score again.
		m_LeVampEscaped	= false;
		
		StartCoroutine( vGetReady() );
	} // OnEnable()
	
	IEnumerator vGetReady()
	{
		// wait for model to be ready
		while ( !m_Model.bReady() )
		{
			yield return true;
		}
		
		if ( !m_Animation )
		{
			m_Animation	= _gameobject.GetComponentInChildren<Animation>();
		}
		
		if ( !m_SuccessTrailParentTransform )
		{
			// Falls back to the bridge root when the named bone is not found.
			m_SuccessTrailParentTransform = m_Transform.Find( m_SuccessTrailBone );
			if ( !m_SuccessTrailParentTransform )
			{
				m_SuccessTrailParentTransform = m_Transform;
			}
		}
		
		// Get escape bounds
		bool bLeft = ( this.name == "TreeBridgeLeft" );
		bool bWasInitialized = bLeft ? m_InitializedTriggerLeftDistances : m_InitializedTriggerRightDistances;
		
		if ( !bWasInitialized && m_TriggerEscape )
		{
			Transform poTransform = m_TriggerEscape.poGetTransform();
			BoxCollider poBoxCollider = poTransform.GetComponent<BoxCollider>();
			if ( poBoxCollider )
			{
				// Turns the trigger box into x offsets from the bridge, widened by LeVamp's
				// capsule radius. For example, trigger local x 2, box center 0, width 4 and radius
				// 0.5 give enter -2-0-2-0.5 = -4.5 and exit -2-0+2+0.5 = 0.5.
				float fEnterX = -poTransform.localPosition.x - poBoxCollider.center.x - 0.5f * poBoxCollider.size.x - LeVamp.fGetCapsuleColliderRadius();
				float fExitX  = -poTransform.localPosition.x - poBoxCollider.center.x + 0.5f * poBoxCollider.size.x + LeVamp.fGetCapsuleColliderRadius();
				// Without a trigger or box, the variant stays uninitialised and the next bridge of
				// that variant tries again. Meanwhile this bridge copies whatever values are
				// stored, 0 by default.
				if ( bLeft )
				{
					m_InitializedTriggerLeftDistances = true;
					m_TriggerEscapeLeftEnterDistanceX = fEnterX;
					m_TriggerEscapeLeftExitDistanceX = fExitX;
				}
				else
				{
					m_InitializedTriggerRightDistances = true;
					m_TriggerEscapeRightEnterDistanceX = fEnterX;
					m_TriggerEscapeRightExitDistanceX = fExitX;
				}
			}
		}
		
		if ( bLeft )
		{
			m_TriggerEscapeEnterDistanceX = m_TriggerEscapeLeftEnterDistanceX;
			m_TriggerEscapeExitDistanceX = m_TriggerEscapeLeftExitDistanceX;
		}
		else
		{
			m_TriggerEscapeEnterDistanceX = m_TriggerEscapeRightEnterDistanceX;
			m_TriggerEscapeExitDistanceX = m_TriggerEscapeRightExitDistanceX;
		}
		
		// wait for mission manager and gatemanager
		yield return true;
		
		while ( !LeVamp.poGetInstance() )
		{
			yield return true;
		}
		
		while ( !SessionData.bGameReady() )
		{
			yield return true;
		}
		
		// Begins only after LeVamp exists and the session is ready, since the state handlers read
		// LeVamp.
		m_StateMachine.vBegin();
		
		yield return true;
	} // vGetReady()
	
	// IStateMachineOwner Functions
	public void vStateInit( EStateMachineState eState )
	{
		// Done has no case, so entering it runs nothing here.
		switch ( eState )
		{
			case EStateMachineState.Idle:		vStateInitIdle();	break;
			case EStateMachineState.Success:	vStateInitSuccess();break;
			case EStateMachineState.Fail:		vStateInitFail();	break;
		}
	} // vStateInit()
	
	public void vStateExit( EStateMachineState eState )
	{
		switch ( eState )
		{
			case EStateMachineState.Idle:		vStateExitIdle();	break;
		}
	} // vStateExit()
	
	private void vStateInitIdle()
	{
		// Plays the success clip and freezes it at speed 0, so the uncut tree holds its starting
		// pose until Idle exits.
		AnimationFunctions.bPlay( m_Animation, m_AnimSuccess, m_AnimationEventList, WrapMode.Once );
		m_Animation[m_AnimSuccess.name].speed = 0.0f;
		// Only in Idle can the tree be swiped; the environment collision stays off until a
		// Success.
		m_ColliderTouch.enabled = true;
		if ( m_ColliderEnvironmentObject )
		{
			m_ColliderEnvironmentObject.SetActive( false );
		}
		
		m_StateMachine.vSetStateUpdateCoroutine( "vStateUpdateIdle" );
	}
	
	IEnumerator vStateUpdateIdle()
	{
		while ( m_StateMachine.eGetCurrentState() == EStateMachineState.Idle )
		{
			// Called on every Idle frame, so TutorialManager receives the bridge each time.
			TutorialManager.vInitTutorial( m_Transform, ETutorialObject.TreeBridge );
			vUpdateTriggerEscape();
			yield return true;
		}
	}
	
	private void vStateExitIdle()
	{
		m_ColliderTouch.enabled = false;
		// Unfreezes the clip that Idle held at speed 0.
		m_Animation[m_AnimSuccess.name].speed = 1.0f;
	}
	
	// ITouchableFunctions
	public void vOnFingerEnter( RaycastHit oRaycastHit )
	{
	}
	
	public void vOnFingerPress( RaycastHit oRaycastHit )
	{
	}
	
	public void vOnFingerHold( RaycastHit oRaycastHit )
	{
	}
	
	public void vOnFingerRelease()
	{
	}
	
	public void vOnFingerExit( Vector2 vecNormalizedScreenPosition, Vector2 vecNormalizedScreenVelocity )
	{
		// A purely vertical swipe is ignored, which also avoids dividing by zero below.
		if ( vecNormalizedScreenVelocity.x == 0.0f )
		{
			return;
		}
		
		// Angle of the swipe from horizontal, 0 to 90 degrees whatever its direction. For example,
		// velocity (0.3, 0.1) gives atan(0.333), about 18.4 degrees.
		float fAngle = Mathf.Rad2Deg * Mathf.Atan( Mathf.Abs( vecNormalizedScreenVelocity.y / vecNormalizedScreenVelocity.x ) );
		if ( fAngle > m_SwipeAngleMax )
		{
			return;
		}
		
		// A false result from the tutorial check drops the swipe.
		if ( !TutorialManager.bExitTutorial( gameObject, ETutorialObject.TreeBridge ) )
		{
			return;
		}
		
		// With no LeVamp transform, the swipe counts as Fail.
		if ( LeVamp.poGetTransform() && LeVamp.poGetTransform().position.x < m_Transform.position.x + m_SuccessOffsetX )
		{
			m_StateMachine.bProcessEvent( EStateMachineEvent.Success );
		}
		else
		{
			m_StateMachine.bProcessEvent( EStateMachineEvent.Fail );
		}
	}
	
	// Custom Functions
	void vUpdateTriggerEscape()
	{
		// After the escape exit has fired, nothing more is checked.
		if ( m_LeVampEscaped )
		{
			return;
		}
		if ( m_LeVampHurt )
		{
			// A drowned LeVamp still fires the exit once past the range, which only marks it
			// escaped, without scoring.
			if ( LeVamp.poGetTransform().position.x > m_Transform.position.x + m_TriggerEscapeExitDistanceX )
			{
				vOnTriggerExit( m_TriggerEscape, LeVamp.poGetTransform() );
			}
		}
		else if ( LeVamp.poGetTransform().position.x >= m_Transform.position.x + m_TriggerEscapeEnterDistanceX &&
				  LeVamp.poGetTransform().position.x <= m_Transform.position.x + m_TriggerEscapeExitDistanceX )
			{
				// Inside the range, each frame counts as staying in the trigger, which is where
				// drowning is noticed.
				vOnTriggerStay( m_TriggerEscape, LeVamp.poGetTransform() );
			}
		else if ( LeVamp.poGetTransform().position.x > m_Transform.position.x + m_TriggerEscapeExitDistanceX )
		{
			// Passing the exit edge while unhurt gives the reward, even if LeVamp jumped over the
			// whole range in one frame.
			vOnTriggerExit( m_TriggerEscape, LeVamp.poGetTransform() );
		}
	} // vUpdateTriggerEscape()
	
	public void vOnTriggerEnter( TriggerDirect poTrigger, Transform poTransform )
	{
		// Entering is handled exactly like staying.
		vOnTriggerStay( poTrigger, poTransform );
	}
	
	public void vOnTriggerStay( TriggerDirect poTrigger, Transform poTransform )
	{
		// Only the escape trigger matters here, and only while LeVamp has a health object.
		if ( poTrigger != m_TriggerEscape || !LeVamp.poGetHealth() )
		{
			return;
		}
		
		if ( LeVamp.eGetCurrentState() == EStateMachineState.Drown )
		{
			m_LeVampHurt = true;
		}
	}
	
	public void vOnTriggerExit( TriggerDirect poTrigger, Transform poTransform)
	{
		if ( poTrigger == m_TriggerEscape )
		{
			if ( !m_LeVampHurt && !m_LeVampEscaped )
			{
				// Reward for crossing: points with floating text at the bridge, a multiplier step,
				// and one stream for the mission and challenge.
				SessionData.vEntitySetScore( m_Points, m_Transform.position + m_FloatingTextOffset );
				SessionData.vIncreaseMultiplier();
				
				MissionManager.vAdjustProgress( ref m_MissionNStreams, "MissionNStreams", 1.0f );
				ChallengeManager.vAdjustProgress( ref m_ChallengeNStreams, "MissionNStreams", 1.0f );
			}
			
			m_LeVampEscaped = true;
		}
		else if ( poTrigger == m_TriggerPigEscape )
		{
			// Pig escape counts only a Pig that leaves the trigger while in the Flee state.
			Pig poPig = poTransform.GetComponent<Pig>();
			if ( poPig != null )
			{
				if ( poPig.eGetCurrentState() == EStateMachineState.Flee )
				{
					MissionManager.vAdjustProgress( ref m_MissionGetNPigsOverStreams, "MissionGetNPigsOverStreams", 1.0f );
					ChallengeManager.vAdjustProgress( ref m_ChallengeGetNPigsOverStreams, "MissionGetNPigsOverStreams", 1.0f );
				}
			}
		}
	} // vOnTriggerExit()
	
	void vStateInitSuccess()
	{
		// Both Success and Fail add one to the TreeCut stat.
		StatManager.vAdjustStat( ref m_StatTreeCut, EStat.TreeCut, 1.0f );
		
		AnimationFunctions.bPlay( m_Animation, m_AnimSuccess, m_AnimationEventList, WrapMode.Once);
		VFXManager.poPlayAttached( m_VFXSuccessTrail, m_SuccessTrailParentTransform, true );
		
		m_SoundSFX.vPlayRandomOneShot( m_SoundCut );
		m_StateMachine.vSetStateUpdateCoroutine( "vStateUpdateSuccess" );
		if ( m_ColliderEnvironmentObject )
		{
			m_ColliderEnvironmentObject.SetActive( true );
		}
		
		// Earns LumberJaques when the TreeCut total reaches the achievement goal. The check runs
		// again on every later Success.
		if ( StatManager.fGetStatTotal( ref m_StatTreeCut, EStat.TreeCut ) >= SocialManager.fGetAchievementGoal( ref m_AchievementLumberJacques, EAchievement.LumberJaques ) )
		{
			SocialManager.vEarnAchievement( m_AchievementLumberJacques );
		}

	} // vStateInitSuccess()
	
	IEnumerator vStateUpdateSuccess()
	{
		while ( m_StateMachine.eGetCurrentState() == EStateMachineState.Success )
		{
			vUpdateTriggerEscape();
			yield return true;
		}
	}
	
	void vStateInitFail()
	{
		StatManager.vAdjustStat( ref m_StatTreeCut, EStat.TreeCut, 1.0f );
		
		AnimationFunctions.bPlay( m_Animation, m_AnimFail, m_AnimationEventList, WrapMode.Once );
		m_SoundSFX.vPlayRandomOneShot( m_SoundCut );
		
		// Fail also adds one toward the same achievement's progress and counts a tree cut into the
		// stream for the mission and challenge.
		SocialManager.vAddAchievementProgressTowardGoal( ref m_AchievementLumberJacques, EAchievement.LumberJaques, 1.0d );
		
		MissionManager.vAdjustProgress( ref m_MissionCutNTreesInStream, "MissionCutNTreesInStream", 1.0f );
		ChallengeManager.vAdjustProgress( ref m_ChallengeCutNTreesInStream, "MissionCutNTreesInStream", 1.0f );
		
		m_StateMachine.vSetStateUpdateCoroutine( "vStateUpdateFail" );
	}

	IEnumerator vStateUpdateFail()
	{
		while ( m_StateMachine.eGetCurrentState() == EStateMachineState.Fail )
		{
			vUpdateTriggerEscape();
			yield return true;
		}
	}
	
	private void vPlaySplashSFX()
	{
		m_SoundSFX.vPlayRandomOneShot( m_SoundSplash );
	}
	
	// ICallbackListener Functions
	public void vCallback( string szCallback )
	{
		switch ( szCallback )
		{
			// Animation events name the method to run. Only the splash sound is handled; any other
			// name is logged as an error.
			case "vPlaySplashSFX":
			{
				vPlaySplashSFX();
				break;
			}
			default:
			{
				ELREBEXDebug.vLogError( "TreeBridge::vCallback('" + szCallback + "'): unhandled" );
				break;
			}
		}
	} // vCallback() 
	/// <summary>
	/// Callbacks carrying extra data are not handled by the bridge and are only logged.
	/// </summary>
	public void vCallback( string szCallback, int nData )
	{
		ELREBEXDebug.vLogError( "TreeBridge::vCallback('" + szCallback + "'): unhandled" );
	}
	
	public void vCallback( string szCallback, float fData )
	{
		ELREBEXDebug.vLogError( "TreeBridge::vCallback('" + szCallback + "'): unhandled" );
	}  
	
	public void vCallback( string szCallback, string szData )
	{
		ELREBEXDebug.vLogError( "TreeBridge::vCallback('" + szCallback + "'): unhandled" );
	}
	
	public void vCallback( string szCallback, UnityEngine.Object poObject )
	{
		ELREBEXDebug.vLogError( "TreeBridge::vCallback('" + szCallback + "'): unhandled" );
	} // vCallback()
}
