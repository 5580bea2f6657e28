/*
 * Takes a pooled shadow object for this object and keeps it on the ground the character motor last
 * detected, tilted toward the ground normal and shrunk as the object rises. Enabling starts the
 * coroutine, which waits for the Recycler, takes a shadow, then updates it each frame while it
 * exists. Disabling hands the shadow back to the pool.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ShadowCard : CBaseComponent
{
	private const float c_fOrientLerp = 10.0f;
	
	public string m_ShadowPrefab;
	public Vector3 m_Offset;
	public Vector3 m_Scale = new Vector3(1.0f, 1.0f, 1.0f);
	public float m_MinScaleMultiplier;
	public float m_MinScaleHeight;
	
	private Transform m_Transform;
	private Transform m_ShadowTransform;
	private BatsCharacterMotor m_Motor;
	
	private Quaternion m_InitialRotation;
	
	private Vector3 m_Normal = Vector3.up;
	
	void Awake()
	{
		m_Transform = _transform;
		m_Motor = _gameobject.GetComponent<BatsCharacterMotor>();
	}
	
	void OnEnable()
	{
		m_Normal = Vector3.up;
		StartCoroutine(vUpdate());
	}
	
	void OnDisable()
	{
		if(m_ShadowTransform && m_ShadowTransform.gameObject.activeSelf)
			Recycler.vRecycle(m_ShadowTransform);
		m_ShadowTransform = null;
	}
	
	public void vSetPosition(Vector3 vecPosition)
	{
		// Callable only after the coroutine has obtained a shadow, since m_ShadowTransform is null
		// until then.
		if(m_ShadowTransform.position != vecPosition)
			m_ShadowTransform.position = vecPosition;
	}
	
	private IEnumerator vUpdate()
	{
		while(!Recycler.bReady())
			yield return true;

		yield return true; // Needed to allow pooled shadows to disable themselves.
		
		m_ShadowTransform = null;
		Transform poShadowTransform = Recycler.poGetObject(m_ShadowPrefab, m_Transform.position + m_Offset, m_Transform.rotation, m_Transform);
		if(poShadowTransform)
		{
			m_ShadowTransform = poShadowTransform;
			m_ShadowTransform.localScale = m_Scale;
			m_InitialRotation = m_ShadowTransform.rotation;
		}
		
		// The loop ends once the shadow transform is destroyed or cleared by OnDisable.
		while(m_ShadowTransform)
		{
			Vector3 vecPosition = m_Transform.position;
			
			if(m_Motor)
			{
				if(m_Motor.poGetLastComputedGroundCollider())
				{
					vecPosition.y = m_Motor.vecGetLastComputedGroundPos().y;
					vecPosition += m_Offset;
					
					// Smoothing: at 60 fps, each frame moves about 17% of the way toward the new
					// ground normal.
					m_Normal = Vector3.Lerp(m_Normal, m_Motor.vecGetLastComputedGroundNormal(), c_fOrientLerp * Time.deltaTime);
					Quaternion oRotation = Quaternion.FromToRotation(Vector3.up, m_Normal);
					if(m_ShadowTransform.rotation != oRotation)
						m_ShadowTransform.rotation = oRotation * m_InitialRotation;
				}
				else
				{
					// With no ground below, the shadow keeps its last height and follows only
					// horizontally.
					vecPosition.y = m_ShadowTransform.position.y;
					vecPosition.x += m_Offset.x;
					vecPosition.z += m_Offset.z;
				}
				
				if(m_ShadowTransform.position != vecPosition)
					m_ShadowTransform.position = vecPosition;
			}
				
			Vector3 vecScale = m_Scale;
			
			if(m_MinScaleHeight > 0.0f)
			{
				// With m_MinScaleHeight 2 and the object 1 unit above the shadow, the result is
				// 0.5, halfway between the minimum and full scale; 2 or more gives the minimum
				// scale. With no motor, vecPosition is the object's own position, so the scale
				// stays full.
				float fScalePercent = 1.0f - Mathf.Clamp((m_Transform.position.y - vecPosition.y) / m_MinScaleHeight, 0.0f, 1.0f);
				vecScale = Vector3.Lerp(m_Scale * m_MinScaleMultiplier, m_Scale, fScalePercent);
			}
			
			if(m_ShadowTransform.localScale != vecScale)
				m_ShadowTransform.localScale = vecScale;

			yield return true;
		}
	}
}
