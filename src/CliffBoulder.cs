/*
 * Drives a three-part breakable boulder through a state machine. Each enable resets its flags and
 * runs vGetReady, which waits for the model, LeVamp and the session before starting the machine.
 * The machine calls vStateInit and vStateExit, which set up each state and name the coroutine that
 * updates it. While idle, LeVamp's x position is polled against offsets measured once from the
 * trigger boxes, and finger presses step through HitOne, HitTwo and Success, breaking one part
 * each. If LeVamp reaches the trip line first he is damaged, unless he is in bat form, in which
 * case all parts are smashed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The state machine component is required because Awake fetches it and calls vSetOwner on it with
/// no null check.
/// </summary>
[RequireComponent(typeof(CliffBouldersStateMachine))]
public class CliffBoulder : CBaseComponent, IStateMachineOwner, ITouchable, ITriggerListener {

	public float m_CrossFadeTime = 0.1f;
	public float m_Damage;
	public float m_Points;
	public Vector3 m_FloatingTextOffset;
	
	public AnimationClip m_AnimActivate;
	public AnimationClip m_AnimHitRxn;
	
	public GameObject m_VFXBreakA;
	public GameObject m_VFXBreakB;
	public GameObject m_VFXBreakC;
	public string m_PartA;
	public string m_PartB;
	public string m_PartC;
	
	public AudioHelper.AudioSourceContainer m_SoundBoulderSFX;
	public AudioHelper.AudioClipContainer  m_SoundBreak;
	public AudioHelper.AudioClipContainer  m_SoundBreakFinal;
	public AudioHelper.AudioClipContainer  m_SoundImpact;
	
	public AudioClip m_SoundStack1;
	public AudioClip m_SoundStack2;
	public AudioClip m_SoundStack3;
	
	/// <summary>
	/// Read from the SFX source when the first part breaks; later breaks scale from it and Success
	/// restores it. For example, 1.0 becomes 0.85 on HitOne, 0.95 on HitTwo, and 1.0 again on
	/// Success.
	/// </summary>
	private float m_SoundInitialVolume;
	
	private Transform m_Transform;
	private Transform m_TransformA;
	private Transform m_TransformB;
	private Transform m_TransformC;
	
	private Rigidbody m_Rigidbody;
	private GameObject m_ColliderTouchObjectA;
	private GameObject m_ColliderTouchObjectB;
	private GameObject m_ColliderTouchObjectC;	

	private CliffBouldersStateMachine m_StateMachine;
	private TriggerDirect m_TriggerTripLeVamp;
	private TriggerDirect m_TriggerSplatPig;
	private TriggerDirect m_TriggerAssemble;
	
	/// <summary>
	/// Static, so shared by every boulder: only the first instance to reach vGetReady measures its
	/// trigger boxes, and all later ones reuse those x offsets.
	/// </summary>
	private static bool m_InitializedTriggerDistances = false;
	private static float m_TriggerTripLeVampDistanceX = 0.0f;
	private static float m_TriggerAssembleDistanceX = 0.0f;
	
	private Animation m_Animation;
	private AnimationEventList m_AnimationEventList;
	private Variant m_VariantThreeLeft;
	private Variant m_VariantTwoLeft;
	private Variant m_VariantOneLeft;
	private Variant m_VariantNoneLeft;
	
	/// <summary>
	/// These flags make the assemble and trip checks fire once per enable. vAssemble sets the
	/// first, vOnTriggerEnter sets the second, and OnEnable clears both.
	/// </summary>
	private bool m_bAssembled;
	private bool m_Tripped;

	/// <summary>
	/// Static, so shared by all boulders. Each is passed by ref to the mission, challenge or stat
	/// manager.
	/// </summary>
	private static Mission 	m_MissionSmashNPumpkins = null;
	private static Mission 	m_MissionFlingNGarlicIntoPumpkin = null;

	private static Challenge m_ChallengeSmashNPumpkins = null;
	private static Challenge m_ChallengeFlingNGarlicIntoPumpkin = null;

	private static Stat 	m_StatMostLeGourdeATroisSmashed = null;
	
	private Model m_Model;

	void Awake()
	{	
		m_Transform = _transform;
		m_Rigidbody = _rigidbody;
		
		Transform t = null;
		
		// Each touch object is null when its child is absent, and the state methods check for that
		// before toggling it.
		t = m_Transform.FindChild("TouchA");
		m_ColliderTouchObjectA = (t ? t.gameObject : null);
		
		t = m_Transform.FindChild("TouchB");
		m_ColliderTouchObjectB = (t ? t.gameObject : null);
		
		t = m_Transform.FindChild("TouchC");
		m_ColliderTouchObjectC = (t ? t.gameObject : null);
		
		m_StateMachine = GetComponent<CliffBouldersStateMachine>();
		m_StateMachine.vSetOwner(this, this);
		
		// The three trigger children are registered with this component as listener, and
		// vOnTriggerEnter tells them apart by reference.
		m_TriggerTripLeVamp = TriggerDirect.poSetListener("Trigger_TripLeVamp", m_Transform, this, false);
		m_TriggerSplatPig = TriggerDirect.poSetListener("Trigger_SplatPig", m_Transform, this, false);
		m_TriggerAssemble = TriggerDirect.poSetListener("Trigger_Assemble", m_Transform, this, false);
		
		m_Model = m_Transform.GetComponent<Model>();
		m_AnimationEventList = _gameobject.GetComponent<AnimationEventList>();
		
		AudioManager.vRegisterAudioSource(m_SoundBoulderSFX.m_AudioSource);
	}
	
	void OnEnable()
	{
		// Cleared on every enable so a re-enabled boulder can assemble and trip again; vGetReady
		// then starts the state machine again.
		m_bAssembled = false;
		m_Tripped = false;
		
		StartCoroutine(vGetReady());
	}
	
	void OnDisable()
	{
		// The trigger objects are switched off with the boulder, and vStateInitIdle switches only
		// the splat trigger back on.
		if ( m_TriggerTripLeVamp )
		{
			m_TriggerTripLeVamp.gameObject.SetActive(false);
		}

		if ( m_TriggerSplatPig )
		{
			m_TriggerSplatPig.gameObject.SetActive(false);
		}

		if ( m_TriggerAssemble )
		{
			m_TriggerAssemble.gameObject.SetActive(false);
		}
	}

	private IEnumerator vGetReady()
	{	
		// Waits one frame at a time until the model reports ready; the lookups below run only
		// after that.
		for (; m_Model.bReady() == false; )
		{	
			yield return true;
		}
		
		// m_Animation acts as a done-once flag, so a later enable skips these lookups.
		if ( !m_Animation )
		{
			m_Animation = _gameobject.GetComponentInChildren<Animation>();
			
			m_VariantThreeLeft = VariantList.poGetVariant(gameObject, "ThreeLeft");
			m_VariantTwoLeft = VariantList.poGetVariant(gameObject, "TwoLeft");
			m_VariantOneLeft = VariantList.poGetVariant(gameObject, "OneLeft");
			m_VariantNoneLeft = VariantList.poGetVariant(gameObject, "NoneLeft");

			m_TransformA = AnimationFunctions.poGetBoneTransformForPart(m_Transform, m_PartA);
			m_TransformB = AnimationFunctions.poGetBoneTransformForPart(m_Transform, m_PartB);
			m_TransformC = AnimationFunctions.poGetBoneTransformForPart(m_Transform, m_PartC);
		}

		if ( !m_InitializedTriggerDistances )
		{
			m_InitializedTriggerDistances = true;
			
			BoxCollider poBoxCollider = null;
			
			if ( m_TriggerTripLeVamp )
			{
				poBoxCollider = m_TriggerTripLeVamp.transform.GetComponent<BoxCollider>();
			
				if ( poBoxCollider )
				{
					// The offset is the negated far x edge of the box (center.x plus half size.x)
					// minus the capsule radius. With center.x 1, size.x 4 and radius 0.5 it is -(1
					// + 2) - 0.5 = -3.5, so the check fires once LeVamp's x is at least the
					// boulder's x minus 3.5. Without a BoxCollider the offset stays 0.
					m_TriggerTripLeVampDistanceX = -(poBoxCollider.center.x + (0.5f * poBoxCollider.size.x)) - LeVamp.fGetCapsuleColliderRadius();
				}
			}
			
			if ( m_TriggerAssemble )
			{
				poBoxCollider = m_TriggerAssemble.transform.GetComponent<BoxCollider>();
			
				if ( poBoxCollider )
				{
					m_TriggerAssembleDistanceX = -(poBoxCollider.center.x + (0.5f * poBoxCollider.size.x)) - LeVamp.fGetCapsuleColliderRadius();
				}
			}
		}

        yield return true;
		
		// The polling methods call LeVamp.poGetTransform every frame, so vBegin runs only after an
		// instance exists and the session reports ready.
		for (; LeVamp.poGetInstance() == null; )
		{	
			yield return true;
		}

        for (; !SessionData.bGameReady(); )
        {
            yield return true;
        }

		m_StateMachine.vBegin();
		
		yield return true;
	}

	void vUpdateTriggerAssemble()
	{
		// Compares positions each frame and feeds a hit into vOnTriggerEnter, the same handler the
		// trigger callbacks use.
		if ( !m_bAssembled && LeVamp.poGetTransform().position.x >= m_Transform.position.x+m_TriggerAssembleDistanceX )
		{
			vOnTriggerEnter(m_TriggerAssemble, LeVamp.poGetTransform());
		}
	}

	void vUpdateTriggerTripLeVamp()
	{
		if ( !m_Tripped && LeVamp.poGetTransform().position.x >= m_Transform.position.x+m_TriggerTripLeVampDistanceX )
		{
			vOnTriggerEnter(m_TriggerTripLeVamp, LeVamp.poGetTransform());
		}
	}

	/// Trigger methods
	public void vOnTriggerEnter(TriggerDirect poTrigger, Transform poTransform)
	{
		// In bat form a trip walks the machine through HitOne, HitTwo and Success in order, then
		// makes LeVamp attack the boulder; in any other form the TripLeVamp event is raised.
		if ( poTrigger == m_TriggerTripLeVamp )
		{
			m_Tripped = true;

			if ( LeVamp.bInBatVariant() )
			{
				m_StateMachine.bProcessEvent(EStateMachineEvent.HitOne);
				m_StateMachine.bProcessEvent(EStateMachineEvent.HitTwo);
				
				m_StateMachine.bProcessEvent(EStateMachineEvent.Success);

				LeVamp.poGetInstance().bAttack(this);
			}
			else
			{
				m_StateMachine.bProcessEvent(EStateMachineEvent.TripLeVamp);
			}
		}
		else if ( poTrigger == m_TriggerSplatPig )
		{
			vSplatPig(poTransform.gameObject);
		}
		else if ( poTrigger == m_TriggerAssemble )
		{
			vAssemble(LeVamp.poGetGameObject());
		}
	}
	
	/// <summary>
	/// Stay repeats the enter handling on every call. vAssemble ignores repeats, but the trip and
	/// splat branches run again each time.
	/// </summary>
	public void vOnTriggerStay(TriggerDirect poTrigger, Transform poTransform)
	{
		vOnTriggerEnter(poTrigger, poTransform);
	}

	public void vOnTriggerExit(TriggerDirect poTrigger, Transform poTransform)
	{
	}

	/// Transition methods
	public void vStateInit(EStateMachineState eState)
	{
		// Maps each state to its set-up method; any other state value does nothing.
		switch( eState )
		{
		case EStateMachineState.Idle: vStateInitIdle(); break;
		case EStateMachineState.HitOne: vStateInitHitOne(); break;
		case EStateMachineState.HitTwo: vStateInitHitTwo(); break;
		case EStateMachineState.Success: vStateInitSuccess(); break;
		case EStateMachineState.TripLeVamp: vStateInitTripLeVamp(); break;
		case EStateMachineState.Done: vStateInitDone(); break;
		}
	}
	
	public void vStateExit(EStateMachineState eState)
	{
		// Only leaving Idle needs work, which is switching off the assemble trigger.
		switch( eState )
		{
		case EStateMachineState.Idle: vStateExitIdle(); break;
		}
	}

	private void vStateInitIdle()
	{
		if ( m_VariantThreeLeft != null )
		{
			m_VariantThreeLeft.vActivate();
		}
		
		// The activate clip is started and then frozen at speed 0, holding its start pose until
		// vAssemble sets the speed back to 1.
		AnimationFunctions.bPlay(m_Animation, m_AnimActivate, m_AnimationEventList, WrapMode.Once, 0.0f);
		m_Animation[m_AnimActivate.name].speed = 0;
		
		m_Rigidbody.detectCollisions = true;
		
		if ( m_ColliderTouchObjectA )
		{
			m_ColliderTouchObjectA.SetActive(true);
		}
		
		if ( m_ColliderTouchObjectB )
		{
			m_ColliderTouchObjectB.SetActive(true);
		}
		
		if ( m_ColliderTouchObjectC )
		{
			m_ColliderTouchObjectC.SetActive(true);
		}
		
		if ( m_TriggerSplatPig )
		{
			m_TriggerSplatPig.gameObject.SetActive(true);
		}
		
		// Hands the machine the name of the coroutine to run while the boulder is in Idle.
		m_StateMachine.vSetStateUpdateCoroutine("vStateUpdateIdle");
	}

	private IEnumerator vStateUpdateIdle()
	{
		for ( ; m_StateMachine.eGetCurrentState() == EStateMachineState.Idle; )
		{
			// Runs every frame while idle, so the tutorial is requested again on each frame.
			TutorialManager.vInitTutorial(m_Transform, ETutorialObject.PumpkinHazard);
			
			vUpdateTriggerAssemble();
			
			vUpdateTriggerTripLeVamp();
			
			yield return true;
		}
	}

	private void vStateExitIdle()
	{
		if ( m_TriggerAssemble )
		{
			m_TriggerAssemble.gameObject.SetActive(false);
		}
	}

	private void vAssemble(GameObject poGameObject)
	{
		// Acts only once per enable; the flag blocks repeats from trigger stay and from polling.
		if ( m_bAssembled )
		{
			return;
		}

		m_bAssembled = true;
		
		m_Animation[m_AnimActivate.name].speed = 1;

		if ( m_TriggerAssemble )
		{
			m_TriggerAssemble.gameObject.SetActive(false);
		}
	}

	public void vOnFingerEnter(RaycastHit oRaycastHit)
	{
	}
	
	public void vOnFingerPress(RaycastHit oRaycastHit)
	{
		// If bExitTutorial returns false, the press is dropped.
		if (TutorialManager.bExitTutorial(base.gameObject, ETutorialObject.PumpkinHazard) == false)
		{
			return;			
		}
			
		// Each press breaks one more part: Idle goes to HitOne, HitOne goes to HitTwo, and any
		// other state, including HitTwo, sends Success.
		switch( m_StateMachine.eGetCurrentState() )
		{
		case EStateMachineState.Idle: m_StateMachine.bProcessEvent(EStateMachineEvent.HitOne); break;
		case EStateMachineState.HitOne: m_StateMachine.bProcessEvent(EStateMachineEvent.HitTwo); break;
		default: m_StateMachine.bProcessEvent(EStateMachineEvent.Success); break;
		}
	}
	
	public void vOnFingerHold(RaycastHit oRaycastHit)
	{
	}
	
	public void vOnFingerRelease()
	{
	}
	
	public void vOnFingerExit(Vector2 vecNormalizedScreenPosition, Vector2 vecNormalizedScreenVelocity)
	{
	}

	private void vStateInitHitOne()
	{
		if ( m_ColliderTouchObjectA )
		{
			m_ColliderTouchObjectA.SetActive(false);
		}
		
        m_VariantTwoLeft.vActivate();
		VFXManager.poPlayAtPosition(m_VFXBreakA, m_TransformA);
	
		if (m_SoundBoulderSFX != null && m_SoundBoulderSFX.m_AudioSource)
		{
			// The base volume is captured only here, on the first break, so HitTwo and Success
			// both scale from the same value.
			m_SoundInitialVolume = m_SoundBoulderSFX.m_AudioSource.volume;
			m_SoundBoulderSFX.m_AudioSource.volume = m_SoundInitialVolume * 0.85f;
			m_SoundBoulderSFX.vPlayRandomOneShot(m_SoundBreak);
		}
		
		m_StateMachine.vSetStateUpdateCoroutine("vStateInitHitOneOrTwo");
	}
	
	private IEnumerator vStateInitHitOneOrTwo()
	{
		// Shared by HitOne and HitTwo. It has no exit test of its own and keeps polling the trip
		// line every frame.
		for ( ; true; )
		{
			vUpdateTriggerTripLeVamp();
			
			yield return true;
		}
	}
	
	private void vStateInitHitTwo()
	{	
		if ( m_ColliderTouchObjectB )
		{
			m_ColliderTouchObjectB.SetActive(false);
		}

		m_VariantOneLeft.vActivate();	
		VFXManager.poPlayAtPosition(m_VFXBreakB, m_TransformB);

		if (m_SoundBoulderSFX != null && m_SoundBoulderSFX.m_AudioSource)
		{
			m_SoundBoulderSFX.m_AudioSource.volume = m_SoundInitialVolume * 0.95f;
			m_SoundBoulderSFX.vPlayRandomOneShot(m_SoundBreak);
		}
		
		m_StateMachine.vSetStateUpdateCoroutine("vStateInitHitOneOrTwo");
	}

	private void vStateInitSuccess()
	{
		// Score appears at the boulder's position plus m_FloatingTextOffset, and the multiplier
		// rises before the last part is removed.
		StatManager.vAdjustStat(ref m_StatMostLeGourdeATroisSmashed, EStat.LeGourdeATroisSmashed, 1);
		
		SessionData.vEntitySetScore(m_Points, m_Transform.position + m_FloatingTextOffset);
		SessionData.vIncreaseMultiplier();
		
		if ( m_ColliderTouchObjectC )
		{
			m_ColliderTouchObjectC.SetActive(false);
		}
		
		// With collisions off and both remaining triggers deactivated, the broken boulder no
		// longer detects collisions or reacts to the trip and splat triggers.
		m_Rigidbody.detectCollisions = false;
		
		m_VariantNoneLeft.vActivate();
		VFXManager.poPlayAtPosition(m_VFXBreakC, m_TransformC);
		
		if ( m_TriggerTripLeVamp )
		{
			m_TriggerTripLeVamp.gameObject.SetActive(false);
		}

		if ( m_TriggerSplatPig )
		{
			m_TriggerSplatPig.gameObject.SetActive(false);
		}

		if (m_SoundBoulderSFX.m_AudioSource == null)
		{
			ELREBEXDebug.vLogWarning("m_SoundBoulderSFX.m_AudioSource == null");
		}
		else
		{
			// Restoring the captured volume undoes the 0.85 and 0.95 scaling from the earlier
			// breaks.
			m_SoundBoulderSFX.m_AudioSource.volume = m_SoundInitialVolume;
			m_SoundBoulderSFX.vPlayRandomOneShot(m_SoundBreakFinal);
		}

		// Register mission progress.
		MissionManager.vAdjustProgress(ref m_MissionSmashNPumpkins, "MissionSmashNPumpkins", 1);

		// Register challenge progress.
		ChallengeManager.vAdjustProgress(ref m_ChallengeSmashNPumpkins, "MissionSmashNPumpkins", 1);
	}
	
	private void vStateInitTripLeVamp()
	{
		// All touch objects are switched off before the state check, so even an early return
		// leaves the boulder untouchable.
		if ( m_ColliderTouchObjectA )
		{
			m_ColliderTouchObjectA.SetActive(false);
		}
		
		if ( m_ColliderTouchObjectB )
		{
			m_ColliderTouchObjectB.SetActive(false);
		}
		
		if ( m_ColliderTouchObjectC )
		{
			m_ColliderTouchObjectC.SetActive(false);
		}
		
		// Returns early unless the machine's current state is TripLeVamp, so the damage, hit
		// reaction and impact sound happen only then.
		if ( m_StateMachine.eGetCurrentState() != EStateMachineState.TripLeVamp )
		{
			return;
		}
		
		if ( m_TriggerTripLeVamp )
		{
			m_TriggerTripLeVamp.gameObject.SetActive(false);
		}
		
		// Damage of type Trip, credited to this component and its object, is applied to LeVamp's
		// health.
		SDamageInfo	oDamageInfo = new SDamageInfo();
		
		oDamageInfo.m_fDamage = m_Damage;
		oDamageInfo.m_poAttackerObject = _gameobject;
		oDamageInfo.m_poAttackerComponent = this;
		oDamageInfo.m_eType = EDamage.Trip;
		
		LeVamp.poGetHealth().bGetHurt(oDamageInfo);

		// Unlike the activate clip in Idle, the hit reaction cross-fades in over m_CrossFadeTime.
		AnimationFunctions.bPlay(m_Animation, m_AnimHitRxn, m_AnimationEventList, WrapMode.Once, m_CrossFadeTime);
		
		m_SoundBoulderSFX.vPlaySoundFromContainer(m_SoundImpact);
	}
	
	private void vStateInitDone()
	{
	}

	private void vSplatPig(GameObject poGameObject)
	{
		if ( !poGameObject )
		{
			return;
		}

		Pig poPig = poGameObject.GetComponent<Pig>();

		if ( poPig == null ) return;

		// Only a non-blood pig in its Flick state counts toward the fling mission and challenge,
		// but any Pig is sent Die either way.
		if ( poPig.bIsBloodPig() == false && poPig.eGetCurrentState() == EStateMachineState.Flick )
		{
			// Register mission progress.
			MissionManager.vAdjustProgress(ref m_MissionFlingNGarlicIntoPumpkin, "MissionFlingNGarlicIntoPumpkin", 1);

			// Register challenge progress.
			ChallengeManager.vAdjustProgress(ref m_ChallengeFlingNGarlicIntoPumpkin, "MissionFlingNGarlicIntoPumpkin", 1);
		}
		
		poPig.bProcessEvent(EStateMachineEvent.Die);
	}
	
	/// <summary>
	/// Plays stack sound 1, 2 or 3 only while gourd C, B or A, in that order, still has its touch
	/// object active, and any other number plays nothing. A goes first on HitOne, so sound 3 is the
	/// first to fall silent.
	/// </summary>
	private void vPlayPumpkinStackSound(int soundNumber)
	{
		// Determine which gourd is sounding
		if (soundNumber == 1 && m_ColliderTouchObjectC.activeSelf)
		{
				m_SoundBoulderSFX.m_AudioSource.PlayOneShot(m_SoundStack1);
		}
		else if (soundNumber == 2 && m_ColliderTouchObjectB.activeSelf)
		{
			m_SoundBoulderSFX.m_AudioSource.PlayOneShot(m_SoundStack2);
		}
		else if (soundNumber == 3 && m_ColliderTouchObjectA.activeSelf)
		{
			m_SoundBoulderSFX.m_AudioSource.PlayOneShot(m_SoundStack3);
		}
	}
}
