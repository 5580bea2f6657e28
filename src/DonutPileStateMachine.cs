/// <summary>
/// Configures the StateMachine base with three states and two events through static run-length
/// tables in Awake, and maps cases 0 and 1 to calls to s. Each event's counts add up to three.
/// </summary>
class DonutPileStateMachine : StateMachine
{
	private const int				c_nStates						= 3;
	private const int				c_nEvents						= 2;
	private const int				c_nFunctionRepeatCountArraySize	= 5;

	// static configuration
	private static EStateMachineState[]	s_aeState =
	{
		EStateMachineState.Idle,			
		EStateMachineState.Success,			
		EStateMachineState.Done,			
	};

	private static EStateMachineEvent[]	s_aeEvent =
	{
		EStateMachineEvent.Done,				
		EStateMachineEvent.Success,				
	};

	/// <summary>
	/// Event Done covers counts 1,1,1 with indices -1,0,-1, so only Success gets case 0 (Done).
	/// Event Success starts at 3 with counts 1,2, so only Idle gets case 1.
	/// </summary>
	private static int[]				s_anFunctionRepeatCountStart		= {0, 3};
	private static int[]				s_anFunctionRepeatCount				= {1, 1, 1, 1, 2};
	private static int[]				s_anFunctionIndex					= {-1, 0, -1, 1, -1};


	protected override void Awake()
	{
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
		}
	}

	private void vFunction0000()
	{
		s(EStateMachineState.Done);
	}

	private void vFunction0001()
	{
		s(EStateMachineState.Success);
	}
};
