/*
 * Parents this object's transform under a target when enabled, using either a directly assigned
 * object or, failing that, one found by hierarchy name, then removes the component so it acts only
 * once.
 */
using UnityEngine;
using System.Collections;

public class Attach : CBaseComponent
{
	private Transform		m_Transform;
	
	public GameObject		m_AttachToObject = null;
	private Transform		m_AttachToTransform = null;
	
	public string			m_AttachToHierarchy;
	
	private void Awake()
	{
		m_Transform	= _transform;
		if ( m_AttachToObject )
		{
			m_AttachToTransform = m_AttachToObject.transform;
		}
	}
	
	private void OnEnable()
	{
		// The direct reference cached in Awake takes priority; with neither it nor a name, the
		// component just removes itself.
		if ( null != m_AttachToTransform )
		{
			m_Transform.parent = m_AttachToTransform;
			Object.Destroy( this );
		}
		else if ( 0 < m_AttachToHierarchy.Length )
		{
			StartCoroutine( vInstantiate() );
		}
		else
		{
			Object.Destroy( this );
		}
	}
	
	private IEnumerator vInstantiate()
	{
		// Polls every frame until the named object appears in the scene hierarchy, then
		// parents to it.
		while ( true )
		{
			GameObject		poAttachToObject = GameObject.Find( m_AttachToHierarchy );
			if ( poAttachToObject )
			{
				m_Transform.parent = poAttachToObject.transform;
				Object.Destroy( this );
				break;
			}
			
			yield return ( true );
		}
	}
}
