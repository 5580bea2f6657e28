/*
 * Drives one pooled Clovis enemy: it waits below ground until an upward swipe yanks it out, then
 * runs along x relative to Le Vamp through the character motor, and ends by attacking, being
 * stomped, drowning, falling or being hypnotized. ClovisStateMachine calls back vStateInit and
 * vStateExit, whose Init methods set animation, triggers and motor, then register a per-state
 * update coroutine that raises the next event. Awake caches components once, while OnEnable resets
 * per-spawn flags on each spawn and waits in vGetReady for the model and Le Vamp before beginning
 * the state machine. Mission, challenge and stat handles are static, so all instances share them.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(BatsCharacterMotor))]
[RequireComponent(typeof(ClovisStateMachine))]
public class Clovis : CBaseComponent, IStateMachineOwner, ITouchable, ITriggerListener
{
	public float m_CrossFadeTime = 0.1f;		// Used by CrossFade calls

	/// <summary>
	/// Score passed to SessionData when stomped, shown at our position plus m_FloatingTextOffset.
	/// </summary>
	public float m_Points = 0;
	public Vector3 m_FloatingTextOffset;

	// Movement parameters
	public float m_LeftSpeed;
	/// <summary>
	/// Added to Le Vamp's walk speed when chasing right, so the Clovis gains on him; m_LeftSpeed is
	/// used on its own when running left.
	/// </summary>
	public float m_SpeedGain;
	/// <summary>
	/// Y component of the gravity vector given to the motor in both Run and Hypnosis.
	/// </summary>
	public float m_Gravity;
	
	// Properties
	public float m_Damage = 0;
	
	// Misc
	public float m_SwipeAngleMax;			// Yank gesture happens when swipe within range
	
	// State machine
	public AnimationClip m_AnimIdleBelow;		// Animation for under ground
	public AnimationClip m_AnimYank;			// Animation for yank
	public AnimationClip m_AnimRunLeft;			// Animation for run from Le Vamp
	public AnimationClip m_AnimRunRight;		// Animation for chase Le Vamp
	public AnimationClip m_AnimHypnosis;		// Animation for hypnosis
	public AnimationClip m_AnimFall;			// Animation for fall. No longer used.
	public AnimationClip m_AnimDrown;			// Animation for drown, no longer used.
	
	public GameObject m_VFXConstant;			// Attached to hand during yank to Le Vamp
	/// <summary>
	/// Looked up with FindChild as a direct child name; when no child matches, the constant VFX
	/// attaches to the root transform.
	/// </summary>
	public string m_VFXConstantBone;			// Transform for constant VFX
	public GameObject m_VFXDrown;				// For drowning
	public GameObject m_VFXHit;					// Attack Le Vamp
	public GameObject m_VFXHypnosis;			// Hypnosis cast
	public GameObject m_VFXShred;				// Stomped by LV

	// Sounds
	public AudioClip m_SoundPop;				// Play when Yanked
	public AudioClip m_SoundYankVO1;			// Play when Yanked
	public AudioClip m_SoundYankVO2;			// Play when Yanked
	public AudioClip m_SoundYankVO3;			// Play when Yanked
	public AudioClip m_SoundYankVO4;			// Play when Yanked
	public AudioClip m_SoundChaseVO1;			// Play during chase
	public AudioClip m_SoundChaseVO2;			// Play during chase
	public AudioClip m_SoundChaseVO3;			// Play during chase
	/// <summary>
	/// Played at our position when Le Vamp stomps us through the die trigger.
	/// </summary>
	public AudioHelper.AudioClipContainer m_SoundStomped;
	// References
	private Transform m_Transform;				// Cached transform
	private Animation m_Animation;				// Self explanatory
	private AnimationEventList m_AnimationEventList;
	/// <summary>
	/// Optional child; it is active only while in IdleBelow, and when missing the toggles are
	/// skipped.
	/// </summary>
	private GameObject m_ColliderTouchObject;
	private AudioSource m_AudioSource;			// For all Audio
	private ClovisStateMachine m_StateMachine;
	private BatsCharacterMotor m_BatsCharacterMotor;
	private TriggerDirect m_TriggerAttack;		// Attack LeVamp when active
	private TriggerDirect m_TriggerDie;			// Die if Le Vamp hits us w LV trigger
	/// <summary>
	/// Found by name once the model is ready; while it is null, vHypnosisEnable returns early and
	/// hypnosis is ignored.
	/// </summary>
	private Variant m_VariantHypnosis;
	private Transform m_VFXConstantTransform;	// Bone or transform to play constant VFX
	private Model m_Model;						// For readiness
	/// <summary>
	/// Disabled while buried and enabled again on leaving IdleBelow.
	/// </summary>
	private ShadowCard m_ShadowCard;

	// Misc
	private bool m_Initialized = false;

	// VFX
	private Transform m_VFXInstanceConstant;	// When we are Yanked
	private Transform m_VFXInstanceHypnosis;	// While hypnosis is active

	// Misc
	private bool m_HypnosisEnabled;				// Set from powerup active status
	private bool m_HasRun = false;				// Once we get yanking, this is set to disregard more.

	// Analytics and stat tracking
	private bool m_IncrementedClovisesRunning = false;
	/// <summary>
	/// Set on entering Yank; together with m_bLeVampPassedUs it decides the distance mission in
	/// OnDisable.
	/// </summary>
	private bool m_bYanked = false;
	/// <summary>
	/// Set in Update once our x falls below Le Vamp's, and it stays set for the rest of the spawn.
	/// </summary>
	private bool m_bLeVampPassedUs = false;

	// Super Clovis Stuff
	private bool m_IsSuperClovis = false;
	/// <summary>
	/// Filled only by vSetUpSuperClovis and cleared in vReset, so a pairing lasts one spawn.
	/// </summary>
	private Clovis m_OtherClovis = null;
	private Spudzy m_Spudzy = null;
	
	// Mission Tracking
	private static AchievementDefinition m_AchivementBobbingForGarlic = null;
	/// <summary>
	/// Shared by every Clovis and filled lazily: the manager calls take these by ref, and
	/// vStateUpdateRun fetches the all-runners pair while it is null.
	/// </summary>
	private static Mission m_MissionHypnotizeClovis = null;
	private static Mission m_MissionClovisNDistance = null;
	private static Mission m_MissionAllRunners = null;
	private static Challenge m_ChallengeHypnotizeClovis = null;
	private static Challenge m_ChallengeClovisNDistance = null;
	private static Challenge m_ChallengeAllRunners = null;

	private static Stat m_StatClovisAvoided = null;

	private bool m_HurtLeVamp = false;		//  When attacking
	/// <summary>
	/// Set on entering the Disable state and read in OnDisable.
	/// </summary>
	private bool m_DiedNormally = false;    //  True if we got hit by Le Vamp on the way up

	// Population limits
	private const int c_nMaxActiveIdleClovis = 5;
	/// <summary>
	/// A Clovis joins in OnEnable and leaves when it exits IdleBelow or is disabled.
	/// </summary>
	public static System.Collections.Generic.List<Clovis> m_ActiveIdleClovisList = new System.Collections.Generic.List<Clovis>();
	/// <summary>
	/// Captured in vGetReady each spawn; Run measures the absolute x distance from it against
	/// mission goals.
	/// </summary>
	private Vector3 m_OriginalPosition;				// Used to calculate distance traveled
	
	public	Transform poGetTransform()
	{
		return m_Transform;
	}
	
	public bool bGetHasRun()
	{
		return m_HasRun;
	}

	/// <summary>
	/// Runs once per object. It caches components, wires both trigger children to this listener and
	/// registers the audio source.
	/// </summary>
	private void Awake()
	{
		if(!m_Transform || m_Transform == null)
		{
			m_Transform = this._transform;
		}
		
		Transform poColliderTouchTransform = _transform.FindChild("Collider_Touch");
		if (poColliderTouchTransform)
			m_ColliderTouchObject = poColliderTouchTransform.gameObject;

		m_StateMachine = GetComponent<ClovisStateMachine>();
		m_StateMachine.vSetOwner(this, this);
		
		m_BatsCharacterMotor = GetComponent<BatsCharacterMotor>();
		
		m_TriggerAttack = TriggerDirect.poSetListener("Trigger_Attack", this.m_Transform, this);
		m_TriggerDie = TriggerDirect.poSetListener("Trigger_Die", this.m_Transform, this);
		
		m_AudioSource = _audio;
		AudioManager.vRegisterAudioSource(m_AudioSource);

		m_Model = this._gameobject.GetComponent<Model>();
		m_AnimationEventList = this._gameobject.GetComponent<AnimationEventList>();

		m_ShadowCard = this._gameobject.GetComponent<ShadowCard>();

		vInit();
	}

	/// <summary>
	/// Runs on every spawn. On the first enable it comes before Start, so vReset returns early
	/// there and Start repeats it.
	/// </summary>
	private void OnEnable()
	{
		if (!m_ActiveIdleClovisList.Contains(this))
		{
			m_ActiveIdleClovisList.Add(this);
		}
		else
		{
			ELREBEXDebug.vLogError("Clovis::OnEnable: Clovis already in active list");
		}
		vReset();
		// Startup is deferred to a coroutine because the model and Le Vamp may not be ready on
		// this frame.
		StartCoroutine(vGetReady());
	}
	
	/// <summary>
	/// If Run ended by disabling rather than through vStateExitRun, this undoes its HUD increment
	/// so the count does not drift.
	/// </summary>
	private void OnDisable()
	{
		if (m_IncrementedClovisesRunning)
		{
			SessionData.m_ClovisesRunning--;
			m_IncrementedClovisesRunning = false;
		}
		m_ActiveIdleClovisList.Remove(this);
		
		if (m_TriggerAttack)
			m_TriggerAttack.gameObject.SetActive(false);
		if (m_TriggerDie)
			m_TriggerDie.gameObject.SetActive(false);
		
		// Mission progress updates
		if (!m_bYanked && m_bLeVampPassedUs)
		{
			// A Clovis that was never yanked and that Le Vamp passed counts toward the distance
			// mission and challenge. Separately, reaching Disable or being passed without hurting
			// Le Vamp adds one to ClovisAvoided.
			MissionManager.vLockProgress(ref m_MissionClovisNDistance, "MissionClovisNDistance", true);

			ChallengeManager.vLockProgress(ref m_ChallengeClovisNDistance, "MissionClovisNDistance", true);
		}
		
		// Regular Clovis stuff
		if ((m_DiedNormally || m_bLeVampPassedUs) && !m_HurtLeVamp)
			StatManager.vAdjustStat(ref m_StatClovisAvoided, EStat.ClovisAvoided, 1);
	}

	private void Start()
	{
		m_Initialized = true;
		vReset();
	}

	// For init that needs to happen one time only. For things that need to happen every spawn, put it in Reset.
	private void vInit()
	{
	}
	
	// Resets variables & components when object is spawned
	private void vReset()
	{
		// Skipped until Start has run; Start sets the flag and then resets.
		if (!m_Initialized)
			return;
			
		vInit();
		
		// Recycle leftover effect
		Recycler.vRecycle(m_VFXInstanceConstant);
		m_VFXInstanceConstant = null;

		// Reset motors
		m_BatsCharacterMotor.enabled = false;
		// The motor is left disabled; Run and Hypnosis drive it by calling its Update from their
		// coroutines.
		m_BatsCharacterMotor.vReset();
		
		// VFX
		Recycler.vRecycle(m_VFXInstanceHypnosis);
		m_VFXInstanceHypnosis = null;

		// Per-spawn flags are cleared so that a recycled Clovis starts fresh.
		m_HasRun = false;
		m_IncrementedClovisesRunning = false;
		m_bYanked = false;
		m_bLeVampPassedUs = false;

		m_IsSuperClovis = false;
		m_OtherClovis = null;
		m_Spudzy = null;

		m_HurtLeVamp = false;
		m_DiedNormally = false;
	}
	
	private IEnumerator vGetReady()
	{
		// Polls once per frame until the model reports ready.
		while(!m_Model.bReady())
		{
			yield return true;
		}
		
		if(!m_Transform || m_Transform == null)
		{
			m_Transform = this._transform;
		}
		
		// Animation, variant and VFX bone are looked up only the first time and are kept across
		// respawns.
		if (!m_Animation || m_Animation == null)
		{
			m_Animation = _gameobject.GetComponentInChildren<Animation>();
			
			m_VariantHypnosis = VariantList.poGetVariant(gameObject, "Hypnosis");
			
			m_VFXConstantTransform = m_Transform.FindChild(m_VFXConstantBone);
			if (!m_VFXConstantTransform)
			{
				m_VFXConstantTransform = m_Transform;
			}
		}
		
		m_OriginalPosition = m_Transform.position;
		
		// Clears hypnosis at spawn, but only when the variant exists; otherwise vHypnosisEnable
		// returns at once.
		vHypnosisEnable(false);
		
		while (!LeVamp.poGetInstance())
				yield return true;
		
		// The state machine is begun only if the session is ready at this moment; otherwise the
		// coroutine ends without beginning it.
		if (SessionData.bGameReady())
		{
			m_StateMachine.vBegin();
		}
		yield return true;
	}
	
	private void Update()
	{	
		if (!SessionData.bGameReady())
			return;

		// If Le Vamp activates hypnosis & is in proper state, cast self in place
		if (TutorialManager.bTutorialComplete(ETutorialObject.Clovis))
		{
			// Hypnosis is switched only when the powerup status differs from m_HypnosisEnabled, so
			// the event and the mission progress fire once per change.
			bool bPowerUpEnabled = PowerUpManager.bPowerUpActive(EPowerUp.Hypnosis);
			if (!m_HypnosisEnabled && bPowerUpEnabled)
				vHypnosisEnable(true);
			else if (m_HypnosisEnabled && !bPowerUpEnabled)
				vHypnosisEnable(false);
			
			// The hypnosis VFX shows on any Clovis out of the ground while the powerup is active,
			// and is recycled otherwise.
			if (bPowerUpEnabled && m_StateMachine.eGetCurrentState() != EStateMachineState.IdleBelow)
			{
				if (!m_VFXInstanceHypnosis)
					m_VFXInstanceHypnosis = VFXManager.poPlayAttached(m_VFXHypnosis, m_Transform);
			}
			else if (m_VFXInstanceHypnosis)
			{
				Recycler.vRecycle(m_VFXInstanceHypnosis);
				m_VFXInstanceHypnosis = null;
			}
		}
			
		if (!m_bLeVampPassedUs && LeVamp.poGetTransform() != null)
		{
			// Passing is judged by x alone, for example Clovis at x 10 and Le Vamp at x 12.
			if (m_Transform.position.x < LeVamp.poGetTransform().position.x)
				m_bLeVampPassedUs = true;
		}
	}


	// Trigger listeners
	public void vOnTriggerEnter(TriggerDirect poTrigger, Transform poTransform)
	{
		// Attack LeVamp
		if (poTrigger == m_TriggerAttack)
			vAttack(LeVamp.poGetGameObject());
	}

	/// <summary>
	/// Repeats the enter handling on every step Le Vamp stays inside, so the Attack event keeps
	/// being requested while the attack trigger is active.
	/// </summary>
	public void vOnTriggerStay(TriggerDirect poTrigger, Transform poTransform)
	{
		// Attack LeVamp
		vOnTriggerEnter(poTrigger, poTransform);
	}

	/// <summary>
	/// Stomp check: the die trigger is enabled on entering IdleBelow and disabled on leaving it. An
	/// exit counts only when Le Vamp is neither flying nor gliding.
	/// </summary>
	public void vOnTriggerExit(TriggerDirect poTrigger, Transform poTransform)
	{
		
		if (poTrigger == m_TriggerDie)
		{
			if (LeVamp.eGetCurrentState() != EStateMachineState.Fly && LeVamp.eGetCurrentState() != EStateMachineState.Glide)
			{
				VFXManager.poPlayAtPosition(m_VFXShred, m_Transform);
				AudioManager.vPlaySFXAtPoint (m_SoundStomped, m_Transform);
				
				// Give Le Vamp points
				SessionData.vEntitySetScore(m_Points, m_Transform.position + m_FloatingTextOffset);
				SessionData.vIncreaseMultiplier();
	
				// Recycled straight away, without going through the Die or Disable states.
				Recycler.vRecycle(m_Transform);
			}
		}
	}
	

	// Because we're state machine owners
	public EStateMachineState eGetCurrentState()
	{
		return m_StateMachine.eGetCurrentState();
	}

	/// <summary>
	/// Called by the state machine on entering a state; a state without a case here gets no setup.
	/// </summary>
	public void vStateInit(EStateMachineState eState)
	{
		switch (eState)
		{
			case EStateMachineState.IdleBelow:	vStateInitIdleBelow();	break;
			case EStateMachineState.Yank:		vStateInitYank();		break;
			case EStateMachineState.Run:		vStateInitRun();		break;
			case EStateMachineState.Hypnosis:	vStateInitHypnosis();	break;
			case EStateMachineState.Attack:		vStateInitAttack();		break;
			case EStateMachineState.Drown:		vStateInitDrown();		break;
			case EStateMachineState.Die:		vStateInitDie();		break;
			case EStateMachineState.Disable:	vStateInitDisable();	break;
		}
	}
	
	/// <summary>
	/// Only IdleBelow, Yank and Run have exit work.
	/// </summary>
	public void vStateExit(EStateMachineState eState)
	{
		switch (eState)
		{
			case EStateMachineState.IdleBelow:	vStateExitIdleBelow();	break;
			case EStateMachineState.Yank:		vStateExitYank();		break;
			case EStateMachineState.Run:		vStateExitRun();		break;
		}
	}

	/// <summary>
	/// While buried, only the touch collider and die trigger are live, and the attack trigger stays
	/// off.
	/// </summary>
	private void vStateInitIdleBelow()
	{
		if (m_ShadowCard)
			m_ShadowCard.enabled = false;

		if (m_ColliderTouchObject)
			m_ColliderTouchObject.SetActive(true);
		if (m_TriggerDie)
			m_TriggerDie.gameObject.SetActive(true);
		if (m_TriggerAttack)
			m_TriggerAttack.gameObject.SetActive(false);
			
		AnimationFunctions.bPlay(m_Animation, m_AnimIdleBelow, m_AnimationEventList, WrapMode.Once, 0f);
		
		// The state machine looks the coroutine up by name, so the string must match a method in
		// this class.
		m_StateMachine.vSetStateUpdateCoroutine("vStateUpdateIdleBelow");
	}

	private IEnumerator vStateUpdateIdleBelow()
	{
		while (m_StateMachine.eGetCurrentState() == EStateMachineState.IdleBelow)
		{
			// Called every frame while buried.
			TutorialManager.vInitTutorial(m_Transform, ETutorialObject.Clovis);

			yield return true;
		}
	}

	private void vStateExitIdleBelow()
	{
		if (m_ShadowCard)
			m_ShadowCard.enabled = true;

		// List.Remove does nothing when the item is absent, so the removal in OnDisable can repeat
		// this one.
		m_ActiveIdleClovisList.Remove(this);

		if (m_ColliderTouchObject)
			m_ColliderTouchObject.SetActive(false);
		if (m_TriggerDie)
			m_TriggerDie.gameObject.SetActive(false);
	}

	// ITouchable interface
	public void vOnFingerPress(RaycastHit oRaycastHit)
	{
	}

	public void vOnFingerEnter(RaycastHit oRaycastHit)
	{
	}
	
	public void vOnFingerHold(RaycastHit oRaycastHit)
	{
	}
	
	public void vOnFingerRelease()
	{
	}
	
	/// <summary>
	/// Yank gesture, checked when a finger leaves the touch collider. It needs upward screen
	/// velocity, a state that accepts Yank, an angle within m_SwipeAngleMax and a finished Clovis
	/// tutorial.
	/// </summary>
	public void vOnFingerExit(Vector2 vecNormalizedScreenPosition, Vector2 vecNormalizedScreenVelocity)
	{
		// Moving away from Le Vamp
		if (vecNormalizedScreenVelocity.y <= 0)
			return;
			
		// Ignores the gesture unless the current state can take a Yank event.
		if (!m_StateMachine.bStateHasEvent(EStateMachineEvent.Yank))
			return;

		// Eg, flat curve = 0, steep curve = 90
		float fAngle = Mathf.Abs(Mathf.Rad2Deg * Mathf.Atan(vecNormalizedScreenVelocity.x / vecNormalizedScreenVelocity.y));
		// The angle is measured from straight up. Velocity (0.5, 1) gives about 26.6 degrees,
		// which passes a 30 limit, while (1, 1) gives 45 and is rejected. y is already known to be
		// positive here.
		if (fAngle > m_SwipeAngleMax)
			return;
			
		if (!TutorialManager.bTutorialComplete(ETutorialObject.Clovis))
			return;
		
		// We want the player to swipe up, not right or left
		m_StateMachine.bProcessEvent(EStateMachineEvent.Yank);
	}


	private void vStateInitYank()
	{
		// Set only for a super Clovis, which tells its Spudzy that it was pulled.
		if (m_Spudzy != null)
		{
			m_Spudzy.vPulledClovis();
		}

		m_bYanked = true;
		AnimationFunctions.bPlay(m_Animation, m_AnimYank, m_AnimationEventList, WrapMode.Once, m_CrossFadeTime);
		
		// VO
		vPlayRandomYankVO();
			
		m_AudioSource.PlayOneShot(m_SoundPop);
		// The attached VFX stays until the next vReset recycles it.
		m_VFXInstanceConstant = VFXManager.poPlayAttached(m_VFXConstant, m_VFXConstantTransform);

		// Move towards LeVamp
		if (m_TriggerAttack)
			m_TriggerAttack.gameObject.SetActive(true);
		
		m_StateMachine.vSetStateUpdateCoroutine("vStateUpdateYank");
	}
	
	/// <summary>
	/// Waits for the non-looping yank clip to stop, then raises Done once.
	/// </summary>
	private IEnumerator vStateUpdateYank()
	{
		while (m_StateMachine.eGetCurrentState() == EStateMachineState.Yank)
		{
			if(!m_Animation.isPlaying)
			{
				m_StateMachine.bProcessEvent(EStateMachineEvent.Done);
				break;
			}
			yield return true;
		}
		yield return true;
	}

	private void vStateExitYank()
	{
		if (m_TriggerAttack)
			m_TriggerAttack.gameObject.SetActive(false);
	}

	/// <summary>
	/// Adds to the HUD count and sets a flag, so exactly one decrement follows, from either
	/// vStateExitRun or OnDisable.
	/// </summary>
	private void vStateInitRun()
	{		
		// For the HUD
		SessionData.m_ClovisesRunning++;
		m_IncrementedClovisesRunning = true;

		m_HasRun = true;
		
		// Set velocity toward LeVamp
		if (LeVamp.poGetInstance() != null)
		{
			Vector3 vHorizontalVelocity;
			// A tie goes left. With Le Vamp at or left of our x we run left at m_LeftSpeed;
			// otherwise we chase right at walk speed plus gain, for example 4 + 1.5 = 5.5.
			if (LeVamp.poGetTransform().position.x <= m_Transform.position.x)
			{
				vHorizontalVelocity = Vector3.left;
				vHorizontalVelocity.x *= m_LeftSpeed;    
			}
			else
			{
				vHorizontalVelocity = Vector3.right;
				vHorizontalVelocity.x *= LeVamp.poGetInstance().fGetWalkSpeed() + m_SpeedGain;
			}
			
			m_BatsCharacterMotor.vSetHorizontalVelocity(vHorizontalVelocity);

			// Don't touch them jumps!
			Vector3 vGravity = new Vector3(0, m_Gravity, 0);
			m_BatsCharacterMotor.vSetGravity(vGravity);
			
			// Don't be falling off no ledges: snap to ground, ledge and obstacle prevention
			m_BatsCharacterMotor.vSetMovementRequestFlags(7);	
			
			// Turn to face direction of movement, which is always towards LeVamp
			m_Transform.rotation = Quaternion.LookRotation(Vector3.left);
			
			// Directional animation
			if (vHorizontalVelocity.x > 0)
			{
				// Right-running has its own clip because the model always faces left.
				AnimationFunctions.bPlay(m_Animation, m_AnimRunRight, m_AnimationEventList, WrapMode.Loop, m_CrossFadeTime);
			}
			else
			{
				AnimationFunctions.bPlay(m_Animation, m_AnimRunLeft, m_AnimationEventList, WrapMode.Loop, m_CrossFadeTime);
			}
			
			// Play VO
			vPlayRandomChaseVO();			
		}

		// Enabled even when Le Vamp was missing and no motion was set.
		if (m_TriggerAttack)
			m_TriggerAttack.gameObject.SetActive(true);
			
		m_StateMachine.vSetStateUpdateCoroutine("vStateUpdateRun");
	}
	
	/// <summary>
	/// Drives the disabled motor by hand each frame and checks the distance goals. It then leaves
	/// Run on a fall, then water, then hypnosis, in that order.
	/// </summary>
	private IEnumerator vStateUpdateRun()
	{
		while (m_StateMachine.eGetCurrentState() == EStateMachineState.Run)
		{
			m_BatsCharacterMotor.Update();
			
			// Mission stuff
			if (m_MissionAllRunners == null)
				m_MissionAllRunners = MissionManager.poGetMission( "MissionAllRunners" );

			// Retried every frame until found; after that the static result is shared.
			if (m_ChallengeAllRunners == null)
				m_ChallengeAllRunners = ChallengeManager.poGetChallenge("MissionAllRunners");
			
			// Location Mission and Challenge measures distance travelled
			if (m_MissionAllRunners != null)
			{
				// Only horizontal distance counts, in either direction, measured from the spawn
				// position.
				float fDistanceTravelled = Mathf.Abs(m_Transform.position.x - m_OriginalPosition.x);
	
				if (fDistanceTravelled >= m_MissionAllRunners.m_Goal)
				{
					// Called again on every frame the goal stays met.
					m_MissionAllRunners.vSetComplete();
				}		
			}
			
			if (m_ChallengeAllRunners != null)
			{
				float fDistanceTravelled = Mathf.Abs(m_Transform.position.x - m_OriginalPosition.x);
	
				if (fDistanceTravelled >= m_ChallengeAllRunners.m_Goal)
				{
					m_ChallengeAllRunners.vSetComplete();
				}		
			}

			
			// Flag value 2 means a fall and 1 means ground contact; the fall is checked first, so
			// it wins over water on the same frame.
			int nMovementResult = m_BatsCharacterMotor.mGetMovementResult();
			// Clovis will die when it falls
			if ((nMovementResult & 2) > 0)
			{
				m_StateMachine.bProcessEvent(EStateMachineEvent.Done);
				break;
			}
			
			// On ground: check for water
			if ((nMovementResult & 1) > 0)
			{
				PhysicMaterial poLastTouchedMaterial = m_BatsCharacterMotor.poGetLastTouchedGroundMaterial();
				// Water is recognized only by the name of the runtime material instance.
				if (poLastTouchedMaterial && poLastTouchedMaterial.name == "Water (Instance)")
				{
					m_StateMachine.bProcessEvent(EStateMachineEvent.Drown);
					break;
				}
			}

			if (m_HypnosisEnabled)
			{
				// Hypnotized!
				m_StateMachine.bProcessEvent(EStateMachineEvent.Hypnosis);
				break;
			}
			yield return true;
		}
		yield return true;
	}

	/// <summary>
	/// Clears the flag after decrementing, so OnDisable will not decrement a second time.
	/// </summary>
	private void vStateExitRun()
	{		
		if (m_IncrementedClovisesRunning)
		{
			SessionData.m_ClovisesRunning--;
			m_IncrementedClovisesRunning = false;
		}
		
		if (m_TriggerAttack)
			m_TriggerAttack.gameObject.SetActive(false);
	}

	/// <summary>
	/// Returns before touching m_HypnosisEnabled while the variant is missing, so Update keeps
	/// retrying each frame.
	/// </summary>
	private void vHypnosisEnable(bool bEnable)
	{
		if (m_VariantHypnosis == null)
			return;
			
		m_HypnosisEnabled = bEnable;

		if (bEnable)
		{
			m_VariantHypnosis.vActivate();
			// Raised whatever the current state, and the progress below counts once per switch-on
			// for this Clovis.
			m_StateMachine.bProcessEvent(EStateMachineEvent.Hypnosis);
			
			// Mission stuff
			MissionManager.vAdjustProgress( ref m_MissionHypnotizeClovis, "MissionHypnotizeClovis", 1 );
			ChallengeManager.vAdjustProgress( ref m_ChallengeHypnotizeClovis, "MissionHypnotizeClovis", 1 );
		}
		else
			m_VariantHypnosis.vDeactivate();
	}
	
	/// <summary>
	/// Stops horizontal motion but keeps gravity, so the Clovis can still settle.
	/// </summary>
	private void vStateInitHypnosis()
	{
		AnimationFunctions.bPlay(m_Animation, m_AnimHypnosis, m_AnimationEventList, WrapMode.Loop, m_CrossFadeTime);
		
		// Stop motors
		m_BatsCharacterMotor.vSetHorizontalVelocity(Vector3.zero);
		
		// Don't touch them jumps!
		Vector3 vGravity = new Vector3(0, m_Gravity, 0);
		m_BatsCharacterMotor.vSetGravity(vGravity);

		
		m_StateMachine.vSetStateUpdateCoroutine("vStateUpdateHypnosis");
	}
	
	/// <summary>
	/// Holds until the powerup ends, then raises Done.
	/// </summary>
	private IEnumerator vStateUpdateHypnosis()
	{
		while (m_StateMachine.eGetCurrentState() == EStateMachineState.Hypnosis)
		{
			if (m_HypnosisEnabled == false)
			{
				m_StateMachine.bProcessEvent(EStateMachineEvent.Done);
				break;
			}

			m_BatsCharacterMotor.Update();
			yield return true;
		}
		yield return true;
	}



	// Collision
	private void vAttack(GameObject poGameObject)
	{
		// The passed object is ignored, and any contact requests the Attack event.
		m_StateMachine.bProcessEvent(EStateMachineEvent.Attack);
	}

	/// <summary>
	/// Damages Le Vamp once with m_Damage. m_HurtLeVamp records whether the hit landed, which keeps
	/// this Clovis out of ClovisAvoided, and then Done is raised at once.
	/// </summary>
	private void vStateInitAttack()
	{
		SDamageInfo oDamageInfo = new SDamageInfo();
		oDamageInfo.m_fDamage = m_Damage;
		oDamageInfo.m_poAttackerObject = _gameobject;
		oDamageInfo.m_poAttackerComponent = this;

		if (LeVamp.poGetHealth() != null)
			m_HurtLeVamp = LeVamp.poGetHealth().bGetHurt(oDamageInfo);
				
		VFXManager.poPlayAtPosition(m_VFXHit, m_Transform);
		
		m_StateMachine.bProcessEvent(EStateMachineEvent.Done);
	}


	/// <summary>
	/// A passing state: it plays splash VFX, raises Done immediately and awards BobbingForGarlic.
	/// </summary>
	private void vStateInitDrown()
	{
		VFXManager.poPlayAtPosition(m_VFXDrown, m_Transform);
		m_StateMachine.bProcessEvent(EStateMachineEvent.Done);
		
		SocialManager.vEarnAchievement (ref m_AchivementBobbingForGarlic, EAchievement.BobbingForGarlic);
	}
	
	/// <summary>
	/// A passing state that raises Done and bumps the score multiplier.
	/// </summary>
	private void vStateInitDie()
	{
		m_StateMachine.bProcessEvent(EStateMachineEvent.Done);
		SessionData.vIncreaseMultiplier();
	}

	/// <summary>
	/// Marks a normal end for the ClovisAvoided check in OnDisable before recycling.
	/// </summary>
	private void vStateInitDisable()
	{
		m_DiedNormally = true;
		Recycler.vRecycle(m_Transform);
	}
	
	
	private void vPlayRandomYankVO()
	{
		AudioClip soundYank;
		// Integer Random.Range excludes the upper bound, so one of four clips is picked evenly.
		switch (Random.Range(0,4))
		{
			case(0):
				soundYank = m_SoundYankVO1;
				break;
			case(1):
				soundYank = m_SoundYankVO2;
				break;
			case(2):
				soundYank = m_SoundYankVO3;
				break;
			case(3):
			default:
				soundYank = m_SoundYankVO4;
				break;
		}
		
		m_AudioSource.PlayOneShot(soundYank);
	}
	
	private void vPlayRandomChaseVO()
	{
		AudioClip soundChase;
		// Picks one of three chase clips evenly.
		switch (Random.Range(0,3))
		{
			case(0):
				soundChase = m_SoundChaseVO1;
				break;
			case(1):
				soundChase = m_SoundChaseVO2;
				break;
			case(2):
			default:
				soundChase = m_SoundChaseVO3;
				break;
		}
		
		m_AudioSource.PlayOneShot(soundChase);	
	}
	
	
	/// <summary>
	/// vReset clears these values, so call this after the spawn's OnEnable.
	/// </summary>
	public void vSetUpSuperClovis(Clovis poOtherClovis, Spudzy poSpudzy)
	{
		m_IsSuperClovis = true;
		m_OtherClovis = poOtherClovis;
		m_Spudzy = poSpudzy;
	}
	
	public Spudzy poGetSpudzy()
	{
		return m_Spudzy;
	}
	
	public Clovis poGetOtherClovis()
	{
		return m_OtherClovis;
	}
	
	public bool bIsSuperClovis()
	{
		return m_IsSuperClovis;
	}

}
