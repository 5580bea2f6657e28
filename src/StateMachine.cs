/*
 * Runs a table-driven state machine whose states, events and handler lookup arrays are null after
 * Awake until they are filled in. vBegin enters the first state in m_aeState. From then on,
 * bProcessEvent maps the current state and an event to a handler index and passes it to
 * vCallFunction. Each state change calls the owner's vStateExit for the old state and vStateInit
 * for the new one, and zeroes the frame and time counters that Update advances. An optional
 * coroutine, named by a string, is started on the owner's MonoBehaviour in Update and is stopped
 * on every state change or on disable.
 */
using UnityEngine;

/* State machine */
abstract class StateMachine : CBaseComponent
{
    /* Indexing of state and event arrays has O(n) complexity (specifically, O(m) complexity */
    /* for states and O(n) complexity for events).  That's acceptable for small numbers of */
    /* states and events. */
    protected int m_nStates = 0;
    /// <summary>
    /// States in table order; a state's position here is what the run walk in nGetFunctionIndex
    /// counts against, and entry 0 is the state vBegin enters.
    /// </summary>
    protected EStateMachineState[] m_aeState = null;
    protected int m_nEvents = 0;
    protected EStateMachineEvent[] m_aeEvent = null;
    /* Current complexity is O(m) where m is the number of different events a state responds to. */
    protected int[] m_anFunctionRepeatCountStart = null;
    /// <summary>
    /// For each event, m_anFunctionRepeatCountStart gives its first run in two parallel arrays:
    /// m_anFunctionRepeatCount holds how many consecutive states share a handler, and
    /// m_anFunctionIndex holds that handler's index, negative for none; this size ends the last
    /// event's runs.
    /// </summary>
    protected int m_nFunctionRepeatCountArraySize = 0;
    protected int[] m_anFunctionRepeatCount = null;
    protected int[] m_anFunctionIndex = null;

    private IStateMachineOwner m_StateMachineOwner = null;
    private MonoBehaviour m_StateMachineOwnerBehavior = null;
    private EStateMachineState m_eCurrentState = EStateMachineState.None;
    private EStateMachineState m_ePreviousState = EStateMachineState.None;
    /// <summary>
    /// Non-None only while vChangeState is switching, so it doubles as the flag that blocks a
    /// second change.
    /// </summary>
    private EStateMachineState m_eNextState = EStateMachineState.None;
    private int m_nFramesInState = 0;
    private float m_fTimeInState = 0;
    private string m_StateUpdateCoroutine = null;
    /// <summary>
    /// Keeps Update from starting the same coroutine again on every frame.
    /// </summary>
    private bool m_StateUpdateCoroutineStarted = false;


    protected abstract void vCallFunction(int nIndex);

    protected StateMachine() { }

    protected virtual void Awake()
    {
        m_nStates = 0;
        m_aeState = null;

        m_nEvents = 0;
        m_aeEvent = null;

        m_nFunctionRepeatCountArraySize = 0;
        m_anFunctionRepeatCountStart = null;
        m_anFunctionRepeatCount = null;
        m_anFunctionIndex = null;
    }

    void OnEnable() { }

    /// <summary>
    /// Stopping and resetting to None means Update does nothing and events are refused until vBegin
    /// is called again.
    /// </summary>
    void OnDisable()
    {
        vStopStateUpdateCoroutine();
        vReset();
    }

    void vReset()
    {
        m_eCurrentState = EStateMachineState.None;
        m_ePreviousState = EStateMachineState.None;
        m_eNextState = EStateMachineState.None;
        m_nFramesInState = 0;
        m_fTimeInState = 0;
    }

    // Only allowed to be called once
    public void vBegin()
    {
        if (EStateMachineState.None != m_eCurrentState)
        {
            ELREBEXDebug.vLogWarning("StateMachine::vBegin: already begun");
            return;
        }

        // Needs m_aeState set with at least one entry.
        vChangeState(m_aeState[0]);
    }

    void Update()
    {
        if (EStateMachineState.None == m_eCurrentState)
        {
            return;
        }

        // The coroutine is started here, on the first Update after a name is stored, not in
        // vSetStateUpdateCoroutine.
        if ((false == m_StateUpdateCoroutineStarted) && (null != m_StateUpdateCoroutine) && (m_StateUpdateCoroutine.Length > 0))
        {
            m_StateUpdateCoroutineStarted = true;
            m_StateMachineOwnerBehavior.StartCoroutine(m_StateUpdateCoroutine);
        }

        // vChangeState zeroed these, so after the first Update in a state nGetFramesInState
        // returns 1.
        ++m_nFramesInState;
        m_fTimeInState += Time.deltaTime;
    }

    /// <summary>
    /// The owner receives vStateExit and vStateInit; the behaviour runs the state coroutine, so it
    /// must be set before a coroutine name is set.
    /// </summary>
    public void vSetOwner(IStateMachineOwner poOwner, MonoBehaviour poMonoBehavior)
    {
        m_StateMachineOwner = poOwner;
        m_StateMachineOwnerBehavior = poMonoBehavior;
    }

    public EStateMachineState eGetCurrentState() { return m_eCurrentState; }
    public EStateMachineState eGetPreviousState() { return m_ePreviousState; }
    public EStateMachineState eGetNextState() { return m_eNextState; }
    public int nGetFramesInState() { return m_nFramesInState; }
    public float fGetTimeInState() { return m_fTimeInState; }

    public bool bHasState(EStateMachineState eState)
    {
        if (null == m_aeState)
        {
            return false;
        }

        for (int nState = 0; nState < m_nStates; ++nState)
        {
            if (m_aeState[nState] == eState)
            {
                return true;
            }
        }

        return false;
    }

    public bool bHasEvent(EStateMachineEvent eEvent)
    {
        if (null == m_aeEvent)
        {
            return false;
        }

        int nEvent = 0;
        while ((nEvent < m_nEvents) && (m_aeEvent[nEvent] != eEvent))
        {
            ++nEvent;
        }

        return (nEvent < m_nEvents) ? true : false;
    }

    public bool bStateHasEvent(EStateMachineEvent eEvent)
    {
        return (nGetFunctionIndex(eEvent) >= 0) ? true : false;
    }

    public bool bProcessEvent(EStateMachineEvent eEvent)
    {
        if (EStateMachineState.None == m_eCurrentState)
        {
            return false;
        }

        int nIndex = nGetFunctionIndex(eEvent);
        if (nIndex < 0)
        {
            return false;
        }

        vCallFunction(nIndex);
        return true;
    }

    // Called by functions in derived classes that handle events
    protected void s(EStateMachineState eState) { vChangeState(eState); }

    void vChangeState(EStateMachineState eState)
    {
        // Already changing state - prevent another state change
        if (EStateMachineState.None != m_eNextState)
        {
            return;
        }

        // Stopping first means a coroutine set for the old state never keeps running in the new
        // one.
        vStopStateUpdateCoroutine();

        m_eNextState = eState;

        // Call exit function for current state
        if ((EStateMachineState.None != m_eCurrentState) && (null != m_StateMachineOwner))
        {
            m_StateMachineOwner.vStateExit(m_eCurrentState);
        }

        // m_eNextState is cleared before vStateInit, so a change requested inside vStateInit runs
        // at once as a nested change, while one requested inside vStateExit is dropped by the
        // guard above.
        m_ePreviousState = m_eCurrentState;
        m_eCurrentState = m_eNextState;
        m_eNextState = EStateMachineState.None;
        m_nFramesInState = 0;
        m_fTimeInState = 0;

        // Call init function for new state
        if ((EStateMachineState.None != m_eCurrentState) && (null != m_StateMachineOwner))
        {
            m_StateMachineOwner.vStateInit(m_eCurrentState);
        }
    }

    int nGetFunctionIndex(EStateMachineEvent eEvent)
    {
        // While any table is still null, every event counts as unhandled.
        if ( (null == m_aeEvent) ||
             (null == m_aeState) ||
             (null == m_anFunctionRepeatCountStart) ||
             (null == m_anFunctionRepeatCount) ||
             (null == m_anFunctionIndex) )
        {
            return -1;
        }

        // Find Event
        int nEvent = 0;
        while ((nEvent < m_nEvents) && (m_aeEvent[nEvent] != eEvent))
        {
            ++nEvent;
        }

        if (nEvent >= m_nEvents)
        {
            return -1;
        }

        // Find State
        int nState = 0;
        while ((nState < m_nStates) && (m_aeState[nState] != m_eCurrentState))
        {
            ++nState;
        }

        if (nState >= m_nStates)
        {
            return -1;
        }

        // This event's runs cover all states in order; the loop adds each run's count until it
        // reaches the run holding nState. Example: counts 2,3 with indices 5,-1 and nState 3: the
        // first run covers states 0-1 (0+2-1=1 < 3, total 2); the second covers 2-4 (2+3-1=4, not
        // < 3), so -1 is returned and the state has no handler.
        int nRepeatIndex = m_anFunctionRepeatCountStart[nEvent];
        int nRepeatIndexEnd;

        if (nEvent == (m_nEvents - 1))
        {
            nRepeatIndexEnd = m_nFunctionRepeatCountArraySize;
        }
        else {
            nRepeatIndexEnd = m_anFunctionRepeatCountStart[nEvent + 1] - 1;
        }

        int nStateCount = 0;

        while ((nRepeatIndex <= nRepeatIndexEnd) && ((nStateCount + m_anFunctionRepeatCount[nRepeatIndex] - 1) < nState))
        {
            nStateCount += m_anFunctionRepeatCount[nRepeatIndex];
            ++nRepeatIndex;
        }

        return m_anFunctionIndex[nRepeatIndex];
    }

    public void vSetStateUpdateCoroutine(string szCoroutine)
    {
        vStopStateUpdateCoroutine();

        // Ignored while no state is active, though any earlier coroutine is stopped either way;
        // because changes stop it, the name only lasts for the current state.
        if ((EStateMachineState.None != m_eCurrentState) && (null != szCoroutine) && (szCoroutine.Length > 0))
        {
            m_StateUpdateCoroutine = szCoroutine;
        }
    }

    void vStopStateUpdateCoroutine()
    {
        if (null != m_StateUpdateCoroutine)
        {
            // Requires the behaviour from vSetOwner.
            m_StateMachineOwnerBehavior.StopCoroutine(m_StateUpdateCoroutine);
            m_StateUpdateCoroutine = null;
            m_StateUpdateCoroutineStarted = false;
        }
    }
}
