/*
 * Recycles anything that enters or stays in this trigger; when the object is a coin not in its
 * Collect state and a treadmill exists, the treadmill's vResetDistanceAllCoins is called first.
 */
using UnityEngine;

#pragma warning disable 108

public class RecycleTriggerLeft : CBaseComponent, ITriggerListener
{
	private void Awake() { TriggerDirect.vSetListener( gameObject, this ); }
	
	/// <summary>
	/// Enter is routed to the stay handler, so both events recycle.
	/// </summary>
	public void vOnTriggerEnter( TriggerDirect poTrigger, Transform poTransform ) { vOnTriggerStay( poTrigger, poTransform ); }
	public void vOnTriggerStay( TriggerDirect poTrigger, Transform poTransform )
	{
        Coin coin = poTransform.GetComponent<Coin>();
        if (Treadmill.poGetInstance() != null && coin != null && coin.eGetCurrentState() != EStateMachineState.Collect)
        {
            Treadmill.poGetInstance().vResetDistanceAllCoins();
        }

        Recycler.vRecycle(poTransform);
	}
	
	public void vOnTriggerExit( TriggerDirect poTrigger, Transform poTransform ) {}
}
