/*
 * Recycles only pigs in the Flee or Flick state and Clovis objects in the Run state; everything
 * else passes through untouched.
 */
using UnityEngine;

#pragma warning disable 108

public class RecycleTriggerRight : CBaseComponent, ITriggerListener
{
	private void Awake() { TriggerDirect.vSetListener( gameObject, this ); }
	
	public void vOnTriggerEnter( TriggerDirect poTrigger, Transform poTransform ) { vOnTriggerStay( poTrigger, poTransform ); }
	public void vOnTriggerStay( TriggerDirect poTrigger, Transform poTransform )
	{
		Pig poPig = poTransform.GetComponent<Pig>();
		
		if ( poPig != null )
		{
			switch ( poPig.eGetCurrentState() )
			{
			case EStateMachineState.Flee:
			case EStateMachineState.Flick: Recycler.vRecycle( poTransform ); break;
			}
			
			// A pig returns here whatever its state, so it is never also checked as a Clovis.
			return;
		}
		
		Clovis poClovis = poTransform.GetComponent<Clovis>();
		
		if ( poClovis != null )
		{
			switch ( poClovis.eGetCurrentState() )
			{
			case EStateMachineState.Run: Recycler.vRecycle( poTransform ); break;
			}
			
			return;
		}
	}
	
	public void vOnTriggerExit( TriggerDirect poTrigger, Transform poTransform ) {}
}
