/*
 * Recycles any object with a SpawnedRecently component that enters or stays in this object's
 * TriggerDirect volume. Awake registers this as that trigger's listener, so a TriggerDirect must
 * sit on the same object.
 */
using UnityEngine;

public class RecycleNewObjects : CBaseComponent, ITriggerListener
{
	private void Awake()
	{
		var trigger = _gameobject.GetComponent<TriggerDirect>();
		trigger.vSetListener(this);
	}

	public void vOnTriggerEnter(TriggerDirect poTrigger, Transform poTransform)
	{
		if(poTransform != null && poTransform.GetComponent<SpawnedRecently>() != null)
			Recycler.vRecycle(poTransform);
	}

	public void vOnTriggerStay(TriggerDirect poTrigger, Transform poTransform) {vOnTriggerEnter(poTrigger, poTransform);}
	public void vOnTriggerExit(TriggerDirect poTrigger, Transform poTransform) {}
}
