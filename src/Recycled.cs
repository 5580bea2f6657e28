/*
 * Records an object's local position and rotation the first time it initializes, and registers it
 * in a static lookup from transform to component that poGetRecycled reads. After a spawn,
 * vOnPostSpawn moves the object by the recorded position along its own axes and composes the
 * recorded rotation onto its current one. Disabling the object queues its transform for recycling.
 */
using System.Collections.Generic;
using UnityEngine;

public class Recycled : CBaseComponent
{
	private Transform m_Transform  = null;
	private Vector3 m_OriginalLocalPosition;
	private Quaternion m_OriginalLocalRotation;
	
	private bool m_Initialized;
	
	private static Dictionary<Transform, Recycled> m_Dictionary = new Dictionary<Transform, Recycled>();
	
	public Transform poGetTransform()
	{
		if(m_Transform == null)
			m_Transform = _transform;
		
		return m_Transform;
	}
	
	public static Recycled poGetRecycled(Transform poTransform)
	{
		if(poTransform == null)
			return null;
		
		Recycled recycled = null;
		if(m_Dictionary.TryGetValue(poTransform, out recycled))
			return recycled;
		
		return null;
	}
	
	void Awake()
	{
		vInit();
	}
	
	public void vOnPreRecycle()
	{
		vInit();
	}
	
	public void vOnPostSpawn()
	{
		if(m_OriginalLocalPosition.x != 0.0f || m_OriginalLocalPosition.y != 0.0f || m_OriginalLocalPosition.z != 0.0f)
			m_Transform.position += m_OriginalLocalPosition.x * m_Transform.right + m_OriginalLocalPosition.y * m_Transform.up + m_OriginalLocalPosition.z * m_Transform.forward;
		
		Quaternion rot = m_Transform.rotation * m_OriginalLocalRotation;
		if(m_Transform.rotation != rot)
			m_Transform.rotation = rot;
	}
	
	public void vInit()
	{
		if(m_Initialized)
			return;
		
		if(m_Transform == null)
			m_Transform = _transform;
		
		m_OriginalLocalPosition = m_Transform.localPosition;
		m_OriginalLocalRotation = m_Transform.localRotation;
		
		// Dictionary.Add throws if the transform is already a key; the m_Initialized guard keeps
		// this component from adding itself twice.
		m_Dictionary.Add(m_Transform, this);
		
		m_Initialized = true;
	}
	
	void OnDisable()
	{
		Recycler.vQueueRecycle(m_Transform);
	}
}
