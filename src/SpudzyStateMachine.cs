/// <summary>
/// Configures the StateMachine base for an eight-state, five-event creature from static run-length
/// tables in Awake, and vCallFunction maps eight cases to single calls to s. Each event's counts
/// add up to eight, covering s_aeState in order. The first event's group uses eight runs of one,
/// giving every state its own entry.
/// </summary>
class SpudzyStateMachine : StateMachine
{
	private const int				c_nStates						= 8;
	private const int				c_nEvents						= 5;
	private const int				c_nFunctionRepeatCountArraySize	= 17;

	// static configuration
	private static EStateMachineState[]	s_aeState =
	{
		EStateMachineState.IdleBelow,		
		EStateMachineState.Warn,			
		EStateMachineState.Attack,			
		EStateMachineState.IdleAbove,		
		EStateMachineState.Yank,			
		EStateMachineState.Stun,			
		EStateMachineState.Die,				
		EStateMachineState.Dead,			
	};

	private static EStateMachineEvent[]	s_aeEvent =
	{
		EStateMachineEvent.Done,				
		EStateMachineEvent.Warn,				
		EStateMachineEvent.Attack,				
		EStateMachineEvent.Yank,				
		EStateMachineEvent.Die,				
	};

	/// <summary>
	/// Example for event Done: indices -1,0,1,-1,2,-1,3,-1 over the eight states. Warn gets case 0
	/// (IdleBelow), Attack case 1 (IdleAbove), Yank case 2 (Stun), and Die case 3 (Dead).
	/// </summary>
	private static int[]				s_anFunctionRepeatCountStart		= {0, 8, 10, 12, 14};
	/// <summary>
	/// Event Die at offset 14 has counts 4,2,2 with indices -1,7,-1, so only Yank and Stun get case
	/// 7. Events Warn, Attack and Yank each give their case to the first one or two states only.
	/// </summary>
	private static int[]				s_anFunctionRepeatCount				= {1, 1, 1, 1, 1, 1, 1, 1, 1, 7, 2, 6, 2, 6, 4, 2, 2};
	private static int[]				s_anFunctionIndex					= {-1, 0, 1, -1, 2, -1, 3, -1, 4, -1, 5, -1, 6, -1, -1, 7, -1};


	protected override void Awake()
	{
		// Runs before the table fields are set, so base.Awake sees their earlier values.
		base.Awake();

		m_nStates	= c_nStates;
		m_aeState	= s_aeState;

		m_nEvents	= c_nEvents;
		m_aeEvent	= s_aeEvent;

		m_anFunctionRepeatCountStart		= s_anFunctionRepeatCountStart;
		m_nFunctionRepeatCountArraySize		= c_nFunctionRepeatCountArraySize;
		m_anFunctionRepeatCount				= s_anFunctionRepeatCount;
		m_anFunctionIndex					= s_anFunctionIndex;
	}

	protected override void vCallFunction(int nIndex)
	{
		switch (nIndex)
		{
			case 0:
				vFunction0000();
				break;
			case 1:
				vFunction0001();
				break;
			case 2:
				vFunction0002();
				break;
			case 3:
				vFunction0003();
				break;
			case 4:
				vFunction0004();
				break;
			case 5:
				vFunction0005();
				break;
			case 6:
				vFunction0006();
				break;
			case 7:
				vFunction0007();
				break;
		}
	}

	private void vFunction0000()
	{
		s(EStateMachineState.IdleBelow);
	}

	private void vFunction0001()
	{
		s(EStateMachineState.IdleAbove);
	}

	private void vFunction0002()
	{
		s(EStateMachineState.Stun);
	}

	private void vFunction0003()
	{
		s(EStateMachineState.Dead);
	}

	private void vFunction0004()
	{
		s(EStateMachineState.Warn);
	}

	private void vFunction0005()
	{
		s(EStateMachineState.Attack);
	}

	private void vFunction0006()
	{
		s(EStateMachineState.Yank);
	}

	private void vFunction0007()
	{
		s(EStateMachineState.Die);
	}
};
