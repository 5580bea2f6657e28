/*
 * Sends every transform that enters or stays in this object's TriggerDirect volume to the
 * Recycler, with no filtering; exits are ignored.
 */
using UnityEngine;

public class RecycleTrigger : CBaseComponent, ITriggerListener
{
	void Awake()
	{
		TriggerDirect.vSetListener(gameObject, this);
	}

	public void vOnTriggerEnter(TriggerDirect poTrigger, Transform poTransform) {Recycler.vRecycle(poTransform);}
	public void vOnTriggerStay(TriggerDirect poTrigger, Transform poTransform) {Recycler.vRecycle(poTransform);}
	public void vOnTriggerExit(TriggerDirect poTrigger, Transform poTransform) {}
}
