/*
 * A single scene-wide instance records its own transform and a parent transform for positioned
 * effects, and static methods spawn effect objects through Recycler by prefab name.
 * poPlayAtPosition finds that parent, spawns the effect under it with auto-destruct turned on,
 * then moves and rotates the effect in world space. poPlayAttached parents an effect to any given
 * transform. The static methods read the instance's fields, so Awake must have run first.
 */
using System;

using UnityEngine;

public class VFXManager: CBaseComponent
{
	public GameObject	m_ParentToObject;
	public String		m_ParentToObjectName;
	
	/// <summary>
	/// Holds the first instance to reach Awake.
	/// </summary>
	private static VFXManager	s_poSingleton = null;
	private static Transform	m_Transform = null;
	private static Transform	m_PlayAtPositionTransform = null;
	
	public static Transform poGetTransform()
	{
		return m_Transform;	
	}
	
	// ---------------------------------------------------------------------------
	void Awake()
	{
		// Only this component is destroyed on a duplicate, not its game object, and the first
		// instance's settings stay in force.
		if( s_poSingleton )
		{
			Destroy( this );
			return;
		}
		
		s_poSingleton = this;
		m_Transform = _transform;
		
		// A direct object reference is used only when no name is set; with a name, the parent is
		// looked up later in poPlayAtPosition.
		if( (m_ParentToObjectName.Length <= 0) && m_ParentToObject )
		{
			m_PlayAtPositionTransform = m_ParentToObject.transform;
		}
	}
	
	public static Transform poPlayAtPosition( UnityEngine.Object poPrefab, Transform poPositionTransform )
	{
		if( !poPositionTransform )
		{
			return null;
		}
		
		return poPlayAtPosition( poPrefab, poPositionTransform.position, poPositionTransform.rotation );
	}
	
	public static Transform poPlayAtPosition( UnityEngine.Object poPrefab, Vector3 vecPosition, Quaternion oRotation )
	{
		// The lookup runs only while no parent is cached; once found, the static field keeps it
		// for every later call, while a failed Find is retried on each call.
		if( !m_PlayAtPositionTransform && (s_poSingleton.m_ParentToObjectName.Length > 0) )
		{
			GameObject poGameObject = GameObject.Find( s_poSingleton.m_ParentToObjectName );
			if( poGameObject )
			{
				m_PlayAtPositionTransform = poGameObject.transform;
			}
		}
		
		if( !m_PlayAtPositionTransform )
		{
			return null;
		}
		
		// Passing true turns auto-destruct on, so positioned effects are not left to the caller to
		// remove.
		Transform poObjectTransform = poPlayAttached( poPrefab, m_PlayAtPositionTransform, true );
		if( !poObjectTransform )
		{
			return null;
		}
		
		// The effect spawns at the parent's position, so it is moved to vecPosition in world space.
		poObjectTransform.position = vecPosition;
		
		// The rotation is likewise set to oRotation in world space.
		if( poObjectTransform.rotation != oRotation )
		{
			poObjectTransform.rotation = oRotation;
		}
		
		return poObjectTransform;
	}
	
	/// <summary>
	/// Recycler is asked by the prefab's name, not its reference. The auto-destruct flag is applied
	/// only when the spawned object has a VFXAutoDestruct; otherwise it is ignored.
	/// </summary>
	public static Transform poPlayAttached( UnityEngine.Object poPrefab, Transform poParentTransform, bool bAutoDestruct = false )
	{
		if( !poPrefab || !poParentTransform )
		{
			return null;
		}
		
		Transform poObjectTransform = Recycler.poGetObject( poPrefab.name, poParentTransform.position, poParentTransform.rotation, poParentTransform );
		if( poObjectTransform )
		{
			VFXAutoDestruct poVFXAutoDestruct = VFXAutoDestruct.poGetVFXAutoDestruct( poObjectTransform.gameObject );
			if( poVFXAutoDestruct )
			{
				poVFXAutoDestruct.vSetAutoDestruct( bAutoDestruct );
			}
					
			return poObjectTransform;
		}
	
		return null;
	}
}
