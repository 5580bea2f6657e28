/*
 * Runs one pop-up enemy whose behaviour is driven by a SpudzyStateMachine through the states
 * IdleBelow, Warn, Attack, IdleAbove, Yank, Stun, Die and Dead. Awake caches child triggers,
 * components and audio, and OnEnable clears per-spawn state and starts vGetReady, which waits for
 * the models and LeVamp before starting the state machine. The state machine calls vStateInit and
 * vStateExit, which dispatch to per-state methods; these set variants, animations and trigger
 * activity, and most name an update coroutine. Triggers, upward swipes and per-frame position
 * checks send events back into the state machine, and animation events arrive as strings through
 * vCallback. Static fields hold the hypnosis distance and the mission, challenge, stat and
 * achievement references shared by all instances.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// RequireComponent keeps a SpudzyStateMachine on the object, because Awake fetches it and calls
/// vSetOwner on it immediately.
/// </summary>
[RequireComponent(typeof(SpudzyStateMachine))]
public class Spudzy : CBaseComponent, ICallbackListener, IStateMachineOwner, ITouchable, ITriggerListener
{
	// variables serialized for Unity:
	public float			m_SwipeAngleMax;
	public float			m_Damage;
	/// <summary>
	/// Awarded twice per spawn at most: once for a fly-over in IdleBelow and once in vStateInitDie.
	/// </summary>
	public float			m_Points;
	public Vector3			m_FloatingTextOffset			= Vector3.zero;
	/// <summary>
	/// Cross-fade used for every bottom-model clip; the DieTop clip is played with 0 instead.
	/// </summary>
	public float			m_CrossFadeTime					= 0.1f;

	// animation:
	public AnimationClip	m_AnimIdleBelow					= null;
	public AnimationClip	m_AnimWarn						= null;
	public AnimationClip	m_AnimAttack					= null;
	public AnimationClip	m_AnimIdleAbove					= null;
	public AnimationClip	m_AnimYank						= null;
	public AnimationClip	m_AnimStun						= null;
	public AnimationClip	m_AnimDieBottom					= null;
	public AnimationClip	m_AnimDieTop					= null;

	// VFX:
	public GameObject		m_VFXHypnosis					= null;
	/// <summary>
	/// Bone names are looked up as children of m_Transform on first use, falling back to the root
	/// transform when not found.
	/// </summary>
	public string			m_VFXHypnosisBone				= null;
	public GameObject		m_VFXStars						= null;
	public string			m_VFXStarsBone					= null;
	public GameObject		m_VFXWarn						= null;
	public GameObject		m_VFXYank						= null;

	// audio:
	public AudioClip		m_SoundPop						= null;
	public AudioClip		m_SoundWarn						= null;
	public AudioHelper.AudioClipContainer m_SoundVOPulled;
	public AudioHelper.AudioClipContainer m_SoundVOWarn;
	public AudioHelper.AudioClipContainer m_SoundVOAttack;
	/// <summary>
	/// Has its own AudioSource, registered with AudioManager in Awake; the voice lines play through
	/// it.
	/// </summary>
	public AudioHelper.AudioSourceContainer m_SoundDIA;

	// other variables:
	private ETutorialObject	m_TutorialObject				= ETutorialObject.Spudzy;

	private Transform				m_Transform				= null;
	/// <summary>
	/// Touch collider child; it is enabled only in IdleBelow and Warn, so swipes can yank only
	/// then.
	/// </summary>
	private GameObject				m_ColliderTouchObject	= null;

	private Animation				m_Animation				= null;
	private Animation				m_AnimationDieTop		= null;
	/// <summary>
	/// Forwards animation events to vCallback; Awake registers this component as its listener.
	/// </summary>
	private AnimationEventList		m_AnimationEventList	= null;
	private AudioSource				m_AudioSource			= null;

	private SpudzyStateMachine		m_StateMachine			= null;

	/// <summary>
	/// Found by child name in Awake and possibly null, so each SetActive on them is null-guarded.
	/// </summary>
	private TriggerDirect			m_TriggerHypnosis		= null, m_TriggerWarn = null;
	private TriggerDirect			m_TriggerAttack			= null;
	private TriggerDirect			m_TriggerKillMe			= null;
	/// <summary>
	/// Shared by all instances and computed once by the first instance to reach that step of
	/// vGetReady, from its own hypnosis box collider.
	/// </summary>
	private static float			m_TriggerHypnosisDistanceX;
	private static bool				m_InitializedTriggerDistances = false;

	/// <summary>
	/// Visual variants of the main model; vSetVariant activates m_VariantBase before the requested
	/// one.
	/// </summary>
	private Variant					m_VariantBase			= null;
	private Variant					m_VariantStandard		= null;
	private Variant					m_VariantSad			= null;
	private Variant					m_VariantLivid			= null;
	private Variant					m_VariantTerrified		= null;
	private Variant					m_VariantDieBottom		= null;
	/// <summary>
	/// These two belong to the DieTop model rather than the main one.
	/// </summary>
	private Variant					m_VariantTopStandard	= null;
	private Variant					m_VariantDieTop			= null;
	private Variant					m_VariantHypnosis		= null;
	private Transform				m_VFXStarsBoneTransform	= null;
	private Transform				m_VFXHypnosisBoneTransform	= null;
	/// <summary>
	/// Separate DieTop model; it is hidden in IdleBelow and shown in Die.
	/// </summary>
	private Model					m_ModelTop				= null;

	/// <summary>
	/// Static fields passed by ref to SocialManager, MissionManager, ChallengeManager and
	/// StatManager, shared across all Spudzy instances.
	/// </summary>
	private static AchievementDefinition m_AchievementMixedGreens = null;
	private static Mission			m_MissionSliceNSpudzies	= null;
	private static Mission			m_MissionSliceNSpudziesSingle = null;
	private static Mission			m_MissionFlySliceNSpudzies = null;
	private static Mission			m_MissionFlyOverNSpudzies = null;
	private static Challenge		m_ChallengeSliceNSpudzies = null;
	private static Challenge		m_ChallengeSliceNSpudziesSingle = null;
	private static Challenge		m_ChallengeFlySliceNSpudzies = null;
	private static Challenge		m_ChallengeFlyOverNSpudzies = null;
	private static Stat				m_StatMostSpudzyKilled = null;

	/// <summary>
	/// Disabled by the IdleBelow update and enabled again in Attack and Yank.
	/// </summary>
	private ShadowCard				m_ShadowCard			= null;

	/// <summary>
	/// Limits the warning to once per spawn; IdleBelow leaves the warn trigger off once it is set.
	/// </summary>
	private bool					m_bWarned				= false;
	/// <summary>
	/// Limits the fly-over reward to one per spawn.
	/// </summary>
	private bool					m_IdlePassRewarded		= false;
	private Transform				m_VFXInstanceHypnosis	= null;
	private Transform				m_VFXInstanceStars		= null;
	private Transform				m_VFXInstanceWarn		= null;
	/// <summary>
	/// Set by the vPlayHypnosisVFX animation callback; until then bAllowHypnosis returns false.
	/// </summary>
	private bool					m_ShouldPlayHypnosisVFX	= false;

	private Model					m_Model					= null;

	/// <summary>
	/// Set by vPulledClovis; OnDisable grants the MixedGreens achievement only while it is false.
	/// </summary>
	private bool					m_UprootedClovis		= false;
	private Clovis					m_Clovis				= null;

	private Spudzy					m_OtherSpudzy			= null;
	private bool					m_IsSuperClovisSpudzy	= false;

	/// <summary>
	/// Last non-hypnosis variant requested, restored by vUpdateHypnosisVFX when the hypnosis effect
	/// ends.
	/// </summary>
	private Variant					m_VariantCurrent		= null;

	/// <summary>
	/// Recorded by vStateInit so that OnDisable can tell which state this spawn reached.
	/// </summary>
	private EStateMachineState		m_LatestState			= EStateMachineState.None;



	// interface implementations:

	// ICallbackListener:
	public void vCallback(string szCallback)
	{
		// Animation event names map to handlers, and unknown names are logged as errors.
		// "vVariantSad" goes through vSetVariant, so an active hypnosis look still overrides the
		// sad one.
		switch(szCallback)
		{
			case "vAnimEvent_Damage":
				vAnimEvent_Damage();
				break;
			case "vPlayHypnosisVFX":
				vPlayHypnosisVFX();
				break;
			case "vPlayStarsVFX":
				vPlayStarsVFX();
				break;
			case "vVariantSad":
				vSetVariant(m_VariantSad);
				break;
			default:
				ELREBEXDebug.vLogError("Spudzy::vCallback('" + szCallback + "'): unhandled");
				break;
		}
	}

	/// <summary>
	/// No overload with data handles any callback; each one only logs the name as unhandled.
	/// </summary>
	public void vCallback(string szCallback, int nData)
	{
		ELREBEXDebug.vLogError("Spudzy::vCallback('" + szCallback + "'): unhandled");
	}

	public void vCallback(string szCallback, float fData)
	{
		ELREBEXDebug.vLogError("Spudzy::vCallback('" + szCallback + "'): unhandled");
	}

	public void vCallback(string szCallback, string szData)
	{
		ELREBEXDebug.vLogError("Spudzy::vCallback('" + szCallback + "'): unhandled");
	}

	public void vCallback(string szCallback, UnityEngine.Object poObject)
	{
		ELREBEXDebug.vLogError("Spudzy::vCallback('" + szCallback + "'): unhandled");
	}

	// IStateMachineOwner:

	public bool bProcessEvent(EStateMachineEvent eEvent)
	{
		return(m_StateMachine.bProcessEvent(eEvent));
	}

	public void vStateInit(EStateMachineState eState)
	{
		m_LatestState = eState;
		// Each init sets the look, animation and triggers for its state, and most then name an
		// update coroutine; IdleAbove and Dead name none.
		switch(eState)
		{
			case EStateMachineState.IdleBelow:
				vStateInitIdleBelow();
				break;
			case EStateMachineState.Warn:
				vStateInitWarn();
				break;
			case EStateMachineState.Attack:
				vStateInitAttack();
				break;
			case EStateMachineState.IdleAbove:
				vStateInitIdleAbove();
				break;
			case EStateMachineState.Yank:
				vStateInitYank();
				break;
			case EStateMachineState.Stun:
				vStateInitStun();
				break;
			case EStateMachineState.Die:
				vStateInitDie();
				break;
			case EStateMachineState.Dead:
				vStateInitDead();
				break;
		}
	}

	public void vStateExit(EStateMachineState eState)
	{
		// Only states that switch on triggers, colliders or VFX have exit handlers; Attack,
		// IdleAbove, Die and Dead have none.
		switch(eState)
		{
			case EStateMachineState.IdleBelow:
				vStateExitIdleBelow();
				break;
			case EStateMachineState.Warn:
				vStateExitWarn();
				break;
			case EStateMachineState.Yank:
				vStateExitYank();
				break;
			case EStateMachineState.Stun:
				vStateExitStun();
				break;
		}
	}

	// ITouchable:
	public void vOnFingerPress(RaycastHit oRaycastHit) {}
	public void vOnFingerEnter(RaycastHit oRaycastHit) {}
	public void vOnFingerHold(RaycastHit oRaycastHit) {}

	public void vOnFingerRelease()
	{
	}

	public void vOnFingerExit(Vector2 vecNormalizedScreenPosition, Vector2 vecNormalizedScreenVelocity)
	{
		// Rejects downward and horizontal swipes before the division below.
		if(vecNormalizedScreenVelocity.y <= 0.0f)
		{
			return;
		}

		// The yank is considered only while the current state accepts the Yank event.
		if(!m_StateMachine.bStateHasEvent(EStateMachineEvent.Yank))
		{
			return;
		}
		
		// Angle of the swipe from straight up, in degrees. The y <= 0
		// return above rules out division by zero and downward swipes. For example, x = 1 and y =
		// 1 gives 45, so with m_SwipeAngleMax = 30 that swipe is ignored.
		float fAngleDegrees = Mathf.Abs(Mathf.Rad2Deg * Mathf.Atan(vecNormalizedScreenVelocity.x / vecNormalizedScreenVelocity.y));
	
		// An angle of 20 passes with m_SwipeAngleMax at 30, while 45 does not.
		if(fAngleDegrees > m_SwipeAngleMax)
		{
			return;
		}

		// When TutorialManager.bExitTutorial returns false, the yank event is not sent.
		if(!TutorialManager.bExitTutorial(base.gameObject, m_TutorialObject))
		{
			return;
		}
		
		m_StateMachine.bProcessEvent(EStateMachineEvent.Yank);
	}

	// ITriggerListener:
	public void vOnTriggerEnter(TriggerDirect poTrigger, Transform poTransform)
	{
		// Triggers are told apart by reference against the four fields set in Awake.
		if(poTrigger == m_TriggerHypnosis)
		{
			// The hypnosis zone yanks only while the Hypnosis power-up is active.
			if(PowerUpManager.bPowerUpActive(EPowerUp.Hypnosis))
			{
				m_StateMachine.bProcessEvent(EStateMachineEvent.Yank);
			}
		}
		else if(poTrigger == m_TriggerWarn)
		{
			vWarn();
		}
		else if(poTrigger == m_TriggerAttack)
		{
			// Attack and kill are passed LeVamp's object, not poTransform; both methods check for
			// it.
			vAttack(LeVamp.poGetGameObject());
		}
		else if(poTrigger == m_TriggerKillMe)
		{
			vKillMe(LeVamp.poGetGameObject());
		}
	}

	public void vOnTriggerStay(TriggerDirect poTrigger, Transform poTransform)
	{
		// Staying inside repeats the enter checks every frame, and the m_bWarned check in vWarn
		// stops repeat warnings.
		vOnTriggerEnter(poTrigger, poTransform);
	}

	public void vOnTriggerExit(TriggerDirect poTrigger, Transform poTransform)
	{
		if(poTrigger == m_TriggerAttack)
		{
		}
	}



	// member functions:

	public Transform poGetTransform()
	{
		return(m_Transform);
	}

	/// <summary>
	/// Deactivates all trigger objects, then checks the MixedGreens achievement using the last
	/// recorded state.
	/// </summary>
	private void OnDisable()
	{
		// must disable these so they don't process any more if their parent is spawn-disabled
		if(m_TriggerHypnosis != null)
		{
			m_TriggerHypnosis.gameObject.SetActive(false);
		}

		if(m_TriggerWarn != null)
		{
			m_TriggerWarn.gameObject.SetActive(false);
		}

		if(m_TriggerAttack != null)
		{
			m_TriggerAttack.gameObject.SetActive(false);
		}

		if(m_TriggerKillMe != null)
		{
			m_TriggerKillMe.gameObject.SetActive(false);
		}

		switch(m_LatestState)
		{
		case EStateMachineState.Dead:
		case EStateMachineState.Yank:
		case EStateMachineState.Stun:
		case EStateMachineState.Die:
			// The achievement needs a spudzy paired with a Clovis through vSetUpSuperClovis that
			// reached Yank, Stun, Die or Dead without vPulledClovis being called.
			if(m_IsSuperClovisSpudzy && (m_Clovis != null) && !m_UprootedClovis)
			{
				SocialManager.vEarnAchievement(ref m_AchievementMixedGreens, EAchievement.MixedGreens);
			}
			break;
		}
	}

	private void Awake()
	{
		if(m_Transform == null)
		{
			m_Transform = this.gameObject.transform;
		}

		// BEGIN Find touch collider child.
		Transform poChildTransform;
		// If no child named Collider_Touch exists, m_ColliderTouchObject stays null and each
		// collider toggle is skipped.
		poChildTransform = m_Transform.FindChild("Collider_Touch");
		if(poChildTransform != null)
		{
			m_ColliderTouchObject = poChildTransform.gameObject;
		}
		// END Find touch collider child.

		m_StateMachine = base.GetComponent<SpudzyStateMachine>();
		m_StateMachine.vSetOwner(this, this); // must go before the state-machine's vRegisterTriggerDirect calls

		// Each trigger child is found by name with this component as its listener; a missing child
		// leaves its field null.
		m_TriggerHypnosis			= TriggerDirect.poSetListener("Trigger_Hypnosis", m_Transform, this, false);
		m_TriggerWarn				= TriggerDirect.poSetListener("Trigger_Warn", m_Transform, this, false);
		m_TriggerAttack				= TriggerDirect.poSetListener("Trigger_Attack", m_Transform, this, false);
		m_TriggerKillMe				= TriggerDirect.poSetListener("Trigger_KillMe", m_Transform, this, false);

		// The legacy audio shortcut gives this object's AudioSource, which is used for the pop and
		// warn one-shots.
		m_AudioSource = this.audio;
		AudioManager.vRegisterAudioSource(m_AudioSource);
		AudioManager.vRegisterAudioSource(m_SoundDIA.m_AudioSource);

		m_Model = m_Transform.GetComponent<Model>();

		// The component is used without a null check, so an object without an AnimationEventList
		// throws here.
		m_AnimationEventList = this.gameObject.GetComponent<AnimationEventList>();
		m_AnimationEventList.vSetListener(this);

		m_ShadowCard = this.gameObject.GetComponent<ShadowCard>();

		if(this.name.Contains("SpudzySuper"))
		{
			m_TutorialObject = ETutorialObject.SpudzySuper;
		}
	}

	private void OnEnable()
	{
		// The reset runs before the coroutine, so a re-enabled object starts from cleared flags
		// and without leftover hypnosis or stars VFX.
		this.vReset();
		base.StartCoroutine(this.vGetReady());
	}

	private void vReset()
	{
		m_bWarned				= false;
		Recycler.vRecycle(m_VFXInstanceHypnosis);
		m_VFXInstanceHypnosis	= null;
		Recycler.vRecycle(m_VFXInstanceStars);
		m_VFXInstanceStars		= null;
		m_VFXInstanceWarn		= null;
		m_ShouldPlayHypnosisVFX	= false;
		m_UprootedClovis		= false;
		m_IsSuperClovisSpudzy	= false;
		m_Clovis				= null;
		m_OtherSpudzy			= null;
		m_VariantCurrent		= null;
		m_IdlePassRewarded		= false;
		m_LatestState			= EStateMachineState.None;
	}
	
	/// <summary>
	/// Polls once per frame until the main model reports ready, then caches model-dependent parts,
	/// the trigger distance and LeVamp before starting the state machine.
	/// </summary>
	IEnumerator vGetReady()
	{
		while(!m_Model.bReady())
		{
			yield return true;
		}

		if(!m_Transform)
		{
			m_Transform = this.gameObject.transform;
		}

		// The animation and variants are looked up only once; if no "Spudzy" child exists they
		// stay null.
		if(!m_Animation)
		{
			// BEGIN model-dependent.
			Transform poMainModelTransform = m_Transform.FindChild("Spudzy");
			if(poMainModelTransform != null)
			{
				m_Animation = poMainModelTransform.GetComponent<Animation>();

				GameObject poGameObject = this.gameObject;

				m_VariantBase		= VariantList.poGetVariant(poGameObject, "Base");
				m_VariantStandard	= VariantList.poGetVariant(poGameObject, "Standard");
				m_VariantSad		= VariantList.poGetVariant(poGameObject, "Sad");
				m_VariantLivid			= VariantList.poGetVariant(poGameObject, "Livid");
				m_VariantTerrified		= VariantList.poGetVariant(poGameObject, "Terrified");
				m_VariantDieBottom	= VariantList.poGetVariant(poGameObject, "DieBottom");
				m_VariantHypnosis	= VariantList.poGetVariant(poGameObject, "Hypnosis");
			}
			// END model-dependent.
		}

		// Polls each frame until a DieTop child with a Model exists. Once found, vOnPostSpawn runs
		// on every enable, while its animation and variants are cached only the first time.
		while(true)
		{
			if(!m_ModelTop)
			{
				// BEGIN model-dependent.
				Transform poDieTopTransform = m_Transform.FindChild("DieTop");

				if(poDieTopTransform != null)
				{
					GameObject poDieTopObject = poDieTopTransform.gameObject;
					m_ModelTop = poDieTopObject.GetComponent<Model>();
				}
				// END model-dependent.
			}

			if(m_ModelTop)
			{
				if(m_ModelTop)
				{
					m_ModelTop.vOnPostSpawn();
				}

				if(!m_AnimationDieTop)
				{
					m_AnimationDieTop		= m_ModelTop.GetComponentInChildren<Animation>();
					m_VariantTopStandard	= VariantList.poGetVariant(m_ModelTop.gameObject, "Standard");
					m_VariantDieTop			= VariantList.poGetVariant(m_ModelTop.gameObject, "DieTop");
				}

				break;
			}

			yield return true;
		}

		// Because the flag is static, later instances reuse the first instance's value even if
		// their own collider differs.
		if (!m_InitializedTriggerDistances) 
		{
			m_InitializedTriggerDistances = true;
			if(m_TriggerHypnosis != null)
			{
				// For center.z = 1, size.z = 4 and a radius of 0.5, the value is -(1 + 2) - 0.5 =
				// -3.5.
				BoxCollider poBoxCollider = m_TriggerHypnosis.transform.GetComponent<BoxCollider>();
				if(poBoxCollider != null)
				{
					// transform.position is the bottom point of the capsule-collider;
					// +0.5f of collider's z-size gets to the end of the box's z-length;
					// - capsule-collider's radius gets to the end of the capsule-collider
					m_TriggerHypnosisDistanceX = -(poBoxCollider.center.z + 0.5f * poBoxCollider.size.z) - LeVamp.fGetCapsuleColliderRadius();
				}
			}
		}

		// Waits until a LeVamp instance exists, since the states read it from their first frame.
		while(LeVamp.poGetInstance() == null)
		{
			yield return true;
		}

		// When the game is not ready, the coroutine ends without calling vBegin.
		if(SessionData.bGameReady())
		{
			m_StateMachine.vBegin();
		}

		yield return true;
	}

	/// <summary>
	/// Returns false until the hypnosis animation callback has fired, and false in Dead, Warn, Die
	/// and IdleBelow.
	/// </summary>
	private bool bAllowHypnosis()
	{
		if(!m_ShouldPlayHypnosisVFX)
		{
			return(false);
		}

		switch(m_StateMachine.eGetCurrentState())
		{
			case EStateMachineState.Dead:
			case EStateMachineState.Warn:
			case EStateMachineState.Die:
			case EStateMachineState.IdleBelow:
				return(false);

			default:
				return(true);
		}
	}

	/// <summary>
	/// Null variants are ignored. Otherwise Base is activated first, and then either the hypnosis
	/// variant or the requested one.
	/// </summary>
	private void vSetVariant(Variant poVariant)
	{
		if(poVariant == null)
		{
			return;
		}

		m_VariantBase.vActivate();

		if(bAllowHypnosis() && PowerUpManager.bPowerUpActive(EPowerUp.Hypnosis))
		{
			m_VariantHypnosis.vActivate();
		}
		else
		{
			poVariant.vActivate();
		}

		// Hypnosis is never stored as current. If Stun sets Sad, hypnosis then shows over it, and
		// when the power-up ends vSetVariant(m_VariantCurrent) brings back Sad.
		if(poVariant != m_VariantHypnosis)
		{
			m_VariantCurrent = poVariant;
		}
	}

	/// <summary>
	/// A position check in place of physics, run each frame by the IdleBelow and Warn updates. With
	/// a distance of -3.5 and the spudzy at x = 20, it fires once LeVamp's x reaches 16.5.
	/// </summary>
	private void vUpdateTriggerHypnosis()
	{
		if(!PowerUpManager.bPowerUpActive(EPowerUp.Hypnosis))
		{
			return;
		}
		if(LeVamp.poGetTransform().position.x >= m_Transform.position.x + m_TriggerHypnosisDistanceX)
		{
			vOnTriggerEnter(m_TriggerHypnosis, LeVamp.poGetTransform());
		}
	}

	// state Idle:
	private void vStateInitIdleBelow()
	{
		// The top model stays hidden until Die activates it.
		m_ModelTop.gameObject.SetActive(false);
		vSetVariant(m_VariantStandard);
		m_VariantTopStandard.vActivate();
		AnimationFunctions.bPlay(m_Animation, m_AnimIdleBelow, m_AnimationEventList, WrapMode.Loop, m_CrossFadeTime);

		if(m_ColliderTouchObject != null)
		{
			m_ColliderTouchObject.SetActive(true);
		}

		if(m_TriggerWarn != null)
		{
			// The warn trigger is live only until the first warning.
			m_TriggerWarn.gameObject.SetActive(!m_bWarned);
		}

		if(m_TriggerAttack != null)
		{
			m_TriggerAttack.gameObject.SetActive(true);
		}

		if(m_TriggerHypnosis != null)
		{
			m_TriggerHypnosis.gameObject.SetActive(false);
		}

		if(m_TriggerKillMe != null)
		{
			m_TriggerKillMe.gameObject.SetActive(false);
		}

		// The update coroutine is named by string, so renaming the method breaks this state.
		m_StateMachine.vSetStateUpdateCoroutine("vStateUpdateIdleBelow");
	}

	private IEnumerator vStateUpdateIdleBelow()
	{
		if(m_ShadowCard != null)
		{
			m_ShadowCard.enabled = false;
		}

		while(m_StateMachine.eGetCurrentState() == EStateMachineState.IdleBelow)
		{
			// Called every frame while in IdleBelow.
			TutorialManager.vInitTutorial(m_Transform, m_TutorialObject);

			vUpdateTriggerHypnosis();

			// Check the player's position to see if they flew over this spudzy
			if(LeVamp.poGetTransform().position.x > m_TriggerAttack.poGetTransform().position.x && !m_IdlePassRewarded)
			{
				m_IdlePassRewarded = true;

				MissionManager.vAdjustProgress(ref m_MissionFlyOverNSpudzies, "MissionFlyOverNSpudzies", 1f);
				ChallengeManager.vAdjustProgress(ref m_ChallengeFlyOverNSpudzies, "MissionFlyOverNSpudzies", 1f);

				// reward the individual spudzy's points:
				SessionData.vEntitySetScore(m_Points, m_Transform.position + m_FloatingTextOffset);
				SessionData.vIncreaseMultiplier();
			}

			yield return true;
		}
	}

	private void vStateExitIdleBelow()
	{
		if(m_ColliderTouchObject != null)
		{
			m_ColliderTouchObject.SetActive(false);
		}

		if(m_TriggerWarn != null)
		{
			m_TriggerWarn.gameObject.SetActive(false);
		}

		if(m_TriggerHypnosis != null)
		{
			m_TriggerHypnosis.gameObject.SetActive(false);
		}

		if(m_TriggerAttack != null)
		{
			m_TriggerAttack.gameObject.SetActive(false);
		}
	}

	// state Warn:
	private void vWarn()
	{
		// Warns only once per spawn, only when LeVamp can be hurt by this spudzy, and only after
		// its tutorial is complete.
		if(m_bWarned)
		{
			return;
		}
		
		if(!LeVamp.poGetHealth().bCanBeHurtBy(this))
		{
			return;
		}
		
		if(!TutorialManager.bTutorialComplete(m_TutorialObject))
		{
			return;
		}
		
		m_StateMachine.bProcessEvent(EStateMachineEvent.Warn);
	}
	
	private void vStateInitWarn()
	{
		// Set before anything else so that a trigger staying active cannot warn again.
		m_bWarned = true;
		AnimationFunctions.bPlay(m_Animation, m_AnimWarn, m_AnimationEventList, WrapMode.Once, m_CrossFadeTime);
		m_VFXInstanceWarn = VFXManager.poPlayAtPosition(m_VFXWarn, m_Transform);
		m_AudioSource.PlayOneShot(m_SoundWarn);
		m_SoundDIA.vPlaySoundFromContainer(m_SoundVOWarn);

		if(m_ColliderTouchObject != null)
		{
			m_ColliderTouchObject.SetActive(true);
		}

		if(m_TriggerAttack != null)
		{
			m_TriggerAttack.gameObject.SetActive(true);
		}

		m_StateMachine.vSetStateUpdateCoroutine("vStateUpdateWarn");
	}
	
	private IEnumerator vStateUpdateWarn()
	{
		while(m_StateMachine.eGetCurrentState() == EStateMachineState.Warn)
		{
			// The warn clip plays once, so its end sends Done.
			if(!m_Animation.isPlaying)
			{
				m_StateMachine.bProcessEvent(EStateMachineEvent.Done);
				break;
			}

			// The hypnosis zone is still checked while warning.
			vUpdateTriggerHypnosis();
		
			yield return true;
		}

		yield return true;
	}

	private void vStateExitWarn()
	{
		// The warn VFX is recycled when leaving Warn, then the warn-phase collider and triggers
		// are switched off.
		Recycler.vRecycle(m_VFXInstanceWarn);
		m_VFXInstanceWarn = null;
		
		if(m_ColliderTouchObject != null)
		{
			m_ColliderTouchObject.SetActive(false);
		}

		if(m_TriggerHypnosis != null)
		{
			m_TriggerHypnosis.gameObject.SetActive(false);
		}

		if(m_TriggerAttack != null)
		{
			m_TriggerAttack.gameObject.SetActive(false);
		}
	}

	// state Attack:
	private void vAttack(GameObject poGameObject) // trigger passes local-player
	{
		if(poGameObject == null)
		{
			return;
		}

		if(poGameObject != LeVamp.poGetGameObject())
		{
			return;
		}

		if(LeVamp.poGetHealth() == null)
		{
			return;
		}

		if(!LeVamp.poGetHealth().bCanBeHurtBy(this))
		{
			return;
		}

		m_StateMachine.bProcessEvent(EStateMachineEvent.Attack);
	}

	private void vStateInitAttack()
	{
		vSetVariant(m_VariantLivid);

		if(m_ShadowCard != null)
		{
			m_ShadowCard.enabled = true;
		}

		AnimationFunctions.bPlay(m_Animation, m_AnimAttack, m_AnimationEventList, WrapMode.Once, m_CrossFadeTime);
		m_SoundDIA.vPlaySoundFromContainer(m_SoundVOAttack);
		m_StateMachine.vSetStateUpdateCoroutine("vStateUpdateAttack");
	}

	private IEnumerator vStateUpdateAttack()
	{
		// Leaves Attack with Done when the attack clip stops playing.
		while(m_StateMachine.eGetCurrentState() == EStateMachineState.Attack)
		{
			if(!m_Animation.isPlaying)
			{
				m_StateMachine.bProcessEvent(EStateMachineEvent.Done);
				break;
			}

			yield return(true);
		}

		yield return(true);
	}

	// called from animation
	private void vAnimEvent_Damage()
	{
		if(m_StateMachine.eGetCurrentState() != EStateMachineState.Attack)
		{
			return;
		}
		
		SDamageInfo poDamageInfo	= new SDamageInfo();

		poDamageInfo.m_fDamage				= m_Damage;
		poDamageInfo.m_poAttackerObject		= this.gameObject;
		poDamageInfo.m_poAttackerComponent	= this;

		LeVamp.poGetHealth().bGetHurt(poDamageInfo);
	}

	// state IdleAbove:
	private void vStateInitIdleAbove()
	{
		// Only a looping clip is played here: no update coroutine and no trigger changes.
		AnimationFunctions.bPlay(m_Animation, m_AnimIdleAbove, m_AnimationEventList, WrapMode.Loop, m_CrossFadeTime);
	}

	// state Yank:
	private void vStateInitYank()
	{
		vSetVariant(m_VariantTerrified);

		if(m_ShadowCard != null)
		{
			m_ShadowCard.enabled = true;
		}

		AnimationFunctions.bPlay(m_Animation, m_AnimYank, m_AnimationEventList, WrapMode.Once, m_CrossFadeTime);
		// The yank VFX instance is not stored, so no state method recycles it.
		VFXManager.poPlayAtPosition(m_VFXYank, m_Transform);
		m_AudioSource.PlayOneShot(m_SoundPop);
		m_SoundDIA.vPlaySoundFromContainer(m_SoundVOPulled);

		// The KillMe trigger is live in Yank and Stun, so LeVamp reaching the spudzy then can kill
		// it through vKillMe.
		if(m_TriggerKillMe != null)
		{
			m_TriggerKillMe.gameObject.SetActive(true);
		}

		m_StateMachine.vSetStateUpdateCoroutine("vStateUpdateYank");
	}

	private IEnumerator vStateUpdateYank()
	{
		while(m_StateMachine.eGetCurrentState() == EStateMachineState.Yank)
		{
			// The yank clip plays once, and its end sends Done.
			if(!m_Animation.isPlaying)
			{
				m_StateMachine.bProcessEvent(EStateMachineEvent.Done);
				break;
			}

			// allow for the power-up to be triggered mid-animation:
			vUpdateHypnosisVFX();
			
			yield return true;
		}
		
		yield return true;
	}

	private void vStateExitYank()
	{
		if(m_TriggerKillMe != null)
		{
			m_TriggerKillMe.gameObject.SetActive(false);
		}
	}

	private void vPlayStarsVFX()
	{
		// Stars are skipped in Dead and Die; the bone is looked up once, falling back to the root
		// transform.
		switch(m_StateMachine.eGetCurrentState())
		{
			case EStateMachineState.Dead:
			case EStateMachineState.Die:
				break;
			default:
				if(!m_VFXStarsBoneTransform)
				{
					m_VFXStarsBoneTransform = m_Transform.FindChild(m_VFXStarsBone);

					if(m_VFXStarsBoneTransform == null)
					{
						m_VFXStarsBoneTransform = m_Transform;
					}
				}

				m_VFXInstanceStars = VFXManager.poPlayAttached(m_VFXStars, m_VFXStarsBoneTransform, false);
				break;
		}
	}

	private void vPlayHypnosisVFX()
	{
		// Only raises the flag; the effect itself starts in vUpdateHypnosisVFX.
		m_ShouldPlayHypnosisVFX = true;
	}

	/// <summary>
	/// Starts the hypnosis VFX and variant when hypnosis is allowed, the power-up is active and no
	/// instance exists yet; otherwise it recycles any instance and restores m_VariantCurrent.
	/// </summary>
	private void vUpdateHypnosisVFX()
	{
		if(bAllowHypnosis() && PowerUpManager.bPowerUpActive(EPowerUp.Hypnosis))
		{
			if(!m_VFXInstanceHypnosis)
			{
				if(!m_VFXHypnosisBoneTransform)
				{
					m_VFXHypnosisBoneTransform = m_Transform.FindChild(m_VFXHypnosisBone);

					if(m_VFXHypnosisBoneTransform == null)
					{
						m_VFXHypnosisBoneTransform = m_Transform;
					}
				}

				m_VFXInstanceHypnosis = VFXManager.poPlayAttached(m_VFXHypnosis, m_VFXHypnosisBoneTransform, false);
				vSetVariant(m_VariantHypnosis);
			}
		}
		else
		{
			if(m_VFXInstanceHypnosis)
			{
				Recycler.vRecycle(m_VFXInstanceHypnosis);
				m_VFXInstanceHypnosis = null;
				vSetVariant(m_VariantCurrent);
			}
		}
	}

	// state Stun:
	private void vStateInitStun()
	{
		// Stun loops with no Done from its clip, so it ends only through another event such as
		// Die.
		vSetVariant(m_VariantSad);
		AnimationFunctions.bPlay(m_Animation, m_AnimStun, m_AnimationEventList, WrapMode.Loop, m_CrossFadeTime);

		if(m_TriggerKillMe != null)
		{
			m_TriggerKillMe.gameObject.SetActive(true);
		}

		m_StateMachine.vSetStateUpdateCoroutine("vStateUpdateStun");
	}

	private IEnumerator vStateUpdateStun()
	{
		while(m_StateMachine.eGetCurrentState() == EStateMachineState.Stun)
		{
			// allow for the power-up to be triggered mid-animation:
			vUpdateHypnosisVFX();

			yield return true;
		}
	}

	private void vStateExitStun()
	{
		if(m_TriggerKillMe != null)
		{
			m_TriggerKillMe.gameObject.SetActive(false);
		}

		// The hypnosis VFX started during Stun is recycled on exit.
		Recycler.vRecycle(m_VFXInstanceHypnosis);
		m_VFXInstanceHypnosis = null;
	}

	// state Die:
	private void vKillMe(GameObject poGameObject)
	{
		if(poGameObject == null)
		{
			return;
		}

		// Kills only while the current state accepts Die, and only when LeVamp.bAttack returns
		// true.
		if(!m_StateMachine.bStateHasEvent(EStateMachineEvent.Die))
		{
			return;
		}

		LeVamp poLeVamp = poGameObject.GetComponent<LeVamp>();

		if(poLeVamp == null)
		{
			return;
		}
		
		if(poLeVamp.bAttack(this))
		{
			m_StateMachine.bProcessEvent(EStateMachineEvent.Die);
		}
	}

	private void vStateInitDie()
	{
		m_ModelTop.gameObject.SetActive(true);

		vSetVariant(m_VariantDieBottom);
		m_VariantDieTop.vActivate();
		// bAllowHypnosis is false in Die, so this removes any hypnosis VFX and reapplies
		// m_VariantCurrent, which vSetVariant has just set to DieBottom.
		vUpdateHypnosisVFX();
		// BEGIN model-dependent.
		AnimationFunctions.bPlay(m_Animation,		m_AnimDieBottom, m_AnimationEventList, WrapMode.Once, m_CrossFadeTime);
		// The top clip has no event list and no cross-fade, so it sends no callbacks.
		AnimationFunctions.bPlay(m_AnimationDieTop,	m_AnimDieTop,	null,				   WrapMode.Once, 0.0f);
		// END model-dependent.
		

		// reward the individual spudzy's points:
		SessionData.vEntitySetScore(m_Points, m_Transform.position + m_FloatingTextOffset);
		SessionData.vIncreaseMultiplier();

		StatManager.vAdjustStat(ref m_StatMostSpudzyKilled, EStat.SpudzyKilled, 1.0f);

		MissionManager.vAdjustProgress(ref m_MissionSliceNSpudzies, "MissionSliceNSpudzies", 1f);
		MissionManager.vAdjustProgress(ref m_MissionSliceNSpudziesSingle, "MissionSliceNSpudziesSingle", 1f);
		ChallengeManager.vAdjustProgress(ref m_ChallengeSliceNSpudzies, "MissionSliceNSpudzies", 1f);
		ChallengeManager.vAdjustProgress(ref m_ChallengeSliceNSpudziesSingle, "MissionSliceNSpudziesSingle", 1f);

		// Bat-form kills also advance the fly-slice mission and challenge.
		if (LeVamp.bInBatVariant())
		{
			MissionManager.vAdjustProgress(ref m_MissionFlySliceNSpudzies, "MissionFlySliceNSpudzies", 1f);
			ChallengeManager.vAdjustProgress(ref m_ChallengeFlySliceNSpudzies, "MissionFlySliceNSpudzies", 1f);
		}

		m_StateMachine.vSetStateUpdateCoroutine("vStateUpdateDie");
	}

	private IEnumerator vStateUpdateDie()
	{
		while(m_StateMachine.eGetCurrentState() == EStateMachineState.Die)
		{
			// Only the bottom clip is watched for Done; the top clip is not checked.
			if(!m_Animation.isPlaying)
			{
				m_StateMachine.bProcessEvent(EStateMachineEvent.Done);
				break;
			}

			// Stars and hypnosis VFX are recycled on each frame of Die, which also catches any
			// started just before dying.
			if(m_VFXInstanceStars)
			{
				Recycler.vRecycle(m_VFXInstanceStars);
				m_VFXInstanceStars = null;
			}

			if(m_VFXInstanceHypnosis)
			{
				Recycler.vRecycle(m_VFXInstanceHypnosis);
				m_VFXInstanceHypnosis = null;
			}

			yield return true;
		}

		yield return true;
	}

	private void vStateInitDead()
	{
	}

	// member functions:

	public void vSetUpSuperClovis(Clovis poClovis, Spudzy poOtherSpudzy)
	{
		m_IsSuperClovisSpudzy	= true;
		m_Clovis				= poClovis;
		m_OtherSpudzy			= poOtherSpudzy;
	}

	public Clovis poGetClovis()
	{
		return(m_Clovis);
	}

	public Spudzy poGetOtherSpudzy()
	{
		return(m_OtherSpudzy);
	}

	public bool bIsSuperClovisSpudzy()
	{
		return(m_IsSuperClovisSpudzy);
	}

	/// <summary>
	/// Once called, OnDisable no longer grants the MixedGreens achievement for this spawn.
	/// </summary>
	public void vPulledClovis()
	{
		m_UprootedClovis = true;
	}
}
