/*
 * Once Recycler reports ready, allocates the objects in m_SpawnList, hands each to the overridable
 * vSetUpObject, then removes this component so the spawn happens once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SpawnAndRecycle : CBaseComponent
{
	public Recycler.SpawnData[]	m_SpawnList = null;

	//==========

	void Start()
	{
		StartCoroutine( vGetReady() );
	}
	
	//==========
	
	IEnumerator vGetReady()
	{
		while ( !Recycler.bReady() )
		{
			yield return true;
		}
		
		List<GameObject> papoGameObject = Recycler.papoAllocate ( m_SpawnList );

		// A null list skips setup, but the component is still destroyed.
		if ( papoGameObject != null )
		{
			foreach ( GameObject poObject in papoGameObject )
			{
				vSetUpObject ( poObject );
			}
		}
		
		Destroy ( this );
	}
	
	//==========
	
	protected virtual void vSetUpObject ( GameObject poObject )
	{
	}
}
