/*
 * Runs a tappable pastry pile through DonutPileStateMachine, which calls back into vStateInit and
 * vStateExit. Once both the Model and the game are ready, the machine begins; in Idle the touch
 * collider is on and the activate clip is held at its start. A finger press sends Success, which
 * runs the clip, advances mission and challenge progress, awards points at an offset from the pile
 * and starts a coroutine that sends Done when the clip stops. Done crossfades into the looping
 * idle clip.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using AnimationControl;

[RequireComponent(typeof(DonutPileStateMachine))]
public class PastryPile : CBaseComponent, IStateMachineOwner, ITouchable
{
    public float m_Points;
    public Vector3 m_FloatingTextOffset;
    public float m_CrossFadeTime;

    public AnimationClip m_AnimActivate;
    public AnimationClip m_AnimActivateIdle;

    public AudioSource m_SoundPastryPileSource;

    Transform m_Transform = null;

    Collider m_ColliderTouch = null;
    Animation m_Animation = null;

    Model m_Model;
    /// <summary>
    /// Static, so the mission and challenge references are shared by every pile and passed by ref
    /// to the managers.
    /// </summary>
    static Mission m_MissionTapNPastries = null;

    static Challenge m_ChallengeTapNPastries = null;

    DonutPileStateMachine m_StateMachine;

    // Use this for initialization
    void Awake()
    {
        // Set here and again in vGetReady if still unset.
        if (!m_Transform)
        {
            m_Transform = _transform;
        }

        m_ColliderTouch = _collider;

        m_Model = _gameobject.GetComponent<Model>();

        AudioManager.vRegisterAudioSource(m_SoundPastryPileSource);

        m_StateMachine = GetComponent<DonutPileStateMachine>();
        m_StateMachine.vSetOwner(this, this);
    }

    void OnEnable()
    {
        StartCoroutine(vGetReady());
    }

    IEnumerator vGetReady()
    {
        // Wait for model.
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
        }

        while (!SessionData.bGameReady())
        {
            yield return true;
        }

        m_StateMachine.vBegin();

        yield return true;
    }

    public void vStateInit(EStateMachineState eState)
    {
        switch (eState)
        {
            case EStateMachineState.Idle:
                vStateInitIdle();
                break;
            case EStateMachineState.Success:
                vStateInitSuccess();
                break;
            case EStateMachineState.Done:
                vStateInitDone();
                break;
        }
    }

    public void vStateExit(EStateMachineState eState)
    {
        switch (eState)
        {
            case EStateMachineState.Idle:
                vStateExitIdle();
                break;
        }
    }

    private void vStateInitIdle()
    {
        m_ColliderTouch.enabled = true;
        AnimationFunctions.bPlay(m_Animation, m_AnimActivate, null, WrapMode.Clamp, 0.0f);
        // Speed 0 freezes the clip at its first frame until Success sets it back to 1.
        m_Animation[m_AnimActivate.name].speed = 0.0f;
    }

    private void vStateExitIdle()
    {
        // Leaving Idle turns the touch collider off, so it is on only while the pile is Idle.
        m_ColliderTouch.enabled = false;
    }

    private void vStateInitSuccess()
    {
        m_Animation[m_AnimActivate.name].speed = 1.0f;

        // Mission and challenge progress both use the same key string.
        MissionManager.vAdjustProgress(ref m_MissionTapNPastries, "MissionTapNPastries", 1.0f);
        ChallengeManager.vAdjustProgress(ref m_ChallengeTapNPastries, "MissionTapNPastries", 1.0f);

        SessionData.vEntitySetScore(m_Points, m_Transform.position + m_FloatingTextOffset);

        m_StateMachine.vSetStateUpdateCoroutine("vStateUpdateSuccess");
    }

    IEnumerator vStateUpdateSuccess()
    {
        // Polls each frame; the clip was played with Clamp, so once it ends isPlaying turns false
        // and Done is sent, while a state change from elsewhere ends the loop instead.
        while (m_StateMachine.eGetCurrentState() == EStateMachineState.Success)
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


    private void vStateInitDone()
    {
        AnimationFunctions.bPlay(m_Animation, m_AnimActivateIdle, null, WrapMode.Loop, m_CrossFadeTime);
    }

    public void vOnFingerPress(RaycastHit oRaycastHit)
    {
        // Each press sends Success; whether the state changes is up to the state machine.
        m_StateMachine.bProcessEvent(EStateMachineEvent.Success);
    }

    public void vOnFingerEnter(RaycastHit oRaycastHit)
    {}

    public void vOnFingerHold(RaycastHit oRaycastHit)
    {}

    public void vOnFingerRelease()
    {}

    public void vOnFingerExit(Vector2 vecNormalizedScreenPosition, Vector2 vecNormalizedScreenVelocity)
    {}
}
