/// <summary>
/// Configures the StateMachine base for an eight-state, five-event object from static tables
/// assigned in Awake. vCallFunction maps seven case numbers to single calls to s. Each event owns a
/// run-length group in s_anFunctionRepeatCount, starting at its s_anFunctionRepeatCountStart entry.
/// Every group's counts add up to eight, covering s_aeState in order, and the parallel
/// s_anFunctionIndex gives each run's case number or -1.
/// </summary>
class ClovisStateMachine : StateMachine
{
	private const int				c_nStates						= 8;
	private const int				c_nEvents						= 5;
	private const int				c_nFunctionRepeatCountArraySize	= 18;

	// static configuration
	private static EStateMachineState[]	s_aeState =
	{
		EStateMachineState.IdleBelow,		
		EStateMachineState.Yank,			
		EStateMachineState.Run,				
		EStateMachineState.Hypnosis,		
		EStateMachineState.Attack,			
		EStateMachineState.Drown,			
		EStateMachineState.Die,				
		EStateMachineState.Disable,			
	};

	private static EStateMachineEvent[]	s_aeEvent =
	{
		EStateMachineEvent.Done,				
		EStateMachineEvent.Yank,				
		EStateMachineEvent.Hypnosis,			
		EStateMachineEvent.Attack,				
		EStateMachineEvent.Drown,				
	};

	/// <summary>
	/// Example for event Done: counts 1,1,1,1,1,2,1 with indices -1,0,1,0,1,2,-1. Yank and Hypnosis
	/// get case 0 (Run), Run and Attack get case 1 (Die), and Drown and Die share one run for case
	/// 2 (Disable).
	/// </summary>
	private static int[]				s_anFunctionRepeatCountStart		= {0, 7, 9, 12, 15};
	private static int[]				s_anFunctionRepeatCount				= {1, 1, 1, 1, 1, 2, 1, 1, 7, 2, 1, 5, 1, 2, 5, 2, 1, 5};
	private static int[]				s_anFunctionIndex					= {-1, 0, 1, 0, 1, 2, -1, 3, -1, -1, 4, -1, -1, 5, -1, -1, 6, -1};


	protected override void Awake()
	{
		// base.Awake runs before the fields below are filled, so it only sees whatever values they
		// held before.
		base.Awake();

		m_nStates	= c_nStates;
		m_aeState	= s_aeState;

		m_nEvents	= c_nEvents;
		m_aeEvent	= s_aeEvent;

		m_anFunctionRepeatCountStart		= s_anFunctionRepeatCountStart;
		m_nFunctionRepeatCountArraySize		= c_nFunctionRepeatCountArraySize;
		m_anFunctionRepeatCount				= s_anFunctionRepeatCount;
		// Arrays are reference types, so every instance shares these static tables rather than
		// getting its own copy.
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
		}
	}

	private void vFunction0000()
	{
		s(EStateMachineState.Run);
	}

	private void vFunction0001()
	{
		s(EStateMachineState.Die);
	}

	private void vFunction0002()
	{
		s(EStateMachineState.Disable);
	}

	private void vFunction0003()
	{
		s(EStateMachineState.Yank);
	}

	private void vFunction0004()
	{
		s(EStateMachineState.Hypnosis);
	}

	private void vFunction0005()
	{
		s(EStateMachineState.Attack);
	}

	private void vFunction0006()
	{
		s(EStateMachineState.Drown);
	}
};
