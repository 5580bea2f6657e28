/*
 * Configures the generic StateMachine for the bridge with four states, three events and a small
 * function table, all held in static arrays that every instance shares. Awake hands the arrays to
 * the base fields after base.Awake. vCallFunction maps function indices 0 to 2 onto calls that
 * pass Done, Success or Fail to s.
 */
using UnityEngine;

class TreeBridgeStateMachine : StateMachine
{
	private const int c_nStates = 4;
	private const int c_nEvents = 3;
	
	private const int c_nFunctionRepeatCountArraySize = 7;
	
	private static EStateMachineState[] s_aeState = new EStateMachineState[]
	{
		EStateMachineState.Idle,
		EStateMachineState.Success,
		EStateMachineState.Fail,
		EStateMachineState.Done
	};
	
	private static EStateMachineEvent[] s_aeEvent = new EStateMachineEvent[]
	{
		EStateMachineEvent.Done,
		EStateMachineEvent.Success,
		EStateMachineEvent.Fail
	};
	
	private static int[] s_anFunctionRepeatCountStart = new int[]
	{
		0, 3, 5
	};
	
	private static int[] s_anFunctionRepeatCount = new int[]
	{
		1, 2, 1, 1, 3, 1, 3
	};
	
	/// <summary>
	/// Entries other than -1 are the indices vCallFunction switches on: 0, 1 and 2.
	/// </summary>
	private static int[] s_anFunctionIndex = new int[]
	{
		-1, 0,   -1, 1, -1, 2, -1
	};
	
	protected override void Awake()
	{
		base.Awake();
		
		m_nStates		= c_nStates;
		m_aeState		= s_aeState;
		
		m_nEvents		= c_nEvents;
		m_aeEvent		= s_aeEvent;
		
		m_anFunctionRepeatCountStart = s_anFunctionRepeatCountStart;
		m_nFunctionRepeatCountArraySize = c_nFunctionRepeatCountArraySize;
		m_anFunctionRepeatCount = s_anFunctionRepeatCount;
		m_anFunctionIndex = s_anFunctionIndex;
	}
	
	protected override void vCallFunction(int nIndex)
	{
		switch ( nIndex )
		{
			case 0: vFunction0000(); break;
			case 1: vFunction0001(); break;
			case 2: vFunction0002(); break;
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
	
	private void vFunction0002()
	{
		s(EStateMachineState.Fail);
	}
}
