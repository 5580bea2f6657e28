/// <summary>
/// Configures the StateMachine base for a thirteen-state, thirteen-event character through static
/// run-length tables assigned in Awake. vCallFunction dispatches thirteen case numbers, each
/// passing one state to s. Each event has a group in s_anFunctionRepeatCount starting at its
/// s_anFunctionRepeatCountStart entry, and the counts in every group add up to thirteen, one per
/// state in s_aeState order. s_anFunctionIndex runs parallel to the counts and holds a case number
/// or -1.
/// </summary>
class LeVampStateMachine : StateMachine
{
	private const int				c_nStates						= 13;
	private const int				c_nEvents						= 13;
	private const int				c_nFunctionRepeatCountArraySize	= 56;

	// static configuration
	private static EStateMachineState[]	s_aeState =
	{
		EStateMachineState.Idle,			
		EStateMachineState.ChooseMovement,			
		EStateMachineState.Walk,			
		EStateMachineState.Teeter,			
		EStateMachineState.Glide,			
		EStateMachineState.Trip,			
		EStateMachineState.Fly,			
		EStateMachineState.Burn,			
		EStateMachineState.Drown,			
		EStateMachineState.Hurt,			
		EStateMachineState.Attack,			
		EStateMachineState.Eat,			
		EStateMachineState.Dead,			
	};

	private static EStateMachineEvent[]	s_aeEvent =
	{
		EStateMachineEvent.Done,				
		EStateMachineEvent.Idle,				
		EStateMachineEvent.Walk,				
		EStateMachineEvent.Teeter,				
		EStateMachineEvent.Glide,				
		EStateMachineEvent.Fly,				
		EStateMachineEvent.Burn,				
		EStateMachineEvent.Drown,				
		EStateMachineEvent.Trip,				
		EStateMachineEvent.Hurt,				
		EStateMachineEvent.Attack,				
		EStateMachineEvent.Die,				
		EStateMachineEvent.Eat,				
	};

	/// <summary>
	/// Example for event Done: counts 1,1,10,1 with indices 0,-1,0,-1. Idle and the ten states from
	/// Walk to Eat get case 0 (ChooseMovement), while ChooseMovement and Dead get none.
	/// </summary>
	private static int[]				s_anFunctionRepeatCountStart		= {0, 4, 7, 10, 13, 16, 18, 24, 30, 36, 42, 48, 50};
	/// <summary>
	/// Event Die at start 48 has counts 12, 1 with indices 11, -1, so every state except Dead gets
	/// case 11 (Dead). Event Fly at start 16 has counts 4, 9, so Idle, ChooseMovement, Walk and
	/// Teeter get case 5.
	/// </summary>
	private static int[]				s_anFunctionRepeatCount				= {1, 1, 10, 1, 1, 1, 11, 1, 1, 11, 1, 2, 10, 1, 3, 9, 4, 9, 1, 1, 3, 1, 2, 5, 1, 1, 4, 1, 2, 4, 1, 1, 4, 3, 3, 1, 1, 1, 3, 1, 6, 1, 1, 1, 3, 1, 6, 1, 12, 1, 1, 1, 3, 1, 6, 1,};
	private static int[]				s_anFunctionIndex					= {0, -1, 0, -1, -1, 1, -1, -1, 2, -1, -1, 3, -1, -1, 4, -1, 5, -1, 6, -1, 6, -1, 6, -1, 7, -1, 7, -1, 7, -1, 8, -1, 8, -1, 8, -1, 9, -1, 9, -1, 9, -1, 10, -1, 10, -1, 10, -1, 11, -1, 12, -1, 12, -1, 12, -1,};


	protected override void Awake()
	{
		// base.Awake runs before the fields below are filled, so it sees their earlier values.
		base.Awake();

		m_nStates	= c_nStates;
		m_aeState	= s_aeState;

		m_nEvents	= c_nEvents;
		m_aeEvent	= s_aeEvent;

		m_anFunctionRepeatCountStart		= s_anFunctionRepeatCountStart;
		// Equals the entry count of both parallel arrays (56); adding a run means updating this
		// constant and every later start offset.
		m_nFunctionRepeatCountArraySize		= c_nFunctionRepeatCountArraySize;
		m_anFunctionRepeatCount				= s_anFunctionRepeatCount;
		m_anFunctionIndex					= s_anFunctionIndex;
	}

	protected override void vCallFunction(int nIndex)
	{
		// Cases 0 to 12 match the non-negative values in s_anFunctionIndex; other values fall
		// through and nothing is called.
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
			case 10:
				vFunction0010();
				break;
			case 11:
				vFunction0011();
				break;
			case 12:
				vFunction0012();
				break;
		}
	}

	private void vFunction0000()
	{
		s(EStateMachineState.ChooseMovement);
	}

	private void vFunction0001()
	{
		s(EStateMachineState.Idle);
	}

	private void vFunction0002()
	{
		s(EStateMachineState.Walk);
	}

	private void vFunction0003()
	{
		s(EStateMachineState.Teeter);
	}

	private void vFunction0004()
	{
		s(EStateMachineState.Glide);
	}

	private void vFunction0005()
	{
		s(EStateMachineState.Fly);
	}

	private void vFunction0006()
	{
		s(EStateMachineState.Burn);
	}

	private void vFunction0007()
	{
		s(EStateMachineState.Drown);
	}

	private void vFunction0008()
	{
		s(EStateMachineState.Trip);
	}

	private void vFunction0009()
	{
		s(EStateMachineState.Hurt);
	}

	private void vFunction0010()
	{
		s(EStateMachineState.Attack);
	}

	private void vFunction0011()
	{
		s(EStateMachineState.Dead);
	}

	private void vFunction0012()
	{
		s(EStateMachineState.Eat);
	}
};
