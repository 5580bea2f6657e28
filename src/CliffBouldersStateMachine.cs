/// <summary>
/// Configures the shared StateMachine base for a six-state, five-event object by giving it static
/// tables in Awake. The base then picks case numbers, and vCallFunction turns each case into one
/// call to s. The tables are run-length groups per event. s_anFunctionRepeatCountStart gives each
/// event's first entry in the counts array, and the counts in each group add up to six, one per
/// state in s_aeState order.
/// </summary>
class CliffBouldersStateMachine : StateMachine
{
	private const int				c_nStates						= 6;
	private const int				c_nEvents						= 5;
	private const int				c_nFunctionRepeatCountArraySize	= 14;

	// static configuration
	private static EStateMachineState[]	s_aeState =
	{
		EStateMachineState.Idle,			
		EStateMachineState.HitOne,			
		EStateMachineState.HitTwo,			
		EStateMachineState.Success,			
		EStateMachineState.Done,	
		EStateMachineState.TripLeVamp,
	};

	private static EStateMachineEvent[]	s_aeEvent =
	{
		EStateMachineEvent.Done,				
		EStateMachineEvent.HitOne,				
		EStateMachineEvent.HitTwo,				
		EStateMachineEvent.Success,				
		EStateMachineEvent.TripLeVamp,			
	};

	/// <summary>
	/// Example for event HitTwo: start 6 covers counts 1, 1, 4 with indices -1, 2, -1. So only
	/// HitOne, the second state, gets case 2, which passes HitTwo to s; -1 matches no case in
	/// vCallFunction.
	/// </summary>
	private static int[]				s_anFunctionRepeatCountStart		= {0, 4, 6, 9, 12};
	private static int[]				s_anFunctionRepeatCount				= {3, 1, 1, 1, 1, 5, 1, 1, 4, 2, 1, 3, 3, 3,};
	private static int[]				s_anFunctionIndex					= {-1, 0, -1, 0, 1, -1, -1, 2, -1, -1, 3, -1, 4, -1,};


	protected override void Awake()
	{
		base.Awake();

		m_nStates	= c_nStates;
		m_aeState	= s_aeState;

		m_nEvents	= c_nEvents;
		m_aeEvent	= s_aeEvent;

		m_anFunctionRepeatCountStart		= s_anFunctionRepeatCountStart;
		// Must equal the length of both the counts array and the index array, which are parallel
		// (14 entries each here).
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
		}
	}

	private void vFunction0000()
	{
		s(EStateMachineState.Done);
	}

	private void vFunction0001()
	{
		s(EStateMachineState.HitOne);
	}

	private void vFunction0002()
	{
		s(EStateMachineState.HitTwo);
	}

	private void vFunction0003()
	{
		s(EStateMachineState.Success);
	}

	private void vFunction0004()
	{
		s(EStateMachineState.TripLeVamp);
	}
};
