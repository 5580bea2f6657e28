/*
 * A pooled collectible coin driven by a state machine with Idle, Magnet, Collect and Bump states.
 * Awake finds the four child triggers, the touch collider, the shared upgrade lookups and the
 * table of values per variant. OnEnable runs vGetReady, which waits for the model and for a LeVamp
 * instance, sizes the touch collider for the coin's plane, computes the shared trigger distances
 * once, and starts the machine if the game is ready. While Idle, the coin measures its own
 * distance to LeVamp every frame and sends events through vOnTriggerEnter. Magnet pulls the coin
 * in over m_MagnetTime, then collects it. Collect and Bump recycle the coin once their animation
 * ends, and coins linked with vAddToCoinGroup complete a mission when the last member of the group
 * is collected.
 */
using UnityEngine;
using System.Collections;

public class Coin : CBaseComponent, IStateMachineOwner, ITouchable, ITriggerListener
{
	private Transform m_Transform;
	private Animation m_Animation;
	private CoinStateMachine m_StateMachine;
	private TriggerDirect m_TriggerCollect;
	private TriggerDirect m_TriggerMagnetA;
	private TriggerDirect m_TriggerMagnetB;
	private TriggerDirect m_TriggerMagnetC;
	/// <summary>
	/// These are static squared thresholds: each is a trigger sphere's radius plus LeVamp's capsule
	/// radius. The first coin to reach vGetReady computes them from its own triggers, and every
	/// coin then shares those values.
	/// </summary>
	private static float m_TriggerCollectDistanceSq;
	private static float m_TriggerMagnetADistanceSq;
	private static float m_TriggerMagnetBDistanceSq;
	private static float m_TriggerMagnetCDistanceSq;
	private static bool m_InitializedTriggerDistances = false;
	private SphereCollider m_ColliderTouch;
	/// <summary>
	/// Static, so the first Awake looks the upgrade up and all later coins reuse it.
	/// </summary>
	private static Upgrade m_UpgradeCoinGrab;
	private static Upgrade m_UpgradeSuperFinger;
	private SnapToGround m_SnapToGround;
	private static Mission m_MissionNFrancsWithFinger;
	private static Mission m_MissionFrancGroup;
	private static Challenge m_ChallengeNFrancsWithFinger;
	private static Challenge m_ChallengeFrancGroup;
	private Model m_Model;
	private bool m_InFrontPlane;
	/// <summary>
	/// When an idle coin sees this flag set, it doubles m_Value and asks for Magnet.
	/// </summary>
	public static bool m_ForceMagnet;
	private Transform m_VFXInstanceMultiplier;
	/// <summary>
	/// Set by vAddToCoinGroup and reset on every enable, so a recycled coin carries no grouping
	/// from its last use.
	/// </summary>
	private bool m_TrackMissionFrancGroup;
	private System.Collections.Generic.List<Coin> m_CoinGroup = new System.Collections.Generic.List<Coin>();
	/// <summary>
	/// The last state entered, recorded by vStateInit. OnDisable uses it to tell a coin that was
	/// collected from one removed some other way.
	/// </summary>
	private EStateMachineState m_LatestState;
	/// <summary>
	/// Taken once in Awake so vGetReady can restore the radius when the coin is in the front plane.
	/// </summary>
	private float m_OriginalColliderRadius;
	private Variant m_Variant;
	
	[Header("Animations")]
	public AnimationClip m_AnimIdle;
	public AnimationClip m_AnimCollect;
	public AnimationClip m_AnimBump;
	
	[Header("SFX")]
	public float m_CrossFadeTime = 0.1f;
	
	[Header("VFX")]
	public GameObject m_VFXBump;
	public GameObject m_VFXCollect;
	public GameObject m_VFXMultiplier;
	
	[Header("Audio")]
	public AudioHelper.AudioClipContainer m_SoundCollect;
	public AudioHelper.AudioClipContainer m_SoundCollectMulti;
	public AudioHelper.AudioClipContainer m_SoundBump;

	[Header("Value Settings")]
	public int m_Value;
	public float m_Points;
	public float m_GroundOffset = 1.5f;
	public Vector3 m_FloatingTextOffset;
	public float m_MagnetTime;
	public float m_BackPlaneTouchRadius;
	public CoinValue[] m_CoinValues;

	/// <summary>
	/// Built in Awake from m_CoinValues. Dictionary.Add throws if two entries share a variant name.
	/// </summary>
	private System.Collections.Generic.Dictionary<string, int> m_CoinValuesLookup = new System.Collections.Generic.Dictionary<string, int>();
	

	private void Awake()
	{
		m_Transform = _transform;
		
		m_StateMachine = GetComponent<CoinStateMachine>();
		m_StateMachine.vSetOwner(this, this);
		
		m_TriggerCollect = TriggerDirect.poSetListener("Trigger_Collect", m_Transform, this, false);
		m_TriggerMagnetA = TriggerDirect.poSetListener("Trigger_MagnetA", m_Transform, this, false);
		m_TriggerMagnetB = TriggerDirect.poSetListener("Trigger_MagnetB", m_Transform, this, false);
		m_TriggerMagnetC = TriggerDirect.poSetListener("Trigger_MagnetC", m_Transform, this, false);
		
		// Only the first Awake captures the collider and its original radius. Later changes to the
		// radius never overwrite the saved value.
		if(!m_ColliderTouch)
		{
			m_ColliderTouch = _collider as SphereCollider;
			m_OriginalColliderRadius = m_ColliderTouch.radius;
		}
		
		if(m_UpgradeCoinGrab == null)
		{
			m_UpgradeCoinGrab = UpgradeManager.poGetUpgrade("UpgradeCoinGrab");
		}
		
		if(m_UpgradeSuperFinger == null)
		{
			m_UpgradeSuperFinger = UpgradeManager.poGetUpgrade("UpgradeSuperFinger");
		}
		
		m_SnapToGround = _gameobject.GetComponent<SnapToGround>();
		m_Model = _gameobject.GetComponent<Model>();

		// Maps each variant name to its value so vSetVariant can look it up by name.
		foreach(var coinPair in m_CoinValues)
		{
			m_CoinValuesLookup.Add(coinPair.m_Variant, coinPair.m_Value);
		}
	}
	
	
	/// <summary>
	/// Turns the triggers off so a pooled coin can't fire events while inactive.
	/// </summary>
	private void OnDisable()
	{
		m_SnapToGround.enabled = false;
		
		if(m_TriggerCollect)
		{
			m_TriggerCollect.gameObject.SetActive(false);
		}
		
		if(m_TriggerMagnetA)
		{
			m_TriggerMagnetA.gameObject.SetActive(false);
		}
		
		if(m_TriggerMagnetB)
		{
			m_TriggerMagnetB.gameObject.SetActive(false);
		}
		
		if(m_TriggerMagnetC)
		{
			m_TriggerMagnetC.gameObject.SetActive(false);
		}

		// Track FrancGruop mission
		if(m_TrackMissionFrancGroup && m_LatestState != EStateMachineState.Collect)
		{
			foreach(var coin in m_CoinGroup)
			{
				if(coin != null)
				{
					coin.vClearCoinGroupTracking();
				}
			}
		}
		m_CoinGroup.Clear();

		// Deactivating and forgetting the variant lets the next use of the coin pick a new one
		// through vSetVariant.
		if(m_Variant != null)
		{
			m_Variant.vDeactivate();
			m_Variant = null;
		}
	}
	
	
	private void OnEnable()
	{
		m_TrackMissionFrancGroup = false;

		StartCoroutine(vGetReady());
	}

	/// <summary>
	/// Activates the named variant, if one exists, and takes the coin's value from the lookup. An
	/// unknown name logs a warning and keeps the current m_Value.
	/// </summary>
	public void vSetVariant(string szVariant)
	{
		m_Variant = VariantList.poGetVariant(gameObject, szVariant);

		if(m_Variant != null)
		{
			m_Variant.vActivate();
		}

		if(m_CoinValuesLookup.ContainsKey(szVariant))
		{
			m_Value = m_CoinValuesLookup[szVariant];
		}
		else
		{
			ELREBEXDebug.vLogWarning("Coin value for " + szVariant + " is not defined");
		}
	}

	/// <summary>
	/// Runs as a coroutine and yields once per frame until both the model and the LeVamp instance
	/// exist.
	/// </summary>
	private IEnumerator vGetReady()
	{
		while(!m_Model.bReady())
		{
			yield return true;
		}
		
		if(!m_Animation)
		{
			m_Animation = _gameobject.GetComponentInChildren<Animation>();
		}
		
		// Back-plane coins get m_BackPlaneTouchRadius for touch, and they skip the distance-based
		// magnet and collect checks.
		m_InFrontPlane = LeVamp.bInFrontPlane(m_Transform);
		
		if(m_ColliderTouch)
		{
			m_ColliderTouch.radius = m_InFrontPlane
				? m_OriginalColliderRadius
				: m_BackPlaneTouchRadius;
		}
		
		// The flag is static, so only one coin ever runs this block. Example: a trigger radius of
		// 1 plus a capsule radius of 0.5 gives a threshold of 1.5² = 2.25, which is compared
		// against squared distances so no square root is needed.
		if(!m_InitializedTriggerDistances)
		{
			m_InitializedTriggerDistances = true;
			
			SphereCollider scTrigger = null;
			
			if(m_TriggerCollect)
			{
				scTrigger = m_TriggerCollect.transform.GetComponent<SphereCollider>();
				
				if(scTrigger)
				{
					m_TriggerCollectDistanceSq = Mathf.Pow(scTrigger.radius + LeVamp.fGetCapsuleColliderRadius(), 2.0f);
				}
			}
			
			if(m_TriggerMagnetA)
			{
				scTrigger = m_TriggerMagnetA.transform.GetComponent<SphereCollider>();
				
				if(scTrigger)
				{
					m_TriggerMagnetADistanceSq = Mathf.Pow(scTrigger.radius + LeVamp.fGetCapsuleColliderRadius(), 2.0f);
				}
			}
			
			if(m_TriggerMagnetB)
			{
				scTrigger = m_TriggerMagnetB.transform.GetComponent<SphereCollider>();
				
				if(scTrigger)
				{
					m_TriggerMagnetBDistanceSq = Mathf.Pow(scTrigger.radius + LeVamp.fGetCapsuleColliderRadius(), 2.0f);
				}
			}
			
			if(m_TriggerMagnetC)
			{
				scTrigger = m_TriggerMagnetC.transform.GetComponent<SphereCollider>();
				
				if(scTrigger)
				{
					m_TriggerMagnetCDistanceSq = Mathf.Pow(scTrigger.radius + LeVamp.fGetCapsuleColliderRadius(), 2.0f);
				}
			}
		}
		
		while(!LeVamp.poGetInstance())
		{
			yield return true;
		}
		
		// If the game isn't ready yet, the machine is not started here.
		if(SessionData.bGameReady())
		{
			m_StateMachine.vBegin();
		}
		
		yield return true;
	}
	
	
	public Transform poGetTransform()
	{
		return m_Transform;
	}

	
	public EStateMachineState eGetCurrentState()
	{
		return m_StateMachine.eGetCurrentState();
	}


	/// <summary>
	/// Records the state, then runs that state's setup. A state with no case here gets no setup.
	/// </summary>
	public void vStateInit(EStateMachineState eState)
	{
		m_LatestState = eState;
		
		switch(eState)
		{
		case EStateMachineState.Idle:
			vStateInitIdle();
			break;
			
		case EStateMachineState.Magnet:
			vStateInitMagnet();
			break;
			
		case EStateMachineState.Collect:
			vStateInitCollect();
			break;

		case EStateMachineState.Bump:
			vStateInitBump();
			break;
		}
	}
	
	
	/// <summary>
	/// Only Idle and Magnet have exit work.
	/// </summary>
	public void vStateExit(EStateMachineState eState)
	{
		switch(eState)
		{
		case EStateMachineState.Idle:
			vStateExitIdle();
			break;
			
		case EStateMachineState.Magnet:
			vStateExitMagnet();
			break;
		}
	}
	
	
	/// <summary>
	/// The magnet triggers stay off because Idle checks distances itself each frame. The coroutine
	/// is named by string, so the string must match the method name.
	/// </summary>
	private void vStateInitIdle()
	{
		m_VFXInstanceMultiplier = null;
		
		AnimationFunctions.bPlay(m_Animation, m_AnimIdle, null, WrapMode.Loop, 0.0f);
		AnimationFunctions.vStagger(m_Animation, m_AnimIdle);
		
		if(m_ColliderTouch)
		{
			m_ColliderTouch.enabled = true;
		}
		
		if(m_TriggerMagnetA)
		{
			m_TriggerMagnetA.gameObject.SetActive(false);
		}
		
		if(m_TriggerMagnetB)
		{
			m_TriggerMagnetB.gameObject.SetActive(false);
		}
		
		if(m_TriggerMagnetC)
		{
			m_TriggerMagnetC.gameObject.SetActive(false);
		}
		
		m_StateMachine.vSetStateUpdateCoroutine("vStateUpdateIdle");
	}
	
	
	private IEnumerator vStateUpdateIdle()
	{
		while(m_StateMachine.eGetCurrentState() == EStateMachineState.Idle)
		{
			TutorialManager.vInitTutorial(m_Transform, ETutorialObject.Coin);
			
			// Breaks out after requesting Magnet. This loop doesn't end on its own, because the
			// request may not change the state.
			if(m_ForceMagnet)
			{
				m_Value *= 2;
				m_StateMachine.bProcessEvent(EStateMachineEvent.Magnet);
				break;
			}
			
			// The multiplier effect is attached or recycled each frame to follow whether the
			// power-up is active.
			if(PowerUpManager.bPowerUpActive(EPowerUp.CoinMultiplier))
			{
				if(!m_VFXInstanceMultiplier)
				{
					m_VFXInstanceMultiplier = VFXManager.poPlayAttached(m_VFXMultiplier, m_Transform, false);
				}
			}
			else if(m_VFXInstanceMultiplier)
			{
				Recycler.vRecycle(m_VFXInstanceMultiplier);
				m_VFXInstanceMultiplier = null;
			}
			
			// Runs the magnet check before the collect check, so in one frame both can send events
			// and the state machine decides which one takes effect.
			vUpdateTriggerMagnet();
			vUpdateTriggerCollect();
			yield return true;
		}
	}
	
	
	/// <summary>
	/// Leaving Idle disables touch and all the triggers and recycles the multiplier effect.
	/// </summary>
	private void vStateExitIdle()
	{
		if(m_ColliderTouch)
		{
			m_ColliderTouch.enabled = false;
		}
		
		if(m_TriggerCollect)
		{
			m_TriggerCollect.gameObject.SetActive(false);
		}
		
		if(m_TriggerMagnetA)
		{
			m_TriggerMagnetA.gameObject.SetActive(false);
		}
		
		if(m_TriggerMagnetB)
		{
			m_TriggerMagnetB.gameObject.SetActive(false);
		}
		
		if(m_TriggerMagnetC)
		{
			m_TriggerMagnetC.gameObject.SetActive(false);
		}
		
		if(m_VFXInstanceMultiplier)
		{
			Recycler.vRecycle(m_VFXInstanceMultiplier);
			m_VFXInstanceMultiplier = null;
		}
	}
	
	
	private void vStateInitMagnet()
	{
		m_StateMachine.vSetStateUpdateCoroutine("vStateUpdateMagnet");
	}
	
	
	/// <summary>
	/// Speed is the starting distance divided by m_MagnetTime. Example: a distance of 6 with
	/// m_MagnetTime 0.5 gives a speed of 12 per second, or 0.2 per frame at 60 frames per second.
	/// </summary>
	private IEnumerator vStateUpdateMagnet()
	{
		Transform poTargetTransform = LeVamp.poGetColliderTransform();
		Vector3 vecTargetOffset = new Vector3(0.0f, 0.5f * LeVamp.poGetInstance().fGetHeight(), 0.0f);
		
		float fPreviousDistance = Vector3.Distance(m_Transform.position, (poTargetTransform.position + vecTargetOffset));
		float fSpeed = fPreviousDistance / m_MagnetTime;
		
		while(m_StateMachine.eGetCurrentState() == EStateMachineState.Magnet)
		{
			Vector3 vecTargetPos = poTargetTransform.position + vecTargetOffset;
			
			float fMovement = fSpeed * Time.deltaTime;
			float fDistance = Vector3.Distance(m_Transform.position, (poTargetTransform.position + vecTargetOffset));
			// Takes the smaller of the tracked and the real distance, then subtracts one frame's
			// movement. The gap therefore shrinks every frame even if the target moves away, so
			// the coin arrives within about m_MagnetTime.
			fPreviousDistance = Mathf.Min(fPreviousDistance - fMovement, fDistance - fMovement);
			
			if(fPreviousDistance <= 0.0f)
			{
				break;
			}
			
			// Moves from the target toward the coin by the remaining distance, which places the
			// coin exactly that far from the target along the line between them.
			m_Transform.position = Vector3.MoveTowards(vecTargetPos, m_Transform.position, fPreviousDistance);
			
			yield return true;
		}
		
		// Runs both when the coin arrives and when the state leaves Magnet early. It snaps the
		// coin to the target and sends the collect-trigger path, which is still subject to the
		// tutorial check.
		m_Transform.position = poTargetTransform.position + vecTargetOffset;
		vOnTriggerEnter(m_TriggerCollect, LeVamp.poGetTransform());
	}
	
	
	private void vStateExitMagnet()
	{
		if(m_TriggerCollect)
		{
			m_TriggerCollect.gameObject.SetActive(false);
		}
	}
	
	
	private void vUpdateTriggerCollect()
	{
		if(!m_InFrontPlane)
		{
			return;
		}
		
		// Measures the squared distance from the coin to a point half of LeVamp's height above its
		// transform.
		float fDistanceSq = Vector3.SqrMagnitude(
			(LeVamp.poGetTransform().position + new Vector3(0.0f, 0.5f * LeVamp.poGetInstance().fGetHeight(), 0.0f)) - m_Transform.position
		);
		
		if(fDistanceSq < m_TriggerCollectDistanceSq)
		{
			vOnTriggerEnter(m_TriggerCollect, LeVamp.poGetTransform());
		}
	}
	
	
	private void vUpdateTriggerMagnet()
	{
		if(!m_InFrontPlane)
		{
			return;
		}
		
		TriggerDirect triggerMagnet = null;
		float fTriggerMagnetDistanceSq = 0.0f;
		
		// Upgrade levels 0, 1 and 2 select magnet triggers A, B and C. Any other level, or a
		// missing trigger, means no magnet.
		int nCoinGrabUpgradeLevel = m_UpgradeCoinGrab.nGetLevel();
		
		switch(nCoinGrabUpgradeLevel)
		{
		case 0:
			
			if(m_TriggerMagnetA)
			{
				triggerMagnet = m_TriggerMagnetA;
			}
			
			fTriggerMagnetDistanceSq = m_TriggerMagnetADistanceSq;
			break;
			
		case 1:
			
			if(m_TriggerMagnetB)
			{
				triggerMagnet = m_TriggerMagnetB;
			}
			
			fTriggerMagnetDistanceSq = m_TriggerMagnetBDistanceSq;
			break;
			
		case 2:
			
			if(m_TriggerMagnetC)
			{
				triggerMagnet = m_TriggerMagnetC;
			}
			
			fTriggerMagnetDistanceSq = m_TriggerMagnetCDistanceSq;
			break;
		}
		
		if(!triggerMagnet)
		{
			return;
		}
		
		float fDistanceSq = Vector3.SqrMagnitude(
			(LeVamp.poGetTransform().position + new Vector3(0.0f, 0.5f * LeVamp.poGetInstance().fGetHeight(), 0.0f)) - m_Transform.position
		);
		
		if(fDistanceSq < fTriggerMagnetDistanceSq)
		{
			vOnTriggerEnter(triggerMagnet, LeVamp.poGetTransform());
		}
	}
	
	
	/// <summary>
	/// Called both by the trigger listeners and by the per-frame distance checks. The collect
	/// trigger maps to Collect, and any other trigger maps to Magnet.
	/// </summary>
	public void vOnTriggerEnter(TriggerDirect poTrigger, Transform poTransform)
	{
		if(!TutorialManager.bTutorialComplete(ETutorialObject.Coin))
		{
			return;
		}
		
		if(poTrigger == m_TriggerCollect)
		{
			m_StateMachine.bProcessEvent(EStateMachineEvent.Collect);
		}
		else
		{
			m_StateMachine.bProcessEvent(EStateMachineEvent.Magnet);
		}
	}
	
	
	/// <summary>
	/// Staying inside any trigger requests Collect.
	/// </summary>
	public void vOnTriggerStay(TriggerDirect poTrigger, Transform poTransform)
	{
		if(!TutorialManager.bTutorialComplete(ETutorialObject.Coin))
		{
			return;
		}
		
		m_StateMachine.bProcessEvent(EStateMachineEvent.Collect);
	}
	
	
	public void vOnTriggerExit(TriggerDirect poTrigger, Transform poTransform)
	{
		
	}

	
	public void vOnFingerEnter(RaycastHit oRaycastHit)
	{
		if(!TutorialManager.bTutorialComplete(ETutorialObject.Coin))
		{
			return;
		}
		
		// A touch that merely enters the coin collects it only when the SuperFinger upgrade is
		// owned. Progress is added whatever bProcessEvent returns.
		if(UpgradeManager.bUpgradeAcquired(m_UpgradeSuperFinger))
		{
			m_StateMachine.bProcessEvent(EStateMachineEvent.Collect);
			
			MissionManager.vAdjustProgress(ref m_MissionNFrancsWithFinger, "MissionNFrancsWithFinger", 1.0f);
			ChallengeManager.vAdjustProgress(ref m_ChallengeNFrancsWithFinger, "MissionNFrancsWithFinger", 1.0f);
		}
	}
	
	
	public void vOnFingerPress(RaycastHit oRaycastHit)
	{
		// Pressing collects the coin once bExitTutorial allows it. Mission and challenge progress
		// both use the same key.
		if(!TutorialManager.bExitTutorial(gameObject, ETutorialObject.Coin))
		{
			return;
		}
		
		m_StateMachine.bProcessEvent(EStateMachineEvent.Collect);
		
		MissionManager.vAdjustProgress(ref m_MissionNFrancsWithFinger, "MissionNFrancsWithFinger", 1.0f);
		ChallengeManager.vAdjustProgress(ref m_ChallengeNFrancsWithFinger, "MissionNFrancsWithFinger", 1.0f);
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
	
	
	private void vStateInitCollect()
	{
		AnimationFunctions.bPlay(m_Animation, m_AnimCollect, null, WrapMode.Once, m_CrossFadeTime);
		
		VFXManager.poPlayAtPosition(m_VFXCollect, m_Transform);

		if(PowerUpManager.bPowerUpActive(EPowerUp.CoinMultiplier))
		{
			AudioManager.vPlayCoinCollectSFX(m_SoundCollectMulti, m_Transform);
		}
		else
		{
			AudioManager.vPlayCoinCollectSFX(m_SoundCollect, m_Transform);
		}
		
		// A coin whose value is exactly 20 also plays the super coin sound.
		if(m_Value == 20)
		{
			AudioManager.vPlaySuperCoinSFX();
		}
		
		SessionData.vEntitySetScore(m_Points, m_Transform.position + m_FloatingTextOffset);
		
		SessionData.vAddCoins(m_Value);
		SessionData.poGetInstance().vStartCoinTimer(m_Value);
		
		// FranGroup mission
		if(m_TrackMissionFrancGroup)
		{
			foreach(var coin in m_CoinGroup)
			{
				if(coin != null)
				{
					coin.vRemoveFromCoinGroup(this);
				}
			}

			if(m_CoinGroup.Count <= 0)
			{
				MissionManager.vSetComplete(ref m_MissionFrancGroup, "MissionFrancGroup");
				ChallengeManager.vSetComplete(ref m_ChallengeFrancGroup, "MissionFrancGroup");
				SessionData.vIncreaseMultiplier();
			}
		}
		
		m_StateMachine.vSetStateUpdateCoroutine("vStateUpdateCollect");
	}
	
	
	/// <summary>
	/// Recycles the coin once the collect animation stops playing. The Bump coroutine below does
	/// the same after the bump animation.
	/// </summary>
	private IEnumerator vStateUpdateCollect()
	{
		while(m_StateMachine.eGetCurrentState() == EStateMachineState.Collect)
		{
			if(!m_Animation.isPlaying)
			{
				Recycler.vRecycle(m_Transform);
				break;
			}

			yield return true;
		}

		yield return true;
	}

	
	/// <summary>
	/// Lets outside code ask for a bump. The state machine decides whether to allow it.
	/// </summary>
	public void vBump()
	{
		m_StateMachine.bProcessEvent(EStateMachineEvent.Bump);
	}


	private void vStateInitBump()
	{
		AnimationFunctions.bPlay(m_Animation, m_AnimBump, null, WrapMode.Once, m_CrossFadeTime);
		
		VFXManager.poPlayAtPosition(m_VFXBump, m_Transform);
		
		AudioManager.vPlayCoinCollectSFX(m_SoundBump, m_Transform);
		
		m_StateMachine.vSetStateUpdateCoroutine("vStateUpdateBump");
	}
	
	
	private IEnumerator vStateUpdateBump()
	{
		while(m_StateMachine.eGetCurrentState() == EStateMachineState.Bump)
		{
			if(!m_Animation.isPlaying)
			{
				Recycler.vRecycle(m_Transform);
				break;
			}
			
			yield return true;
		}

		yield return true;
	}

	
	/// <summary>
	/// Ignores null and the coin itself. Adding any coin turns on group tracking for this coin.
	/// </summary>
	public void vAddToCoinGroup(Coin poCoin)
	{
		if(poCoin != null && poCoin != this)
		{
			m_TrackMissionFrancGroup = true;
			m_CoinGroup.Add(poCoin);
		}
	}

	
	public void vRemoveFromCoinGroup(Coin poCoin)
	{
		m_CoinGroup.Remove(poCoin);
	}

	
	public void vClearCoinGroupTracking()
	{
		m_TrackMissionFrancGroup = false;
		m_CoinGroup.Clear();
	}
}
