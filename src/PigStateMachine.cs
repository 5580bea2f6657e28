/// <summary>
/// Configures the StateMachine base for an eight-state, eight-event animal through static
/// run-length tables in Awake. vCallFunction turns cases 0 to 7 into calls to s with one state
/// each. Every event's counts add up to eight, one per s_aeState entry in order. The parallel index
/// array holds the case number or -1 for each run.
/// </summary>
class PigStateMachine : StateMachine
{
	private const int				c_nStates						= 8;
	private const int				c_nEvents						= 8;
	private const int				c_nFunctionRepeatCountArraySize	= 24;

	// static configuration
	private static EStateMachineState[]	s_aeState =
	{
		EStateMachineState.Idle,			
		EStateMachineState.Hypnosis,			
		EStateMachineState.Flee,			
		EStateMachineState.Flick,			
		EStateMachineState.Land,			
		EStateMachineState.Eat,			
		EStateMachineState.Explode,			
		EStateMachineState.Drown,			
	};

	private static EStateMachineEvent[]	s_aeEvent =
	{
		EStateMachineEvent.Done,				
		EStateMachineEvent.Flee,				
		EStateMachineEvent.Idle,				
		EStateMachineEvent.Hypnosis,			
		EStateMachineEvent.Flick,				
		EStateMachineEvent.Eat,				
		EStateMachineEvent.Drown,				
		EStateMachineEvent.Die,				
	};

	/// <summary>
	/// Example for event Done: counts 1,1,2,1,3 with indices -1,0,1,0,-1. Hypnosis and Land get
	/// case 0 (Idle), Flee and Flick get case 1 (Land), and Eat, Explode and Drown get none.
	/// </summary>
	private static int[]				s_anFunctionRepeatCountStart		= {0, 5, 7, 10, 14, 16, 18, 21};
	/// <summary>
	/// Event Die at offset 21 has counts 2,2,4 with indices -1,7,-1, so only Flee and Flick get
	/// case 7 (Explode). Event Drown at offset 18 gives those same two states case 6.
	/// </summary>
	private static int[]				s_anFunctionRepeatCount				= {1, 1, 2, 1, 3, 1, 7, 2, 1, 5, 1, 1, 1, 5, 5, 3, 5, 3, 2, 2, 4, 2, 2, 4};
	private static int[]				s_anFunctionIndex					= {-1, 0, 1, 0, -1, 2, -1, -1, 0, -1, 3, -1, 3, -1, 4, -1, 5, -1, -1, 6, -1, -1, 7, -1};


	protected override void Awake()
	{
		base.Awake();

		m_nStates	= c_nStates;
		m_aeState	= s_aeState;

		m_nEvents	= c_nEvents;
		m_aeEvent	= s_aeEvent;

		m_anFunctionRepeatCountStart		= s_anFunctionRepeatCountStart;
		// Equals the entry count of both parallel arrays (24), which must stay the same length.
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
		s(EStateMachineState.Idle);
	}

	private void vFunction0001()
	{
		s(EStateMachineState.Land);
	}

	private void vFunction0002()
	{
		s(EStateMachineState.Flee);
	}

	private void vFunction0003()
	{
		s(EStateMachineState.Hypnosis);
	}

	private void vFunction0004()
	{
		s(EStateMachineState.Flick);
	}

	private void vFunction0005()
	{
		s(EStateMachineState.Eat);
	}

	private void vFunction0006()
	{
		s(EStateMachineState.Drown);
	}

	private void vFunction0007()
	{
		s(EStateMachineState.Explode);
	}
};
