/*
 * Makes this object follow another object's world position on the chosen axes, optionally keeping
 * the gap measured at Awake. Awake caches both transforms and that offset, and Update copies the
 * followed axes each frame, removing the component once the followed object is gone.
 */
using UnityEngine;

public class MoveWith : CBaseComponent
{
	public GameObject m_MoveWithObject;
	public bool m_X;
	public bool m_Y;
	public bool m_Z;
	public bool m_MaintainOffset;
	
	private Transform m_Transform;
	private Transform m_MoveWithTransform;
	private Vector3 m_Offset = new Vector3(0.0f, 0.0f, 0.0f);
	
	void Awake()
	{
		if(m_MoveWithObject == null || (!m_X && !m_Y && !m_Z))
		{
			Destroy(this);
			return;
		}
		
		m_Transform = _transform;
		m_MoveWithTransform = m_MoveWithObject.transform;
		
		if(m_MaintainOffset)
		{
			if(m_X)
				m_Offset.x = m_Transform.position.x - m_MoveWithTransform.position.x;
			
			if(m_Y)
				m_Offset.y = m_Transform.position.y - m_MoveWithTransform.position.y;
			
			if(m_Z)
				m_Offset.z = m_Transform.position.z - m_MoveWithTransform.position.z;
		}
	}
	
	void Update()
	{
		if(!m_MoveWithTransform)
		{
			Destroy(this);
			return;
		}
		
		Vector3 pos = m_Transform.position;
		
		if(m_X)
			pos.x = m_MoveWithTransform.position.x;
		
		if(m_Y)
			pos.y = m_MoveWithTransform.position.y;
		
		if(m_Z)
			pos.z = m_MoveWithTransform.position.z;
		
		// The offset stays zero on unfollowed axes and when no offset is kept, so adding it
		// changes only followed axes.
		pos += m_Offset;
		if(m_Transform.position != pos)
			m_Transform.position = pos;
	}
}
