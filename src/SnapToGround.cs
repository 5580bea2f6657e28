/*
 * Moves an object onto the ground below it. Once enabled, it waits for EnvironmentManager to be
 * ready, then retries the snap each frame until a downward ray hits a collider in the layer mask.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SnapToGround : CBaseComponent
{
	private const float m_RayOriginHeight = 100.0f;
	
	public LayerMask m_RaycastLayerMask;

	private Transform m_Transform;
	
	void Awake()
	{
		m_Transform = _transform;
	}
	
	void OnEnable()
	{
		StartCoroutine(vWaitForEnvironmentManagerThenSnap());
	}
	
	private IEnumerator vWaitForEnvironmentManagerThenSnap()
	{
		while(!EnvironmentManager.bReady())
			yield return true;
		
		while(!bSnapToGround(m_Transform, m_RaycastLayerMask))
			yield return true;
	}
	
	public static bool bSnapToGround(Transform poTransform, LayerMask mRaycastLayerMask)
	{
		if(poTransform == null)
			return false;
		
		RaycastHit oHit = new RaycastHit();
		
		Vector3 vecOrigin = poTransform.position;
		// Starting 100 units above lets the ray hit ground even when the object is slightly below
		// it.
		vecOrigin.y += m_RayOriginHeight;
		Vector3 vecDirection = Vector3.down;
		if(!Physics.Raycast(vecOrigin, vecDirection, out oHit, Mathf.Infinity, mRaycastLayerMask))
			return false;
		
		if(poTransform.position != oHit.point)
			poTransform.position = oHit.point;
		
		return true;
	}
}
