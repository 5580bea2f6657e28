/*
 * Drives a single enemy that idles, can drop in from above, attacks the player character through a
 * trigger volume, can be pinned by a downward swipe, and is killed when the player character
 * reaches it through a second trigger. Awake caches components and hooks up the triggers,
 * animation events and audio sources. Each enable resets the per-life flags and runs vGetReady,
 * which waits for the model and the LeVamp instance before it starts the state machine. The state
 * machine calls vStateInit and vStateExit, and each init names its own per-state coroutine by a
 * string, so those method names and strings must match. Death awards score, multiplier, stats,
 * mission and challenge progress, and possibly an achievement.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The state machine component is fetched in Awake and used without a null check, so it must sit on
/// the same GameObject.
/// </summary>
[RequireComponent(typeof(LeWurstStateMachine))]
public class LeWurst : CBaseComponent, ICallbackListener, IStateMachineOwner, ITouchable, ITriggerListener
{
	/// <summary>
	/// Largest allowed angle, in degrees, between a downward swipe and the screen vertical for the
	/// swipe to pin this enemy; see vOnFingerExit.
	/// </summary>
	public float m_SwipeAngleMax;
	public float m_Damage;
	public float m_Points;
	public Vector3 m_FloatingTextOffset;
	
	/// <summary>
	/// When set, vGetReady fires Swing right after the state machine begins, so the enemy drops in
	/// from m_SwingStartHeight above its spawn position.
	/// </summary>
	public bool m_Super;
	public float m_SwingStartHeight;
	public float m_SwingSoundStartHeight;
	/// <summary>
	/// Added to the vertical drop velocity each second, so the drop moves down only when this is
	/// negative; m_SwingSoundStartHeight is compared with the absolute world Y, not with the
	/// landing height.
	/// </summary>
	public float m_SwingGravity;
	
	public AnimationClip m_AnimIdle;
	public AnimationClip m_AnimHypnosis;
	public AnimationClip m_AnimAttack;
	public AnimationClip m_AnimPinned;
	public AnimationClip m_AnimDie;
	public AnimationClip m_AnimSwing;
	public AnimationClip m_AnimLand;
	
	public float m_CrossFadeTime = 0.1f;

	public GameObject m_VFXHypnosisHead;
	public string m_VFXHypnosisHeadBone;
	public GameObject m_VFXHypnosisSmall;
	public string[] m_VFXHypnosisSmallBone;

	public GameObject m_VFXSquish;
	public GameObject m_VFXSuperLand;

	public AudioHelper.AudioClipContainer m_SoundVODrop;
	public AudioHelper.AudioClipContainer m_SoundVOPinnedDown;
	public AudioHelper.AudioClipContainer m_SoundVODeath;
	
	public AudioHelper.AudioClipContainer m_SoundSquish;
	public AudioHelper.AudioClipContainer m_SoundSquishIntoGround;
	public AudioHelper.AudioClipContainer m_SoundDrop;
	public AudioHelper.AudioClipContainer m_SoundLand;
	
	public AudioHelper.AudioSourceContainer m_SoundDIA;
	public AudioHelper.AudioSourceContainer m_SoundSFX;
	
	/// <summary>
	/// Awake switches this to LeWurstSuper when the GameObject name contains Super; it keys the
	/// tutorial calls and gates attacks in vAttack.
	/// </summary>
	ETutorialObject		m_TutorialObject = ETutorialObject.LeWurst;

	Transform			m_Transform;
	Animation			m_Animation;
	AnimationEventList	m_AnimationEventList;

	GameObject			m_ColliderTouchObject;
	
	LeWurstStateMachine	m_StateMachine;
	
	/// <summary>
	/// Attack leads to vAttack, KillMe leads to vKillMe, and UnspawnCoin deactivates coins; the
	/// state handlers below switch each one on and off so that only the triggers valid for the
	/// current state react.
	/// </summary>
	TriggerDirect		m_TriggerAttack;
	TriggerDirect       m_TriggerKillMe;
	TriggerDirect		m_TriggerUnspawnCoin;

	/// <summary>
	/// These statics are shared by every instance and are passed by ref to the manager calls.
	/// </summary>
	private static AchievementDefinition m_AchievementUnderYourThumb = null;
	
	Variant				m_VariantBase;
	Variant				m_VariantStandard;
	Variant				m_VariantHypnosis;
	Variant				m_VariantDie;
	
	Transform			m_VFXHypnosisHeadTransform;
	Transform[]			m_VFXHypnosisSmallTransform;

	static Mission	m_MissionDrainNWursts;
	static Mission	m_MissionDrainAllLeWurstNDistance;
	static Mission	m_MissionDrainNWurstsOneGame;
	static Mission	m_MissionDrainNLeWurstFly;
	
	static Challenge	m_ChallengeDrainNWursts;
	static Challenge	m_ChallengeDrainAllLeWurstNDistance;
	static Challenge	m_ChallengeDrainNWurstsOneGame;
	static Challenge	m_ChallengeDrainNLeWurstFly;
	
	static Stat m_StatMostLeWurstKilled;

	Model	m_Model;

	Transform	m_VFXInstanceHypnosisHead;
	Transform[]	m_VFXInstanceHypnosisSmall;

	/// <summary>
	/// Taken from the UnderYourThumb achievement goal in vReset and counted down by real frame time
	/// while pinned; it is reset only in vReset, so repeated pins in one life share the remaining
	/// time.
	/// </summary>
	float	m_PinTimer;
	bool	m_Pinned;
	bool	m_Attacked;
	float	m_SwingLandY;
	Vector3	m_SwingVelocity;
	
	/// <summary>
	/// Makes the drop voice and drop sound play only once per life.
	/// </summary>
	bool m_DropSoundPlayed;
	
	/// <summary>
	/// Counts Update calls made while the game is ready; vReset sets it back to zero on each
	/// enable.
	/// </summary>
	int m_FramesAlive;

	/// <summary>
	/// Caches components and hooks up listeners once per object; per-life state is set in OnEnable
	/// instead.
	/// </summary>
	void Awake()
	{
		if (!m_Transform)
		{
			m_Transform = _transform;
		}
		
		Transform poColliderTouchTransform = m_Transform.FindChild("Collider_Touch");
		if (poColliderTouchTransform)
		{
			m_ColliderTouchObject = poColliderTouchTransform.gameObject;
		}
		
		m_StateMachine = GetComponent<LeWurstStateMachine>();
		m_StateMachine.vSetOwner(this, this);
		
		m_TriggerAttack = TriggerDirect.poSetListener("Trigger_Attack", m_Transform, this, false);
		m_TriggerKillMe = TriggerDirect.poSetListener("Trigger_KillMe", m_Transform, this, false);
		m_TriggerUnspawnCoin = TriggerDirect.poSetListener("Trigger_UnspawnCoin", m_Transform, this, false);
		
		// Both arrays get one slot per configured bone name here, so the hypnosis loops can index
		// them even before the bones are looked up.
		m_VFXHypnosisSmallTransform = new Transform[m_VFXHypnosisSmallBone.Length];
		m_VFXInstanceHypnosisSmall = new Transform[m_VFXHypnosisSmallBone.Length];
		
		m_Model = _gameobject.GetComponent<Model>();
		m_AnimationEventList = _gameobject.GetComponent<AnimationEventList>();
		// Animation events come back through vCallback.
		m_AnimationEventList.vSetListener(this);
		
		AudioManager.vRegisterAudioSource(m_SoundDIA.m_AudioSource);
		AudioManager.vRegisterAudioSource(m_SoundSFX.m_AudioSource);
		
		if (name.Contains("Super"))
		{
			m_TutorialObject = ETutorialObject.LeWurstSuper;
		}
	}

	/// <summary>
	/// Resets the per-life flags first, because the coroutine may begin the state machine, and the
	/// states read those flags.
	/// </summary>
	void OnEnable()
	{
		vReset();
		StartCoroutine(vGetReady());
	}

	/// <summary>
	/// Removes the hypnosis effects and hides all three triggers, so a disabled enemy leaves no
	/// attached effects or live triggers behind.
	/// </summary>
	void OnDisable()
	{
		vHypnosisEnable(false);
		
		if (m_TriggerAttack)
		{
			m_TriggerAttack.gameObject.SetActive(false);
		}
		
		if (m_TriggerKillMe)
		{
			m_TriggerKillMe.gameObject.SetActive(false);
		}
		
		if (m_TriggerUnspawnCoin)
		{
			m_TriggerUnspawnCoin.gameObject.SetActive(false);
		}
	}
	
	void vReset()
	{
		m_PinTimer = (float)SocialManager.fGetAchievementGoal (ref m_AchievementUnderYourThumb, EAchievement.UnderYourThumb);
		m_Attacked = false;
		m_Pinned = false;
		m_DropSoundPlayed = false;
		m_FramesAlive = 0;
	}

	/// <summary>
	/// Waits one frame at a time until the model reports ready. The first time through, guarded by
	/// m_Animation, it caches the animation, the variants and the hypnosis bones, so later enables
	/// skip these lookups.
	/// </summary>
	IEnumerator vGetReady()
	{
		while (!m_Model.bReady())
		{
			yield return true;
		}
		
		if (!m_Transform)
		{
			m_Transform = _transform;
		}
		if (!m_Animation)
		{
			m_Animation = _gameobject.GetComponentInChildren<Animation>();
			
			GameObject poGameObject = _gameobject;
			m_VariantBase		= VariantList.poGetVariant(poGameObject, "Base");
			m_VariantStandard	= VariantList.poGetVariant(poGameObject, "Standard");
			m_VariantHypnosis	= VariantList.poGetVariant(poGameObject, "Hypnosis");
			m_VariantDie		= VariantList.poGetVariant(poGameObject, "Die");
			
			m_VFXHypnosisHeadTransform = m_Transform.FindChild( m_VFXHypnosisHeadBone );
			
			int nHypnosisTransforms = m_VFXHypnosisSmallBone.Length;
			// The bone lookup runs only while the first slot is empty; a missing bone is logged
			// and its slot stays null.
			if (nHypnosisTransforms > 0 && !m_VFXHypnosisSmallTransform[0])
			{
				for (int nTransform = 0; nTransform < nHypnosisTransforms; nTransform++)
				{
					Transform poTransform = m_Transform.FindChild( m_VFXHypnosisSmallBone[nTransform] );
					if (!poTransform)
					{
						ELREBEXDebug.vLogError("LeWurst::vOnModelReady: bone not found: " + m_VFXHypnosisSmallBone[nTransform]);
					}
					else
					{
						m_VFXHypnosisSmallTransform[nTransform] = poTransform;
					}
				}
			}
		}
		
		// Starts each life with the hypnosis visuals off, whatever the previous life left behind.
		vHypnosisEnable(false);

		// The states call LeVamp statics, so the state machine waits until the instance exists.
		while (!LeVamp.poGetInstance())
		{
			yield return true;
		}
		
		// If the game is not ready at this point, the state machine is not begun for this life.
		if (SessionData.bGameReady())
		{
			m_StateMachine.vBegin();
			
			if (m_Super)
			{
				m_StateMachine.bProcessEvent(EStateMachineEvent.Swing);
			}
		}

		yield return true;
	}
	
	public int nGetFramesAlive()
	{
		return m_FramesAlive;
	}

	/// <summary>
	/// Forces Hypnosis from any state while the power-up is active. Whether the event is accepted
	/// is up to the state machine, so this is retried every frame until the state becomes Hypnosis.
	/// </summary>
	void Update()
	{
		if (!SessionData.bGameReady())
		{
			return;
		}
		
		m_FramesAlive++;
		
		if (PowerUpManager.bPowerUpActive(EPowerUp.Hypnosis) &&
			m_StateMachine.eGetCurrentState() != EStateMachineState.Hypnosis)
		{
			m_StateMachine.bProcessEvent(EStateMachineEvent.Hypnosis);
		}
	}

	/// <summary>
	/// Which trigger fired decides the action; the overlapping transform matters only for coin
	/// removal, where objects whose names start with Coin are deactivated.
	/// </summary>
	public void vOnTriggerEnter(TriggerDirect poTrigger, Transform poTransform)
	{
		if (poTrigger == m_TriggerAttack)
		{
			vAttack(LeVamp.poGetGameObject());
		}
		else if (poTrigger == m_TriggerKillMe)
		{
			vKillMe(LeVamp.poGetGameObject());
		}
		else if (poTrigger == m_TriggerUnspawnCoin && poTransform.name.StartsWith("Coin"))
		{
			poTransform.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Repeats the enter handling on every stay callback, so an attack or kill that the state
	/// machine refused earlier is retried for as long as the overlap lasts.
	/// </summary>
	public void vOnTriggerStay(TriggerDirect poTrigger, Transform poTransform)
	{
		vOnTriggerEnter(poTrigger, poTransform);
	}

	public void vOnTriggerExit(TriggerDirect poTrigger, Transform poTransform)
	{
	}

	public bool bProcessEvent(EStateMachineEvent eEvent)
	{
		return m_StateMachine.bProcessEvent(eEvent);
	}

	/// <summary>
	/// Called by the state machine on entering a state; each init sets up the animation and
	/// triggers and names the per-state coroutine.
	/// </summary>
	public void vStateInit(EStateMachineState eState)
	{
		switch(eState)
		{
		case EStateMachineState.Idle:		vStateInitIdle();		break;
		case EStateMachineState.Swing:		vStateInitSwing();		break;
		case EStateMachineState.Land:		vStateInitLand();		break;
		case EStateMachineState.Hypnosis:	vStateInitHypnosis();	break;
		case EStateMachineState.Attack:		vStateInitAttack();		break;
		case EStateMachineState.Done:		vStateInitDone();		break;
		case EStateMachineState.Pinned:		vStateInitPinned();		break;
		case EStateMachineState.WaitForDie:	vStateInitWaitForDie();	break;
		case EStateMachineState.Die:		vStateInitDie();		break;
		case EStateMachineState.Dead:		vStateInitDead();		break;
		}
	}

	/// <summary>
	/// Only Idle, Land, Pinned and Hypnosis have exit work, and each one switches off the collider,
	/// triggers or visuals that its init switched on.
	/// </summary>
	public void vStateExit(EStateMachineState eState)
	{
		switch(eState)
		{
		case EStateMachineState.Idle:		vStateExitIdle();		break;
		case EStateMachineState.Land:		vStateExitLand();		break;
		case EStateMachineState.Pinned:		vStateExitPinned();		break;
		case EStateMachineState.Hypnosis:	vStateExitHypnosis();	break;
		}
	}

	/// <summary>
	/// Idle is the state in which the enemy can be swiped and can attack: the touch collider,
	/// attack trigger and coin trigger go on and the kill trigger goes off. Idle starts with no
	/// cross-fade.
	/// </summary>
	void vStateInitIdle()
	{
		if (m_ColliderTouchObject)
		{
			m_ColliderTouchObject.SetActive(true);
		}
		m_VariantBase.vActivate();
		m_VariantStandard.vActivate();

		AnimationFunctions.bPlay(m_Animation, m_AnimIdle, m_AnimationEventList, WrapMode.Loop, 0.0f);
		
		if (m_TriggerAttack)
		{
			m_TriggerAttack.gameObject.SetActive(true);
		}
		
		if (m_TriggerKillMe)
		{
			m_TriggerKillMe.gameObject.SetActive(false);
		}
		
		if (m_TriggerUnspawnCoin)
		{
			m_TriggerUnspawnCoin.gameObject.SetActive(true);
		}

		m_StateMachine.vSetStateUpdateCoroutine("vStateUpdateIdle");
	}
	
	/// <summary>
	/// Calls TutorialManager every frame while idle and leaves for Hypnosis as soon as the power-up
	/// is active.
	/// </summary>
	IEnumerator vStateUpdateIdle()
	{
		while (m_StateMachine.eGetCurrentState() == EStateMachineState.Idle)
		{
			TutorialManager.vInitTutorial(m_Transform, m_TutorialObject);
			if (PowerUpManager.bPowerUpActive(EPowerUp.Hypnosis))
			{
				m_StateMachine.bProcessEvent(EStateMachineEvent.Hypnosis);
				break;
			}

			yield return true;
		}
		
		yield return true;
	}
	
	void vStateExitIdle()
	{
		if (m_ColliderTouchObject)
		{
			m_ColliderTouchObject.SetActive(false);
		}
		
		if (m_TriggerAttack)
		{
			m_TriggerAttack.gameObject.SetActive(false);
		}
		
		if (m_TriggerUnspawnCoin)
		{
			m_TriggerUnspawnCoin.gameObject.SetActive(false);
		}
	}
	
	void vStateInitSwing()
	{
		AnimationFunctions.bPlay(m_Animation, m_AnimSwing, m_AnimationEventList, WrapMode.Loop, m_CrossFadeTime );

		m_StateMachine.vSetStateUpdateCoroutine("vStateUpdateSwing");
	}

	/// <summary>
	/// Waits one frame before measuring, then takes the current Y as the landing height and lifts
	/// the enemy above it. Each frame applies gravity to the velocity and then moves the enemy by
	/// that velocity. Example: a start height of 5 and gravity of -20 give a fall of about 10·t²,
	/// which reaches the landing height after about 0.71 s.
	/// </summary>
	IEnumerator vStateUpdateSwing()
	{
		yield return true;

		m_SwingLandY = m_Transform.position.y;
		m_Transform.position += new Vector3(0.0f, m_SwingStartHeight, 0.0f);
		m_SwingVelocity.Set(0.0f, 0.0f, 0.0f);
		
		while (m_StateMachine.eGetCurrentState() == EStateMachineState.Swing)
		{
			m_SwingVelocity.y += m_SwingGravity * Time.deltaTime;
			m_Transform.position += m_SwingVelocity * Time.deltaTime;
			
			if (!m_DropSoundPlayed)
			{
				// Compared with the absolute Y position, so the moment the sound plays depends on
				// where the enemy spawned.
				if (m_Transform.position.y < m_SwingSoundStartHeight)
				{
					m_SoundDIA.vPlaySoundFromContainer(m_SoundVODrop);
					m_SoundSFX.vPlaySoundFromContainer(m_SoundDrop);
					
					m_DropSoundPlayed = true;
				}
			}

			// Crossing the landing height ends the swing; vStateInitLand then snaps Y back to that
			// height, which removes any overshoot from the last step.
			if (m_Transform.position.y <= m_SwingLandY)
			{
				m_StateMachine.bProcessEvent(EStateMachineEvent.Done);
				break;
			}

			yield return true;
		}
	}

	void vStateInitLand()
	{
		m_Transform.position = new Vector3(m_Transform.position.x, m_SwingLandY, m_Transform.position.z);
		
		AnimationFunctions.bPlay(m_Animation, m_AnimLand, m_AnimationEventList, WrapMode.Once, m_CrossFadeTime );
		
		VFXManager.poPlayAtPosition( m_VFXSuperLand, m_Transform );
		
		m_SoundSFX.vPlaySoundFromContainer(m_SoundLand);
		
		if (m_ColliderTouchObject)
		{
			m_ColliderTouchObject.SetActive(true);
		}

		if (m_TriggerAttack)
		{
			m_TriggerAttack.gameObject.SetActive(true);
		}

		m_StateMachine.vSetStateUpdateCoroutine("vStateUpdateLand");
	}

	/// <summary>
	/// Land ends with Done once the one-shot land animation stops playing.
	/// </summary>
	IEnumerator vStateUpdateLand()
	{
		while (m_StateMachine.eGetCurrentState() == EStateMachineState.Land)
		{
			if (!m_Animation.isPlaying)
			{
				m_StateMachine.bProcessEvent(EStateMachineEvent.Done);
				break;
			}

			yield return true;
		}
	}

	void vStateExitLand()
	{
		if (m_ColliderTouchObject)
		{
			m_ColliderTouchObject.SetActive(false);
		}
		
		if (m_TriggerAttack)
		{
			m_TriggerAttack.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Turns the hypnosis variant and the head and bone effects on or off. The head instance is
	/// stored whatever it is, while a bone instance is stored only when one comes back. The off
	/// path checks the variant for null because OnDisable can run before vGetReady has cached it.
	/// </summary>
	void vHypnosisEnable(bool bEnable)
	{
		if (bEnable)
		{
			m_VariantHypnosis.vActivate();

			m_VFXInstanceHypnosisHead = VFXManager.poPlayAttached(m_VFXHypnosisHead, m_VFXHypnosisHeadTransform, false);

			for (int nTransform = m_VFXHypnosisSmallTransform.Length -1; nTransform >= 0; nTransform--)
			{
				Transform poInstance = VFXManager.poPlayAttached(m_VFXHypnosisSmall, m_VFXHypnosisSmallTransform[nTransform], false);
				if (poInstance)
				{
					m_VFXInstanceHypnosisSmall[nTransform] = poInstance;
				}
			}
		}
		else
		{
			if (m_VariantHypnosis != null)
			{
				m_VariantHypnosis.vDeactivate();
			}
			
			Recycler.vRecycle(m_VFXInstanceHypnosisHead);
			m_VFXInstanceHypnosisHead = null;

			for (int nTransform = m_VFXInstanceHypnosisSmall.Length -1; nTransform >= 0; nTransform--)
			{
				Recycler.vRecycle(m_VFXInstanceHypnosisSmall[nTransform]);
				m_VFXInstanceHypnosisSmall[nTransform] = null;
			}
		}
	}

	/// <summary>
	/// Hypnosis makes the enemy touchable and killable by switching on the touch collider and the
	/// KillMe trigger.
	/// </summary>
	void vStateInitHypnosis()
	{
		if (m_ColliderTouchObject)
		{
			m_ColliderTouchObject.SetActive(true);
		}
		
		if (m_TriggerKillMe)
		{
			m_TriggerKillMe.gameObject.SetActive(true);
		}

		vHypnosisEnable(true);

		AnimationFunctions.bPlay(m_Animation, m_AnimHypnosis, m_AnimationEventList, WrapMode.Loop, m_CrossFadeTime);
		
		m_StateMachine.vSetStateUpdateCoroutine("vStateUpdateHypnosis");
	}

	/// <summary>
	/// Leaves with Done when the power-up ends; the exit handler then removes the visuals.
	/// </summary>
	IEnumerator vStateUpdateHypnosis()
	{
		while (m_StateMachine.eGetCurrentState() == EStateMachineState.Hypnosis)
		{
			if (!PowerUpManager.bPowerUpActive(EPowerUp.Hypnosis))
			{
				m_StateMachine.bProcessEvent(EStateMachineEvent.Done);
				break;
			}
			
			yield return true;
		}
		
		yield return true;
	}
	
	void vStateExitHypnosis()
	{
		if (m_ColliderTouchObject)
		{
			m_ColliderTouchObject.SetActive(false);
		}
		
		if (m_TriggerKillMe)
		{
			m_TriggerKillMe.gameObject.SetActive(false);
		}
		vHypnosisEnable(false);
	}
	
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
	/// A swipe pins the enemy only when it leaves with negative y velocity, the current state
	/// accepts Pinned, the swipe lies within m_SwipeAngleMax of the vertical, and the tutorial
	/// allows it. The early return on non-negative y also keeps the division below from dividing by
	/// zero.
	/// </summary>
	public void vOnFingerExit(Vector2 vecNormalizedScreenPosition, Vector2 vecNormalizedScreenVelocity)
	{
		if (vecNormalizedScreenVelocity.y >= 0.0f)
		{
			return;
		}

		if (!m_StateMachine.bStateHasEvent(EStateMachineEvent.Pinned))
		{
			return;
		}
		
		// Angle from the vertical in degrees: x 0.5 and y -1 give atan(-0.5), about -26.6, which
		// becomes 26.6 after Abs and passes a maximum of 30.
		float fAngle = Mathf.Abs(Mathf.Rad2Deg * Mathf.Atan(vecNormalizedScreenVelocity.x / vecNormalizedScreenVelocity.y));
		if (fAngle > m_SwipeAngleMax)
		{
			return;
		}

		if (!TutorialManager.bExitTutorial (gameObject, m_TutorialObject))
		{
			return;
		}
		
		m_StateMachine.bProcessEvent(EStateMachineEvent.Pinned);
	}

	/// <summary>
	/// Ignored when there is no player GameObject, and for the super variant until its tutorial is
	/// complete.
	/// </summary>
	void vAttack(GameObject poGameObject)
	{
		if (!poGameObject ||
            (m_TutorialObject == ETutorialObject.LeWurstSuper &&
			!TutorialManager.bTutorialComplete (m_TutorialObject)))
		{
			return;
		}
		
		m_StateMachine.bProcessEvent(EStateMachineEvent.Attack);
	}

	void vStateInitAttack()
	{
		AnimationFunctions.bPlay(m_Animation, m_AnimAttack, m_AnimationEventList, WrapMode.Once, m_CrossFadeTime);
		
		if (LeVamp.poGetInstance())
		{
			// Scales the attack speed with difficulty. Mathf.Lerp clamps the difficulty to 0..1,
			// so hard and easy walk speeds of 3 and 2 with difficulty 0.5 give 1 + 0.5·0.5 = 1.25.
			float fAttackMultiplier = Mathf.Lerp(1.0f, LeVamp.poGetInstance().m_WalkSpeedHard / LeVamp.poGetInstance().m_WalkSpeedEasy, SessionData.fGetBaseDifficulty());
			m_Animation[m_AnimAttack.name].speed = fAttackMultiplier;
		}

		m_StateMachine.vSetStateUpdateCoroutine("vStateUpdateAttack");
	}

	IEnumerator vStateUpdateAttack()
	{
		while (m_StateMachine.eGetCurrentState() == EStateMachineState.Attack)
		{
			if (!m_Animation.isPlaying)
			{
				m_StateMachine.bProcessEvent(EStateMachineEvent.Done);
				break;
			}

			yield return true;
		}

		yield return true;
	}

	/// <summary>
	/// Fired by the attack animation event through vCallback. Damage applies only in the Attack
	/// state and only once per life, because m_Attacked is cleared only in vReset; after the hit,
	/// the animation goes back to normal speed.
	/// </summary>
	void vAnimEvent_Damage()
	{
		if (m_StateMachine.eGetCurrentState() != EStateMachineState.Attack ||
			m_Attacked)
		{
			return;
		}
		
		SDamageInfo oDamageInfo = new SDamageInfo();
		oDamageInfo.m_fDamage			= m_Damage;
		oDamageInfo.m_poAttackerObject	= _gameobject;
		oDamageInfo.m_poAttackerComponent = this;
		LeVamp.poGetHealth().bGetHurt(oDamageInfo);
		
		m_Attacked = true;
		
		m_Animation[m_AnimAttack.name].speed = 1.0f;
	}

	/// <summary>
	/// Done plays idle and locks the distance mission and challenge progress; it sets no coroutine.
	/// </summary>
	void vStateInitDone()
	{
		AnimationFunctions.bPlay(m_Animation, m_AnimIdle, m_AnimationEventList, WrapMode.Loop, m_CrossFadeTime);

		MissionManager.vLockProgress(ref m_MissionDrainAllLeWurstNDistance,	"MissionDrainAllLeWurstNDistance", true);

		ChallengeManager.vLockProgress(ref m_ChallengeDrainAllLeWurstNDistance,	"MissionDrainAllLeWurstNDistance", true);
	}

	void vStateInitPinned()
	{
		// The pinned animation, effect and sounds play only if the pinned clip is not already
		// playing, so entering Pinned again does not replay them.
		if (!m_Animation.IsPlaying(m_AnimPinned.name))
		{
			AnimationFunctions.bPlay(m_Animation, m_AnimPinned, m_AnimationEventList, WrapMode.Loop, m_CrossFadeTime);
			
			VFXManager.poPlayAtPosition( m_VFXSquish, m_Transform );
			
			m_SoundSFX.vPlayRandomOneShot(m_SoundSquish);
			m_SoundSFX.vPlayRandomOneShot(m_SoundSquishIntoGround);

			m_SoundDIA.vPlaySoundFromContainer(m_SoundVOPinnedDown);
		}
		
		if (m_TriggerKillMe)
		{
			m_TriggerKillMe.gameObject.SetActive(true);
		}

		m_Pinned = true;

		// The coroutine for the pinned state is the pin timer countdown, which uses real time
		// rather than scaled time.
		m_StateMachine.vSetStateUpdateCoroutine("vUpdatePinTimer");
	}

	IEnumerator vStateUpdatePinned()
	{
		while (m_StateMachine.eGetCurrentState() == EStateMachineState.Pinned &&
			   m_StateMachine.nGetFramesInState() <= 1)
		{
			yield return true;
		}
	}

	IEnumerator vUpdatePinTimer()
	{
		while (m_PinTimer > 0.0f)
		{
			m_PinTimer -= SessionData.fGetRealDeltaTime();
			
			yield return true;
		}

		yield return true;
	}
	
	void vStateExitPinned()
	{
		if (m_TriggerKillMe)
		{
			m_TriggerKillMe.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Needs a player GameObject with a LeVamp component and a current state that accepts
	/// WaitForDie; the enemy waits for death only if the player's bAttack accepts the attack.
	/// </summary>
	void vKillMe(GameObject poGameObject)
	{	
		if (!poGameObject ||
			!m_StateMachine.bStateHasEvent(EStateMachineEvent.WaitForDie))
		{
			return;
		}

		LeVamp poLeVamp = poGameObject.GetComponent<LeVamp>();
		if (!poLeVamp)
		{
			return;
		}

		if (poLeVamp.bAttack(this))
		{
			m_StateMachine.bProcessEvent(EStateMachineEvent.WaitForDie);
		}
	}

	void vStateInitWaitForDie()
	{
		m_StateMachine.vSetStateUpdateCoroutine("vStateUpdateWaitForDie");
	}

	/// <summary>
	/// Lets the current animation finish and then loops idle; this coroutine sends no event, so
	/// leaving WaitForDie depends on an event from outside this class.
	/// </summary>
	IEnumerator vStateUpdateWaitForDie()
	{
		while (m_Animation.isPlaying)
		{
			yield return true;
		}

		AnimationFunctions.bPlay(m_Animation, m_AnimIdle, m_AnimationEventList, WrapMode.Loop, m_CrossFadeTime);

		yield return true;
	}

	/// <summary>
	/// Die shows the death variant, plays the death animation and voice, and credits score,
	/// multiplier, stat, mission and challenge progress; the flying mission counts only while
	/// LeVamp is in its bat variant.
	/// </summary>
	void vStateInitDie()
	{
		m_VariantBase.vActivate();
		m_VariantDie.vActivate();
		
		AnimationFunctions.bPlay(m_Animation, m_AnimDie, m_AnimationEventList, WrapMode.Once, m_CrossFadeTime);
		
		m_SoundDIA.vPlaySoundFromContainer(m_SoundVODeath);

		SessionData.vEntitySetScore(m_Points, m_Transform.position + m_FloatingTextOffset);
		SessionData.vIncreaseMultiplier();
		
		StatManager.vAdjustStat(ref m_StatMostLeWurstKilled, EStat.LeWurstKilled, 1);

		MissionManager.vAdjustProgress(	ref m_MissionDrainNWursts,				"MissionDrainNWursts",				1);
		MissionManager.vAdjustProgress(	ref m_MissionDrainNWurstsOneGame,		"MissionDrainNWurstsOneGame",		1);
		ChallengeManager.vAdjustProgress(ref m_ChallengeDrainNWursts,			"MissionDrainNWursts",				1);
		ChallengeManager.vAdjustProgress(ref m_ChallengeDrainNWurstsOneGame,	"MissionDrainNWurstsOneGame",		1);
		
		if (LeVamp.bInBatVariant())
		{
			MissionManager.vAdjustProgress(	ref m_MissionDrainNLeWurstFly,		"MissionDrainNLeWurstFly",			1);
			ChallengeManager.vAdjustProgress(ref m_ChallengeDrainNLeWurstFly,	"MissionDrainNLeWurstFly",			1);
		}
		
		// The achievement needs the enemy to have been pinned and then killed before the pin timer
		// ran out.
		if (m_Pinned && m_PinTimer > 0)
		{
			SocialManager.vEarnAchievement (ref m_AchievementUnderYourThumb, EAchievement.UnderYourThumb);
		}
		
		m_StateMachine.vSetStateUpdateCoroutine("vStateUpdateDie");
	}

	/// <summary>
	/// Moves on with Done when the one-shot death animation ends.
	/// </summary>
	IEnumerator vStateUpdateDie()
	{
		while (m_StateMachine.eGetCurrentState() == EStateMachineState.Die)
		{
			if (!m_Animation.isPlaying)
			{
				m_StateMachine.bProcessEvent(EStateMachineEvent.Done);
				break;
			}
			
			yield return true;
		}
		
		yield return true;
	}
	
	void vStateInitDead()
	{
	}

	#region	interface ICallbackListener

	/// <summary>
	/// Animation events arrive by name. Only vAnimEvent_Damage is handled; any other name is logged
	/// as an error, and the typed overloads below log every call they get.
	/// </summary>
	public void vCallback(string szCallback)
	{
		switch(szCallback)
		{
		case "vAnimEvent_Damage":
			vAnimEvent_Damage();
			break;

		default:
			ELREBEXDebug.vLogError("LeWurst::vCallback('" + szCallback + "'): unhandled");
			break;
		}
	}

	public void vCallback(string szCallback, int nData)
	{
		ELREBEXDebug.vLogError("LeWurst::vCallback('" + szCallback + "'): unhandled");
	}
	
	public void vCallback(string szCallback, float fData)
	{
		ELREBEXDebug.vLogError("LeWurst::vCallback('" + szCallback + "'): unhandled");
	}
	
	public void vCallback(string szCallback, string szData)
	{
		ELREBEXDebug.vLogError("LeWurst::vCallback('" + szCallback + "'): unhandled");
	}
	
	public void vCallback(string szCallback, Object poObject)
	{
		ELREBEXDebug.vLogError("LeWurst::vCallback('" + szCallback + "'): unhandled");
	}
	
	#endregion
}
