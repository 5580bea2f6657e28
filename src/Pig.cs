/*
 * Runs one pig through a state machine with these states: idle, hypnosis, flee, flick, land, eat,
 * explode and drown, and reports its outcomes to the score, mission, challenge, stat and
 * achievement managers. Awake caches components and trigger children. OnEnable resets per-life
 * fields and starts vGetReady, which waits for the model and the player before it begins the
 * PigStateMachine. From then on the state machine calls back vStateInit and vStateExit. Each init
 * switches the touch collider and triggers on or off and registers a named update coroutine.
 * Static fields are shared by every pig: cached upgrades and missions, the flee distance measured
 * once, the active-pig list that Bacon Explosion uses, and the stream counter.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The two required components are fetched in Awake with GetComponent, so they must sit on the same
/// GameObject as this script.
/// </summary>
[RequireComponent(typeof(BatsCharacterMotor))]
[RequireComponent(typeof(PigStateMachine))]
public class Pig : CBaseComponent, IStateMachineOwner, ITouchable, ITriggerListener {
    public float m_CrossFadeTime = 0.1f;
    /// <summary>
    /// Added to the player's current walk speed on every flee frame. For example, a walk speed of 5
    /// and a gain of 1.5 gives 6.5 along X.
    /// </summary>
    public float m_FleeSpeedGain;
    /// <summary>
    /// Vertical gravity handed to the motor in vStateInitFlee, while the pig runs or falls.
    /// </summary>
    public float m_FleeGravity;
    /// <summary>
    /// With m_PerfectFlickTimeMax this sets the flight time of a perfect flick. In the front plane
    /// the time is lerped between the two by launch angle. In the back plane the maximum is always
    /// used.
    /// </summary>
    public float m_PerfectFlickTimeMin;
    public float m_PerfectFlickTimeMax;
    /// <summary>
    /// X distance between the predicted landing point of a first flick and the predicted player
    /// position, below which the throw is replaced by a perfect one in the front plane.
    /// </summary>
    public float m_PerfectFrontFlickRadius;
    public float m_PerfectBackFlickRadius;
    /// <summary>
    /// Vertical acceleration during a flick. The flight maths uses y = vy*t + g*t*t/2, so a
    /// downward pull is a negative value here.
    /// </summary>
    public float m_FlickGravity;
    /// <summary>
    /// Converts normalized screen swipe speed to meters per second. The X factor is further
    /// multiplied by the screen aspect ratio in vFlick.
    /// </summary>
    public float m_FrontFlickVelocityScreenToMeters;
    /// <summary>
    /// The X range clamps the magnitude of horizontal speed. The Y range clamps the signed vertical
    /// speed of a first flick, and its max bounds later flicks in either direction.
    /// </summary>
    public Vector2 m_FrontMinFlickVelocity;
    public Vector2 m_FrontMaxFlickVelocity;
    public float m_BackFlickVelocityScreenToMeters;
    public Vector2 m_BackMinFlickVelocity;
    public Vector2 m_BackMaxFlickVelocity;
    /// <summary>
    /// When set, every allowed flick tries the perfect, player-targeting velocity first.
    /// </summary>
    public bool m_FlickPerfectly;
    /// <summary>
    /// Cooldown in seconds, started on each flick, during which non-forced flicks are ignored.
    /// </summary>
    public float m_ReFlickTime;
    public float m_DownwardSwipeAngleMin; // Minimum angle downward to flick while headed towards player.
    public Vector2 m_BaconExplosionScreenVelocityMin;
    public Vector2 m_BaconExplosionScreenVelocityMax;
    /// <summary>
    /// Z the pig is held at or above while flying, through the motor's minimum Z, and the Z it is
    /// snapped to when a landing ends.
    /// </summary>
    public float m_LandEndZ;
    /// <summary>
    /// Drown velocity and gravity replace the motor's values when the Drown state starts.
    /// </summary>
    public Vector3 m_DrownVelocity;
    public Vector3 m_DrownGravity;
    /// <summary>
    /// Distance from the drown start point after which the pig is recycled. It is compared squared.
    /// </summary>
    public float m_DrownDisableDistance;
    /// <summary>
    /// A positive value makes this a blood pig, decided in Start. The value is also passed to the
    /// player's bEatMe.
    /// </summary>
    public float m_HealthToGive;
    /// <summary>
    /// Score given by garlic pigs that explode, drown, or are flicked and then disabled without
    /// being eaten.
    /// </summary>
    public float m_Points;
    public Vector3 m_FloatingTextOffset;
    /// <summary>
    /// Session seconds after which a fleeing blood pig starts its tutorial prompt.
    /// </summary>
    public float m_IntroPigTutorialTime;
    /// <summary>
    /// Touch sphere radius used when the pig is not in the front plane. Front-plane pigs keep the
    /// radius from the prefab.
    /// </summary>
    public float m_BackPlaneTouchRadius;
    public AnimationClip m_AnimIdle;
    public AnimationClip m_AnimFlee;
    public AnimationClip m_AnimFlickLeft;
    public AnimationClip m_AnimFlickRight;
    public AnimationClip m_AnimFall;
    public AnimationClip m_AnimDrown;
    public AnimationClip m_AnimHypnosis;
    public AnimationClip m_AnimLand;
    public GameObject m_VFXCollectCoin;
    public GameObject m_VFXDrown;
    public GameObject m_VFXEat;
    public GameObject m_VFXEatB;
    public GameObject m_VFXFlick;
    public GameObject m_VFXFlickTrail;
    /// <summary>
    /// Name of the child transform the flick trail attaches to. Start falls back to the root when
    /// the lookup fails.
    /// </summary>
    public string m_VFXFlickTrailBone;
    public GameObject m_VFXMiss;
    public GameObject m_VFXConstant;
    public GameObject m_VFXToughPorkLand;
    public GameObject m_VFXHypnosis;
    public AudioHelper.AudioSourceContainer m_SoundDIA;
    public AudioHelper.AudioSourceContainer m_SoundSFX;
    public AudioHelper.AudioClipContainer m_SoundFlickSFX;
    public AudioHelper.AudioClipContainer m_SoundSplatSFX;
    public AudioHelper.AudioClipContainer m_SoundVOFlicked;
    public AudioHelper.AudioClipContainer m_SoundVOFlee;
    public AudioHelper.AudioClipContainer m_soundSplash;
    public AudioHelper.AudioClipContainer m_SoundEatenWithCoins;
    public AudioHelper.AudioClipContainer m_SoundPigLand;

    /// <summary>
    /// Filled lazily in vGetReady, after the model is ready, rather than in Awake.
    /// </summary>
    private Animation m_Animation;
    private AnimationEventList m_AnimationEventList;
    private PigStateMachine m_StateMachine;
    private BatsCharacterMotor m_BatsCharacterMotor;
    private Transform m_Transform;
    /// <summary>
    /// Sphere on the child named Collider_Touch. States turn its GameObject on or off to control
    /// when the pig can be flicked, and flick init restores its radius.
    /// </summary>
    private SphereCollider m_ColliderTouch;
    /// <summary>
    /// Each trigger is found as a named child in Awake. vOnTriggerEnter tells them apart by
    /// reference.
    /// </summary>
    private TriggerDirect m_TriggerFlee;
    private TriggerDirect m_TriggerBumpCoin;
    private TriggerDirect m_TriggerBumpPig;
    private TriggerDirect m_TriggerPrepareToEat;
    private TriggerDirect m_TriggerEat;
    private TriggerDirect m_TriggerUnspawnCoin;
    private Transform m_FlickTrailParentTransform;
    /// <summary>
    /// Set in Start from m_HealthToGive. It selects the blood or garlic branch of nearly every rule
    /// in this class.
    /// </summary>
    private bool m_IsBloodPig;
    /// <summary>
    /// Shared by all pigs. The first blood pig to get ready measures the flee box, and every later
    /// pig reuses the result.
    /// </summary>
    private static bool m_InitializedTriggerDistances = false;
    private static float m_TriggerFleeDistanceX = 0.0f;
    private Variant m_VariantHypnosis;
    private ShadowCard m_ShadowCard;
    /// <summary>
    /// Prefab radius saved in Awake so vGetReady and vStateInitFlick can restore it after changing
    /// it.
    /// </summary>
    private float m_OriginalTouchRadius;
    /// <summary>
    /// False until Start. Unity runs OnEnable before Start on first activation, so the first vReset
    /// is skipped and Start calls vReset itself.
    /// </summary>
    private bool m_Initialized;
    private Vector3 m_vecDrownStartPosition;
    private Transform m_VFXInstanceConstant;
    private Transform m_VFXInstanceFlickTrail;
    private Transform m_VFXInstanceHypnosis;
    /// <summary>
    /// Flicks since the last idle or landing. Zero turns on the downward-swipe filter, the
    /// first-flick Y clamp and the perfect-landing snap. The count is compared with the Double Pig
    /// Flick limit.
    /// </summary>
    private int m_Flicks;
    /// <summary>
    /// Ground contacts after a fall or flick. A second landing always kills, even with Tough Pork.
    /// </summary>
    private int m_Landings;
    /// <summary>
    /// Counted down in the flee, flick and land updates using SessionData's real delta time. vFlick
    /// refuses non-forced flicks while it is above zero.
    /// </summary>
    private float m_ReFlickTimeRemaining;
    /// <summary>
    /// True while the motor reports no ground during flee. It lets the next grounded frame count as
    /// a landing.
    /// </summary>
    private bool m_Falling;
    /// <summary>
    /// Z at the start of the landing animation, lerped toward m_LandEndZ.
    /// </summary>
    private float m_LandStartZ;
    /// <summary>
    /// Coin value gathered while fleeing with Piggy Bank, paid out only if the pig is eaten.
    /// </summary>
    private int m_Coins;
    private bool m_HasBeenFlicked;
    /// <summary>
    /// Flight time since the first flick of a run of flicks. It is not cleared on a re-flick, so a
    /// double flick adds up toward the When Pigs Fly goal.
    /// </summary>
    private float m_FlickTimer;
    /// <summary>
    /// Set when the prepare-to-eat trigger fires. It feeds the near-miss mission if the pig is then
    /// not eaten.
    /// </summary>
    private bool m_AlmostEaten;
    /// <summary>
    /// Horizontal distance run during flee, reported as a best-value herd mission.
    /// </summary>
    private float m_FleeDistance;
    private bool m_HasFled;
    private Model m_Model;
    /// <summary>
    /// Set when a fleeing pig leaves the ground. Landing or being eaten afterward earns Second
    /// Wind.
    /// </summary>
    private bool m_FellOverCliff;
    /// <summary>
    /// Last state passed to vStateInit. OnDisable reads it to tell an eaten pig from a lost one.
    /// </summary>
    private EStateMachineState m_LatestState;
    /// <summary>
    /// Screen X fraction, from 0 to 1, where the last flick started. vEat reads it for Side Pork.
    /// </summary>
    private float m_FlickX;
    /// <summary>
    /// Makes each SessionData fleeing increment matched by exactly one decrement, whether flee
    /// exits normally or the pig is disabled mid-flee.
    /// </summary>
    private bool m_IncrementedFleeing;
    /// <summary>
    /// Prevents OnDisable from scoring a garlic pig a second time after explode or drown already
    /// scored it.
    /// </summary>
    private bool m_PointsAwarded;
    /// <summary>
    /// Static upgrade handles, fetched once in the first pig's Awake and shared by all pigs.
    /// </summary>
    private static Upgrade m_UpgradeBaconCologne = null;
    private static Upgrade m_UpgradeDoublePigFlick = null;
    private static Upgrade m_UpgradePiggyBank = null;
    private static Upgrade m_UpgradeSwimLesson = null;
    private static Upgrade m_UpgradeToughPork = null;
    // Achievements
    private static AchievementDefinition m_AchievementSidePork = null;
    /// <summary>
    /// Achievement, mission, challenge and stat handles start null and are passed by ref to the
    /// manager calls with a lookup key. A mission and its challenge share the same key string.
    /// </summary>
    private static AchievementDefinition m_AchievementSecondWind = null;
    private static AchievementDefinition m_AchievementWhenPigsFly = null;
    private static AchievementDefinition m_AchievementButCanYouMakeHimDrink = null;
    // Missions
    private static Mission m_MissionPigAirNSeconds = null;
    private static Mission m_MissionNPigsAtMax = null;
    private static Mission m_MissionEatNBloodPigs = null;
    private static Mission m_MissionEatNBloodPigsOneGame = null;
    private static Mission m_MissionCatchNBloodPigsInARow = null;
    private static Mission m_MissionNGarlicToss = null;
    private static Mission m_MissionNearMissNBloodPigs = null;
    private static Mission m_MissionWasteNPigs = null;
    private static Mission m_MissionFlyEatNBloodPigs = null;
    private static Mission m_MissionNFrancsBumped = null;
    private static Mission m_MissionHerdPigNDistance = null;
    private static Mission m_MissionFlingNPigsBeforeFlee = null;
    private static Mission m_MissionStreamNGarlicPigs = null;
    // Challenges
    private static Challenge m_ChallengePigAirNSeconds = null;
    private static Challenge m_ChallengeNPigsAtMax = null;
    private static Challenge m_ChallengeEatNBloodPigs = null;
    private static Challenge m_ChallengeEatNBloodPigsOneGame = null;
    private static Challenge m_ChallengeCatchNBloodPigsInARow = null;
    private static Challenge m_ChallengeNGarlicToss = null;
    private static Challenge m_ChallengeNearMissNBloodPigs = null;
    private static Challenge m_ChallengeWasteNPigs = null;
    private static Challenge m_ChallengeFlyEatNBloodPigs = null;
    private static Challenge m_ChallengeNFrancsBumped = null;
    private static Challenge m_ChallengeHerdPigNDistance = null;
    private static Challenge m_ChallengeFlingNPigsBeforeFlee = null;
    private static Challenge m_ChallengeStreamNGarlicPigs = null;
    // Stat
    private static Stat m_StatMostBloodPigCaught = null;
    private static Stat m_StatMostBloodPigFlung = null;
    private static Stat m_StatMostGarlicPigFlung = null;
    private static Stat m_StatTimeSpentInGame = null;
    // Other
    private static List<Pig> m_ActivePigs = new List<Pig>();
    /// <summary>
    /// Public counter shared by all pigs. It grows by one on every drown and is compared with the
    /// But Can You Make Him Drink goal.
    /// </summary>
    public static float m_PigStreams = 0.0f;

    /// <summary>
    /// Caches components and registers this pig as the listener for its six trigger children.
    /// Static upgrade lookups run only while their fields are still null.
    /// </summary>
    private void Awake() {
        // Get components.
        m_StateMachine = GetComponent<PigStateMachine>();
        // Registers this object as the owner that receives the state machine's init and exit
        // callbacks.
        m_StateMachine.vSetOwner(this, this);
        m_BatsCharacterMotor = GetComponent<BatsCharacterMotor>();
        m_ShadowCard = GetComponent<ShadowCard>();
        m_Transform = _transform;
        // Looks up the direct child by name. A missing child leaves m_ColliderTouch null, and
        // every later use checks it.
        Transform poColliderTouch = m_Transform.FindChild("Collider_Touch");
        if( poColliderTouch ) {
            m_ColliderTouch = poColliderTouch.GetComponent<SphereCollider>();
            if( m_ColliderTouch )
                m_OriginalTouchRadius = m_ColliderTouch.radius;
        }
        // Get triggers.
        m_TriggerFlee = TriggerDirect.poSetListener("Trigger_Flee", m_Transform, this, false);
        m_TriggerBumpCoin = TriggerDirect.poSetListener("Trigger_BumpCoin", m_Transform, this, false);
        m_TriggerBumpPig = TriggerDirect.poSetListener("Trigger_BumpPig", m_Transform, this, false);        
        m_TriggerPrepareToEat = TriggerDirect.poSetListener("Trigger_PrepareToEat", m_Transform, this, false);
        m_TriggerEat = TriggerDirect.poSetListener("Trigger_Eat", m_Transform, this, false);
        m_TriggerUnspawnCoin = TriggerDirect.poSetListener("Trigger_UnspawnCoin", m_Transform, this, false);
        // Cache upgrade references.
        if( m_UpgradeBaconCologne == null )
            m_UpgradeBaconCologne = UpgradeManager.poGetUpgrade("UpgradeBaconCologne");
        if( m_UpgradeDoublePigFlick == null )
            m_UpgradeDoublePigFlick = UpgradeManager.poGetUpgrade("UpgradeDoublePigFlick");
        if( m_UpgradePiggyBank == null )
            m_UpgradePiggyBank = UpgradeManager.poGetUpgrade("UpgradePiggyBank");
        if( m_UpgradeSwimLesson == null )
            m_UpgradeSwimLesson = UpgradeManager.poGetUpgrade("UpgradeSwimLesson");
        if( m_UpgradeToughPork == null )
            m_UpgradeToughPork = UpgradeManager.poGetUpgrade("UpgradeToughPork");
        // Get more components.
        m_Model = _gameobject.GetComponent<Model>();
        m_AnimationEventList = _gameobject.GetComponent<AnimationEventList>();
        // Register SFX.
        AudioManager.vRegisterAudioSource(m_SoundDIA.m_AudioSource);
        AudioManager.vRegisterAudioSource(m_SoundSFX.m_AudioSource);
    }
    
    /// <summary>
    /// Runs each time the pig is enabled, including when it is reused after recycling. Per-life
    /// fields are cleared first, then the coroutine waits for dependencies before the state machine
    /// starts.
    /// </summary>
    private void OnEnable() {
        vReset();
        StartCoroutine(vGetReady());
    }
    
    /// <summary>
    /// Cleans up a pig leaving play. It balances the fleeing counters, drops it from m_ActivePigs,
    /// switches off every trigger, records the outcome of a flicked pig that wasn't eaten, and
    /// turns it to face +X playing the flee loop with no crossfade.
    /// </summary>
    private void OnDisable() {
        if( m_ShadowCard )
            m_ShadowCard.enabled = false;
        if( m_IncrementedFleeing ) {
            if( m_IsBloodPig )
                SessionData.m_BloodPigsFleeing--;
            else
                SessionData.m_GarlicPigsFleeing--;
            m_IncrementedFleeing = false;
        }
        m_ActivePigs.Remove(this);
        if( m_TriggerFlee )
            m_TriggerFlee.gameObject.SetActive(false);
        if( m_TriggerBumpCoin )
            m_TriggerBumpCoin.gameObject.SetActive(false);
        if( m_TriggerBumpPig )
            m_TriggerBumpPig.gameObject.SetActive(false);
        if( m_TriggerPrepareToEat )
            m_TriggerPrepareToEat.gameObject.SetActive(false);
        if( m_TriggerEat )
            m_TriggerEat.gameObject.SetActive(false);
        if( m_TriggerUnspawnCoin )
            m_TriggerUnspawnCoin.gameObject.SetActive(false);
        // When the player object is missing or inactive, no mission, challenge or score updates
        // are made for this pig.
        if( LeVamp.poGetGameObject() && LeVamp.poGetGameObject().activeInHierarchy ) {
            // A garlic pig that was flicked and whose last state wasn't Eat counts as a toss, and
            // scores here unless explode or drown already scored it.
            if( !m_IsBloodPig && m_HasBeenFlicked && m_LatestState != EStateMachineState.Eat ) {
                MissionManager.vAdjustProgress(ref m_MissionNGarlicToss, "MissionNGarlicToss", 1.0f);
                ChallengeManager.vAdjustProgress(ref m_ChallengeNGarlicToss, "MissionNGarlicToss", 1.0f);
                if( !m_PointsAwarded ) {
                    m_PointsAwarded = true;
                    SessionData.vEntitySetScore(m_Points, m_Transform.position + m_FloatingTextOffset);
                }
            }
            // A flicked blood pig that ended outside Eat counts as wasted and breaks the
            // caught-in-a-row streak. It is also a near miss if it had reached the prepare-to-eat
            // trigger.
            if( m_IsBloodPig && m_HasBeenFlicked && m_LatestState != EStateMachineState.Eat ) {
                MissionManager.vAdjustProgress(ref m_MissionWasteNPigs, "MissionWasteNPigs", 1.0f);
                MissionManager.vSetProgress(ref m_MissionCatchNBloodPigsInARow, "MissionCatchNBloodPigsInARow", 0.0f);
                ChallengeManager.vAdjustProgress(ref m_ChallengeWasteNPigs, "MissionWasteNPigs", 1.0f);
                ChallengeManager.vSetProgress(ref m_ChallengeCatchNBloodPigsInARow, "MissionCatchNBloodPigsInARow", 0.0f);
                if( m_AlmostEaten ) {
                    MissionManager.vAdjustProgress(ref m_MissionNearMissNBloodPigs, "MissionNearMissNBloodPigs", 1.0f);
                    ChallengeManager.vAdjustProgress(ref m_ChallengeNearMissNBloodPigs, "MissionNearMissNBloodPigs", 1.0f);
                }
            }
        }
        // The rotation is only written when it differs.
        Quaternion qRotation;
        qRotation = Quaternion.LookRotation(Vector3.right);
        if( m_Transform.rotation != qRotation )
            m_Transform.rotation = qRotation;
        AnimationFunctions.bPlay(m_Animation, m_AnimFlee, m_AnimationEventList, WrapMode.Loop, 0.0f);
    }
    
    /// <summary>
    /// Clears per-life state for a reused pig. VFX instances are handed back to the Recycler and
    /// nulled so later recycles don't reuse them. The motor is reset and disabled until a state
    /// drives it.
    /// </summary>
    private void vReset() {
        if( !m_Initialized )
            return;
        m_BatsCharacterMotor.enabled = false;
        m_BatsCharacterMotor.vReset();
        Recycler.vRecycle(m_VFXInstanceConstant);
        m_VFXInstanceConstant = null;
        Recycler.vRecycle(m_VFXInstanceFlickTrail);
        m_VFXInstanceFlickTrail = null;
        Recycler.vRecycle(m_VFXInstanceHypnosis);
        m_VFXInstanceHypnosis = null;
        m_Flicks = 0;
        m_Landings = 0;
        m_ReFlickTimeRemaining = 0.0f;
        m_FlickTimer = 0.0f;
        m_Coins = 0;
        m_AlmostEaten = false;
        m_HasBeenFlicked = false;
        m_FleeDistance = 0.0f;
        m_HasFled = false;
        m_FellOverCliff = false;
        m_LatestState = EStateMachineState.None;
        m_IncrementedFleeing = false;
        m_PointsAwarded = false;
    }

    /// <summary>
    /// Runs once, after the first OnEnable. It classifies the pig, finds the trail bone and
    /// performs the reset that the first OnEnable skipped.
    /// </summary>
    private void Start() {
        m_Initialized = true;
        m_IsBloodPig = (m_HealthToGive > 0.0f);
        m_FlickTrailParentTransform = m_Transform.Find(m_VFXFlickTrailBone);
        if( !m_FlickTrailParentTransform )
            m_FlickTrailParentTransform = m_Transform;
        vReset();
    }

    /// <summary>
    /// Waits each frame for the model, then finishes setup that depends on it. It waits again for
    /// the player instance, then starts the state machine only when the session is ready. Otherwise
    /// the pig stays idle outside the state machine and out of m_ActivePigs.
    /// </summary>
    private IEnumerator vGetReady() {
        while( !m_Model.bReady() )
            yield return true;
        if( !m_Animation ) { // Hack, for whatever reason the Awake method is called again after disabling and renabling this Pig, resetting the animation reference.
            m_Animation = _gameobject.GetComponentInChildren<Animation>();
            m_VariantHypnosis = VariantList.poGetVariant(_gameobject, "Hypnosis");
        }
        // Hypnosis looks are switched off on every spawn, because a pig may be recycled while
        // hypnotized.
        m_VariantHypnosis.vDeactivate();
        bool bFrontPlane = LeVamp.bInFrontPlane(m_Transform);
        // Only front-plane pigs get the shadow on spawn. vStateInitFlick turns it on for any pig.
        if( m_ShadowCard && bFrontPlane ) {
            m_ShadowCard.enabled = true;
        }
        if (m_ColliderTouch) {
            m_ColliderTouch.radius = (bFrontPlane ? m_OriginalTouchRadius : m_BackPlaneTouchRadius);
        }
        // The flee distance is X = -(box center.z + half box size.z) - player capsule radius. For
        // example, center.z 2, size.z 4 and radius 0.5 give -(2 + 2) - 0.5 = -4.5.
        if( !m_InitializedTriggerDistances && m_IsBloodPig ) { // Initializer trigger distances once from first blood pig.
            m_InitializedTriggerDistances = true;
            BoxCollider poBoxCollider = null;
            if( m_TriggerFlee ) {
                poBoxCollider = m_TriggerFlee.transform.GetComponent<BoxCollider>();
                if( poBoxCollider )
                    m_TriggerFleeDistanceX = -(poBoxCollider.center.z + 0.5f * poBoxCollider.size.z) - LeVamp.fGetCapsuleColliderRadius();
            }
        }
        while( !LeVamp.poGetInstance() ) {
            yield return true;
        }
        if( SessionData.bGameReady() ) {
            m_StateMachine.vBegin();
            // Flee pigs that are immediately offscreen when the game starts.
            if( StatManager.fGetStatSession(ref m_StatTimeSpentInGame, EStat.TimeSpentInGame) < 1.0f ) { // This should be the first run through.
                float fScreenPercentX = Camera.main.WorldToScreenPoint(m_Transform.position).x / Screen.width;
                if( fScreenPercentX < 1.0f )
                    vFlee();
            }
            // Added only after vBegin, so Bacon Explosion only reaches pigs whose state machine is
            // running.
            m_ActivePigs.Add(this);
            // Disable all but the first Garlic Pig if Tutorial hasn't been completed.
            if( !m_IsBloodPig && !LeVamp.bInFrontPlane(m_Transform) && PersistentData.bTutorialsAreEnabled
            && !TutorialManager.bTutorialComplete(ETutorialObject.GarlicPig) ) {
                Recycler.vRecycle(m_Transform);
            }
        }
        yield return true;
    }
    
    /// <summary>
    /// Distance-based flee for front-plane blood pigs, checked every idle frame and fed through the
    /// same handler as the flee trigger. It fires when the player is not past the pig but within
    /// the scaled distance.
    /// </summary>
    private void vUpdateTriggerFlee() {
        if( !m_IsBloodPig || !LeVamp.bInFrontPlane(m_Transform) )
            return;
        if( m_Transform.position.x < LeVamp.poGetTransform().position.x ) // Pig must be in front of LeVamp.
            return;
        // Bacon Cologne shrinks the distance. An upgrade value of 0.2 scales -4.5 to -3.6, so the
        // player must come within 3.6 of the pig. A value of 1 or more would give a zero or
        // negative factor, so the full distance is used instead.
        float fDistanceModifier = 1.0f - UpgradeManager.fGetUpgradeValue(m_UpgradeBaconCologne);
        if( fDistanceModifier <= 0.0f )
            fDistanceModifier = 1.0f;
        float fTriggerDistanceX = m_TriggerFleeDistanceX * fDistanceModifier;
        if( LeVamp.poGetTransform().position.x >= m_Transform.position.x + fTriggerDistanceX )
            vOnTriggerEnter(m_TriggerFlee, LeVamp.poGetTransform());
    }

    /// <summary>
    /// Routes a trigger hit to its handler by comparing trigger references. The eat triggers ignore
    /// poTransform and always act on the player.
    /// </summary>
    public void vOnTriggerEnter(TriggerDirect poTrigger, Transform poTransform) {
        if( poTrigger == m_TriggerFlee )
            vFlee();
        else if( poTrigger == m_TriggerBumpCoin )
            vBumpCoin(poTransform);
        else if( poTrigger == m_TriggerBumpPig )
            vBumpPig(poTransform.gameObject);
        else if( poTrigger == m_TriggerPrepareToEat )
            vPrepareToEat(LeVamp.poGetGameObject());
        else if( poTrigger == m_TriggerEat )
            vEat(LeVamp.poGetGameObject());
        else if( poTrigger == m_TriggerUnspawnCoin && poTransform.name.StartsWith("Coin") )
            poTransform.gameObject.SetActive(false);
    }

    /// <summary>
    /// Re-dispatching stays as enter means the handlers run on every frame an object remains
    /// inside.
    /// </summary>
    public void vOnTriggerStay(TriggerDirect poTrigger, Transform poTransform) {
        // We could have been told about triggers, waited a frame to activate the trigger (allowing pigs enough time to get into Flick), and raise a missed event that's been queued up.
        vOnTriggerEnter(poTrigger, poTransform);
    }

    /// <summary>
    /// Exits need no handling.
    /// </summary>
    public void vOnTriggerExit(TriggerDirect poTrigger, Transform poTransform) {
    }
    /// <summary>
    /// Pass-through to the state machine so outside code can query and drive the pig.
    /// </summary>
    public EStateMachineState eGetCurrentState() { return m_StateMachine.eGetCurrentState(); }
    public bool bProcessEvent(EStateMachineEvent eEvent) { return m_StateMachine.bProcessEvent(eEvent); }

    /// <summary>
    /// Records the state for OnDisable, then runs its init. Eat, Explode and Drown have inits but
    /// no exits, because they end by recycling the pig.
    /// </summary>
    public void vStateInit(EStateMachineState eState) {
        m_LatestState = eState;
        switch( eState ) {
            case EStateMachineState.Idle: vStateInitIdle(); break;
            case EStateMachineState.Hypnosis: vStateInitHypnosis(); break;
            case EStateMachineState.Flee: vStateInitFlee(); break;
            case EStateMachineState.Flick: vStateInitFlick(); break;
            case EStateMachineState.Land: vStateInitLand(); break;
            case EStateMachineState.Eat: vStateInitEat(); break;
            case EStateMachineState.Explode: vStateInitExplode(); break;
            case EStateMachineState.Drown: vStateInitDrown(); break;
        }
    }

    /// <summary>
    /// Exit handlers mostly switch off what the matching init switched on. Flee also undoes its
    /// fleeing counter.
    /// </summary>
    public void vStateExit(EStateMachineState eState) {
        switch( eState ) {
            case EStateMachineState.Idle: vStateExitIdle(); break;
            case EStateMachineState.Hypnosis: vStateExitHypnosis(); break;
            case EStateMachineState.Flee: vStateExitFlee(); break;
            case EStateMachineState.Flick: vStateExitFlick(); break;
            case EStateMachineState.Land: vStateExitLand(); break;
        }
    }

    /// <summary>
    /// Faces -X, loops idle, and makes the pig touchable. Only garlic pigs can trigger
    /// prepare-to-eat while idle. Blood pigs must be flicked first.
    /// </summary>
    private void vStateInitIdle() {
        Quaternion qRotation;
        qRotation = Quaternion.LookRotation(Vector3.left);
        if( m_Transform.rotation != qRotation )
            m_Transform.rotation = qRotation;
        AnimationFunctions.bPlay(m_Animation, m_AnimIdle, m_AnimationEventList, WrapMode.Loop, m_CrossFadeTime);
        if( m_TriggerPrepareToEat )
            m_TriggerPrepareToEat.gameObject.SetActive(!m_IsBloodPig);
        if( m_TriggerEat )
            m_TriggerEat.gameObject.SetActive(false);
        if( m_TriggerBumpCoin )
            m_TriggerBumpCoin.gameObject.SetActive(false);
        if( m_TriggerBumpPig )
            m_TriggerBumpPig.gameObject.SetActive(false);
        if( m_ColliderTouch )
            m_ColliderTouch.gameObject.SetActive(true);
        if( m_TriggerUnspawnCoin )
            m_TriggerUnspawnCoin.gameObject.SetActive(true);
        // The constant effect stays attached until a flick, drown or reset recycles it.
        m_VFXInstanceConstant = VFXManager.poPlayAttached(m_VFXConstant, m_Transform, false);
        m_Flicks = 0;
        // The state machine looks up the update coroutine by this string, so it must match the
        // method name exactly.
        m_StateMachine.vSetStateUpdateCoroutine("vStateUpdateIdle");
    }

    /// <summary>
    /// Per-frame idle checks. A garlic pig keeps the tutorial prompt going. An active Hypnosis
    /// power-up hypnotizes front-plane pigs. Blood pigs test the flee distance. The loop ends after
    /// any event that changes state.
    /// </summary>
    private IEnumerator vStateUpdateIdle() {
        while( m_StateMachine.eGetCurrentState() == EStateMachineState.Idle ) {
            // Make sure the garlic pig has walked within range of the player.
            if( !m_IsBloodPig ) {
                TutorialManager.vInitTutorial(m_Transform, ETutorialObject.GarlicPig);
            }
            if( PowerUpManager.bPowerUpActive(EPowerUp.Hypnosis) && LeVamp.bInFrontPlane(m_Transform) ) {
                m_StateMachine.bProcessEvent(EStateMachineEvent.Hypnosis);
                break;
            }
            vUpdateTriggerFlee();
            yield return true;
        }
        yield return true;
    }

    /// <summary>
    /// Turns off everything idle enabled, and the flee trigger as well.
    /// </summary>
    private void vStateExitIdle() {
        if( m_TriggerFlee )
            m_TriggerFlee.gameObject.SetActive(false);
        if( m_TriggerPrepareToEat )
            m_TriggerPrepareToEat.gameObject.SetActive(false);
        if( m_TriggerEat )
            m_TriggerEat.gameObject.SetActive(false);
        if( m_ColliderTouch )
            m_ColliderTouch.gameObject.SetActive(false);
        if( m_TriggerUnspawnCoin )
            m_TriggerUnspawnCoin.gameObject.SetActive(false);
    }

    /// <summary>
    /// A hypnotized pig faces -X, shows its hypnosis variant and effect, and stays touchable and
    /// eatable.
    /// </summary>
    private void vStateInitHypnosis() {
        Quaternion qRotation;
        qRotation = Quaternion.LookRotation(Vector3.left);
        if( m_Transform.rotation != qRotation )
            m_Transform.rotation = qRotation;
        AnimationFunctions.bPlay(m_Animation, m_AnimHypnosis, m_AnimationEventList, WrapMode.Loop, m_CrossFadeTime);
        m_VFXInstanceHypnosis = VFXManager.poPlayAttached(m_VFXHypnosis, m_Transform, false);
        m_VariantHypnosis.vActivate();
        if( m_ColliderTouch )
            m_ColliderTouch.gameObject.SetActive(true);
        if( m_TriggerPrepareToEat )
            m_TriggerPrepareToEat.gameObject.SetActive(true);
        m_StateMachine.vSetStateUpdateCoroutine("vStateUpdateHypnosis");
    }

    /// <summary>
    /// Leaves hypnosis with Done as soon as the power-up is no longer active.
    /// </summary>
    private IEnumerator vStateUpdateHypnosis() {
        while( m_StateMachine.eGetCurrentState() == EStateMachineState.Hypnosis ) {
            if( !PowerUpManager.bPowerUpActive(EPowerUp.Hypnosis) ) {
                m_StateMachine.bProcessEvent(EStateMachineEvent.Done);
                break;
            }
            yield return true;
        }
        yield return true;
    }

    /// <summary>
    /// Also turns off the hypnosis variant and recycles its effect, so a pig that is flicked out of
    /// hypnosis loses the look.
    /// </summary>
    private void vStateExitHypnosis() {
        if( m_ColliderTouch )
            m_ColliderTouch.gameObject.SetActive(false);
        if( m_TriggerPrepareToEat )
            m_TriggerPrepareToEat.gameObject.SetActive(false);
        if( m_TriggerEat )
            m_TriggerEat.gameObject.SetActive(false);
        m_VariantHypnosis.vDeactivate();
        Recycler.vRecycle(m_VFXInstanceHypnosis);
        m_VFXInstanceHypnosis = null;
    }

    /// <summary>
    /// Public entry used by the flee trigger, by bumping pigs and by the spawn-time check. Whether
    /// it has any effect depends on the current state accepting Flee.
    /// </summary>
    public void vFlee() {
        m_StateMachine.bProcessEvent(EStateMachineEvent.Flee);
    }
    
    /// <summary>
    /// True once the pig has fled or been flicked in this life.
    /// </summary>
    public bool bHasMoved() {
        return (m_HasFled || m_HasBeenFlicked);
    }
    
    /// <summary>
    /// A fleeing pig that touches another pig makes that pig flee too, which can chain down a line
    /// of pigs.
    /// </summary>
    private void vBumpPig(GameObject poGameObject) {
        if( !poGameObject )
            return;
        Pig poPig = poGameObject.GetComponent<Pig>();
        if( poPig )
            poPig.vFlee();
    }

    /// <summary>
    /// Counts the pig as fleeing, sets the motor to gravity with ground collision and horizontal
    /// motion, turns the pig to the player's forward direction, and enables the touch collider and
    /// bump triggers. Coin unspawning is switched off.
    /// </summary>
    private void vStateInitFlee() {
        if( m_IsBloodPig )
            SessionData.m_BloodPigsFleeing++;
        else
            SessionData.m_GarlicPigsFleeing++;
        m_IncrementedFleeing = true;
        m_Falling = false;
        m_HasFled = true;
        m_BatsCharacterMotor.vReset();
        m_BatsCharacterMotor.vSetGravity(new Vector3(0.0f, m_FleeGravity, 0.0f));
        m_BatsCharacterMotor.vSetMovementRequestFlags(MovementRequestFlags.GroundCollision | MovementRequestFlags.UpdateHorizPosition);
        Quaternion qRotation;
        qRotation = Quaternion.LookRotation(LeVamp.poGetTransform().forward);
        if( m_Transform.rotation != qRotation )
            m_Transform.rotation = qRotation;
        AnimationFunctions.bPlay(m_Animation, m_AnimFlee, m_AnimationEventList, WrapMode.Loop, m_CrossFadeTime);
        m_SoundDIA.vPlaySoundFromContainer(m_SoundVOFlee);
        if( m_ColliderTouch )
            m_ColliderTouch.gameObject.SetActive(true);
        if( m_TriggerBumpCoin )
            m_TriggerBumpCoin.gameObject.SetActive(true);
        if( m_TriggerBumpPig )
            m_TriggerBumpPig.gameObject.SetActive(true);
        if( m_TriggerUnspawnCoin ) {
            m_TriggerUnspawnCoin.gameObject.SetActive(false);
        }
        m_StateMachine.vSetStateUpdateCoroutine("vStateUpdateFlee");
    }

    /// <summary>
    /// Drives the motor by hand each frame and reads its result bits. Bit 1 is grounded. The
    /// branches handle drowning, landing after a fall, hypnosis, and leaving the ground.
    /// </summary>
    private IEnumerator vStateUpdateFlee() {
        while( m_StateMachine.eGetCurrentState() == EStateMachineState.Flee ) {
            float fSpeed = LeVamp.poGetInstance().fGetWalkSpeed() + m_FleeSpeedGain;
            m_BatsCharacterMotor.vSetHorizontalVelocity(new Vector3(fSpeed, 0.0f, 0.0f));
            m_BatsCharacterMotor.Update();
            int eMovementResult = m_BatsCharacterMotor.mGetMovementResult();
            // Actual horizontal speed times frame time. The mission keeps only the best distance
            // reached.
            m_FleeDistance += m_BatsCharacterMotor.fGetHorizontalSpeed() * Time.deltaTime;
            MissionManager.vSetProgressIfBetter(ref m_MissionHerdPigNDistance, "MissionHerdPigNDistance", m_FleeDistance);
            ChallengeManager.vSetProgressIfBetter(ref m_ChallengeHerdPigNDistance, "MissionHerdPigNDistance", m_FleeDistance);
            if( (eMovementResult & 1) != 0 ) { // We're on the ground - either normal, or by falling.
                PhysicMaterial poLastTouchedMaterial = m_BatsCharacterMotor.poGetLastTouchedGroundMaterial();
                // Unity names instanced materials "<name> (Instance)", so this compares against
                // the runtime name of the water material. Only a blood pig with Swim Lesson
                // survives water.
                if( poLastTouchedMaterial && poLastTouchedMaterial.name == "Water (Instance)" &&
                    (!m_IsBloodPig || !UpgradeManager.bUpgradeAcquired(m_UpgradeSwimLesson)) ) {
                    m_StateMachine.bProcessEvent(EStateMachineEvent.Drown);
                    break;
                }
                if( m_Falling ) {
                    m_Falling = false;
                    m_Landings++;
                    // Landing after a fall kills unless this is a blood pig with Tough Pork on its
                    // first landing. For example, a Tough Pork blood pig sees m_Landings = 1 and
                    // gets Done, while the second landing, at 2, gets Die.
                    if( m_Landings >= 2 || !UpgradeManager.bUpgradeAcquired(m_UpgradeToughPork) || !m_IsBloodPig )
                        m_StateMachine.bProcessEvent(EStateMachineEvent.Die);
                    else
                        m_StateMachine.bProcessEvent(EStateMachineEvent.Done);
                    break;
                }
                // Hypnosis can only take a fleeing pig while it is on the ground.
                if( PowerUpManager.bPowerUpActive(EPowerUp.Hypnosis) && LeVamp.bInFrontPlane(m_Transform) ) {
                    m_StateMachine.bProcessEvent(EStateMachineEvent.Hypnosis);
                    break;
                }
            }
            else {
                // The first airborne frame starts the fall. The cliff flag stays set for Second
                // Wind.
                if( !m_Falling ) {
                    m_Falling = true;
                    m_FellOverCliff = true;
                    AnimationFunctions.bPlay(m_Animation, m_AnimFall, m_AnimationEventList, WrapMode.Loop, m_CrossFadeTime);
                    m_SoundDIA.vPlaySoundFromContainer(m_SoundVOFlicked);
                }
            }
            m_ReFlickTimeRemaining -= SessionData.fGetRealDeltaTime();
            Stat poStat = null;
            // A fresh local handle is passed each frame, so this lookup is never cached in a
            // field.
            if( m_IsBloodPig && StatManager.fGetStatSession(ref poStat, EStat.TimeSpentInGame) > m_IntroPigTutorialTime ) {
                TutorialManager.vInitTutorial(m_Transform, ETutorialObject.BloodPig);
            }
            yield return true;
        }
        yield return true;
    }
    
    /// <summary>
    /// Balances the fleeing counter only if vStateInitFlee raised it, then removes touch and bump
    /// ability.
    /// </summary>
    private void vStateExitFlee() {
        if( m_IncrementedFleeing ) {
            if( m_IsBloodPig )
                SessionData.m_BloodPigsFleeing--;
            else
                SessionData.m_GarlicPigsFleeing--;
            m_IncrementedFleeing = false;
        }
        if( m_ColliderTouch )
            m_ColliderTouch.gameObject.SetActive(false);
        if( m_TriggerBumpCoin )
            m_TriggerBumpCoin.gameObject.SetActive(false);
        if( m_TriggerBumpPig )
            m_TriggerBumpPig.gameObject.SetActive(false);
    }

    /// <summary>
    /// Press, enter, hold and release need no handling. Only the finger leaving the pig can flick
    /// it.
    /// </summary>
    public void vOnFingerPress(RaycastHit oRaycastHit) {
    }

    public void vOnFingerEnter(RaycastHit oRaycastHit) {
    }

    public void vOnFingerHold(RaycastHit oRaycastHit) {
    }

    public void vOnFingerRelease() {
    }

    /// <summary>
    /// A swipe that leaves the pig becomes a flick. A zero-speed exit is ignored. An unflicked
    /// front-plane pig swiped downward must clear the minimum angle from vertical. The tutorial
    /// gate can block it, and the flick is never forced.
    /// </summary>
    public void vOnFingerExit(Vector2 vecNormalizedScreenPosition, Vector2 vecNormalizedScreenVelocity) {
        if( vecNormalizedScreenVelocity.magnitude <= 0.0f )
            return;
        bool bFrontPlane = LeVamp.bInFrontPlane(m_Transform);
        // Flick units have not been flicked yet, and Swipe is downward and towards user
        if( bFrontPlane && m_Flicks == 0 && vecNormalizedScreenVelocity.y < 0.0f ) {
            // Angle of the swipe away from straight down, in degrees. A swipe
            // of (0.5, -0.5) gives 45; a perfectly vertical downward swipe gives 0 and is rejected
            // when below m_DownwardSwipeAngleMin.
            float fDownwardSwipeAngle = Mathf.Abs(Mathf.Rad2Deg * Mathf.Atan(vecNormalizedScreenVelocity.x / vecNormalizedScreenVelocity.y));
            // The angle is in degrees from straight down. With a minimum of 30, a (0.2, -0.9)
            // swipe gives about 12.5 and is dropped.
            if( fDownwardSwipeAngle < m_DownwardSwipeAngleMin ) { // Too few degrees from straight down - flick not detected.
                return;
            }
        }
        // The tutorial manager can block the flick while a tutorial for this pig type is on
        // screen.
        if( !TutorialManager.bExitTutorial(_gameobject, m_IsBloodPig ? ETutorialObject.BloodPig : ETutorialObject.GarlicPig) )
            return;
        vFlick(vecNormalizedScreenPosition, vecNormalizedScreenVelocity, true, false);
    }

    /// <summary>
    /// Turns a normalized screen swipe into a world velocity and launches the pig. It returns early
    /// without the player, when the current state has no Flick event, or during the cooldown unless
    /// bForce is set. The perfect path targets the player directly. The normal path scales and
    /// clamps the swipe, adds ground speed, then picks a Z speed so the pig arrives at the player's
    /// depth as it reaches ground height.
    /// </summary>
    public void vFlick(Vector2 vecNormalizedScreenPosition, Vector2 vecNormalizedScreenVelocity, bool bAllowPerfect, bool bForce) {
        if( !LeVamp.poGetInstance() )
            return;
        if( !m_StateMachine.bStateHasEvent(EStateMachineEvent.Flick) )
            return;
        if( !bForce && m_ReFlickTimeRemaining > 0.0f )
            return;
        bool bFrontPlane = LeVamp.bInFrontPlane(m_Transform);
        Vector3 vecVelocity = new Vector3(vecNormalizedScreenVelocity.x, vecNormalizedScreenVelocity.y, 0.0f);
        // Scale velocity values.
        if( bAllowPerfect && (m_FlickPerfectly || (CharmCurseManager.bItemEnabled(ECharmCurse.Truffle) && m_IsBloodPig))
            && bComputePerfectFlickVelocity(ref vecVelocity) ) {
            // Velocity already set for a perfect flick.
        }
        else {
            // Scale available directions from screen to relative meter values.
            Vector3 vecScreenToMeters;
            vecScreenToMeters = new Vector3();
            Vector3 vecMinFlickVelocity;
            vecMinFlickVelocity = new Vector3();
            Vector3 vecMaxFlickVelocity;
            vecMaxFlickVelocity = new Vector3();
            // On a 1920x1080 screen this is about 1.78, so a normalized X swipe is scaled more
            // than the same Y swipe.
            float fRatioScreenXToMeters = (float)Screen.width / (float)Screen.height;
            if( bFrontPlane ) {
                vecScreenToMeters.Set(m_FrontFlickVelocityScreenToMeters * fRatioScreenXToMeters, m_FrontFlickVelocityScreenToMeters, 0.0f);
                vecMinFlickVelocity.Set(m_FrontMinFlickVelocity.x, m_FrontMinFlickVelocity.y, 0.0f);
                vecMaxFlickVelocity.Set(m_FrontMaxFlickVelocity.x, m_FrontMaxFlickVelocity.y, 0.0f);
            }
            else {
                vecScreenToMeters.Set(m_BackFlickVelocityScreenToMeters * fRatioScreenXToMeters, m_BackFlickVelocityScreenToMeters, 0.0f);
                vecMinFlickVelocity.Set(m_BackMinFlickVelocity.x, m_BackMinFlickVelocity.y, 0.0f);
                vecMaxFlickVelocity.Set(m_BackMaxFlickVelocity.x, m_BackMaxFlickVelocity.y, 0.0f);
            }
            vecVelocity.Scale(new Vector3(vecScreenToMeters.x, vecScreenToMeters.y, 0.0f));
            // Clamp X to minumum of ground moving direction (Only irrelevant if we launch pigs backward).
            float fClampedVelocityX = Mathf.Clamp(Mathf.Abs(vecVelocity.x), vecMinFlickVelocity.x, vecMaxFlickVelocity.x);
            if( vecVelocity.x < 0.0f )
                fClampedVelocityX = -fClampedVelocityX;
            vecVelocity.x = fClampedVelocityX;
            // Add Velocity of Walk or Treadmill to X.
            if( SessionData.poGetInstance().m_MoveTreadmill ) {
                if( Treadmill.poGetInstance() )
                    vecVelocity.x -= Mathf.Abs(vecNormalizedScreenVelocity.normalized.x) * Treadmill.poGetInstance().vecGetVelocity().x;
            }
            else {
                vecVelocity.x += Mathf.Abs(vecNormalizedScreenVelocity.normalized.x) * LeVamp.poGetInstance().fGetWalkSpeed();
            }
            float fVelocityY = vecVelocity.y;
            // A first flick is clamped into the signed range. With min.y 3 and max.y 10, a -4
            // swipe becomes 3. Later flicks keep their sign and are only capped at ±max.y, so -4
            // stays -4.
            if( m_Flicks == 0 )
                fVelocityY = Mathf.Clamp(vecVelocity.y, vecMinFlickVelocity.y, vecMaxFlickVelocity.y);
            else {
                if( fVelocityY < 0.0f )
                    fVelocityY = Mathf.Clamp(fVelocityY, -vecMaxFlickVelocity.y, 0.0f);
                else
                    fVelocityY = Mathf.Clamp(fVelocityY, 0.0f, vecMaxFlickVelocity.y);
            }
            vecVelocity.y = fVelocityY;
            vecVelocity.z = 0.0f;
            // Cap off the Velocity Z to land perfectly.  If we are using bAllowPerfect, we want to target Le Vamp.
            // We do this by finding the time when it would reach Le Vamp's final vertical position.
            Vector3 vecTargetPosition = LeVamp.poGetTransform().position;
            vecTargetPosition = new Vector3(m_Transform.position.x, m_Transform.position.y, vecTargetPosition.z);
            RaycastHit poHit;
            if( m_BatsCharacterMotor.bGetGroundInfo(vecTargetPosition, out poHit) )
                vecTargetPosition = poHit.point;
            float fDistanceZ = vecTargetPosition.z - m_Transform.position.z;
            float fDistanceY = (vecTargetPosition.y - m_Transform.position.y);
            // Solves dy = vy*t + g*t*t/2 for flight time. With vy 6, g -10 and dy -1, the root
            // term is 56, the candidates are -0.15 and 1.35, and 1.35 is kept. A Z distance of 4
            // then gives a Z speed of about 2.97. A negative root term means the height is never
            // reached, and Z speed stays 0.
            float fRootTerm = vecVelocity.y * vecVelocity.y + 2.0f * (m_FlickGravity) * fDistanceY;
            if( fRootTerm >= 0.0f ) {
                float fSquareRoot = Mathf.Sqrt(fRootTerm);
                float fTime = Mathf.Max((-vecVelocity.y + fSquareRoot) / m_FlickGravity, (-vecVelocity.y - fSquareRoot) / m_FlickGravity);
                if( fTime > 0.0f ) {
                    vecVelocity.z = fDistanceZ / fTime;
                    // Override the velocity if the pig is heading towards the middle of Le Vamp.
                    if( bAllowPerfect && (m_Flicks == 0) ) {
                        vecTargetPosition.x = m_Transform.position.x + vecVelocity.x * fTime;
                        Vector3 vecWalkFuturePos = vecGetFlickTargetFuturePos(fTime);
                        float fDistanceWalkDiffX = Mathf.Abs(vecWalkFuturePos.x - vecTargetPosition.x);
                        if( bFrontPlane && fDistanceWalkDiffX < m_PerfectFrontFlickRadius ) {
                            Vector3 vecPerfectScreenVelocity = vecNormalizedScreenVelocity;
                            if( bComputePerfectFlickVelocity(ref vecPerfectScreenVelocity) ) {
                                vecVelocity = vecPerfectScreenVelocity;
                            }
                        }
                        else if( !bFrontPlane && fDistanceWalkDiffX < m_PerfectBackFlickRadius ) {
                            Vector3 vecPerfectScreenVelocity = vecNormalizedScreenVelocity;
                            if( bComputePerfectFlickVelocity(ref vecPerfectScreenVelocity) ) {
                                vecVelocity = vecPerfectScreenVelocity;
                            }
                        }
                    }
                }
            }
        }
        // The motor is reset before the new velocity is set, so no earlier motion carries into the
        // flight.
        m_BatsCharacterMotor.vReset();
        m_BatsCharacterMotor.vSetVelocity(vecVelocity);
        Vector3 vecForward = vecVelocity;
        vecForward.y = 0.0f;
        vecForward.z = 0.0f;
        // With X zero the look vector would be all zeros, which LookRotation cannot use, so the
        // pig faces -X instead.
        if( vecForward.x == 0.0f ) {
            vecForward.x = -1.0f;
        }
        Quaternion qRotation;
        qRotation = Quaternion.LookRotation(vecForward);
        if( m_Transform.rotation != qRotation ) {
            m_Transform.rotation = qRotation;
        }
        m_FlickX = Camera.main.WorldToScreenPoint(m_Transform.position).x / Screen.width;
        // Fling stats count only a player flick of a pig not flicked before. Forced flicks and
        // re-flicks are skipped.
        if( !bForce && !m_HasBeenFlicked ) {
            if( m_IsBloodPig ) {
                StatManager.vAdjustStat(ref m_StatMostBloodPigFlung, EStat.BloodPigFlung, 1.0f);
            }
            else {
                StatManager.vAdjustStat(ref m_StatMostGarlicPigFlung, EStat.GarlicPigFlung, 1.0f);
            }
        }
        // Sent after the motor velocity is set, because vStateInitFlick reads that velocity to
        // choose the left or right animation.
        m_StateMachine.bProcessEvent(EStateMachineEvent.Flick);
    }
    
    /// <summary>
    /// Builds a velocity that lands the pig on the ground under the player's predicted position.
    /// Flight time comes from the incoming vector's angle in the front plane, or is the maximum in
    /// the back plane. The vector is zeroed first, then the method returns false if the time is not
    /// positive or no ground is found.
    /// </summary>
    private bool bComputePerfectFlickVelocity(ref Vector3 vecVelocity) {
        float fTime = m_PerfectFlickTimeMax;
        if( LeVamp.bInFrontPlane(m_Transform) ) {
            // theta / (pi/2) maps 0 to 90 degrees onto 0 to 1. A normalized Y of 0.5 gives 30
            // degrees, or 1/3, so with times 0.6 to 1.2 the flight lasts 0.8 seconds. Mathf.Lerp
            // clamps, so downward vectors use the minimum.
            float fTheta = Mathf.Asin(vecVelocity.normalized.y);
            fTime = Mathf.Lerp(m_PerfectFlickTimeMin, m_PerfectFlickTimeMax, fTheta / 1.5707964f);
        }
        vecVelocity.Set(0.0f, 0.0f, 0.0f);
        if( fTime <= 0.0f )
            return false;
        Vector3 vecWalkFuturePos = vecGetFlickTargetFuturePos(fTime);
        RaycastHit poHit;
        if( !m_BatsCharacterMotor.bGetGroundInfo(vecWalkFuturePos, out poHit) ) {
            return false;
        }
        vecWalkFuturePos = poHit.point;
        // Horizontal speed is the ground distance over time, taken in XZ.
        Vector3 vecDistance = vecWalkFuturePos - m_Transform.position;
        vecDistance.y = 0.0f;
        float fDistance = vecDistance.magnitude;
        vecVelocity = vecDistance;
        vecVelocity.Normalize();
        Vector3 vecScale = vecVelocity * (fDistance / fTime);
        vecVelocity = vecScale;
        float fDistanceY = (vecWalkFuturePos.y - m_Transform.position.y);
        // Vertical speed solves dy = vy*t + g*t*t/2. With 8 m over 0.8 s the horizontal speed is
        // 10. With dy 0 and g -10, vy = 3.2 / 0.8 = 4.
        vecVelocity.y = (fDistanceY - m_FlickGravity * fTime * fTime / 2.0f) / fTime;
        return true;
    }
    
    /// <summary>
    /// Straight-line extrapolation of the player's position by its XZ walk velocity.
    /// </summary>
    private Vector3 vecGetFlickTargetFuturePos(float fTime) {
        Vector3 vecWalkVelocity = LeVamp.poGetInstance().vecGetWalkVelocityXZ();
        Vector3 vecWalkFuturePos = LeVamp.poGetTransform().position + vecWalkVelocity * fTime;
        return vecWalkFuturePos;
    }
    
    /// <summary>
    /// Starts or repeats a flight. It counts the flick and starts the cooldown, keeps the pig
    /// touchable only while Double Pig Flick allows another flick, plays flick effects and sound,
    /// and puts the motor under flick gravity with a minimum Z.
    /// </summary>
    private void vStateInitFlick() {
        if( m_ColliderTouch ) // Sometimes m_ColliderTouch resizes when being perfectly retargeted, so we need to make sure it starts with the default size.
            m_ColliderTouch.radius = m_OriginalTouchRadius;
        // A front-plane pig that hasn't fled, or been flicked before, counts toward flinging
        // before flee.
        if( !m_HasFled && LeVamp.bInFrontPlane(m_Transform) && !m_HasBeenFlicked && m_Flicks <= 0 ) {
            MissionManager.vAdjustProgress(ref m_MissionFlingNPigsBeforeFlee, "MissionFlingNPigsBeforeFlee", 1.0f);
            ChallengeManager.vAdjustProgress(ref m_ChallengeFlingNPigsBeforeFlee, "MissionFlingNPigsBeforeFlee", 1.0f);
        }
        if( m_ShadowCard )
            m_ShadowCard.enabled = true;
        m_HasBeenFlicked = true;
        if( m_Flicks == 0 ) {
            m_FlickTimer = 0.0f;
        }
        // Without the upgrade the collider switches off after one flick. With it, m_Flicks = 1 < 2
        // leaves the pig touchable for a second flick.
        int iDoublePigFlickLimit = 1;
        if( UpgradeManager.bUpgradeAcquired(m_UpgradeDoublePigFlick) )
            iDoublePigFlickLimit = 2;
        m_Flicks++;
        m_ReFlickTimeRemaining = m_ReFlickTime;
        if( m_ColliderTouch )
            m_ColliderTouch.gameObject.SetActive(m_Flicks < iDoublePigFlickLimit);
        Recycler.vRecycle(m_VFXInstanceConstant);
        m_VFXInstanceConstant = null;
        if( m_BatsCharacterMotor.vecGetVelocity().x < 0.0f )
            AnimationFunctions.bPlay(m_Animation, m_AnimFlickLeft, m_AnimationEventList, WrapMode.Loop, m_CrossFadeTime);
        else
            AnimationFunctions.bPlay(m_Animation, m_AnimFlickRight, m_AnimationEventList, WrapMode.Loop, m_CrossFadeTime);
        VFXManager.poPlayAtPosition(m_VFXFlick, m_Transform);
        m_VFXInstanceFlickTrail = VFXManager.poPlayAttached(m_VFXFlickTrail, m_FlickTrailParentTransform, true);
        m_SoundSFX.vPlayRandomOneShot(m_SoundFlickSFX);
        m_SoundDIA.vPlaySoundFromContainer(m_SoundVOFlicked);
        m_BatsCharacterMotor.vSetGravity(new Vector3(0.0f, m_FlickGravity, 0.0f));
        // The minimum-Z flag keeps the flying pig from passing below m_LandEndZ. vStateExitFlick
        // removes the limit again.
        m_BatsCharacterMotor.vSetMinZ(m_LandEndZ);
        m_BatsCharacterMotor.vSetMovementRequestFlags(MovementRequestFlags.GroundCollision | MovementRequestFlags.MinimumZ);
        // An airborne pig can set off prepare-to-eat, so the player can catch it mid-flight.
        if( m_TriggerPrepareToEat )
            m_TriggerPrepareToEat.gameObject.SetActive(true);
        if( m_TriggerUnspawnCoin )
            m_TriggerUnspawnCoin.gameObject.SetActive(false);
        m_StateMachine.vSetStateUpdateCoroutine("vStateUpdateFlick");
    }

    /// <summary>
    /// Skips frames with no elapsed time (see the existing note), then steps the motor by hand. Bit
    /// 2 ends the flight with Done. A grounded result leads to drowning or a landing under the same
    /// Tough Pork rule as flee. Otherwise the timers advance and air-time progress is reported.
    /// </summary>
    private IEnumerator vStateUpdateFlick() {
        while( m_StateMachine.eGetCurrentState() == EStateMachineState.Flick && Time.deltaTime <= 0.0f )
            yield return true; // First frame is always bogus.
        while( m_StateMachine.eGetCurrentState() == EStateMachineState.Flick ) {
            m_BatsCharacterMotor.Update();
            int eMovementResult = m_BatsCharacterMotor.mGetMovementResult();
            if( (eMovementResult & 2) != 0 ) { // Pig forfeits because it's flicked too hard at beginning.
                m_StateMachine.bProcessEvent(EStateMachineEvent.Done);
                break;
            }
            else if( (eMovementResult & 1) != 0 ) {
                PhysicMaterial poLastTouchedMaterial = m_BatsCharacterMotor.poGetLastTouchedGroundMaterial();
                if( poLastTouchedMaterial && poLastTouchedMaterial.name == "Water (Instance)" &&
                    (!m_IsBloodPig || !UpgradeManager.bUpgradeAcquired(m_UpgradeSwimLesson)) ) {
                    m_StateMachine.bProcessEvent(EStateMachineEvent.Drown);
                    break;
                }
                m_Landings++;
                if( m_Landings >= 2 || !UpgradeManager.bUpgradeAcquired(m_UpgradeToughPork) || !m_IsBloodPig )
                    m_StateMachine.bProcessEvent(EStateMachineEvent.Die);
                else
                    m_StateMachine.bProcessEvent(EStateMachineEvent.Done);
                break;
            }
            m_ReFlickTimeRemaining -= SessionData.fGetRealDeltaTime();
            m_FlickTimer += Time.deltaTime;
            // The timer runs across re-flicks, because only a fresh first flick clears it.
            if( m_FlickTimer >= SocialManager.fGetAchievementGoal(ref m_AchievementWhenPigsFly, EAchievement.WhenPigsFly) ) {
                SocialManager.vEarnAchievement(ref m_AchievementWhenPigsFly, EAchievement.WhenPigsFly);
            }
            if( m_IsBloodPig ) {
                MissionManager.vAdjustProgress(ref m_MissionPigAirNSeconds, "MissionPigAirNSeconds", Time.deltaTime);
                ChallengeManager.vAdjustProgress(ref m_ChallengePigAirNSeconds, "MissionPigAirNSeconds", Time.deltaTime);
            }
            yield return true;
        }
        yield return true;
    }

    /// <summary>
    /// Unless the next state is Eat, a flight that ends breaks the caught-in-a-row streak, and
    /// counts as a near miss if the pig passed prepare-to-eat. Min Z is lifted, so later states are
    /// not limited by it.
    /// </summary>
    private void vStateExitFlick() {
        if( m_ColliderTouch )
            m_ColliderTouch.gameObject.SetActive(false);
        if( m_TriggerPrepareToEat )
            m_TriggerPrepareToEat.gameObject.SetActive(false);
        if( m_TriggerEat )
            m_TriggerEat.gameObject.SetActive(false);
        Recycler.vRecycle(m_VFXInstanceFlickTrail);
        m_VFXInstanceFlickTrail = null;
        if( m_StateMachine.eGetNextState() != EStateMachineState.Eat ) {
            MissionManager.vSetProgress(ref m_MissionCatchNBloodPigsInARow, "MissionCatchNBloodPigsInARow", 0.0f);
            ChallengeManager.vSetProgress(ref m_ChallengeCatchNBloodPigsInARow, "MissionCatchNBloodPigsInARow", 0.0f);
        }
        if( m_AlmostEaten && m_StateMachine.eGetNextState() != EStateMachineState.Eat ) {
            MissionManager.vAdjustProgress(ref m_MissionNearMissNBloodPigs, "MissionNearMissNBloodPigs", 1.0f);
            ChallengeManager.vAdjustProgress(ref m_ChallengeNearMissNBloodPigs, "MissionNearMissNBloodPigs", 1.0f);
        }
        m_AlmostEaten = false;
        m_BatsCharacterMotor.vSetMinZ(Mathf.NegativeInfinity);
    }
    
    /// <summary>
    /// A Tough Pork landing. Clearing m_Flicks makes the next flick follow first-flick rules again.
    /// Velocity is zeroed, and the pig stays touchable and eatable while the clamped land clip
    /// plays.
    /// </summary>
    private void vStateInitLand() {
        m_Flicks = 0;
        AnimationFunctions.bPlay(m_Animation, m_AnimLand, m_AnimationEventList, WrapMode.Clamp, m_CrossFadeTime);
        VFXManager.poPlayAtPosition(m_VFXToughPorkLand, m_Transform);
        m_SoundSFX.vPlayRandomOneShot(m_SoundPigLand);
        Quaternion qRotation;
        qRotation = Quaternion.LookRotation(new Vector3(-1.0f, 0.0f, 0.0f));
        if( m_Transform.rotation != qRotation )
            m_Transform.rotation = qRotation;
        m_LandStartZ = m_Transform.position.z;
        m_BatsCharacterMotor.vSetVelocity(Vector3.zero);
        m_BatsCharacterMotor.vSetMovementRequestFlags(MovementRequestFlags.GroundCollision | MovementRequestFlags.UpdateHorizPosition);
        if( m_ColliderTouch )
            m_ColliderTouch.gameObject.SetActive(true);
        if( m_TriggerPrepareToEat )
            m_TriggerPrepareToEat.gameObject.SetActive(true);
        // Landing after an earlier cliff fall earns Second Wind.
        if( m_FellOverCliff )
            SocialManager.vEarnAchievement(ref m_AchievementSecondWind, EAchievement.SecondWind);
        m_StateMachine.vSetStateUpdateCoroutine("vStateUpdateLand");
    }

    /// <summary>
    /// Slides Z from the landing point to m_LandEndZ in step with the clip. A start of 2, an end of
    /// 0 and a normalized time of 0.25 give 1.5. When the clip stops, or there is none, Z snaps to
    /// the end and Done is sent.
    /// </summary>
    private IEnumerator vStateUpdateLand() {
        while( m_StateMachine.eGetCurrentState() == EStateMachineState.Land ) {
            if( !m_AnimLand || m_Animation.IsPlaying(m_AnimLand.name) == false ) {
                Vector3 vecNewPosition = m_Transform.position;
                vecNewPosition.z = m_LandEndZ;
                m_Transform.position = vecNewPosition;
                m_StateMachine.bProcessEvent(EStateMachineEvent.Done);
                break;
            }
            float fLerp = AnimationFunctions.fGetNormalizedTime(m_Animation[m_AnimLand.name]);
            Vector3 vecNewLocalPosition = m_Transform.position;
            vecNewLocalPosition.z = Mathf.Lerp(m_LandStartZ, m_LandEndZ, fLerp);
            if( m_Transform.position != vecNewLocalPosition )
                m_Transform.position = vecNewLocalPosition;
            m_ReFlickTimeRemaining -= SessionData.fGetRealDeltaTime();
            yield return true;
        }
        yield return true;
    }
    
    /// <summary>
    /// Turns off what the land state turned on.
    /// </summary>
    private void vStateExitLand() {
        if( m_ColliderTouch )
            m_ColliderTouch.gameObject.SetActive(false);
        if( m_TriggerPrepareToEat )
            m_TriggerPrepareToEat.gameObject.SetActive(false);
        if( m_TriggerEat )
            m_TriggerEat.gameObject.SetActive(false);
    }

    /// <summary>
    /// Fired by the first, wider trigger. The player gets ready to eat only if this state accepts
    /// Eat. Then the real eat trigger takes over and the near-miss flag is set.
    /// </summary>
    private void vPrepareToEat(GameObject poGameObject) {
        if( m_StateMachine.bStateHasEvent(EStateMachineEvent.Eat)  && LeVamp.poGetInstance() )
            LeVamp.poGetInstance().vPrepareToEat();
        if( m_TriggerPrepareToEat )
            m_TriggerPrepareToEat.gameObject.SetActive(false);
        if( m_TriggerEat )
            m_TriggerEat.gameObject.SetActive(true);
        m_AlmostEaten = true;
    }

    /// <summary>
    /// Fullness is read before bEatMe, whose eating could change the health value. The method
    /// returns without effect unless this state accepts Eat, the player exists and bEatMe agrees.
    /// </summary>
    private void vEat(GameObject poGameObject) {
        // what percent full is le vamp?
        bool bIsLeVampFull = LeVamp.poGetHealth().fGetHealthPercent() >= 1.0f;

        if( !(
            m_StateMachine.bStateHasEvent(EStateMachineEvent.Eat)
            && LeVamp.poGetInstance()
            && LeVamp.poGetInstance().bEatMe(this, m_HealthToGive)
            )
        )
            return;
        // Blood pigs update the eat, at-max, in-bat-form and streak progress, count the catch, and
        // call SessionData's pig timers and multiplier.
        if( m_IsBloodPig ) {
            if( bIsLeVampFull ) {
                MissionManager.vAdjustProgress(ref m_MissionNPigsAtMax, "MissionNPigsAtMax", 1.0f);
                ChallengeManager.vAdjustProgress(ref m_ChallengeNPigsAtMax, "MissionNPigsAtMax", 1.0f);
            }
            if( LeVamp.bInBatVariant() ) {
                MissionManager.vAdjustProgress(ref m_MissionFlyEatNBloodPigs, "MissionFlyEatNBloodPigs", 1.0f);
                ChallengeManager.vAdjustProgress(ref m_ChallengeFlyEatNBloodPigs, "MissionFlyEatNBloodPigs", 1.0f);

            }
            MissionManager.vAdjustProgress(ref m_MissionEatNBloodPigs, "MissionEatNBloodPigs", 1.0f);
            MissionManager.vAdjustProgress(ref m_MissionEatNBloodPigsOneGame, "MissionEatNBloodPigsOneGame", 1.0f);
            MissionManager.vAdjustProgress(ref m_MissionCatchNBloodPigsInARow, "MissionCatchNBloodPigsInARow", 1.0f);
            ChallengeManager.vAdjustProgress(ref m_ChallengeEatNBloodPigs, "MissionEatNBloodPigs", 1.0f);
            ChallengeManager.vAdjustProgress(ref m_ChallengeEatNBloodPigsOneGame, "MissionEatNBloodPigsOneGame", 1.0f);
            ChallengeManager.vAdjustProgress(ref m_ChallengeCatchNBloodPigsInARow, "MissionCatchNBloodPigsInARow", 1.0f);
            StatManager.vAdjustStat(ref m_StatMostBloodPigCaught, EStat.BloodPigCaught, 1.0f);
            SessionData.poGetInstance().vPigTimer();
            SessionData.poGetInstance().vPigTimerChallenge();
            SessionData.vIncreaseMultiplier();
        }
        double dSidePorkGoal = SocialManager.fGetAchievementGoal(ref m_AchievementSidePork, EAchievement.SidePork);
        // Side Pork needs the pig to be eaten mid-flick after being launched near a screen edge.
        // With a goal of 0.1, a flick X of 0.05 or 0.95 qualifies and 0.5 does not.
        if( m_StateMachine.eGetCurrentState() == EStateMachineState.Flick && (m_FlickX < dSidePorkGoal || m_FlickX >= 1.0 - dSidePorkGoal) )
            SocialManager.vEarnAchievement(ref m_AchievementSidePork, EAchievement.SidePork);
        if( CharmCurseManager.bItemEnabled(ECharmCurse.BaconExplosion) ) {
            // Iterating from the end keeps the loop valid if exploded pigs leave m_ActivePigs
            // while it runs.
            for( int i = (m_ActivePigs.Count - 1); i >= 0; i-- ) {
                Pig poPig = m_ActivePigs[i];
                if( poPig != null && poPig != this && poPig.bIsBloodPig() ) {
                    poPig.vForceExplode();
                }
            }
        }
        m_StateMachine.bProcessEvent(EStateMachineEvent.Eat);
    }

    /// <summary>
    /// Pays out coins gathered with Piggy Bank, checks Second Wind, plays the eat effects and
    /// recycles the pig.
    /// </summary>
    private void vStateInitEat() {
        if( m_Coins > 0 ) {
            SessionData.vAddCoins(m_Coins);
            VFXManager.poPlayAtPosition(m_VFXCollectCoin, m_Transform);
            AudioManager.vPlaySFXAtPoint(m_SoundEatenWithCoins, m_Transform);
        }
        if( m_FellOverCliff )
            SocialManager.vEarnAchievement(ref m_AchievementSecondWind, EAchievement.SecondWind);
        if( CharmCurseManager.bItemEnabled(ECharmCurse.BaconExplosion) ) {
            for( int i = (m_ActivePigs.Count - 1); i >= 0; i-- ) {
                Pig poPig = m_ActivePigs[i];
                if( poPig != null && poPig != this && poPig.bIsBloodPig() ) {
                    poPig.vForceExplode();
                }
            }
        }
        VFXManager.poPlayAtPosition(m_VFXEat, m_Transform);
        VFXManager.poPlayAtPosition(m_VFXEatB, m_Transform);
        vDisable();
    }
    
    /// <summary>
    /// A missed pig bursts. Garlic pigs score here and mark the points as given, so OnDisable won't
    /// score them again.
    /// </summary>
    private void vStateInitExplode() {
        VFXManager.poPlayAtPosition(m_VFXMiss, m_Transform);
        AudioManager.vPlaySFXAtPoint(m_SoundSplatSFX, m_Transform, 0.8f);
        if( !m_IsBloodPig ) {
            m_PointsAwarded = true;
            SessionData.vEntitySetScore(m_Points, m_Transform.position + m_FloatingTextOffset);
        }
        if( CharmCurseManager.bItemEnabled(ECharmCurse.BaconExplosion) ) {
            for( int i = (m_ActivePigs.Count - 1); i >= 0; i-- ) {
                Pig poPig = m_ActivePigs[i];
                if( poPig != null && poPig != this && poPig.bIsBloodPig() ) {
                    poPig.vForceExplode();
                }
            }
        }
        vDisable();
    }

    /// <summary>
    /// Stops the constant effect and switches the motor to the drown velocity and gravity from the
    /// current spot. Garlic pigs score, and count toward the stream mission if they came from a
    /// flick. Every drown, of either pig type, raises the shared stream counter.
    /// </summary>
    private void vStateInitDrown() {
        Recycler.vRecycle(m_VFXInstanceConstant);
        m_VFXInstanceConstant = null;
        VFXManager.poPlayAtPosition(m_VFXDrown, m_Transform);
        AnimationFunctions.bPlay(m_Animation, m_AnimDrown, m_AnimationEventList, WrapMode.Loop, m_CrossFadeTime);
        m_SoundDIA.vPlaySoundFromContainer(m_SoundVOFlee);
        m_SoundSFX.vPlayRandomOneShot(m_soundSplash);
        m_BatsCharacterMotor.vReset();
        m_BatsCharacterMotor.vSetVelocity(m_DrownVelocity);
        m_BatsCharacterMotor.vSetGravity(m_DrownGravity);
        m_vecDrownStartPosition = m_Transform.position;
        if( !m_IsBloodPig ) {
            m_PointsAwarded = true;
            SessionData.vEntitySetScore(m_Points, m_Transform.position + m_FloatingTextOffset);
            if( m_StateMachine.eGetPreviousState() == EStateMachineState.Flick ) {
                MissionManager.vAdjustProgress(ref m_MissionStreamNGarlicPigs, "MissionStreamNGarlicPigs", 1.0f);
                ChallengeManager.vAdjustProgress(ref m_ChallengeStreamNGarlicPigs, "MissionStreamNGarlicPigs", 1.0f);
            }
        }
        if( (m_PigStreams += 1.0f) >= SocialManager.fGetAchievementGoal(ref m_AchievementButCanYouMakeHimDrink, EAchievement.ButCanYouMakeHimDrink) ) {
            SocialManager.vEarnAchievement(ref m_AchievementButCanYouMakeHimDrink, EAchievement.ButCanYouMakeHimDrink);
        }
        if( CharmCurseManager.bItemEnabled(ECharmCurse.BaconExplosion) ) {
            for( int i = (m_ActivePigs.Count - 1); i >= 0; i-- ) {
                Pig poPig = m_ActivePigs[i];
                if( poPig != null && poPig != this && poPig.bIsBloodPig() ) {
                    poPig.vForceExplode();
                }
            }
        }
        m_StateMachine.vSetStateUpdateCoroutine("vStateUpdateDrown");
    }
    
    /// <summary>
    /// Steps the motor by hand and compares squared distances, avoiding a square root. A limit of 3
    /// means recycling once the squared distance reaches 9.
    /// </summary>
    private IEnumerator vStateUpdateDrown() {
        while( m_StateMachine.eGetCurrentState() == EStateMachineState.Drown ) {
            m_BatsCharacterMotor.Update();
            float fDistanceSq = (m_Transform.position - m_vecDrownStartPosition).sqrMagnitude;
            if( fDistanceSq >= m_DrownDisableDistance * m_DrownDisableDistance ) {
                vDisable();
                break;
            }
            yield return true;
        }
        yield return true;
    }
    
    /// <summary>
    /// Every exit from play goes through the Recycler with this pig's root transform.
    /// </summary>
    private void vDisable() {
        Recycler.vRecycle(m_Transform);
    }

    /// <summary>
    /// Only fleeing pigs affect coins, and only after the coin tutorial is done. Each bump counts
    /// for the mission. With Piggy Bank the coin is taken into m_Coins and recycled. Otherwise the
    /// coin is bumped and the treadmill resets its coin distances.
    /// </summary>
    private void vBumpCoin(Transform poTransform) {
        if( !poTransform || m_StateMachine.eGetCurrentState() != EStateMachineState.Flee || !TutorialManager.bTutorialComplete(ETutorialObject.Coin) )
            return;
        Coin poCoin = poTransform.GetComponent<Coin>();
        if( !poCoin )
            return;
        MissionManager.vAdjustProgress(ref m_MissionNFrancsBumped, "MissionNFrancsBumped", 1.0f);
        ChallengeManager.vAdjustProgress(ref m_ChallengeNFrancsBumped, "MissionNFrancsBumped", 1.0f);
        if( UpgradeManager.bUpgradeAcquired(m_UpgradePiggyBank) ) {
            m_Coins += poCoin.m_Value;
            VFXManager.poPlayAtPosition(m_VFXCollectCoin, poCoin.poGetTransform());
            AudioManager.vPlayCoinCollectSFX(poCoin.m_SoundCollect, m_Transform);
            Recycler.vRecycle(poTransform);
        }
        else {
            poCoin.vBump();
            Treadmill.poGetInstance().vResetDistanceAllCoins();
        }
    }

    public bool bIsBloodPig() {
        return m_IsBloodPig;
    }
    
    /// <summary>
    /// Used by Bacon Explosion on other blood pigs. It plays the burst and recycles without
    /// entering Explode, so no state init, scoring or further chain runs for that pig.
    /// </summary>
    public void vForceExplode() {
        VFXManager.poPlayAtPosition(m_VFXMiss, m_Transform);
        AudioManager.vPlaySFXAtPoint(m_SoundSplatSFX, m_Transform, 0.8f);
        vDisable();
    }
}
