/// <summary>
/// Configures the StateMachine base for a ten-state, seven-event character from static run-length
/// tables given in Awake. vCallFunction maps ten cases to single-state calls to s. Each event's
/// group of counts, starting at its s_anFunctionRepeatCountStart offset, adds up to ten, one per
/// s_aeState entry in order. A parallel index array gives each run's case or -1, and -1 matches no
/// case.
/// </summary>
class LeWurstStateMachine : StateMachine
{
	private const int				c_nStates						= 10;
	private const int				c_nEvents						= 7;
	private const int				c_nFunctionRepeatCountArraySize	= 35;

	// static configuration
	private static EStateMachineState[]	s_aeState =
	{
		EStateMachineState.Idle,			
		EStateMachineState.Swing,			
		EStateMachineState.Land,			
		EStateMachineState.Hypnosis,			
		EStateMachineState.Attack,			
		EStateMachineState.Done,			
		EStateMachineState.Pinned,			
		EStateMachineState.WaitForDie,
		EStateMachineState.Die,			
		EStateMachineState.Dead,			
	};

	private static EStateMachineEvent[]	s_aeEvent =
	{
		EStateMachineEvent.Done,				
		EStateMachineEvent.Swing,				
		EStateMachineEvent.Hypnosis,			
		EStateMachineEvent.Attack,				
		EStateMachineEvent.Pinned,				
		EStateMachineEvent.WaitForDie,			
		EStateMachineEvent.Die,				
	};

	/// <summary>
	/// Example for event Done: counts 1,1,2,1,1,1,1,1,1 with indices -1,0,1,2,-1,1,-1,3,-1. Swing
	/// gets case 0 (Land); Land, Hypnosis and Pinned get case 1 (Idle); Attack gets case 2 (Done);
	/// Die gets case 3 (Dead).
	/// </summary>
	private static int[]				s_anFunctionRepeatCountStart		= {0, 9, 13, 17, 21, 27, 32,};
	/// <summary>
	/// Event Die at offset 32 has counts 6,2,2 with indices -1,9,-1, so only Pinned and WaitForDie
	/// get case 9. Event WaitForDie at offset 27 gives case 8 only to Hypnosis and Pinned.
	/// </summary>
	private static int[]				s_anFunctionRepeatCount				= {1, 1, 2, 1, 1, 1, 1, 1, 1, 1, 3, 2, 4, 1, 2, 3, 4, 1, 1, 1, 7, 1, 1, 3, 1, 1, 3, 3, 1, 2, 1, 3, 6, 2, 2,};
	private static int[]				s_anFunctionIndex					= {-1, 0, 1, 2, -1, 1, -1, 3, -1, 4, -1, 5, -1, 5, -1, 5, -1, 6, -1, 6, -1, 7, -1, 7, -1, 7, -1, -1, 8, -1, 8, -1, -1, 9, -1,};


	protected override void Awake()
	{
		// The base setup runs first and the table fields are assigned after it, so base.Awake
		// cannot read them.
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
			case 8:
				vFunction0008();
				break;
			case 9:
				vFunction0009();
				break;
		}
	}

	private void vFunction0000()
	{
		s(EStateMachineState.Land);
	}

	private void vFunction0001()
	{
		s(EStateMachineState.Idle);
	}

	private void vFunction0002()
	{
		s(EStateMachineState.Done);
	}

	private void vFunction0003()
	{
		s(EStateMachineState.Dead);
	}

	private void vFunction0004()
	{
		s(EStateMachineState.Swing);
	}

	private void vFunction0005()
	{
		s(EStateMachineState.Hypnosis);
	}

	private void vFunction0006()
	{
		s(EStateMachineState.Attack);
	}

	private void vFunction0007()
	{
		s(EStateMachineState.Pinned);
	}

	private void vFunction0008()
	{
		s(EStateMachineState.WaitForDie);
	}

	private void vFunction0009()
	{
		s(EStateMachineState.Die);
	}
};
