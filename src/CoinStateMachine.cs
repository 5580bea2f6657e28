/// <summary>
/// Configures the StateMachine base for a four-state, three-event pickup from static run-length
/// tables set in Awake; vCallFunction turns cases 0 to 2 into calls to s. Each event's group of
/// counts adds up to four, one per entry of s_aeState.
/// </summary>
class CoinStateMachine : StateMachine
{
	private const int				c_nStates						= 4;
	private const int				c_nEvents						= 3;
	private const int				c_nFunctionRepeatCountArraySize	= 6;

	// static configuration
	private static EStateMachineState[]	s_aeState =
	{
		EStateMachineState.Idle,			
		EStateMachineState.Magnet,			
		EStateMachineState.Collect,			
		EStateMachineState.Bump,			
	};

	private static EStateMachineEvent[]	s_aeEvent =
	{
		EStateMachineEvent.Magnet,				
		EStateMachineEvent.Collect,				
		EStateMachineEvent.Bump,				
	};

	/// <summary>
	/// Example for event Collect: start 2 covers counts 2, 2 with indices 1, -1. Idle and Magnet
	/// both get case 1 (Collect), while Collect and Bump get none.
	/// </summary>
	private static int[]				s_anFunctionRepeatCountStart		= {0, 2, 4};
	private static int[]				s_anFunctionRepeatCount				= {1, 3, 2, 2, 1, 3};
	private static int[]				s_anFunctionIndex					= {0, -1, 1, -1, 2, -1};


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
			case 2:
				vFunction0002();
				break;
		}
	}

	private void vFunction0000()
	{
		s(EStateMachineState.Magnet);
	}

	private void vFunction0001()
	{
		s(EStateMachineState.Collect);
	}

	private void vFunction0002()
	{
		s(EStateMachineState.Bump);
	}
};
