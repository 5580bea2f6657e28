/*
 * Drives the player character of a side-scrolling runner. It exposes static accessors to itself
 * and its cached components, and runs a state machine whose init hooks, per-state update
 * coroutines and exit hooks play and blend animations. Each frame it moves either a treadmill or a
 * gameplay anchor at a walk speed derived from difficulty, health and charms. OnEnable resets
 * per-run state and starts vGetReady, which waits for the session, the model and the game before
 * it starts the state machine and the vUpdate loop. Power-ups, eaten pigs and attacks arrive
 * through public methods, and animation events arrive through vCallback. On death it records
 * mission, challenge and achievement progress, plays the game-over sequence and switches to a
 * results scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Awake fetches these three components with GetComponent and uses them without null checks, so the
/// attributes make sure they exist on the same GameObject.
/// </summary>
[RequireComponent(typeof(LeVampHealth))]
[RequireComponent(typeof(BatsCharacterMotor))]
[RequireComponent(typeof(LeVampStateMachine))]
public class LeVamp : CBaseComponent, ICallbackListener, IStateMachineOwner
{
	/// <summary>
	/// When true and the LivreFree charm is enabled, vUpdate runs the character at double the hard
	/// walk speed with god mode for the first 1000 units of treadmill distance, then clears this
	/// flag and disables the charm. vStateUpdateWalk also forces the strong run clip while this is
	/// set.
	/// </summary>
	public static bool DoesLivreFree = false;

	/// <summary>
	/// Result scene names. vStateUpdateDead preloads all three, and TransitionFromDeath enables one
	/// of them.
	/// </summary>
	private const string c_szAARScene = "AAR";
	private const string c_szMissionCompleteScreenScene = "MissionCompleteScreen";
	private const string c_szChallengeCompleteScreenScene = "ChallengeComplete";

	/// <summary>
	/// Overwritten with Camera.main in vGetReady once the game is ready, so a value set in the
	/// inspector only lasts until then.
	/// </summary>
	public Camera m_Camera;

	/// <summary>
	/// Cross-fade length in seconds for vPlayAnimation, vSwitchAnimation and the blend-out of
	/// looping clips. It is halved when leaving the teeter clip, and it is also the window passed
	/// to bIsBlendingOut to end one-shot states.
	/// </summary>
	public float m_CrossFadeTime = 0.1f;
    /// <summary>
    /// Depth band for bInFrontPlane: a transform counts as in front when its z differs from the
    /// character's z by less than this.
    /// </summary>
    public float m_MaxFrontPlaneDistance = 5.0f;
    public float m_DefaultGravity;
    /// <summary>
    /// vUpdate lerps the walk speed between the easy and hard values by
    /// SessionData.fGetBaseDifficulty. The intro ramp and LivreFree use these values directly.
    /// </summary>
    public float m_WalkSpeedEasy;
    public float m_WalkSpeedHard;
    public float m_WaterDamage;
    /// <summary>
    /// Health-fraction thresholds for vSetHeadFromHealth: below the normal threshold the gape head
    /// shows, at or above the strong threshold the joy head shows, and in between the normal head
    /// shows.
    /// </summary>
    public float m_HeadNormalHealthPercent;
    public float m_HeadStrongHealthPercent;
    /// <summary>
    /// The upward speed on trip is lerped from easy to hard by difficulty. Trip motion also
    /// replaces default gravity with m_TripGravity until the motion state leaves Trip.
    /// </summary>
    public float m_TripSpeedYEasy;
    public float m_TripSpeedYHard;
    public float m_TripGravity;
    /// <summary>
    /// vUpdateMotionState eases the character's local x toward a target lerped between these
    /// offsets by health fraction. Both offsets are scaled by the screen aspect ratio, and the
    /// easing runs at m_HealthMovementLerpRate per second.
    /// </summary>
    public float m_MinHealthOffsetX;
    public float m_MaxHealthOffsetX;
    public float m_HealthMovementLerpRate;
    public float m_WeakHealthPctFlr;
    /// <summary>
    /// While the TinyBladder timer runs, m_TinyBladderOffsetX replaces the max health offset and
    /// walk speed rises by 10%. The timer starts at m_TinyBladderTime after a healthy pig is eaten.
    /// </summary>
    public float m_TinyBladderOffsetX;
    public float m_TinyBladderTime;
    /// <summary>
    /// Per-second rate at which walk speed eases toward zero once the state machine is in Dead.
    /// </summary>
    public float m_DeathMovementLerpRate;
	/// <summary>
	/// Added to the motor's vertical velocity when walk motion turns into glide with the
	/// CliffJumper upgrade, unless the state is Burn, Dead, Hurt or Trip.
	/// </summary>
	public float m_CliffJumperSpeedY;

    /// <summary>
    /// Without a front-end intro, speed stays zero for m_IntroTreadmillOffTime seconds and then
    /// ramps linearly to the easy walk speed over m_IntroTreadmillLerpTime seconds.
    /// </summary>
    public float m_IntroTreadmillOffTime;
    public float m_IntroTreadmillLerpTime;
    /// <summary>
    /// Added to the character position to place the floating score text when a pig is eaten.
    /// </summary>
    public Vector3 m_FloatingTextOffset;
    public GameObject m_DeadTextObject;
    /// <summary>
    /// On death the dead text fades in over m_DeadTextFadeTime seconds and then holds for
    /// m_DeadTextWaitTime. A touch cuts either wait short, but only after m_GameOverSkipDelay
    /// seconds in the Dead state.
    /// </summary>
    public float m_DeadTextFadeTime;
    public float m_DeadTextWaitTime;
    public float m_GameOverSkipDelay;
    public GameObject m_TreadmillObject;
    public SessionData m_SessionData;
    /// <summary>
    /// Awake searches this object's children for a UICamera. The HUD enable, disable and visibility
    /// helpers all act through it or its panel alpha.
    /// </summary>
    public GameObject m_HUDObject;

    /// <summary>
    /// The gameplay camera follows this anchor. When the session does not move the treadmill, the
    /// anchor itself moves forward along x.
    /// </summary>
    public GameObject m_GameplayAnchor;

    /// <summary>
    /// Clips are looked up by name in m_Animation. The Weak/Medium/Strong walk, run, glide and fly
    /// clips are blended by health. Each Glide or Fly counterpart is swapped in by vSwitchAnimation
    /// when the body variant changes mid-action.
    /// </summary>
    public AnimationClip m_AnimIdle;
    public AnimationClip m_AnimWalkWeak;
    public AnimationClip m_AnimWalkStrong;
    public AnimationClip m_AnimRunWeak;
    public AnimationClip m_AnimRunStrong;
    public AnimationClip m_AnimTeeter;
    public AnimationClip m_AnimToGlide;
    public AnimationClip m_AnimGlideWeak;
    public AnimationClip m_AnimGlideMedium;
    public AnimationClip m_AnimGlideStrong;
    public AnimationClip m_AnimToFly;
    public AnimationClip m_AnimFlyWeak;
    public AnimationClip m_AnimFlyMedium;
    public AnimationClip m_AnimFlyStrong;
    public AnimationClip m_AnimEat;
    public AnimationClip m_AnimEatGlide;
    public AnimationClip m_AnimEatFly;
    public AnimationClip m_AnimBurn;
    public AnimationClip m_AnimBurnFly;
    public AnimationClip m_AnimDrown;
    public AnimationClip m_AnimAttackSpudzy;
    public AnimationClip m_AnimAttackSpudzyFly;
    public AnimationClip m_AnimAttackLeWurst;
    public AnimationClip m_AnimAttackLeWurstGlide;
    public AnimationClip m_AnimAttackLeWurstFly;
    public AnimationClip m_AnimHurtBySpudzy;
    public AnimationClip m_AnimHurtByLeWurst;
    public AnimationClip m_AnimHurtFly;
    public AnimationClip m_AnimHurtByClovis;
    public AnimationClip m_AnimTrip;
    public AnimationClip m_AnimDie;

    
    /// <summary>
    /// VFX prefabs spawned through VFXManager. Looping ones attached to the character are kept in
    /// the m_VFXInstance fields so they can be recycled later.
    /// </summary>
    public GameObject m_VFXBurn;
    public GameObject m_VFXBurnBlock;
    public GameObject m_VFXDrownStart;
    public GameObject m_VFXHurt;
    public GameObject m_VFXHypnosis;
    /// <summary>
    /// Name of the child transform the hypnosis effect follows. If FindChild does not find it, the
    /// character's own transform is used.
    /// </summary>
    public string m_VFXHypnosisBone;
    public GameObject m_VFXJitterbean;
    public GameObject m_VFXReturnFromBat;
    public GameObject m_VFXRun;
    public GameObject m_VFXSunblock;
    public GameObject m_VFXTrip;

    public GameObject m_Mob;

    /// <summary>
    /// Activated on death. When set, vStateUpdateDead keeps updating motion until vScreenClosed is
    /// called, and only then shows the dead text.
    /// </summary>
    public GameObject m_ScreenCloseObject;

    /// <summary>
    /// One-shot clips play through m_SoundSFX. The clip containers hold sets played at random or
    /// through the container, and voice lines go through m_SoundDIA.
    /// </summary>
    public AudioClip m_SoundChomp;
    public AudioClip m_SoundFallImpact;
    public AudioClip m_SoundTransform;
    public AudioClip m_SoundDeployWings;
    public AudioClip m_SoundSplash;
    public AudioClip m_SoundPickupBatPU;
    public AudioClip m_SoundPickupSunblockPU;
    /// <summary>
    /// Awake registers both audio sources with AudioManager.
    /// </summary>
    public AudioHelper.AudioSourceContainer m_SoundDIA;
    public AudioHelper.AudioSourceContainer m_SoundSFX;
    public AudioHelper.AudioClipContainer m_SoundVOYuck;
    public AudioHelper.AudioClipContainer m_SoundVOYum;
    public AudioHelper.AudioClipContainer m_SoundVOAttack;
    public AudioHelper.AudioClipContainer m_SoundVOHurt;
    public AudioHelper.AudioClipContainer m_SoundVOBurn;
    public AudioHelper.AudioClipContainer m_SoundVOHypnosis;
    public AudioHelper.AudioClipContainer m_SoundVODeath;
    public AudioHelper.AudioClipContainer m_SoundHit;
    public AudioHelper.AudioClipContainer m_SoundBurn;
    public AudioHelper.AudioClipContainer m_SoundWingFlap;
    public AudioHelper.AudioClipContainer m_SoundAttackWhoosh;

    /// <summary>
    /// Set in Awake and never cleared. The static getters test it before reading instance fields.
    /// </summary>
    private static LeVamp s_poSingleton;

    /// <summary>
    /// Static caches filled in Awake and vUpdate so other objects can read them without an instance
    /// reference.
    /// </summary>
    private static GameObject m_GameObject;
    private static Transform m_Transform;
    private static Transform m_GameplayAnchorTransform;
    private static Transform m_BatsGameplayCameraTransform;

    /// <summary>
    /// Found lazily in vGetReady because the animated model is only searched once m_Model.bReady
    /// returns true.
    /// </summary>
    private Animation m_Animation;
    private AnimationEventList m_AnimationEventList;
    private static BatsCharacterMotor m_BatsCharacterMotor;
    private LeVampStateMachine m_StateMachine;
    private static LeVampHealth m_Health;
    /// <summary>
    /// Variants looked up by name in vGetReady. vSetHead first activates HeadDisable and then one
    /// head variant at a time.
    /// </summary>
    private Variant m_VariantHeadBite;
    private Variant m_VariantHeadGape;
    private Variant m_VariantHeadGrind;
    private Variant m_VariantHeadGRR;
    private Variant m_VariantHeadGRRBrow;
    private Variant m_VariantHeadHalfSmile;
    private Variant m_VariantHeadJoy;
    private Variant m_VariantHeadLaugh;
    private Variant m_VariantHeadLongFace;
    private Variant m_VariantHeadNormal;
    private Variant m_VariantHeadO;
    private Variant m_VariantNormal;
    private Variant m_VariantBat;
    private Variant m_VariantSunblock;
    private Variant m_VariantHypnosis;
    private Variant m_VariantJitterbean;
    private Variant m_VariantHeadDisable;
    /// <summary>
    /// Body variant now in force (normal or bat), written only by vSetVariant and vInit. vInit
    /// nulls it so the next vSetVariant always activates its target.
    /// </summary>
    private Variant m_VariantCurrent;
    /// <summary>
    /// Cosmetic variants restored from PlayerPrefs in vInit and again in vGetReady.
    /// </summary>
    private ClothingVariant m_HatVariant;
    private ColorVariant m_ClothesVariant;
    private ColorVariant m_SkinVariant;
    private Treadmill m_Treadmill;
    /// <summary>
    /// Cached AnimationState handles for the blended movement clips. They are set once, when
    /// m_Animation is first found.
    /// </summary>
    private AnimationState m_AnimStateWalkWeak;
    private AnimationState m_AnimStateWalkStrong;
    private AnimationState m_AnimStateRunWeak;
    private AnimationState m_AnimStateRunStrong;
    private AnimationState m_AnimStateGlideWeak;
    private AnimationState m_AnimStateGlideMedium;
    private AnimationState m_AnimStateGlideStrong;
    private AnimationState m_AnimStateFlyWeak;
    private AnimationState m_AnimStateFlyMedium;
    private AnimationState m_AnimStateFlyStrong;
    /// <summary>
    /// Positions captured in Awake and restored in OnDisable, so each run starts from the same
    /// place.
    /// </summary>
    private Vector3 m_OriginalLocalPosition;
    private Vector3 m_OriginalGameplayAnchorPosition;
    private Vector3 m_OriginalCameraPosition;

    private Transform m_VFXHypnosisTransform;

    /// <summary>
    /// Cached mission, challenge, stat and achievement handles. Each is passed by ref to its
    /// manager call together with its key string, and missions and challenges share the same keys.
    /// </summary>
    private static AchievementDefinition m_AchievementFathersFootsteps;

    private static Mission m_MissionMaxHPNDistance;
    private static Mission m_MissionNoPowerupNDistance;
    private static Mission m_MissionFlyNDistance;
    private static Mission m_MissionGetCaughtNMobs;
    private static Mission m_MissionGetCaughtDistance;
    private static Mission m_MissionNDistanceNoHazard;

    private static Challenge m_ChallengeMaxHPNDistance;
    private static Challenge m_ChallengeNoPowerupNDistance;
    private static Challenge m_ChallengeFlyNDistance;
    private static Challenge m_ChallengeGetCaughtNMobs;
    private static Challenge m_ChallengeGetCaughtDistance;
    private static Challenge m_ChallengeNDistanceNoHazard;

    private Model m_Model;
    private TouchRaycast m_TouchRaycast;
    /// <summary>
    /// CliffJumper upgrade. It is looked up on first need in vUpdateMotionState and kept for later
    /// frames.
    /// </summary>
    private static Upgrade m_UpgradeCliffJumper;
    private CapsuleCollider m_CapsuleCollider;
    private Transform m_poColliderTransform;

    private static Stat m_StatGameCompleted;
    private static Stat m_StatFrancCollected;
    private static Stat m_StatTimeSpentInGame;
    private static Stat m_StatScore;

    /// <summary>
    /// vUpdate looks this up from the active camera on every frame where it is still null, then
    /// points the camera's follow target at the anchor.
    /// </summary>
    private BatsGameplayCamera m_BatsGameplayCamera;

    /// <summary>
    /// Filled on the first vGetReady and used by vEnableRenderers.
    /// </summary>
    private Renderer[] m_Renderers;
    private ScreenClose m_ScreenClose;
    private Transform m_IntroCameraTransform;
    private Transform m_ScreenCloseTransform;
    private Transform m_DeadTextTransform;
    
    /// <summary>
    /// Set in Start. OnEnable runs before Start on the first enable, so that first vReset returns
    /// at once and leaves the work to the vInit call in Awake.
    /// </summary>
    private bool m_Initialized;
    /// <summary>
    /// Physical motion mode, kept apart from the state machine's state. After vInit,
    /// vSetMotionState is its only writer.
    /// </summary>
    private ELeVampMotionState m_eMotionState;
    /// <summary>
    /// False until the ToFly clip has played for the current bat power-up. vBatPowerUpEnable clears
    /// it on every enable and disable.
    /// </summary>
    private bool m_bInitializedFlyState;
    /// <summary>
    /// Enemy being attacked. bAttack sets it, and it is told to Die at the damage animation event
    /// or when the Attack state is left.
    /// </summary>
    private LeWurst m_poAttackLeWurst;
    private Spudzy m_poAttackSpudzy;
    /// <summary>
    /// Water collider that last dealt damage, so staying on the same water deals zero damage. It is
    /// cleared once the ground becomes a different collider.
    /// </summary>
    private Collider m_poLastWaterCollider;
    /// <summary>
    /// Light shaft currently burning the character. vStopBurn only acts when called with this same
    /// shaft.
    /// </summary>
    private LightShaft m_poLightShaft;
    private float m_WalkSpeed;
    private Transform m_VFXInstanceBurn;
    private Transform m_VFXInstanceBurnBlock;
    private Transform m_VFXInstanceHypnosis;
    private Transform m_VFXInstanceJitterbean;
    /// <summary>
    /// Intro timers counted down in vUpdate. They keep falling below zero, which only means the
    /// intro phases are over.
    /// </summary>
    private float m_IntroTreadmillOffTimeRemaining;
    private float m_IntroTreadmillLerpTimeRemaining;
    /// <summary>
    /// Static flags, cleared in OnDisable. m_FromFrontEnd means an external intro drives the start,
    /// and m_IntroComplete means the HUD and controls have been turned on.
    /// </summary>
    private static bool m_FromFrontEnd = false;
    private float m_TinyBladderTimeRemaining;
    private bool m_DeadTextInitialized;
    private bool m_ScreenClosed;
    private static bool m_IntroComplete = false;
    /// <summary>
    /// State of the last clip started by vPlayAnimation or vSwitchAnimation. The movement
    /// coroutines read its weight to split blend weight and clear it once it stops.
    /// </summary>
    private AnimationState m_AnimStateCurrent;
    private UICamera m_hudCam = null;

	public static LeVamp poGetInstance()
	{
		return s_poSingleton;
	}

    public static GameObject poGetGameObject()
    {
        return m_GameObject;
    }
    public static LeVampHealth poGetHealth()
    {
        return m_Health;
    }
    public static Transform poGetTransform()
    {
        return m_Transform;
    }
    /// <summary>
    /// Needs an awakened instance, since it reads the state machine through poGetInstance without a
    /// null check.
    /// </summary>
    public static EStateMachineState eGetCurrentState()
    {
        return poGetInstance().m_StateMachine.eGetCurrentState();
    }

    public static Transform poGetColliderTransform()
    {
        return (s_poSingleton == null) ? null : s_poSingleton.m_poColliderTransform;
    }

	public float fGetHeight()
	{
        // Returns zero when Awake found no capsule collider in the children.
        return (m_CapsuleCollider == null) ? default(float) : m_CapsuleCollider.height;
	}

    public float fGetWalkSpeed()
    {
        return m_WalkSpeed;
    }

    /// <summary>
    /// Forward times walk speed with y zeroed. The vector is not renormalised, so a tilted forward
    /// gives a horizontal speed slightly below walk speed.
    /// </summary>
    public Vector3 vecGetWalkVelocityXZ()
    {
        Vector3 vecWalkVelocityXZ = m_Transform.forward * m_WalkSpeed;
		vecWalkVelocityXZ.y = 0.0f;
		return vecWalkVelocityXZ;
    }

    public Variant poGetVariant() { return m_VariantCurrent; }
    public ClothingVariant poGetClothingVariant() { return m_HatVariant; }
    public ColorVariant poGetSkinColorVariant() { return m_SkinVariant; }
    public ColorVariant poGetClothesColorVariant() { return m_ClothesVariant; }

    /// <summary>
    /// Compares against the cached bat variant. Returns false when there is no instance or before
    /// the variants are cached, when both fields are null and so equal only if vSetVariant never
    /// ran.
    /// </summary>
    public static bool bInBatVariant()
    {
        return s_poSingleton && s_poSingleton.m_VariantCurrent == s_poSingleton.m_VariantBat;
    }

    /// <summary>
    /// Example with the default distance of 5: an object at z 12, with the character at z 8,
    /// differs by 4 and counts as in front; one at z 14 does not.
    /// </summary>
    public static bool bInFrontPlane(Transform poTransform)
    {
        return poTransform && s_poSingleton && Mathf.Abs(poTransform.position.z - poGetTransform().position.z) < s_poSingleton.m_MaxFrontPlaneDistance;
    }

    public static TouchRaycast poGetTouchRaycast()
    {
        return s_poSingleton ? s_poSingleton.m_TouchRaycast : null;
    }

    /// <summary>
    /// Toggles the TouchRaycast component's enabled flag. Does nothing when there is no instance or
    /// no TouchRaycast.
    /// </summary>
    public static void vEnableControls(bool bEnable)
    {
        if (!s_poSingleton || !s_poSingleton.m_TouchRaycast)
        {
            return;
        }

        s_poSingleton.m_TouchRaycast.enabled = bEnable;
    }

	/// <summary>
	/// Needs an instance, since it writes to it. Captures the current main camera, whose x the
	/// gameplay anchor copies until the intro is complete.
	/// </summary>
	public static void vSetFromFrontEnd()
	{
		m_FromFrontEnd = true;
        s_poSingleton.m_IntroCameraTransform = Camera.main.transform;
	}

	/// <summary>
	/// Ends the front-end intro. It turns on the HUD camera, the controls and multitouch, then asks
	/// the health bar to build its hashmarks.
	/// </summary>
	public static void vIntroComplete()
	{
		m_IntroComplete = true;
        vEnableHUD();
        vEnableControls(true);
        Input.multiTouchEnabled = true;

		HealthBar.poGetInstance().InitHashmarks();
	}

	public static bool bIntroComplete()
	{
		return m_IntroComplete;
	}

    public static void vEnableHUD()
    {
        vSetHUDCameraEnabled(true);
    }

    public static void vDisableHUD()
	{
        vSetHUDCameraEnabled(false);
    }

    /// <summary>
    /// Uses the first UIPanelAlpha under the HUD object. Hiding sets its alpha to 0.01, not zero.
    /// </summary>
    public static void vSetHUDVisibility(bool visible)
    {
        if (s_poSingleton && s_poSingleton.m_HUDObject)
        {
            var uiAlpha = s_poSingleton.m_HUDObject.GetComponentInChildren<UIPanelAlpha>();
            if (uiAlpha != null)
            {
                uiAlpha.alpha = visible ? 1f : 0.01f;
            }
        }
    }

    /// <summary>
    /// Activates or deactivates the camera's whole GameObject, unlike vSetHUDCameraEnabled, which
    /// only toggles components.
    /// </summary>
    public static void vSetHUDCameraActive(bool active)
    {
        if (s_poSingleton && s_poSingleton.m_hudCam)
        {
            s_poSingleton.m_hudCam.gameObject.SetActive(active);
        }
    }

    /// <summary>
    /// Toggles both the UICamera component and its cached Camera. bHUDCameraEnabled reports true
    /// only when both are on.
    /// </summary>
    public static void vSetHUDCameraEnabled(bool enabled)
    {
        if (s_poSingleton && s_poSingleton.m_hudCam)
        {
            s_poSingleton.m_hudCam.enabled = enabled;
            s_poSingleton.m_hudCam.cachedCamera.enabled = enabled;
        }
    }

    public static bool bHUDCameraEnabled()
    {
        return s_poSingleton && s_poSingleton.m_hudCam && s_poSingleton.m_hudCam.enabled && s_poSingleton.m_hudCam.cachedCamera.enabled;
    }

    public static GameObject poGetHUDObject()
    {
        return s_poSingleton ? s_poSingleton.m_HUDObject : null;
    }

    public static Transform poGetGameplayAnchorTransform()
    {
        return m_GameplayAnchorTransform;
    }

    public static CapsuleCollider poGetCapsuleCollider()
    {
        return (s_poSingleton == null) ? null : s_poSingleton.m_CapsuleCollider;
    }

    /// <summary>
    /// Returns a fixed value rather than reading the collider found in Awake.
    /// </summary>
    public static float fGetCapsuleColliderRadius()
    {
        return 0.37f;
    }

    public static Renderer[] papoGetRenders()
    {
        return s_poSingleton == null ? null : s_poSingleton.m_Renderers;
    }

    /// <summary>
    /// Skips destroyed or missing entries in the cached renderer array. Does nothing before the
    /// array is filled.
    /// </summary>
    public static void vEnableRenderers(bool bEnable)
    {
        Renderer[] papoRenderers = papoGetRenders();
        if (papoRenderers == null)
        {
            return;
        }

        foreach (Renderer poRenderer in papoRenderers)
        {
            if (poRenderer)
            {
                poRenderer.enabled = bEnable;
            }
        }
    }

	/// <summary>
	/// Order matters: the singleton, static caches and components are set before vInit applies the
	/// saved cosmetics. Controls stay off until vGetReady or vIntroComplete turns them on.
	/// </summary>
	private void Awake()
	{
		s_poSingleton = this;

        m_Transform = _transform;
        m_GameplayAnchorTransform = m_GameplayAnchor ? m_GameplayAnchor.transform : null;
        m_OriginalLocalPosition = m_Transform.localPosition;
        // Without an anchor, the character's local position is stored as a fallback. OnDisable
        // restores the anchor only when it exists.
        m_OriginalGameplayAnchorPosition = m_GameplayAnchorTransform ? m_GameplayAnchorTransform.position : m_OriginalLocalPosition;

        m_GameObject = _gameobject;
        m_BatsCharacterMotor = GetComponent<BatsCharacterMotor>();
        m_StateMachine = GetComponent<LeVampStateMachine>();
        // Registers this object as owner, so the state machine calls vStateInit and vStateExit
        // here.
        m_StateMachine.vSetOwner(this, this);
        m_Health = GetComponent<LeVampHealth>();

        if (m_TreadmillObject)
        {
            m_Treadmill = m_TreadmillObject.GetComponent<Treadmill>();
        }

        m_CapsuleCollider = _gameobject.GetComponentInChildren<CapsuleCollider>();
        m_poColliderTransform = m_CapsuleCollider ? m_CapsuleCollider.transform : null;
        m_Model = _gameobject.GetComponent<Model>();
        m_TouchRaycast = _gameobject.GetComponent<TouchRaycast>();
        m_AnimationEventList = _gameobject.GetComponent<AnimationEventList>();
        // Animation events are delivered back through the vCallback overloads.
        m_AnimationEventList.vSetListener(this);

        AudioManager.vRegisterAudioSource(m_SoundDIA.m_AudioSource);
        AudioManager.vRegisterAudioSource(m_SoundSFX.m_AudioSource);

        if (m_ScreenCloseObject)
        {
            m_ScreenClose = m_ScreenCloseObject.GetComponent<ScreenClose>();
        }
        if (m_ScreenCloseObject)
        {
            m_ScreenCloseTransform = m_ScreenCloseObject.transform;
        }
        if (m_DeadTextObject)
        {
            m_DeadTextTransform = m_DeadTextObject.transform;
        }

        if (m_hudCam == null && m_HUDObject != null)
        {
            m_hudCam = m_HUDObject.GetComponentInChildren<UICamera>();
        }

        vInit();

		vEnableControls(false);
	}

    /// <summary>
    /// Every enable resets per-run state and restarts the ready sequence.
    /// </summary>
    private void OnEnable()
    {
        vReset();
        StartCoroutine(vGetReady());
    }

    /// <summary>
    /// Undoes a run: restores positions, unhooks the camera follow, shows the renderers again,
    /// hides the death UI and clears the static intro flags so the next enable starts fresh.
    /// </summary>
    private void OnDisable()
    {
        vDisableHUD();
        m_Transform.localPosition = m_OriginalLocalPosition;
        if (m_GameplayAnchorTransform)
        {
            m_GameplayAnchorTransform.position = m_OriginalGameplayAnchorPosition;
        }
        if (m_BatsGameplayCamera)
        {
            m_BatsGameplayCamera.SetFollowTarget(null);
            // Zero smoothing, so the camera has no easing left over from this run.
            m_BatsGameplayCamera.smoothTime = 0.0f;
        }
        vEnableRenderers(true);

        PowerUpManager.vResetLevel();
        if (m_ScreenCloseObject)
        {
            m_ScreenCloseObject.SetActive(false);
        }
        if (m_DeadTextObject)
        {
            m_DeadTextObject.SetActive(false);
        }
        m_IntroComplete = false;
        m_FromFrontEnd = false;
    }

	private void Start()
	{
        m_Initialized = true;
	}

	/// <summary>
	/// Clears motion, attack, water, burn and animation references and the walk speed, then
	/// reapplies the saved cosmetic variants.
	/// </summary>
	private void vInit()
	{
        m_eMotionState = ELeVampMotionState.None;
        m_bInitializedFlyState = false;
		m_poAttackLeWurst = null;
		m_poAttackSpudzy = null;
		m_poLastWaterCollider = null;
        m_poLightShaft = null;
        m_AnimStateCurrent = null;
		m_WalkSpeed = 0.0f;
        m_VariantCurrent = null;

        vSetHatVariant(PlayerPrefs.GetString("m_HatVariant", "Normal"));
        vSetClothingVariant(PlayerPrefs.GetString("m_ClothesVariant", "Normal"));
        vSetSkinVariant(PlayerPrefs.GetString("m_SkinVariant", "Normal"));  
	}

	/// <summary>
	/// Adds to vInit: drops the burn VFX handles without recycling them, clears the TinyBladder
	/// timer, and resets and disables the motor.
	/// </summary>
	private void vReset()
	{
        if (!m_Initialized)
        {
            return;
        }

		vInit();
        m_VFXInstanceBurn = null;
        m_VFXInstanceBurnBlock = null;
        m_TinyBladderTimeRemaining = 0.0f;

        m_BatsCharacterMotor.enabled = false;
        m_BatsCharacterMotor.vReset();
        m_ScreenClosed = false;
        // Clears the static Pig.m_PigStreams count for the new run.
        Pig.m_PigStreams = 0;
		vEnableControls(false);
	}

    /// <summary>
    /// Runs once per enable. It waits for a session, sets walk motion, waits for the model, and
    /// caches animation states, variants and renderers the first time. Then it waits for
    /// SessionData.bGameReady before enabling health and starting the state machine and the
    /// per-frame vUpdate loop.
    /// </summary>
    private IEnumerator vGetReady()
    {
        // wait for a session to finish being established
        while (!SessionData.poGetInstance())
        {
            yield return true;
        }

        // Set before the model loads, so the motor already has walk flags and default gravity.
        vSetMotionState(ELeVampMotionState.Walk);

        // load full LeVamp before doing anything with it
        while (!m_Model.bReady()) { yield return true; }

        if (!m_Transform)
        {
            m_Transform = _transform;
        }
        // Only the first run fills these caches. Later enables reuse them because m_Animation
        // stays set.
        if (!m_Animation)
        {
            m_Animation = _gameobject.GetComponentInChildren<Animation>();
            if (m_Animation)
            {
                m_AnimStateWalkWeak = m_Animation[m_AnimWalkWeak.name];
                m_AnimStateWalkStrong = m_Animation[m_AnimWalkStrong.name];
                m_AnimStateRunWeak = m_Animation[m_AnimRunWeak.name];
                m_AnimStateRunStrong = m_Animation[m_AnimRunStrong.name];
                m_AnimStateGlideWeak = m_Animation[m_AnimGlideWeak.name];
                m_AnimStateGlideMedium = m_Animation[m_AnimGlideMedium.name];
                m_AnimStateGlideStrong = m_Animation[m_AnimGlideStrong.name];
                m_AnimStateFlyWeak = m_Animation[m_AnimFlyWeak.name];
                m_AnimStateFlyMedium = m_Animation[m_AnimFlyMedium.name];
                m_AnimStateFlyStrong = m_Animation[m_AnimFlyStrong.name];
            }

			GameObject poGameObject = _gameobject;
            m_VariantNormal = VariantList.poGetVariant(poGameObject, "Normal");
            m_VariantBat = VariantList.poGetVariant(poGameObject, "Bat");
            m_VariantSunblock = VariantList.poGetVariant(poGameObject, "Sunblock");
            m_VariantHypnosis = VariantList.poGetVariant(poGameObject, "Hypnosis");
            m_VariantJitterbean = VariantList.poGetVariant(poGameObject, "Jitterbean");
            m_VariantHeadDisable = VariantList.poGetVariant(poGameObject, "HeadDisable");
            m_VariantHeadBite = VariantList.poGetVariant(poGameObject, "HeadBite");
            m_VariantHeadGape = VariantList.poGetVariant(poGameObject, "HeadGape");
            m_VariantHeadGrind = VariantList.poGetVariant(poGameObject, "HeadGrind");
            m_VariantHeadGRR = VariantList.poGetVariant(poGameObject, "HeadGRR");
            m_VariantHeadGRRBrow = VariantList.poGetVariant(poGameObject, "HeadGRRBrow");
            m_VariantHeadHalfSmile = VariantList.poGetVariant(poGameObject, "HeadHalfSmile");
            m_VariantHeadJoy = VariantList.poGetVariant(poGameObject, "HeadJoy");
            m_VariantHeadLaugh = VariantList.poGetVariant(poGameObject, "HeadLaugh");
            m_VariantHeadLongFace = VariantList.poGetVariant(poGameObject, "HeadLongFace");
            m_VariantHeadNormal = VariantList.poGetVariant(poGameObject, "HeadNormal");
            m_VariantHeadO = VariantList.poGetVariant(poGameObject, "HeadO");

            m_VFXHypnosisTransform = m_Transform.FindChild(m_VFXHypnosisBone);
            if (!m_VFXHypnosisTransform)
            {
                m_VFXHypnosisTransform = m_Transform;
            }

            // Turns off any power-up visuals so the model starts plain.
            vHypnosisEnable(false);
            vJitterbeanEnable(false);
            vSunblockEnable(false);

            if (m_Renderers == null)
            {
                m_Renderers = poGetGameObject().GetComponentsInChildren<Renderer>();
            }
        }

        m_Model.vOnPostSpawn();

        if (m_VariantNormal != null)
        {
            m_VariantNormal.vActivate();
            
        }

        vHypnosisEnable(false);
        vJitterbeanEnable(false);
        vSunblockEnable(false);

        // Health is disabled while idling through the wait and re-enabled once
        // SessionData.bGameReady returns true.
        m_Health.enabled = false;
        vPlayAnimation(m_AnimIdle, WrapMode.Loop, false);
        while (!SessionData.bGameReady())
        {
            yield return true;
        }
        m_Health.enabled = true;

        ELREBEX_Analytics.startTimedTrack("GameplayTime_Flurry");
		// Without a front-end intro, the gameplay camera, HUD and controls start here and the
		// intro treadmill timers run. With one, the timers are zeroed and vIntroComplete later
		// turns on the HUD and controls.
		if (!m_FromFrontEnd)
		{
            CameraManager.Instance().SetActiveCamera("Gameplay Camera");
            m_IntroTreadmillOffTimeRemaining = m_IntroTreadmillOffTime;
            m_IntroTreadmillLerpTimeRemaining = m_IntroTreadmillLerpTime;
            m_IntroComplete = true;
            vEnableHUD();
            vEnableControls(true);
        }
        else
        {
            m_IntroTreadmillOffTimeRemaining = 0.0f;
            m_IntroTreadmillLerpTimeRemaining = 0.0f;
        }

        m_Camera = Camera.main;

		// The dead label's text is localised once for the component's lifetime.
		if (!m_DeadTextInitialized)
		{
            m_DeadTextInitialized = true;
            if (m_DeadTextObject)
            {
                UILabel poUILabel = m_DeadTextObject.GetComponent<UILabel>();
                if (poUILabel)
                {
                    poUILabel.text = Localization.instance.Get("LeVampDied");
                }
            }
        }

        m_StateMachine.vBegin();

        // Grants one coin when both upgrade entries exist and each reports a level of 0 or more.
        Upgrade poUpgrade = UpgradeManager.poGetUpgrade("UpgradeCopperToSilver");
        if (poUpgrade != null && poUpgrade.nGetLevel() >= 0)
        {
            poUpgrade = UpgradeManager.poGetUpgrade("UpgradeSilverToGold");
            if (poUpgrade != null && poUpgrade.nGetLevel() >= 0)
            {
                SessionData.vAddCoins(1);
            }
        }

        StartCoroutine(vUpdate());

        // Saved cosmetics are applied again now that the model reports ready.
        vSetHatVariant(PlayerPrefs.GetString("m_HatVariant", "Normal"));
        vSetClothingVariant(PlayerPrefs.GetString("m_ClothesVariant", "Normal"));
        vSetSkinVariant(PlayerPrefs.GetString("m_SkinVariant", "Normal"));  
        yield return true;
    }

	/// <summary>
	/// Returns the child GameObject found by FindChild under the character, or null.
	/// </summary>
	private GameObject poFindChild(string szObject)
	{
		Transform poTransform = m_Transform.FindChild(szObject);
		return poTransform ? poTransform.gameObject : null;
	}

    /// <summary>
    /// Per-frame loop: binds the gameplay camera when it appears, picks the body variant, computes
    /// walk speed, keeps the burn-block effect in step, feeds distance-based mission progress and
    /// runs the LivreFree charm.
    /// </summary>
    private IEnumerator vUpdate()
    {
        while (true)
        {

			if (!m_BatsGameplayCamera)
			{
                m_BatsGameplayCamera = CameraManager.Instance().GetActiveCamera().GetComponent<BatsGameplayCamera>();
                if (m_BatsGameplayCamera)
                {
                    m_BatsGameplayCameraTransform = m_BatsGameplayCamera.transform;
                    m_BatsGameplayCamera.SetFollowTarget(m_GameplayAnchorTransform);
                }
			}
            vDetermineVariant();

            // Worked example with off time 1, lerp time 2 and easy speed 6: speed is 0 for the
            // first second, 1.5 at 1.5 s, 3 at 2 s, and difficulty-based from 3 s onward.
            m_IntroTreadmillOffTimeRemaining -= Time.deltaTime;
            if (m_IntroTreadmillOffTimeRemaining > 0.0f)
            {
                m_WalkSpeed = 0.0f;
            }
            else
            {
                m_IntroTreadmillLerpTimeRemaining -= Time.deltaTime;
                if (m_IntroTreadmillLerpTimeRemaining > 0.0f)
                {
                    m_WalkSpeed = m_WalkSpeedEasy * (1.0f - m_IntroTreadmillLerpTimeRemaining / m_IntroTreadmillLerpTime);
                }
                else if (m_StateMachine.eGetCurrentState() != EStateMachineState.Dead)
                {
                    // Example: easy speed 6, hard speed 10 and base difficulty 0.5 give 8, or 8.8
                    // while the TinyBladder timer runs.
                    m_WalkSpeed = Mathf.Lerp(m_WalkSpeedEasy, m_WalkSpeedHard, SessionData.fGetBaseDifficulty());
                    if (m_TinyBladderTimeRemaining > 0.0f)
                    {
                        m_WalkSpeed *= 1.1f;
                    }
                }
                else
                {
                    // After death the speed eases toward zero by a fraction each frame instead of
                    // stopping at once.
                    m_WalkSpeed = Mathf.Lerp(m_WalkSpeed, 0.0f, m_DeathMovementLerpRate * Time.deltaTime);
                }
            }

            // The sunblock burn-block effect shows only while a light shaft is set and sunblock is
            // active. It is recycled as soon as either stops.
            if (m_poLightShaft && PowerUpManager.bPowerUpActive(EPowerUp.Sunblock))
            {
                if (!m_VFXInstanceBurnBlock)
                {
                    m_VFXInstanceBurnBlock = VFXManager.poPlayAttached(m_VFXBurnBlock, m_Transform, false);
                }
            }
            else if (m_VFXInstanceBurnBlock)
            {
                Recycler.vRecycle(m_VFXInstanceBurnBlock);
                m_VFXInstanceBurnBlock = null;
            }

            // The treadmill's last x movement is taken as the distance covered this frame. For
            // this mission it counts only at full health.
            if (m_Health.fGetHealthPercent() >= 1.0f)
            {
                float fLastMovement = Mathf.Abs(Treadmill.poGetInstance().vecGetLastMovement().x);
                MissionManager.vAdjustProgress(ref m_MissionMaxHPNDistance, "MissionMaxHPNDistance", fLastMovement);
                ChallengeManager.vAdjustProgress(ref m_ChallengeMaxHPNDistance, "MissionMaxHPNDistance", fLastMovement);
            }

            // The same per-frame distance feeds the fly mission while the bat body is active.
            if (bInBatVariant())
            {
                float fLastMovement = Mathf.Abs(Treadmill.poGetInstance().vecGetLastMovement().x);
                MissionManager.vAdjustProgress(ref m_MissionFlyNDistance, "MissionFlyNDistance", fLastMovement);
                ChallengeManager.vAdjustProgress(ref m_ChallengeFlyNDistance, "MissionFlyNDistance", fLastMovement);
            }


            // Runs after the normal speed calculation, so it overrides that speed. Example: at
            // total distance 799 the HUD is asked to start its countdown, which happens on every
            // frame strictly between 795 and 805. Past 1000 the charm switches off, speed drops to
            // 0.75 times hard speed, god mode ends and invincibility is triggered.
            if (DoesLivreFree && CharmCurseManager.bItemEnabled(ECharmCurse.LivreFree))
            {
                float t_rTotalDistance = m_Treadmill.fGetTotalDistance();
                if (t_rTotalDistance <= 1000f)
                {
                    m_WalkSpeed = m_WalkSpeedHard * 2f;
                    m_Health.m_GodMode = true;
                }
                else
                {
                    CharmCurseManager.bEnableItem(ECharmCurse.LivreFree, false);
                    DoesLivreFree = false;
                    m_WalkSpeed = m_WalkSpeedHard * .75f;
                    m_Health.m_GodMode = false;
                    m_Health.vTriggerInvincible();
                }

                if (t_rTotalDistance > 795f && t_rTotalDistance < 805f)
                {
                    HUD.poGetInstance().vStartLivreFreeCountdown();
                }
  
            }

            yield return true;
        }
    }

	/// <summary>
	/// Bat body while gliding or while the bat power-up is active, normal body otherwise.
	/// vSetVariant ignores repeats, so calling this every frame only acts on a change.
	/// </summary>
	private void vDetermineVariant()
	{
		if (m_eMotionState == ELeVampMotionState.Glide || PowerUpManager.bPowerUpActive(EPowerUp.Bat))
		{
			vSetVariant(m_VariantBat);
		}
		else
		{
			vSetVariant(m_VariantNormal);
		}
	}

	/// <summary>
	/// Ignores null and the current variant. On a real change it plays the transform effect and
	/// sound, swaps any body-specific clip in progress for its counterpart, activates the new
	/// variant and resets the head.
	/// </summary>
	private void vSetVariant(Variant poVariant)
	{
		if (poVariant != null && poVariant != m_VariantCurrent)
		{
			// Only the vSwitchAnimation call whose old clip is the playing one does anything, and
			// each swap keeps the old clip's wrap mode without a cross-fade.
			if (bInBatVariant() && poVariant == m_VariantNormal) // to normal
			{
                VFXManager.poPlayAtPosition(m_VFXReturnFromBat, m_Transform);
				m_SoundSFX.m_AudioSource.PlayOneShot(m_SoundTransform);
                vSwitchAnimation(m_AnimAttackLeWurst, m_AnimAttackLeWurstGlide, false);
                vSwitchAnimation(m_AnimAttackLeWurst, m_AnimAttackLeWurstFly, false);
                vSwitchAnimation(m_AnimAttackSpudzy, m_AnimAttackSpudzyFly, false);
                vSwitchAnimation(m_AnimBurn, m_AnimBurnFly, false);
                vSwitchAnimation(m_AnimEat, m_AnimEatFly, false);
                vSwitchAnimation(m_AnimEat, m_AnimEatGlide, false);
                vSwitchAnimation(m_AnimHurtByLeWurst, m_AnimHurtFly, false);
			}
			else if (m_VariantCurrent == m_VariantNormal && poVariant == m_VariantBat) // to bat
			{
                // Going to bat: the eat and LeWurst attack clips pick the glide or fly version by
                // the current motion state.
                VFXManager.poPlayAtPosition(m_VFXReturnFromBat, m_Transform);
				m_SoundSFX.m_AudioSource.PlayOneShot(m_SoundTransform);
                vSwitchAnimation(m_AnimAttackSpudzyFly, m_AnimAttackSpudzy, false);
                vSwitchAnimation(m_AnimBurnFly, m_AnimBurn, false);
                if (m_eMotionState == ELeVampMotionState.Glide)
                {
                    vSwitchAnimation(m_AnimEatGlide, m_AnimEat, false);
                    vSwitchAnimation(m_AnimAttackLeWurstGlide, m_AnimAttackLeWurst, false);
                }
                else
                {
                    vSwitchAnimation(m_AnimEatFly, m_AnimEat, false);
                    vSwitchAnimation(m_AnimAttackLeWurstFly, m_AnimAttackLeWurst, false);
                }
                vSwitchAnimation(m_AnimHurtFly, m_AnimHurtByLeWurst, false);
			}

			m_VariantCurrent = poVariant;
			poVariant.vActivate();

            vSetHead(ELeVampHead.Normal);
		}
	}

    /// <summary>
    /// Saves the variant's ToString under the hat key and activates it. Null leaves both the saved
    /// value and the current hat unchanged.
    /// </summary>
    public void vSetHatVariant(ClothingVariant p_Variant)
    {
        if (p_Variant != null)
        { 
            PlayerPrefs.SetString("m_HatVariant", p_Variant.ToString());
            m_HatVariant = p_Variant;
            m_HatVariant.vActivate();
        }
    }

    /// <summary>
    /// Saves the name before resolving it. If the lookup returns null, the name stays saved but
    /// nothing is activated.
    /// </summary>
    public void vSetHatVariant(string p_strVariant = "Normal")
    {
        if (!string.IsNullOrEmpty(p_strVariant))
        { 
            PlayerPrefs.SetString("m_HatVariant", p_strVariant);
            vSetHatVariant(ClothingVariantList.poGetVariant(_gameobject, p_strVariant));
        }
    }

    /// <summary>
    /// Same save-then-activate rule as the hat, under the skin key. vSunblockEnable reactivates
    /// this skin when sunblock ends.
    /// </summary>
    public void vSetSkinVariant(ColorVariant p_Variant)
    {
        if (p_Variant != null)
        {   
            PlayerPrefs.SetString("m_SkinVariant", p_Variant.ToString());
            m_SkinVariant = p_Variant;
            m_SkinVariant.vActivate();
        }
    }

    /// <summary>
    /// Saves the name first; an unresolved name stays saved with nothing activated.
    /// </summary>
    public void vSetSkinVariant(string p_strVariant = "Normal")
    {
        if (!string.IsNullOrEmpty(p_strVariant))
        {
            PlayerPrefs.SetString("m_SkinVariant", p_strVariant);
            vSetSkinVariant(ColorVariantList.poGetSkinVariant(_gameobject, p_strVariant));
        }
    }

    /// <summary>
    /// Same save-then-activate rule, under the clothes key.
    /// </summary>
    public void vSetClothingVariant(ColorVariant p_Variant)
    {
        if (p_Variant != null)
        {   
            PlayerPrefs.SetString("m_ClothesVariant", p_Variant.ToString());
            m_ClothesVariant = p_Variant;
            m_ClothesVariant.vActivate();
        }
    }

    public void vSetClothingVariant(string p_strVariant = "Normal")
    {
        if (!string.IsNullOrEmpty(p_strVariant))
        {   
            PlayerPrefs.SetString("m_ClothesVariant", p_strVariant);
            vSetClothingVariant(ColorVariantList.poGetClothesVariant(_gameobject, p_strVariant));
        }
    }


    /// <summary>
    /// Central clip starter. It returns quietly without an Animation or clip, halves the cross-fade
    /// when leaving the teeter clip (0.1 becomes 0.05), records the new state as current and resets
    /// the head.
    /// </summary>
    private void vPlayAnimation(AnimationClip poAnimationClip, WrapMode eWrapMode, bool bCrossFade)
	{
		if (!m_Animation || !poAnimationClip)
		{
			return;
		}

		float fCrossFadeTime = m_CrossFadeTime;
		if (m_AnimStateCurrent == m_Animation[m_AnimTeeter.name])
		{
			fCrossFadeTime *= 0.5f;
		}

		AnimationFunctions.bPlay(m_Animation, poAnimationClip, m_AnimationEventList, eWrapMode, bCrossFade ? fCrossFadeTime : 0.0f);
        m_AnimStateCurrent = m_Animation[poAnimationClip.name];
        vSetHead(ELeVampHead.Normal);
	}

	/// <summary>
	/// Replaces a playing clip with its counterpart only if the old clip is the current one,
	/// reusing its wrap mode. Returns early when no clip is current.
	/// </summary>
	private void vSwitchAnimation(AnimationClip poAnimationClipNew, AnimationClip poAnimationClipOld, bool bCrossFade)
	{
		if (!m_AnimStateCurrent)
		{
			return;
		}

		AnimationState poAnimStateOld = m_Animation[poAnimationClipOld.name];
		if (m_AnimStateCurrent != poAnimStateOld)
		{
			return;
		}

		WrapMode ePreviousWrapMode = poAnimStateOld.wrapMode;

		AnimationFunctions.bSwitch(m_Animation, poAnimationClipNew, poAnimationClipOld, m_AnimationEventList, ePreviousWrapMode, bCrossFade ? m_CrossFadeTime : 0.0f);
		m_AnimStateCurrent = m_Animation[poAnimationClipNew.name];
	}

    /// <summary>
    /// Logs the current clip's playing flag, weight, time, length and wrap mode.
    /// </summary>
    private void vDebugAnimationState()
    {
        if (m_AnimStateCurrent)
        {
            ELREBEXDebug.vLog("ANIMATION " + m_AnimStateCurrent.name + ": isPlaying=" + m_Animation.isPlaying + " weight=" + m_AnimStateCurrent.weight + " time=" + m_AnimStateCurrent.time + " / " + m_AnimStateCurrent.length + " wrapMode=" + m_AnimStateCurrent.wrapMode);
        }
    }

    public ELeVampMotionState eGetMotionState()
    {
        return m_eMotionState;
    }

	/// <summary>
	/// Called once per frame by each state's update coroutine. It ticks the motor, switches motion
	/// states on bit 1 of the motor result, updates the treadmill or anchor, eases x by health and
	/// handles water contact.
	/// </summary>
	private void vUpdateMotionState()
	{
		if (m_BatsCharacterMotor)
		{
            m_BatsCharacterMotor.Update();
		}
		int nMovementResult = m_BatsCharacterMotor ? m_BatsCharacterMotor.mGetMovementResult() : 0;

		switch (m_eMotionState)
		{
		case ELeVampMotionState.Idle:
            vSetMotionState(ELeVampMotionState.Walk);
			break;
		// Walking with bit 1 of the movement result clear switches to glide, after the optional
		// CliffJumper upward boost.
		case ELeVampMotionState.Walk:
			if ((nMovementResult & 1) == 0)
			{
                if (m_UpgradeCliffJumper == null)
                {
                    m_UpgradeCliffJumper = UpgradeManager.poGetUpgrade("UpgradeCliffJumper");
                }
                if (m_UpgradeCliffJumper != null && UpgradeManager.bUpgradeAcquired(m_UpgradeCliffJumper) && m_Health.bAlive())
				{
					switch (m_StateMachine.eGetCurrentState())
					{
					case EStateMachineState.Burn:
					case EStateMachineState.Dead:
					case EStateMachineState.Hurt:
					case EStateMachineState.Trip:
						break;
					default:
						Vector3 vecVelocity = m_BatsCharacterMotor.vecGetVelocity();
						vecVelocity.y += m_CliffJumperSpeedY;
						m_BatsCharacterMotor.vSetVelocity(vecVelocity);
						break;
					}
				}
                vSetMotionState(ELeVampMotionState.Glide);
			}
			break;
		case ELeVampMotionState.Glide:
			if ((nMovementResult & 1) != 0)
			{
                vSetMotionState(ELeVampMotionState.Walk);
			}
			break;
		case ELeVampMotionState.Trip:
			// God mode sets vertical speed to half the hard trip speed on every frame of trip
			// motion.
			if (m_Health.m_GodMode)
			{
				m_BatsCharacterMotor.vSetVerticalSpeed(m_TripSpeedYHard / 2.0f);
			}
			if ((nMovementResult & 1) != 0)
			{
				vSetMotionState(ELeVampMotionState.Walk);
			}
			break;
		}

		vUpdateTreadmillVelocity();

		// Example with min offset -1, max offset 1 and a 16:9 screen (ratio about 1.78): full
		// health targets x of about 1.78 and half health targets 0. The character eases toward it
		// at m_HealthMovementLerpRate per second.
		if (m_eMotionState != ELeVampMotionState.Idle)
		{
			float aspectRatio = (float) Screen.width / (float) Screen.height;
            float minHealthOffsetX = m_MinHealthOffsetX * aspectRatio;
            float maxHealthOffsetX;
			if (m_TinyBladderTimeRemaining > 0.0f)
			{
				// The TinyBladder timer only counts down here, on frames when motion is not Idle,
				// and is clamped at zero.
				m_TinyBladderTimeRemaining = Mathf.Max(0.0f, m_TinyBladderTimeRemaining - Time.deltaTime);
				maxHealthOffsetX = m_TinyBladderOffsetX * aspectRatio;
			}
			else
			{
				maxHealthOffsetX = m_MaxHealthOffsetX * aspectRatio;
			}

			float targetX = Mathf.Lerp(minHealthOffsetX, maxHealthOffsetX, m_Health.fGetHealthPercent());
			Vector3 vec = m_Transform.localPosition;
			vec.x = Mathf.Lerp(m_Transform.localPosition.x, targetX, m_HealthMovementLerpRate * Time.deltaTime);
			if (m_Transform.localPosition != vec)
			{
				m_Transform.localPosition = vec;
			}
		}

        // Moving onto a different ground collider forgets the last damaging water, so the next
        // water contact deals damage again.
        Collider poLastGroundCollider = m_BatsCharacterMotor.poGetLastComputedGroundCollider();
        if (m_poLastWaterCollider && poLastGroundCollider && m_poLastWaterCollider != poLastGroundCollider)
        {
            m_poLastWaterCollider = null;
        }
        PhysicMaterial poLastGroundMaterial = m_BatsCharacterMotor.poGetLastComputedGroundMaterial();
        if (poLastGroundMaterial)
        {
            // Ground material names are matched including the " (Instance)" suffix.
            switch (poLastGroundMaterial.name)
            {
            case "Water (Instance)":
            case "WaterShallow (Instance)":
                // With the bat power-up the character floats at the water line: its height is held
                // at the motor's last position and vertical speed is zeroed.
                if (PowerUpManager.bPowerUpActive(EPowerUp.Bat))
                {
                    // freeze at the water line and let the bat float
                    Vector3 vecPos = m_Transform.position;
                    vecPos.y = m_BatsCharacterMotor.vecGetLastPos().y;
                    if (m_Transform.position != vecPos)
                    {
                        m_Transform.position = vecPos;
                    }
                    m_BatsCharacterMotor.vSetVerticalSpeed(0.0f);
                }
                else if ((nMovementResult & 1) != 0)
                {
                    // Every frame of water contact with bit 1 set reports a water hit. Only the
                    // first frame on a given water collider carries m_WaterDamage; later frames
                    // carry zero.
                    SDamageInfo info = new SDamageInfo();
                    info.m_eType = EDamage.Water;
                    info.m_fDamage = 0.0f;
                    if (poLastGroundCollider != m_poLastWaterCollider)
                    {
                        info.m_fDamage = m_WaterDamage;
                        m_poLastWaterCollider = poLastGroundCollider;
                    }
                    m_Health.bGetHurt(info);
                }
                break;
            }
        }
	}

	/// <summary>
	/// Either drives the treadmill at the negated walk velocity, or, when the session keeps the
	/// treadmill still, moves the gameplay anchor and camera forward instead.
	/// </summary>
	private void vUpdateTreadmillVelocity()
	{
		Vector3 vec = new Vector3(0.0f, 0.0f, 0.0f);
		switch (m_eMotionState)
		{
		case ELeVampMotionState.Idle:
			break;
		default:
        vec = m_Transform.forward * m_WalkSpeed;
			break;
		}

		// Recomputed even when Idle, so while TinyBladder runs the vector is forward times walk
		// speed times 1.1 in every motion state.
		if (m_TinyBladderTimeRemaining > 0.0f)
		{
			vec = m_Transform.forward * m_WalkSpeed * 1.1f;
		}

        if (SessionData.poGetInstance().m_MoveTreadmill)
        {
            // Negated, so the treadmill moves opposite to the character's facing.
            m_Treadmill.vSetVelocity(-vec);
        }
        else 
        {
            // During a front-end intro the anchor copies the intro camera's x, set by
            // vSetFromFrontEnd.
            if (m_FromFrontEnd && !m_IntroComplete)
            {
                float fIntroCameraX = m_IntroCameraTransform.position.x;
                if (m_GameplayAnchorTransform.position.x != fIntroCameraX)
                {
                    m_GameplayAnchorTransform.position = new Vector3(fIntroCameraX, m_GameplayAnchorTransform.position.y, m_GameplayAnchorTransform.position.z);
                }
            }
            else
            {
                // Example: walk speed 8 along +x at 60 frames per second moves the anchor about
                // 0.133 per frame.
                float deltaX = vec.x * Time.deltaTime;
                if (deltaX != 0.0f)
                {
                    // move gameplay anchor forward
                    m_GameplayAnchorTransform.position = new Vector3(m_GameplayAnchorTransform.position.x + deltaX, m_GameplayAnchorTransform.position.y, m_GameplayAnchorTransform.position.z);
                }
                // Camera x is pinned to anchor x plus the camera's xOffset scaled by aspect ratio,
                // so wider screens put the camera further from the anchor.
                if (m_BatsGameplayCamera && m_BatsGameplayCameraTransform)
                {
                    float aspectRatio = (float) Screen.width / (float) Screen.height;
                    float cameraOffsetX = m_BatsGameplayCamera.xOffset * aspectRatio;
                    m_BatsGameplayCameraTransform.position = new Vector3(m_GameplayAnchorTransform.position.x + cameraOffsetX, m_BatsGameplayCameraTransform.position.y, m_BatsGameplayCameraTransform.position.z);
                }
            }
        }
    }

	/// <summary>
	/// No-op for the same state. Otherwise it resets gravity to default and sets the motor's
	/// request flags (3 for Idle and Walk, 1 for Glide and Trip). Trip also gets trip gravity. It
	/// then refreshes the treadmill velocity at once.
	/// </summary>
	private void vSetMotionState(ELeVampMotionState eMotionState)
	{
		if (m_eMotionState == eMotionState)
		{
			return;
		}
		m_eMotionState = eMotionState;

        m_BatsCharacterMotor.vSetGravity(new Vector3(0.0f, m_DefaultGravity, 0.0f));
		switch (m_eMotionState)
		{
		case ELeVampMotionState.Idle:
			m_BatsCharacterMotor.vSetMovementRequestFlags(3);
			break;
		case ELeVampMotionState.Walk:
			m_BatsCharacterMotor.vSetMovementRequestFlags(3);
			break;
		case ELeVampMotionState.Glide:
			m_BatsCharacterMotor.vSetMovementRequestFlags(1);
			break;
		case ELeVampMotionState.Trip:
			m_BatsCharacterMotor.vSetMovementRequestFlags(1);
            m_BatsCharacterMotor.vSetGravity(new Vector3(0.0f, m_TripGravity, 0.0f));
			break;
        default:
            break;
		}

		vUpdateTreadmillVelocity();
	}
	/// <summary>
	/// Forwards events such as Die from health or other callers to the state machine and returns
	/// its result.
	/// </summary>
	public bool bProcessEvent(EStateMachineEvent eEvent)
	{
		return m_StateMachine.bProcessEvent(eEvent);
	}

    /// <summary>
    /// Dispatch the state machine calls on entering a state. Each init picks clips, head and
    /// sounds, and names the update coroutine to run.
    /// </summary>
    public void vStateInit(EStateMachineState eState)
	{
		switch (eState)
		{
		case EStateMachineState.ChooseMovement:
			vStateInitChooseMovement();
			break;
		case EStateMachineState.Idle:
			vStateInitIdle();
			break;
		case EStateMachineState.Walk:
			vStateInitWalk();
			break;
		case EStateMachineState.Teeter:
			vStateInitTeeter();
			break;
		case EStateMachineState.Glide:
			vStateInitGlide();
			break;
		case EStateMachineState.Fly:
			vStateInitFly();
			break;
		case EStateMachineState.Trip:
			vStateInitTrip();
			break;
		case EStateMachineState.Burn:
			vStateInitBurn();
			break;
		case EStateMachineState.Drown:
			vStateInitDrown();
			break;
		case EStateMachineState.Attack:
			vStateInitAttack();
			break;
		case EStateMachineState.Eat:
			vStateInitEat();
			break;
		case EStateMachineState.Hurt:
			vStateInitHurt();
			break;
		case EStateMachineState.Dead:
			vStateInitDead();
			break;
		}
	}
	/// <summary>
	/// Only states that enable blended clips or hold attack targets need exit work.
	/// </summary>
	public void vStateExit(EStateMachineState eState)
	{
		switch (eState)
		{
		case EStateMachineState.Attack:
			vStateExitAttack();
			break;
		case EStateMachineState.Walk:
			vStateExitWalk();
			break;
		case EStateMachineState.Glide:
			vStateExitGlide();
			break;
		case EStateMachineState.Fly:
			vStateExitFly();
			break;
		}
	}



	//
	// chooseMovement
	//
	private void vStateInitChooseMovement()
	{
		// Hub state that routes to Die, Glide, Fly, Teeter, Walk or Idle in that priority, from
		// health, motion state, the bat power-up and bridge contact.
		if (m_Health.bDead())
		{
			m_StateMachine.bProcessEvent(EStateMachineEvent.Die);
			return;
		}
		if (m_eMotionState == ELeVampMotionState.Glide)
		{
			m_StateMachine.bProcessEvent(EStateMachineEvent.Glide);
			return;
		}
        if (PowerUpManager.bPowerUpActive(EPowerUp.Bat))
		{
			m_StateMachine.bProcessEvent(EStateMachineEvent.Fly);
		}
        else if (m_eMotionState == ELeVampMotionState.Walk)
		{
			if (bOnBridge())
			{
				m_StateMachine.bProcessEvent(EStateMachineEvent.Teeter);
			}
			else
			{
				m_StateMachine.bProcessEvent(EStateMachineEvent.Walk);
			}
		}
		else
		{
			m_StateMachine.bProcessEvent(EStateMachineEvent.Idle);
		}
	}

	/// <summary>
	/// Matches the last computed ground collider by the exact name "BridgeCollision".
	/// </summary>
	private bool bOnBridge()
	{
		Collider poCollider = m_BatsCharacterMotor.poGetLastComputedGroundCollider();
		return poCollider != null && poCollider.name == "BridgeCollision";
	}

	//
	// idle
	//
	private void vStateInitIdle()
	{
		// Idle motion plus the looping idle clip. The update waits for the environment, snaps to
		// ground, returns to walk motion and sends Done.
		vSetMotionState(ELeVampMotionState.Idle);
		vPlayAnimation(m_AnimIdle, WrapMode.Loop, true);
		m_StateMachine.vSetStateUpdateCoroutine("vStateUpdateIdle");
	}

	private IEnumerator vStateUpdateIdle()
	{
        while (!EnvironmentManager.bReady())
        {
            yield return true;
        }
		m_BatsCharacterMotor.vSnapToGround();
        vSetMotionState(ELeVampMotionState.Walk);
		m_StateMachine.bProcessEvent(EStateMachineEvent.Done);
		yield return true;
	}


	//
	// walk
	//
	private void vStateInitWalk()
	{
        // Blends out any looping clip still on, then resets the four movement clips to looping,
        // zero weight and time zero so the update fades them in from the start.
        vSetHead(ELeVampHead.Normal);

		if (m_AnimStateCurrent && m_AnimStateCurrent.wrapMode == WrapMode.Loop)
		{
			m_Animation.Blend(m_AnimStateCurrent.name, 0.0f, m_CrossFadeTime);
		}

		m_AnimStateWalkWeak.wrapMode = WrapMode.Loop;
		m_AnimStateWalkStrong.wrapMode = WrapMode.Loop;
		m_AnimStateRunWeak.wrapMode = WrapMode.Loop;
		m_AnimStateRunStrong.wrapMode = WrapMode.Loop;

		m_AnimStateWalkWeak.weight = 0.0f;
		m_AnimStateWalkStrong.weight = 0.0f;
		m_AnimStateRunWeak.weight = 0.0f;
		m_AnimStateRunStrong.weight = 0.0f;

		m_AnimStateWalkWeak.time = 0.0f;
		m_AnimStateWalkStrong.time = 0.0f;
		m_AnimStateRunWeak.time = 0.0f;
		m_AnimStateRunStrong.time = 0.0f;

		// Walking has no primary clip for animation events.
		m_AnimationEventList.vSetPrimaryAnimationClip(null);

		m_StateMachine.vSetStateUpdateCoroutine("vStateUpdateWalk");
	}

	/// <summary>
	/// Each frame it updates motion, stops if the state changed underneath it, sends Done when
	/// motion is no longer Walk or Teeter on a bridge, and otherwise sets the blend weights.
	/// </summary>
	private IEnumerator vStateUpdateWalk()
	{
		while (m_StateMachine.eGetCurrentState() == EStateMachineState.Walk)
		{
			vUpdateMotionState();

			if (m_StateMachine.eGetCurrentState() != EStateMachineState.Walk)
			{
				break;
			}

			if (m_eMotionState != ELeVampMotionState.Walk)
			{
				m_StateMachine.bProcessEvent(EStateMachineEvent.Done);
				break;
			}

			if (bOnBridge())
			{
				m_StateMachine.bProcessEvent(EStateMachineEvent.Teeter);
				break;
			}

            // Walk blending uses the current difficulty, while walk speed uses the base
            // difficulty.
            float fSpeedPercent = SessionData.fGetDifficulty();
			float fHealthPercent = m_Health.fGetHealthPercent();

			// get weight of movement animations
			// we will divide this up for smoothly transitioning between movement and gameplay sequences
			float fMovementAnimationWeight = 1.0f;
			// A one-shot clip still fading keeps its weight, and the movement clips share the
			// rest. Example: an eat clip at weight 0.25 leaves 0.75. Once it stops it is disabled
			// and forgotten.
			if (m_AnimStateCurrent)
			{
				if (m_Animation.IsPlaying(m_AnimStateCurrent.name) && m_AnimStateCurrent.weight > 0.0f)
				{
					fMovementAnimationWeight = 1.0f - m_AnimStateCurrent.weight;
				}
				else // this animation has finished, clear its reference
				{
					m_AnimStateCurrent.enabled = false;
					m_AnimStateCurrent = null;
				}
			}

			// enable all movement animations so they can blend together
			m_AnimStateWalkWeak.enabled = true;
			m_AnimStateWalkStrong.enabled = true;
			m_AnimStateRunWeak.enabled = true;
			m_AnimStateRunStrong.enabled = true;

			// apply weights
			if (m_TinyBladderTimeRemaining > 0.0f)
			{
				m_AnimStateWalkWeak.weight = 0.0f;
				m_AnimStateWalkStrong.weight = 0.0f;
				m_AnimStateRunWeak.weight = 0.0f;
				m_AnimStateRunStrong.weight = 1.0f;
			}
            else if (DoesLivreFree)
            {
                // LivreFree only raises run-strong to 1 and leaves the other three weights as last
                // set.
                m_AnimStateRunStrong.weight = 1f;
            }
			else
			{
                // Bilinear blend over health and difficulty, where the four weights sum to the
                // movement weight. Example: health 0.75, speed 0.4 and weight 1 give walk-weak
                // 0.15, walk-strong 0.45, run-weak 0.1 and run-strong 0.3.
                m_AnimStateWalkWeak.weight = fMovementAnimationWeight * (1.0f - fHealthPercent) * (1.0f - fSpeedPercent);
                m_AnimStateWalkStrong.weight = fMovementAnimationWeight * fHealthPercent * (1.0f - fSpeedPercent);
                m_AnimStateRunWeak.weight = fMovementAnimationWeight * (1.0f - fHealthPercent) * (fSpeedPercent);
                m_AnimStateRunStrong.weight = fMovementAnimationWeight * fHealthPercent * (fSpeedPercent);
			}
            vSetHeadFromHealth();

			yield return true;
		}
		yield return true;
	}

	/// <summary>
	/// Disables the four blended clips so they stop contributing once walking ends.
	/// </summary>
	private void vStateExitWalk()
	{
		m_AnimStateWalkWeak.enabled = false;
		m_AnimStateWalkStrong.enabled = false;
		m_AnimStateRunWeak.enabled = false;
		m_AnimStateRunStrong.enabled = false;
	}


	//
	// teeter
	//
	private void vStateInitTeeter()
	{
        // Looping teeter clip with the O head. The update sends Done when motion leaves Walk or
        // the ground is no longer the bridge.
        vPlayAnimation(m_AnimTeeter, WrapMode.Loop, true);
        vSetHead(ELeVampHead.O);
		m_StateMachine.vSetStateUpdateCoroutine("vStateUpdateTeeter");
	}

	private IEnumerator vStateUpdateTeeter()
	{
		while (m_StateMachine.eGetCurrentState() == EStateMachineState.Teeter)
		{
			vUpdateMotionState();

			if (m_StateMachine.eGetCurrentState() != EStateMachineState.Teeter)
			{
				break;
			}

			if (m_eMotionState != ELeVampMotionState.Walk)
			{
				m_StateMachine.bProcessEvent(EStateMachineEvent.Done);
				break;
			}

			if (!bOnBridge())
			{
				m_StateMachine.bProcessEvent(EStateMachineEvent.Done);
				break;
			}

			yield return true;
		}
	}



	//
	// glide
	//
	private void vStateInitGlide()
	{
        // The one-shot ToGlide clip plays first. The looping glide clips start at zero weight and
        // take over as its weight fades.
        vPlayAnimation(m_AnimToGlide, WrapMode.Once, true);

		m_AnimStateGlideWeak.wrapMode = WrapMode.Loop;
		m_AnimStateGlideMedium.wrapMode = WrapMode.Loop;
		m_AnimStateGlideStrong.wrapMode = WrapMode.Loop;

		m_AnimStateGlideWeak.weight = 0.0f;
		m_AnimStateGlideMedium.weight = 0.0f;
		m_AnimStateGlideStrong.weight = 0.0f;

		m_AnimStateGlideWeak.time = 0.0f;
		m_AnimStateGlideMedium.time = 0.0f;
		m_AnimStateGlideStrong.time = 0.0f;

		m_StateMachine.vSetStateUpdateCoroutine("vStateUpdateGlide");
	}

	private IEnumerator vStateUpdateGlide()
	{
		while (m_StateMachine.eGetCurrentState() == EStateMachineState.Glide)
		{
			vUpdateMotionState();

			if (m_StateMachine.eGetCurrentState() != EStateMachineState.Glide)
			{
				break;
			}

			if (m_eMotionState != ELeVampMotionState.Glide)
			{
				m_StateMachine.bProcessEvent(EStateMachineEvent.Done);
				break;
			}

			// get weight of movement animations
			// we will divide this up for smoothly transitioning between movement and gameplay sequences
			float fMovementAnimationWeight = 1.0f;
			if (m_AnimStateCurrent)
			{
				if (m_Animation.IsPlaying(m_AnimStateCurrent.name) && m_AnimStateCurrent.weight > 0.0f)
				{
					fMovementAnimationWeight = 1.0f - m_AnimStateCurrent.weight;
				}
				else // this animation has finished, clear its reference
				{
					m_AnimStateCurrent.enabled = false;
					m_AnimStateCurrent = null;
				}
			}

			m_AnimStateGlideWeak.enabled = true;
			m_AnimStateGlideMedium.enabled = true;
			m_AnimStateGlideStrong.enabled = true;

			m_AnimStateGlideWeak.weight = 0.0f;
			m_AnimStateGlideMedium.weight = 0.0f;
			m_AnimStateGlideStrong.weight = 0.0f;
			
			// Health at or below 1 point picks weak, a full health fraction picks strong, and
			// anything else picks medium. The chosen clip becomes the primary clip for animation
			// events, and it alone gets the movement weight.
			float fHealthPercent = m_Health.fGetHealthPercent();
			if (m_Health.fGetHealth() <= 1f)
			{
				if (m_AnimationEventList.vGetPrimaryAnimationClip() != m_AnimGlideWeak)
				{
					m_AnimationEventList.vSetPrimaryAnimationClip(m_AnimGlideWeak);
				}
				m_AnimStateGlideWeak.weight = fMovementAnimationWeight;
			}
			else if (fHealthPercent >= 1.0f)
			{
				if (m_AnimationEventList.vGetPrimaryAnimationClip() != m_AnimGlideStrong)
				{
					m_AnimationEventList.vSetPrimaryAnimationClip(m_AnimGlideStrong);
				}
				m_AnimStateGlideStrong.weight = fMovementAnimationWeight;
			}
			else
			{
				if (m_AnimationEventList.vGetPrimaryAnimationClip() != m_AnimGlideMedium)
				{
					m_AnimationEventList.vSetPrimaryAnimationClip(m_AnimGlideMedium);
				}
				m_AnimStateGlideMedium.weight = fMovementAnimationWeight;
			}
			vSetHeadFromHealth();

			yield return true;
		}
		yield return true;
	}

	private void vStateExitGlide()
	{
		m_AnimStateGlideWeak.enabled = false;
		m_AnimStateGlideMedium.enabled = false;
		m_AnimStateGlideStrong.enabled = false;
	}


	//
	// fly
	//
	private void vStateInitFly()
	{
		// The ToFly transition plays only on the first Fly entry of a bat power-up. Later entries
		// just blend out a looping clip still on.
		if (!m_bInitializedFlyState)
		{
            vPlayAnimation(m_AnimToFly, WrapMode.Once, true);
			m_bInitializedFlyState = true;
		}
		else if (m_AnimStateCurrent && m_AnimStateCurrent.wrapMode == WrapMode.Loop)
		{
			m_Animation.Blend(m_AnimStateCurrent.name, 0.0f, m_CrossFadeTime);
		}

		m_AnimStateFlyWeak.wrapMode = WrapMode.Loop;
		m_AnimStateFlyMedium.wrapMode = WrapMode.Loop;
		m_AnimStateFlyStrong.wrapMode = WrapMode.Loop;

		m_AnimStateFlyWeak.weight = 0.0f;
		m_AnimStateFlyMedium.weight = 0.0f;
		m_AnimStateFlyStrong.weight = 0.0f;

		m_AnimStateFlyWeak.time = 0.0f;
		m_AnimStateFlyMedium.time = 0.0f;
		m_AnimStateFlyStrong.time = 0.0f;

		m_StateMachine.vSetStateUpdateCoroutine("vStateUpdateFly");
	}

	/// <summary>
	/// Leaves the loop when gliding or once the bat power-up ends, then sends Done only if the
	/// state machine is still in Fly. The weight logic otherwise matches glide.
	/// </summary>
	private IEnumerator vStateUpdateFly()
	{
		while (m_StateMachine.eGetCurrentState() == EStateMachineState.Fly)
		{
			vUpdateMotionState();

			if (m_eMotionState == ELeVampMotionState.Glide)
			{
				break;
			}

			if (PowerUpManager.bPowerUpActive(EPowerUp.Bat))
			{
			}
			else
			{
				break;
			}
			float fMovementAnimationWeight = 1.0f;
			if (m_AnimStateCurrent)
			{
				if (m_Animation.IsPlaying(m_AnimStateCurrent.name) && m_AnimStateCurrent.weight > 0.0f)
				{
					fMovementAnimationWeight = 1.0f - m_AnimStateCurrent.weight;
				}
				else // this animation has finished, clear its reference
				{
					m_AnimStateCurrent.enabled = false;
					m_AnimStateCurrent = null;
				}
			}

			m_AnimStateFlyWeak.enabled = true;
			m_AnimStateFlyMedium.enabled = true;
			m_AnimStateFlyStrong.enabled = true;

			m_AnimStateFlyWeak.weight = 0.0f;
			m_AnimStateFlyMedium.weight = 0.0f;
			m_AnimStateFlyStrong.weight = 0.0f;

			float fHealthPercent = m_Health.fGetHealthPercent();
			if (m_Health.fGetHealth() <= 1f)
			{
				if (m_AnimationEventList.vGetPrimaryAnimationClip() != m_AnimFlyWeak)
				{
					m_AnimationEventList.vSetPrimaryAnimationClip(m_AnimFlyWeak);
				}
				m_AnimStateFlyWeak.weight = fMovementAnimationWeight;
			}
			else if (fHealthPercent >= 1.0f)
			{
				if (m_AnimationEventList.vGetPrimaryAnimationClip() != m_AnimFlyStrong)
				{
					m_AnimationEventList.vSetPrimaryAnimationClip(m_AnimFlyStrong);
				}
				m_AnimStateFlyStrong.weight = fMovementAnimationWeight;
			}
			else
			{
				if (m_AnimationEventList.vGetPrimaryAnimationClip() != m_AnimFlyMedium)
				{
					m_AnimationEventList.vSetPrimaryAnimationClip(m_AnimFlyMedium);
				}
				m_AnimStateFlyMedium.weight = fMovementAnimationWeight;
			}
			vSetHeadFromHealth();

			yield return true;
		}

		if (m_StateMachine.eGetCurrentState() == EStateMachineState.Fly)
		{
			m_StateMachine.bProcessEvent(EStateMachineEvent.Done);
		}
		yield return true;
	}

	private void vStateExitFly()
	{
		m_AnimStateFlyWeak.enabled = false;
		m_AnimStateFlyMedium.enabled = false;
		m_AnimStateFlyStrong.enabled = false;
	}


	//
	// trip
	//
	private void vStateInitTrip()
	{
        // Enters trip motion, which switches gravity, and launches upward at a speed lerped by
        // difficulty. Example: easy 4, hard 8 and difficulty 0.25 give 5. The state sends Done
        // with a landing sound once motion leaves Trip.
        vSetMotionState(ELeVampMotionState.Trip);
		m_BatsCharacterMotor.vSetVerticalSpeed(Mathf.Lerp(m_TripSpeedYEasy, m_TripSpeedYHard, SessionData.fGetDifficulty()));
        vPlayAnimation(m_AnimTrip, WrapMode.Loop, true);
        vSetHead(ELeVampHead.LongFace);
		m_SoundDIA.vPlaySoundFromContainer(m_SoundVOHurt);
        VFXManager.poPlayAtPosition(m_VFXTrip, m_Transform);
		m_StateMachine.vSetStateUpdateCoroutine("vStateUpdateTrip");
	}

	private IEnumerator vStateUpdateTrip()
	{
		while (m_StateMachine.eGetCurrentState() == EStateMachineState.Trip)
		{
			vUpdateMotionState();

			if (m_StateMachine.eGetCurrentState() != EStateMachineState.Trip)
			{
				break;
			}

			if (m_eMotionState != ELeVampMotionState.Trip)
			{
				m_SoundSFX.m_AudioSource.PlayOneShot(m_SoundFallImpact);
				m_StateMachine.bProcessEvent(EStateMachineEvent.Done);
				break;
			}

			yield return true;
		}
		yield return true;
	}
    /// <summary>
    /// Records only the first light shaft; a second one is ignored until vStopBurn clears the
    /// first. It does not change state itself.
    /// </summary>
    public void vStartBurn(LightShaft poLightShaft)
    {
        if (!poLightShaft || m_poLightShaft)
        {
            return;
        }
        m_poLightShaft = poLightShaft;
    }

	//
	// burn
	//
	private void vStateInitBurn()
	{
        // The burning shaft is taken from the last damage info, replacing whatever vStartBurn
        // stored. The cast gives null when the attacker is not a LightShaft.
        m_poLightShaft = m_Health.poGetLastDamageInfo().m_poAttackerComponent as LightShaft;
        vPlayAnimation(bInBatVariant() ? m_AnimBurnFly : m_AnimBurn, WrapMode.Loop, true);
        vSetHead(ELeVampHead.GRRBrow);
		m_SoundSFX.vPlaySoundFromContainer(m_SoundBurn);
		m_SoundDIA.vPlaySoundFromContainer(m_SoundVOBurn);

        if (!m_VFXInstanceBurn)
        {
            m_VFXInstanceBurn = VFXManager.poPlayAttached(m_VFXBurn, m_Transform, false);
        }

		m_StateMachine.vSetStateUpdateCoroutine("vStateUpdateBurn");
	}

	/// <summary>
	/// Only the shaft now burning can stop it. Stopping recycles the burn effect and sends Done if
	/// the state is Burn.
	/// </summary>
	public void vStopBurn(LightShaft poLightShaft)
	{
        if (m_poLightShaft != poLightShaft)
        {
            return;
        }
        m_poLightShaft = null;

        Recycler.vRecycle(m_VFXInstanceBurn);
        m_VFXInstanceBurn = null;

        if (m_StateMachine.eGetCurrentState() == EStateMachineState.Burn)
        {
            m_StateMachine.bProcessEvent(EStateMachineEvent.Done);
        }
	}

	/// <summary>
	/// Burn has no end condition of its own: it lasts until vStopBurn or another event moves the
	/// state machine.
	/// </summary>
	private IEnumerator vStateUpdateBurn()
	{
		while (m_StateMachine.eGetCurrentState() == EStateMachineState.Burn)
		{
			vUpdateMotionState();

			if (m_StateMachine.eGetCurrentState() != EStateMachineState.Burn)
			{
				break;
			}
			yield return true;
		}
		yield return true;
	}


	//
	// drown
	//
	private void vStateInitDrown()
	{
        // The clip, effect and splash are not restarted when the drown clip is already playing.
        if (!m_Animation.IsPlaying(m_AnimDrown.name))
        {
            vPlayAnimation(m_AnimDrown, WrapMode.Loop, true);
            vSetHead(ELeVampHead.Gape);

            VFXManager.poPlayAtPosition(m_VFXDrownStart, m_Transform);
            m_SoundSFX.m_AudioSource.PlayOneShot(m_SoundSplash);
        }

		m_StateMachine.vSetStateUpdateCoroutine("vStateUpdateDrown");
	}

	private IEnumerator vStateUpdateDrown()
	{
		while (m_StateMachine.eGetCurrentState() == EStateMachineState.Drown)
		{
			vUpdateMotionState();

			if (m_StateMachine.eGetCurrentState() != EStateMachineState.Drown)
			{
				break;
			}

			// Done is sent once the state machine reports more than one frame in Drown, so the
			// state lasts only a couple of frames.
			if (m_StateMachine.nGetFramesInState() > 1)
			{
				m_StateMachine.bProcessEvent(EStateMachineEvent.Done);
				break;
			}

			if (!m_Animation.IsPlaying(m_AnimDrown.name))
			{
                vPlayAnimation(m_AnimDrown, WrapMode.Loop, true);
                vSetHead(ELeVampHead.Gape);
			}

			yield return true;
		}
		yield return true;
	}


	//
	// attack
	//
	public bool bAttack(Component poComponent)
	{
		// Returns false when dead, with no target, or when the current state has no Attack event.
		// Otherwise it stores the target if its exact type is LeWurst or Spudzy and fires Attack.
		if (m_Health.bDead())
		{
			return false;
		}
		if (poComponent == null || !m_StateMachine.bStateHasEvent(EStateMachineEvent.Attack))
		{
			return false;
		}
		if (poComponent.GetType() == typeof(LeWurst))
		{
			m_poAttackLeWurst = (LeWurst) poComponent;
		}
        else if (poComponent.GetType() == typeof(Spudzy))
        {
            m_poAttackSpudzy = (Spudzy) poComponent;
        }

		m_StateMachine.bProcessEvent(EStateMachineEvent.Attack);
		return true;
	}

	private void vStateInitAttack()
	{
		// A target not stored as LeWurst is treated as a Spudzy attack, including other component
		// types passed to bAttack.
		if (m_poAttackLeWurst)
		{
            if (bInBatVariant())
            {
                if (m_eMotionState == ELeVampMotionState.Glide)
                {
                    vPlayAnimation(m_AnimAttackLeWurstGlide, WrapMode.Once, true);
                }
                else
                {
                    vPlayAnimation(m_AnimAttackLeWurstFly, WrapMode.Once, true);
                }
            }
            else
            {
                vPlayAnimation(m_AnimAttackLeWurst, WrapMode.Once, true);
            }
            vSetHead(ELeVampHead.Bite);
			m_SoundDIA.vPlaySoundFromContainer(m_SoundVOAttack);
            m_SoundSFX.m_AudioSource.PlayOneShot(m_SoundChomp);
		}
		else
		{
            if (bInBatVariant())
            {
                vPlayAnimation(m_AnimAttackSpudzyFly, WrapMode.Once, true);
            }
            else
            {
                vPlayAnimation(m_AnimAttackSpudzy, WrapMode.Once, true);
            }
            vSetHead(ELeVampHead.Laugh);
			m_SoundDIA.vPlaySoundFromContainer(m_SoundVOAttack);
		}

		m_StateMachine.vSetStateUpdateCoroutine("vStateUpdateAttack");
	}

	private IEnumerator vStateUpdateAttack()
	{
		while (m_StateMachine.eGetCurrentState() == EStateMachineState.Attack)
		{
			vUpdateMotionState();

			if (m_StateMachine.eGetCurrentState() != EStateMachineState.Attack)
			{
				break;
			}

			// Done when nothing plays or AnimationFunctions.bIsBlendingOut reports the current
			// clip fading within the cross-fade time.
			if (!m_Animation.isPlaying || AnimationFunctions.bIsBlendingOut(m_AnimStateCurrent, m_CrossFadeTime))
			{
				m_StateMachine.bProcessEvent(EStateMachineEvent.Done);
				break;
			}
			yield return true;
		}
		yield return true;
	}

	/// <summary>
	/// If the next state is not another Attack, any target not already killed by the damage event
	/// is told to Die and released.
	/// </summary>
	private void vStateExitAttack()
	{
		if (m_StateMachine.eGetNextState() != EStateMachineState.Attack)
		{
			if (m_poAttackLeWurst)
            {
                m_poAttackLeWurst.bProcessEvent(EStateMachineEvent.Die);
                m_poAttackLeWurst = null;
			}
            if (m_poAttackSpudzy)
            {
                m_poAttackSpudzy.bProcessEvent(EStateMachineEvent.Die);
                m_poAttackSpudzy = null;
            }
		}
	}

	/// <summary>
	/// Animation event routed through vCallback. At the bite frame it kills and releases the
	/// targets, but only while in Attack.
	/// </summary>
	private void vAnimEvent_Damage()
	{
		if (m_StateMachine.eGetCurrentState() == EStateMachineState.Attack)
		{
            if (m_poAttackLeWurst)
            {
                m_poAttackLeWurst.bProcessEvent(EStateMachineEvent.Die);
                m_poAttackLeWurst = null;
            }
            if (m_poAttackSpudzy)
            {
                m_poAttackSpudzy.bProcessEvent(EStateMachineEvent.Die);
                m_poAttackSpudzy = null;
            }
		}
	}

	//
	// eat
	//
    public void vPrepareToEat()
	{
		// Fires Eat ahead of the pig contact, unless health reports dead.
		if (m_Health.bDead())
		{
			return;
		}
        m_StateMachine.bProcessEvent(EStateMachineEvent.Eat);
	}
    /// <summary>
    /// Awards the score either way. A positive delta heals: it plays the run effect if health
    /// actually rose in normal form with bit 1 set, plays the yum line and may start TinyBladder.
    /// Zero or negative is garlic damage of -delta attributed to the pig. Eat is entered unless
    /// already eating.
    /// </summary>
    public bool bEatMe(Pig poPig, float fDeltaHealth)
	{
		if (!poPig || m_Health.bDead())
		{
			return false;
		}

		SessionData.vEntitySetScore(poPig.m_Points, m_Transform.position + m_FloatingTextOffset);
		m_SoundSFX.m_AudioSource.PlayOneShot(m_SoundChomp);

        if (fDeltaHealth > 0.0f)
		{
            float fPreHealth = m_Health.fGetHealth();
			m_Health.vAdjustHealth(fDeltaHealth);
			if (m_Health.fGetHealth() > fPreHealth && m_VariantCurrent == m_VariantNormal && 
                (m_BatsCharacterMotor.mGetMovementResult() & 1) != 0)
			{
				VFXManager.poPlayAttached(m_VFXRun, m_Transform, true);
			}
			m_SoundDIA.vPlaySoundFromContainer(m_SoundVOYum);
			vTinyBladderInit();
		}
		else
		{
			SDamageInfo oInfo = new SDamageInfo();
            oInfo.m_eType = EDamage.GarlicPig;
			oInfo.m_fDamage = -fDeltaHealth;
			oInfo.m_poAttackerComponent = poPig;
            oInfo.m_poAttackerObject = poPig.gameObject;
			m_Health.bGetHurt(oInfo);
			m_SoundDIA.vPlaySoundFromContainer(m_SoundVOYuck);
		}

		if (m_StateMachine.eGetCurrentState() != EStateMachineState.Eat)
		{
			m_StateMachine.bProcessEvent(EStateMachineEvent.Eat);
		}
		return true;
	}

	/// <summary>
	/// Re-entering Eat from Eat stops all clips and restarts the eat clip without cross-fade, so
	/// each bite plays from its start.
	/// </summary>
	private void vStateInitEat()
	{
		bool bAlreadyEating = m_StateMachine.eGetPreviousState() == EStateMachineState.Eat;

		if (bAlreadyEating)
		{
			m_Animation.Stop();
		}

        if (bInBatVariant())
        {
            if (m_eMotionState == ELeVampMotionState.Glide)
            {
                vPlayAnimation(m_AnimEatGlide, WrapMode.Once, !bAlreadyEating);
            }
            else
            {
                vPlayAnimation(m_AnimEatFly, WrapMode.Once, !bAlreadyEating);
            }
        }
        else
        {
            vPlayAnimation(m_AnimEat, WrapMode.Once, !bAlreadyEating);
        }
        vSetHead(ELeVampHead.Bite);
		m_StateMachine.vSetStateUpdateCoroutine("vStateUpdateEat");
	}

	private IEnumerator vStateUpdateEat()
	{
		while (m_StateMachine.eGetCurrentState() == EStateMachineState.Eat)
		{
			vUpdateMotionState();

			if (m_StateMachine.eGetCurrentState() != EStateMachineState.Eat)
			{
				break;
			}

			if (!m_Animation.isPlaying || AnimationFunctions.bIsBlendingOut(m_AnimStateCurrent, m_CrossFadeTime))
			{
				m_StateMachine.bProcessEvent(EStateMachineEvent.Done);
				break;
			}
			yield return true;
		}
		yield return true;
	}


	//
	// hurt
	//
	private void vStateInitHurt()
	{
		// Picks clip and head by the attacker's exact type. With no attacker only the hurt effect
		// plays, and the clip in progress decides when Done fires.
		Component poAttackerComponent = m_Health.poGetLastDamageInfo().m_poAttackerComponent;
		if (poAttackerComponent)
		{
			if (poAttackerComponent.GetType() == typeof(LeWurst))
			{
                if (bInBatVariant())
                {
                    vPlayAnimation(m_AnimHurtFly, WrapMode.Once, true);
                }
                else
                {
                    vPlayAnimation(m_AnimHurtByLeWurst, WrapMode.Once, true);
                }
                vSetHead(ELeVampHead.LongFace);
				m_SoundSFX.vPlayRandomOneShot(m_SoundHit);
				m_SoundDIA.vPlaySoundFromContainer(m_SoundVOHurt);
			}
			else if (poAttackerComponent.GetType() == typeof(Spudzy))
			{
                if (bInBatVariant())
                {
                    vPlayAnimation(m_AnimHurtFly, WrapMode.Once, true);
                }
                else
                {
                    vPlayAnimation(m_AnimHurtBySpudzy, WrapMode.Once, true);
                }
				vSetHead(ELeVampHead.O);
				m_SoundSFX.vPlayRandomOneShot(m_SoundHit);
				m_SoundDIA.vPlaySoundFromContainer(m_SoundVOHurt);
			}
			else
			{
                if (bInBatVariant())
                {
                    vPlayAnimation(m_AnimHurtFly, WrapMode.Once, true);
                }
                else
                {
                    vPlayAnimation(m_AnimHurtByClovis, WrapMode.Once, true);
                }
				vSetHead(ELeVampHead.LongFace);
				m_SoundSFX.vPlayRandomOneShot(m_SoundHit);
				m_SoundDIA.vPlaySoundFromContainer(m_SoundVOHurt);
			}
		}

        VFXManager.poPlayAtPosition(m_VFXHurt, m_Transform);

		m_StateMachine.vSetStateUpdateCoroutine("vStateUpdateHurt");
	}

	private IEnumerator vStateUpdateHurt()
	{
		while (m_StateMachine.eGetCurrentState() == EStateMachineState.Hurt)
		{
			vUpdateMotionState();

			if (m_StateMachine.eGetCurrentState() != EStateMachineState.Hurt)
			{
				break;
			}

			if (!m_Animation.isPlaying || AnimationFunctions.bIsBlendingOut(m_AnimStateCurrent, m_CrossFadeTime))
			{
				m_StateMachine.bProcessEvent(EStateMachineEvent.Done);
				break;
			}
			yield return true;
		}
		yield return true;
	}


	//
	// dead
	//
	private void vStateInitDead()
	{
		// Plays the camera zoom, the death clip and voice, then records end-of-run missions,
		// challenges and the coin achievement before the death sequence starts.
		vSetMotionState(ELeVampMotionState.Walk); // something that results in zero delta position
        if (Camera.main == null)
        {
			ELREBEXDebug.vLogWarning("Invalid camera specified!");
        }
        else
        {
            Camera.main.animation.Stop("ResetCamera");
            Camera.main.animation.Play("GameOverZoom");
        }

        vPlayAnimation(m_AnimDie, WrapMode.Loop, true);
		m_SoundDIA.vPlaySoundFromContainer(m_SoundVODeath);

        AudioManager.vPlayGameOverStingerAndFade(1.25f);
        AudioManager.vResetPowerUpCount();

        float fDistance = Treadmill.poGetInstance().fGetTotalDistance();

        if (fDistance >= MissionManager.fGetGoal(ref m_MissionNoPowerupNDistance, "MissionNoPowerupNDistance"))
        {
            MissionManager.vSetComplete(ref m_MissionNoPowerupNDistance, "MissionNoPowerupNDistance");
        }

        if (fDistance >= ChallengeManager.fGetGoal(ref m_ChallengeNoPowerupNDistance, "MissionNoPowerupNDistance"))
        {
            ChallengeManager.vSetComplete(ref m_ChallengeNoPowerupNDistance, "MissionNoPowerupNDistance");
        }

        // The achievement is earned only when the coin count equals the goal exactly.
        if (SessionData.nGetCoins() == (int) SocialManager.fGetAchievementGoal(ref m_AchievementFathersFootsteps, EAchievement.FathersFootsteps))
        {
            SocialManager.vEarnAchievement(ref m_AchievementFathersFootsteps, EAchievement.FathersFootsteps);
        }

        MissionManager.vAdjustProgress(ref m_MissionGetCaughtNMobs, "MissionGetCaughtNMobs", 1.0f);
        ChallengeManager.vAdjustProgress(ref m_ChallengeGetCaughtNMobs, "MissionGetCaughtNMobs", 1.0f);

        float fDistanceNow = Treadmill.poGetInstance().fGetTotalDistance();
        float fDistanceGoal = MissionManager.fGetGoal(ref m_MissionGetCaughtDistance, "MissionGetCaughtDistance");
        // Example: a goal of 2000 completes for any distance from 2000 to 2500 inclusive.
        if (fDistanceNow >= fDistanceGoal && fDistanceNow <= (fDistanceGoal + 500.0f))
        {
            MissionManager.vSetComplete(ref m_MissionGetCaughtDistance, "MissionGetCaughtDistance");
        }
        float fChallengeDistanceGoal = ChallengeManager.fGetGoal(ref m_ChallengeGetCaughtDistance, "MissionGetCaughtDistance");
        if (fDistanceNow >= fChallengeDistanceGoal && fDistanceNow <= (fChallengeDistanceGoal + 500.0f))
        {
            ChallengeManager.vSetComplete(ref m_ChallengeGetCaughtDistance, "MissionGetCaughtDistance");
        }

        // These two are completed on every death, with no distance check.
        MissionManager.vSetComplete(ref m_MissionNDistanceNoHazard, "MissionNDistanceNoHazard");
        ChallengeManager.vSetComplete(ref m_ChallengeNDistanceNoHazard, "MissionNDistanceNoHazard");

		m_StateMachine.vSetStateUpdateCoroutine("vStateUpdateDead");

		// With a screen-close object, the HUD is hidden and the closing effect starts;
		// vScreenClosed signals its end.
		if (m_ScreenCloseObject)
		{
            vDisableHUD();
            m_ScreenCloseObject.SetActive(true);
		}
	}

	/// <summary>
	/// Waits for the screen close while still updating motion, then places the close object and
	/// dead text in front of the camera and fades the text in. It preloads the three result scenes,
	/// waits, waits for loading, and finally fades to black or calls TransitionFromDeath directly.
	/// </summary>
	private IEnumerator vStateUpdateDead()
	{
		bool bSkip = false;
		if (m_ScreenCloseObject)
		{
			while (!m_ScreenClosed && !bSkip)
			{
                vUpdateMotionState();
				yield return true;
			}
		}

        Camera.main.animation.Stop("GameOverZoom");
        Transform poCameraTransform = Camera.main.transform;

		if (m_ScreenCloseTransform)
		{
            // The offset is in world axes, not camera-relative. Example: distance 2 places it at
            // camera plus (0.2, -0.8, 2).
            m_ScreenCloseTransform.position = poCameraTransform.position + (new Vector3(0.1f, -0.4f, 1.0f) * m_ScreenClose.m_Distance);
		}
		if (m_DeadTextObject)
		{
			m_DeadTextObject.SetActive(true);
            m_DeadTextTransform.position = poCameraTransform.position + poCameraTransform.forward.normalized * m_ScreenClose.m_Distance;
			UILabel poUILabel = m_DeadTextObject.GetComponent<UILabel>();
			if (poUILabel && m_DeadTextFadeTime > 0.0f)
			{
                poUILabel.alpha = 0.0f;
                while (poUILabel.alpha < 1.0f && !bSkip)
                {
					// Skipping needs both the delay in state and at least one finger down.
					if (m_StateMachine.fGetTimeInState() >= m_GameOverSkipDelay && TouchRaycast.nGetFingersDown() >= 1)
					{
						bSkip = true;
						
					}

                    // Example: a fade time of 0.5 at 60 frames per second adds about 0.033 per
                    // frame, reaching 1 in about 30 frames.
                    poUILabel.alpha = Mathf.Min(1.0f, poUILabel.alpha + ((Time.deltaTime * 1.0f) / m_DeadTextFadeTime));
                    yield return true;
                }
				poUILabel.alpha = 1.0f;

                // preload aar/summary/medal scenes
                if (!SceneManager.isSceneLoaded(c_szAARScene))
                {
                    // Scenes are only loaded if absent, so repeated deaths reuse ones already
                    // loaded.
                    SceneManager.LoadScene(c_szAARScene);
                }
                if (!SceneManager.isSceneLoaded(c_szChallengeCompleteScreenScene))
                {
                    SceneManager.LoadScene(c_szChallengeCompleteScreenScene);
                }
                if (!SceneManager.isSceneLoaded(c_szMissionCompleteScreenScene))
                {
                    SceneManager.LoadScene(c_szMissionCompleteScreenScene);
                }

                // wait a few seconds
                float fTimer = m_DeadTextWaitTime;
				while (fTimer > 0.0f && !bSkip)
				{
					if (m_StateMachine.fGetTimeInState() >= m_GameOverSkipDelay && TouchRaycast.nGetFingersDown() >= 1)
					{
						bSkip = true;
					}
					fTimer -= Time.deltaTime;
					yield return true;
				}

				// wait until the scenes have finished loading
				while (!SceneManager.isSceneLoaded(c_szAARScene) || !SceneManager.isSceneLoaded(c_szMissionCompleteScreenScene) || !SceneManager.isSceneLoaded(c_szChallengeCompleteScreenScene))
				{
					yield return true;
				}
			}
		}

      // Passes this method's name and GameObject to FadeToBlack. Without a fade instance the
      // transition runs at once.
      if (FullscreenFade.poGetInstance())
      {
         FullscreenFade.FadeToBlack("TransitionFromDeath", gameObject, 0.0f);
      }
      else
      {
         TransitionFromDeath();
      }
	}

	/// <summary>
	/// Picks the mission-complete scene if any mission slot is complete, else the
	/// challenge-complete scene if any challenge slot is, else the AAR scene. Then it records a
	/// completed game, disables gameplay and the environment, and enables the chosen scene.
	/// </summary>
	private void TransitionFromDeath()
	{
        // fade in to aar output
        FullscreenFade.FadeFromBlack(string.Empty, null, 0.0f);

        // determine which scene to load

		bool bMissionComplete = false;
        string szDestinationSceneName = c_szAARScene;

        if (MissionManager.nGetActiveMissions() > 0)
        {
            // Checks every slot up to the configured maximum, not only as many as
            // nGetActiveMissions reports.
            for (int i = MissionManager.poGetInstance().m_MaxActiveMissions, j = 0; j < i; j++)
            {
                if (MissionManager.bComplete(j))
                {
                    szDestinationSceneName = c_szMissionCompleteScreenScene;
					bMissionComplete = true;
                    break;
                }
            }
        }

		if (ChallengeManager.nGetActiveChallenges() > 0 && !bMissionComplete)
        {
            for (int i = ChallengeManager.poGetInstance().m_MaxActiveChallenges, j = 0; j < i; j++)
            {
                if (ChallengeManager.bComplete(j))
                {
                    szDestinationSceneName = c_szChallengeCompleteScreenScene;
                    break;
                }
            }
        }

        StatManager.vAdjustStat(ref m_StatGameCompleted, EStat.GameCompleted, 1.0f);
        vOnPreDisable();
        SceneManager.DisableScene("Gameplay");
        AdMob.destroyBanner();
        // The interstitial is shown only when heading to the AAR scene.
        if (szDestinationSceneName == c_szAARScene)
        {
            AdsManager.displayInterstitial();
        }
        SceneManager.EnableScene(szDestinationSceneName);

        // deactivate the entire environment
        EnvironmentManager.poGetInstance().gameObject.SetActive(false);
        
        AudioManager.vFadeAudioListener(AudioManager.MusicFadeType.In, 0.0f);

	}

	/// <summary>
	/// Lets vStateUpdateDead leave its first wait.
	/// </summary>
	public void vScreenClosed(ScreenClose poScreenClose)
	{
		m_ScreenClosed = true;
	}

	//
	// head
	//
	private void vSetHead(string szVariant)
	{
		// Maps head variant names from animation events to enum values. Unknown names log a
		// warning and leave the head unchanged.
		switch (szVariant)
		{
		case "HeadGape":
			vSetHead(ELeVampHead.Gape);
			break;
        case "HeadGrind":
            vSetHead(ELeVampHead.Grind);
            break;
        case "HeadGRR":
            vSetHead(ELeVampHead.GRR);
            break;
        case "HeadGRRBrow":
            vSetHead(ELeVampHead.GRRBrow);
            break;
        case "HeadHalfSmile":
            vSetHead(ELeVampHead.HalfSmile);
            break;
        case "HeadJoy":
            vSetHead(ELeVampHead.Joy);
            break;
        case "HeadLaugh":
            vSetHead(ELeVampHead.Laugh);
            break;
        case "HeadLongFace":
            vSetHead(ELeVampHead.LongFace);
            break;
        case "HeadO":
            vSetHead(ELeVampHead.O);
            break;
        case "HeadBite":
            vSetHead(ELeVampHead.Bite);
            break;
        case "HeadNormal":
            vSetHead(ELeVampHead.Normal);
            break;
		default:
			ELREBEXDebug.vLogWarning("LeVamp::vSetHead(" + szVariant + "): unhandled variant");
			break;
		}
	}

	/// <summary>
	/// Activates HeadDisable first, then the chosen head. Unknown values fall back to the normal
	/// head, Jitterbean uses the Jitterbean variant, and hypnosis is reactivated on top while its
	/// power-up is active.
	/// </summary>
	private void vSetHead(ELeVampHead eHead)
	{
        if (m_VariantHeadDisable != null)
        {
            m_VariantHeadDisable.vActivate();
        }

        Variant poHeadVariant = null;
		switch (eHead)
		{
		case ELeVampHead.Gape:
			poHeadVariant = m_VariantHeadGape;
			break;
        case ELeVampHead.Grind:
            poHeadVariant = m_VariantHeadGrind;
            break;
        case ELeVampHead.GRR:
            poHeadVariant = m_VariantHeadGRR;
            break;
        case ELeVampHead.GRRBrow:
            poHeadVariant = m_VariantHeadGRRBrow;
            break;
        case ELeVampHead.HalfSmile:
            poHeadVariant = m_VariantHeadHalfSmile;
            break;
        case ELeVampHead.Joy:
            poHeadVariant = m_VariantHeadJoy;
            break;
        case ELeVampHead.Laugh:
            poHeadVariant = m_VariantHeadLaugh;
            break;
        case ELeVampHead.LongFace:
            poHeadVariant = m_VariantHeadLongFace;
            break;
        case ELeVampHead.O:
            poHeadVariant = m_VariantHeadO;
            break;
        case ELeVampHead.Bite:
            poHeadVariant = m_VariantHeadBite;
            break;
		case ELeVampHead.Jitterbean:
			poHeadVariant = m_VariantJitterbean;
			break;
		default:
			poHeadVariant = m_VariantHeadNormal;
			break;
		}
		if (poHeadVariant != null)
		{
            poHeadVariant.vActivate();
		}

		if (PowerUpManager.bPowerUpActive(EPowerUp.Hypnosis))
		{
            m_VariantHypnosis.vActivate();
		}
	}

	/// <summary>
	/// Jitterbean wins over health. Example with thresholds 0.3 and 0.8: health 0.2 gives gape, 0.5
	/// gives normal and 0.8 gives joy.
	/// </summary>
	private void vSetHeadFromHealth()
	{
		ELeVampHead eHead = ELeVampHead.Normal;
		float fHealthPercent = m_Health.fGetHealthPercent();
        if (PowerUpManager.bPowerUpActive(EPowerUp.Jitterbean))
		{
			eHead = ELeVampHead.Jitterbean;
		}
		else if (fHealthPercent < m_HeadNormalHealthPercent)
		{
            eHead = ELeVampHead.Gape;
		}
		else if (fHealthPercent >= m_HeadStrongHealthPercent)
		{
            eHead = ELeVampHead.Joy;
		}
		vSetHead(eHead);
	}

	//
	// power-up
	//
	public void vPowerUpEnable(EPowerUp ePowerUp, bool bEnable)
	{
		// Routes to per-power-up handlers. Only disables are forwarded to AudioManager.
		switch (ePowerUp)
		{
		case EPowerUp.Bat:
			vBatPowerUpEnable(bEnable);
			break;
		case EPowerUp.Hypnosis:
			vHypnosisEnable(bEnable);
			break;
		case EPowerUp.Jitterbean:
			vJitterbeanEnable(bEnable);
			break;
		case EPowerUp.Sunblock:
			vSunblockEnable(bEnable);
			break;
		}

		if (!bEnable)
		{
		    AudioManager.vSetPowerUpEnable(bEnable);
		}
	}

	/// <summary>
	/// Enabling while alive sends Fly. Disabling only resets the first-entry flag, and
	/// vStateUpdateFly notices the power-up ended.
	/// </summary>
	private void vBatPowerUpEnable(bool bEnable)
	{
		m_bInitializedFlyState = false;
        if (bEnable)
		{
			if (!m_Health.bAlive())
			{
				return;
			}
            m_StateMachine.bProcessEvent(EStateMachineEvent.Fly);
		}
	}

	/// <summary>
	/// Each enable restarts the follow coroutine. Disable deactivates the variant and recycles the
	/// effect, but only when the hypnosis variant exists.
	/// </summary>
	private void vHypnosisEnable(bool bEnable)
	{
		if (bEnable)
		{
			m_SoundDIA.vPlaySoundFromContainer(m_SoundVOHypnosis);

            StopCoroutine("vHypnosisUpdate");
            StartCoroutine("vHypnosisUpdate");
		}
		else
		{
            if (m_VariantHypnosis != null)
            {
                m_VariantHypnosis.vDeactivate();

				Recycler.vRecycle(m_VFXInstanceHypnosis);
				m_VFXInstanceHypnosis = null;
            }
		}
	}

	/// <summary>
	/// Spawns one attached effect on enable and recycles it on disable. Repeated enables reuse the
	/// existing instance.
	/// </summary>
	private void vJitterbeanEnable(bool bEnable)
	{
		if (bEnable)
		{
            if (!m_VFXInstanceJitterbean)
            {
                m_VFXInstanceJitterbean = VFXManager.poPlayAttached(m_VFXJitterbean, m_Transform, false);
            }
		}
		else
		{
            if (m_VFXInstanceJitterbean)
            {
                Recycler.vRecycle(m_VFXInstanceJitterbean);
                m_VFXInstanceJitterbean = null;
            }
        }
	}

	/// <summary>
	/// Each frame while hypnosis lasts, it hides the effect while tripping or while the Spudzy hurt
	/// clip plays. Otherwise it spawns the effect facing left once and keeps it on the hypnosis
	/// bone. When the power-up ends it disables hypnosis itself.
	/// </summary>
	private IEnumerator vHypnosisUpdate()
	{
		while (PowerUpManager.bPowerUpActive(EPowerUp.Hypnosis))
		{
			bool bPlayVFX = true;
			switch (m_StateMachine.eGetCurrentState())
			{
			case EStateMachineState.Trip:
				bPlayVFX = false;
				break;
			case EStateMachineState.Hurt:
				bPlayVFX = !m_Animation.IsPlaying(m_AnimHurtBySpudzy.name);
				break;
			}
			if (bPlayVFX)
			{
                if (!m_VFXInstanceHypnosis)
                {
                    m_VFXInstanceHypnosis = VFXManager.poPlayAtPosition(m_VFXHypnosis, m_VFXHypnosisTransform);
					Quaternion rLookLeft = Quaternion.LookRotation(Vector3.left);
					if (m_VFXInstanceHypnosis != null && m_VFXInstanceHypnosis.rotation != rLookLeft)
					{
						m_VFXInstanceHypnosis.rotation = rLookLeft;
					}
                }

                if (m_VFXInstanceHypnosis && m_VFXHypnosisTransform && 
                    m_VFXInstanceHypnosis.position != m_VFXHypnosisTransform.position)
                {  
                    m_VFXInstanceHypnosis.position = m_VFXHypnosisTransform.position;
                }
			}
            else if (m_VFXInstanceHypnosis)
            {
                Recycler.vRecycle(m_VFXInstanceHypnosis);
                m_VFXInstanceHypnosis = null;
            }

			yield return true;
		}
		vHypnosisEnable(false);
		yield return true;
	}

	/// <summary>
	/// Enable activates the variant, plays the effect and starts a watcher. Disable deactivates the
	/// variant, stops the watcher, resets session sunblocks and reapplies the saved skin.
	/// </summary>
	private void vSunblockEnable(bool bEnable)
	{
		if (bEnable)
		{
			if (m_VariantSunblock != null)
			{
				m_VariantSunblock.vActivate();
			}
            VFXManager.poPlayAtPosition(m_VFXSunblock, m_Transform);

            StopCoroutine("vSunblockUpdate");
            StartCoroutine("vSunblockUpdate");
		}
		else
		{

			if (m_VariantSunblock != null)
			{
				m_VariantSunblock.vDeactivate();
			}

            StopCoroutine("vSunblockUpdate");
            SessionData.vResetSunblocks();
            m_SkinVariant.vActivate();
		}
	}

	/// <summary>
	/// Polls each frame and disables sunblock once the power-up ends.
	/// </summary>
	private IEnumerator vSunblockUpdate()
	{
		while (PowerUpManager.bPowerUpActive(EPowerUp.Sunblock))
		{
			yield return true;
		}
		vSunblockEnable(false);
		yield return true;
	}
    /// <summary>
    /// Animation event targets reached through vCallback.
    /// </summary>
    private void vPlayRandomAttackWhooshSFX()
    { 
        m_SoundSFX.vPlayRandomOneShot(m_SoundAttackWhoosh);
    }

    private void vPlayWingFlapSFX()
    { 
        m_SoundSFX.vPlayRandomOneShot(m_SoundWingFlap);
    }

	//
	// charms 
	// 
	private void vTinyBladderInit()
	{
		// Starts or restarts the timer only when the charm is enabled, so each healthy pig
		// refreshes it to the full time.
		if (!CharmCurseManager.bItemEnabled(ECharmCurse.TinyBladder))
		{
			return;
		}
		m_TinyBladderTimeRemaining = m_TinyBladderTime;
	}

    /// <summary>
    /// Sends an end-condition event, then session time, francs collected and francs per minute as
    /// separate events, plus one event per score and time milestone reached.
    /// </summary>
    public static void vFlurrySession(string szCondition)
    {
        FlurryAgent flurry = FlurryAgent.Instance;
        string szLogEvent = "GameplayTime_Flurry";
        Dictionary<string, string> webparams = new Dictionary<string, string>();
        float fSessionTime;
        int nFrancsCollected;
        int nFrancsPerMin;
        int nScore;
        int[] anScoreMilestones;
        int[] anTimeMilestones;

        webparams.Add("EndCondition", szCondition);
        flurry.logEvent(szLogEvent, webparams);

        // Session time is floored at 1 second, so the per-minute division never divides by zero.
        // Example: 30 francs in 90 seconds gives 20 per minute.
        fSessionTime = Mathf.Max(1, StatManager.fGetStatSession(ref m_StatTimeSpentInGame, EStat.TimeSpentInGame));

        flurry = FlurryAgent.Instance;
        szLogEvent = "GameplayTime_Accurate";
        webparams = new Dictionary<string, string>();
        webparams.Add("Time(seconds)", ((int) fSessionTime).ToString());
        flurry.logEvent(szLogEvent, webparams);

        nFrancsCollected = (int) StatManager.fGetStatSession(ref m_StatFrancCollected, EStat.FrancCollected);

        flurry = FlurryAgent.Instance;
        szLogEvent = "GameplayTime_Accurate";
        webparams = new Dictionary<string, string>();
        webparams.Add("Francs/game", nFrancsCollected.ToString());
        flurry.logEvent(szLogEvent, webparams);

        nFrancsPerMin = (int) ((60 * nFrancsCollected) / fSessionTime);

        flurry = FlurryAgent.Instance;
        szLogEvent = "GameplayTime_Accurate";
        webparams = new Dictionary<string, string>();
        webparams.Add("Francs/minute", nFrancsPerMin.ToString());
        flurry.logEvent(szLogEvent, webparams);

        nScore = (int) StatManager.fGetStatSession(ref m_StatScore, EStat.Score);

        anScoreMilestones = new int[] { 10000, 20000, 50000, 100000, 200000, 500000, 1000000 };

        // Every milestone at or below the score is sent, so a score of 60000 logs 10000, 20000 and
        // 50000.
        foreach (int nMilestone in anScoreMilestones)
        {
            if (nScore >= nMilestone)
            {
                flurry = FlurryAgent.Instance;
                szLogEvent = "GameplayTime_Accurate";
                webparams = new Dictionary<string, string>();
                webparams.Add("ScoreMilestone", nMilestone.ToString());
                flurry.logEvent(szLogEvent, webparams);
            }
        }

        // Same rule for whole seconds of session time. Example: 100 seconds logs 15, 30, 45, 60
        // and 90.
        anTimeMilestones = new int[] { 15, 30, 45, 60, 90, 120, 150, 180, 210, 240, 270, 300, 360, 420, 480, 540, 600 };

        foreach (int nMilestone in anTimeMilestones)
        {
            if (((int) fSessionTime) >= nMilestone)
            {
                flurry = FlurryAgent.Instance;
                szLogEvent = "GameplayTime_Accurate";
                webparams = new Dictionary<string, string>();
                webparams.Add("TimeMilestone", StatManager.szGetTimeString(nMilestone, false));
                flurry.logEvent(szLogEvent, webparams);
            }
        }
    }

	//
	// ICallbackListener
	//
	public void vCallback(string szCallback)
	{
		// Named animation events are dispatched here. Unknown names log an error.
		switch (szCallback)
		{
		case "vAnimEvent_Damage":
			vAnimEvent_Damage();
			break;
        case "vPlayRandomAttackWhooshSFX":
            vPlayRandomAttackWhooshSFX();
            break;
        case "vPlayWingFlapSFX":
            vPlayWingFlapSFX();
            break;
		case "vSetHeadFromHealth":
			vSetHeadFromHealth();
			break;
		default:
			ELREBEXDebug.vLogError("LeVamp::vCallback(" + szCallback + "): unhandled");
			break;
		}
	}

	/// <summary>
	/// No int, float or Object callbacks are handled. These overloads only log the name as an
	/// error.
	/// </summary>
	public void vCallback(string szCallback, int nData)
	{
		ELREBEXDebug.vLogError("LeVamp::vCallback(" + szCallback + "): unhandled");
	}

	public void vCallback(string szCallback, float fData)
	{
		ELREBEXDebug.vLogError("LeVamp::vCallback(" + szCallback + "): unhandled");
	}

	/// <summary>
	/// Only vSetHead takes string data, which is passed on as the head variant name.
	/// </summary>
	public void vCallback(string szCallback, string szData)
	{
		switch (szCallback)
		{
		case "vSetHead":
			vSetHead(szData);
			break;
		default:
			ELREBEXDebug.vLogError("LeVamp::vCallback(" + szCallback + "): unhandled");
			break;
		}
	}

	public void vCallback(string szCallback, Object poObject)
	{
		ELREBEXDebug.vLogError("LeVamp::vCallback(" + szCallback + "): unhandled");
	}

	//
	// disable
	//
	public static void vOnPreDisable()
	{
		// Called before the gameplay scene is disabled. It prepares the model for recycling and
		// notifies Mob, and does nothing without an instance or model.
		if (!s_poSingleton || !s_poSingleton.m_Model)
		{
			return;
		}

		s_poSingleton.m_Model.vOnPreRecycle();
        Mob.vOnPreDisable();
	}
}
