/*
 * Drives a character that drifts back and forth along the X axis around an anchor offset, scaled
 * by the screen's aspect ratio, through a character motor that it steps by hand. Awake caches
 * components and adds the mob to a static list. OnEnable resets state and starts vGetReady, which
 * waits for the Model to be ready, plays the idle loop, waits for the game to be ready and then
 * starts the endless vUpdate loop. Each pass, vUpdate sets the motor's velocity and reads its
 * ground result to spawn water effects and to keep or recycle a dust effect. vOnPreDisable tells
 * every listed mob's model to get ready for recycling.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using AnimationControl;

[RequireComponent(typeof(BatsCharacterMotor))]
public class Mob : CBaseComponent
{
    public float m_Gravity = -9.8f;

    public float m_TargetOffset;                // offset from target (e.g. 1/3 = gopher target is 1/3 from the screen's left edge)
    public float m_DriftDistanceMax;            // how far to move from the target overall
    public float m_DriftSpeed;                  // how fast the drift sine moves around the circle

    public float m_WaterVFXRepeatTime;          // time between water vfx spawns
    public AnimationClip m_AnimIdle;

    public GameObject m_VFXDust;
    public bool m_PlayDustVFXOnSD = false;

    public UnityEngine.Object m_VFXWaterStart;
    public UnityEngine.Object m_VFXWaterRepeat;
    public bool m_PlayWaterVFXOnSD;

    // internal
    static List<Mob> m_MobCharacters = new List<Mob>();

    Transform m_Transform;
    Animation m_Animation;
    BatsCharacterMotor m_BatsCharacterMotor;

    /// <summary>
    /// Stays false until Start, so the vReset from the first OnEnable, which Unity runs before
    /// Start, returns early; later re-enables reset at once.
    /// </summary>
    bool m_Initialized = false;

    float m_DriftSineAngle = 0;

    bool m_bInWater;
    float m_WaterVFXRepeatTimeRemaining;

    Transform m_VFXInstanceDust;

    Model m_Model;
    Vector3 m_OriginalLocalPosition;

    private void Awake()
    {
        m_Transform = _transform;
        m_OriginalLocalPosition = m_Transform.localPosition;

        m_BatsCharacterMotor = GetComponent<BatsCharacterMotor>();

        m_Model = _gameobject.GetComponent<Model>();

        m_MobCharacters.Add ( this);

    }

    void OnDestroy()
    {
        m_MobCharacters.Remove(this);
    }

    void OnEnable()
    {
        vReset();
        StartCoroutine(vGetReady());
    }

    void Start()
    {
        m_Initialized = true;
        vReset();

        ChaseManager.vRegisterMob(m_Transform);
    }

    void vReset()
    {
        if (!m_Initialized)
        {
            return;
        }

        // Just in case there was a hitch, force a reset.
        m_Transform.localPosition = m_OriginalLocalPosition;

        // A random starting phase between 0 and 2π, so each mob begins its drift at a different
        // point of the sine.
        m_DriftSineAngle = UnityEngine.Random.Range(0.0f, (float)(2.0f * Math.PI));

        m_bInWater = false;
        m_WaterVFXRepeatTimeRemaining = 0.0f;

        // With the motor disabled Unity does not step it; vUpdate calls its Update itself after
        // setting the velocity, giving one step per loop pass.
        m_BatsCharacterMotor.enabled = false;
        m_BatsCharacterMotor.vReset();
        m_BatsCharacterMotor.vSetMovementRequestFlags((int)EMovementRequest.DetectGround);
        m_BatsCharacterMotor.vSetGravity(new Vector3(0, m_Gravity, 0));

        m_VFXInstanceDust = null;
    }

    IEnumerator vGetReady()
    {
        // Wait for model.
        while (!m_Model.bReady())
        {
            yield return true;
        }

        if (!m_Animation)
        {
            m_Animation = _gameobject.GetComponentInChildren<Animation>();
        }
        m_Model.vOnPostSpawn();

        AnimationFunctions.bPlay(m_Animation, m_AnimIdle, null, WrapMode.Loop, 0.0f);

        while (!SessionData.bGameReady())
        {
            yield return true;
        }

        StartCoroutine(vUpdate());

        yield return true;
    }

    IEnumerator vUpdate()
    {
        while (true)
        {
            // Waits while the frame time is zero, for example while paused, which also keeps the
            // division by Time.deltaTime below from dividing by zero.
            while (Time.deltaTime <= 0.0f)
            {
                yield return true;
            }

            Vector3 vecTargetFowardXZ = Vector3.right;

            // m_DriftSpeed is in degrees per second: at 90 and a 0.02 s frame the phase grows by
            // about 0.031 rad.
            m_DriftSineAngle += m_DriftSpeed * Mathf.Deg2Rad * Time.deltaTime;

            // Calc anchor location
            Vector3 vecAnchorOffset = vecTargetFowardXZ * m_TargetOffset;

            // Calc the additional offset for the drift
            Vector3 vecDesiredLocalPos = vecAnchorOffset + (vecTargetFowardXZ * Mathf.Sin(m_DriftSineAngle) * m_DriftDistanceMax);

            float fAspectRatio = (float)(Screen.width) / (float)(Screen.height);
            // Worked example: offset 1, drift max 0.5 and a sine of 1 give 1.5 along X; at 1920 by
            // 1080 the ratio is about 1.78, so the target becomes about 2.67.
            vecDesiredLocalPos *= fAspectRatio;

            // Calc the diff between where our local pos is and where we need to be
            Vector3 vecDiff = vecDesiredLocalPos - m_Transform.localPosition;
            // Only X and Z are steered; Y is left to gravity and ground detection.
            vecDiff.y = 0.0f;

            float fHorizontalDistance = vecDiff.magnitude;

            // Send move request based on needed speed
            float fSpeed = fHorizontalDistance / Time.deltaTime;
            // The speed that would close the gap in this one frame, capped at 30 times the drift
            // distance: a gap of 0.1 over 0.02 s asks for 5, which stands when drift max is 0.5
            // (cap 15).
            fSpeed = Mathf.Clamp(fSpeed, -m_DriftDistanceMax * 30, m_DriftDistanceMax * 30);

            Vector3 vecNewVelocity = vecDiff;
            // Normalize gives a zero vector for a near-zero gap, so a mob already at its target
            // gets no horizontal speed.
            vecNewVelocity.Normalize();
            vecNewVelocity.Scale(new Vector3(fSpeed, 0, fSpeed));
            // Keeps the motor's current vertical speed so falling under gravity carries on between
            // frames.
            vecNewVelocity.y = m_BatsCharacterMotor.vecGetVelocity().y;

            m_BatsCharacterMotor.vSetVelocity(vecNewVelocity);
            m_BatsCharacterMotor.Update();

            int mMovementResult = m_BatsCharacterMotor.mGetMovementResult();
            bool bAirborn = false;

            // on ground
            if ((mMovementResult & ((int)EMovementResult.Ground)) != 0)
            {
                PhysicMaterial poLastTouchedMaterial = m_BatsCharacterMotor.poGetLastTouchedGroundMaterial();
                // Water is recognised only by the runtime name of the last touched ground
                // material; any other name counts as dry ground.
                if (poLastTouchedMaterial && poLastTouchedMaterial.name == "Water (Instance)")
                {
                    // On the first grounded frame in water the start effect plays and the repeat
                    // timer is armed; after that the timer counts down.
                    if (!m_bInWater)
                    {
                        m_bInWater = true;
                        m_WaterVFXRepeatTimeRemaining = m_WaterVFXRepeatTime;

                        // Water and dust effects play only when their SD flag is set or HD objects
                        // are in use.
                        if (m_PlayWaterVFXOnSD || DeviceManager.m_UsingHDObjects)
                        {
                            VFXManager.poPlayAtPosition(m_VFXWaterStart, m_Transform);
                        }
                    }
                    else
                    {
                        m_WaterVFXRepeatTimeRemaining -= Time.deltaTime;
                        if (m_WaterVFXRepeatTimeRemaining <= 0.0f)
                        {
                            // Adding the period instead of resetting keeps the overshoot: with a
                            // 0.5 s period and -0.01 left, the next repeat is due in 0.49 s.
                            m_WaterVFXRepeatTimeRemaining += m_WaterVFXRepeatTime;

                            if (m_PlayWaterVFXOnSD || DeviceManager.m_UsingHDObjects)
                            {
                                VFXManager.poPlayAtPosition(m_VFXWaterRepeat, m_Transform);
                            }
                        }
                    }
                }
                else
                {
                    m_bInWater = false;
                }
            }
            else
            {
                // off ground
                if (m_bInWater)
                {
                    m_bInWater = false;
                }
                bAirborn = true;
            }

            bool bDead = ChaseManager.poGetInstance().bIsCaught();

            // The dust effect is attached once on dry ground and kept until the mob enters water,
            // leaves the ground or is caught; then it is recycled and the reference cleared so it
            // can be attached again.
            if (m_bInWater || bAirborn || bDead)
            {
                if (m_VFXInstanceDust)
                {
                    Recycler.vRecycle(m_VFXInstanceDust);
                    m_VFXInstanceDust = null;
                }
            }
            else
            {
                if (!m_VFXInstanceDust)
                {
                    if (m_PlayDustVFXOnSD || DeviceManager.m_UsingHDObjects)
                    {
                        m_VFXInstanceDust = VFXManager.poPlayAttached(m_VFXDust, m_Transform, false);
                    }
                }
            }

            yield return true;
        }
    }

    /// <summary>
    /// Calls vOnPreRecycle on the Model of every mob in the list, disabled ones included.
    /// </summary>
    public static void vOnPreDisable()
    {
        foreach (Mob mob in m_MobCharacters)
        {
            mob.m_Model.vOnPreRecycle();
        }
    }
}
