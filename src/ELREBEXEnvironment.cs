/*
 * A scrolling environment segment. It caches its transform, its root and its original parent, then
 * a coroutine waits for the manager and the "Models" scene before registering itself. Destroying
 * it unregisters it, and vUnloadScene restores the parent before unloading the scene named after
 * its root.
 */
using UnityEngine;
using System.Collections;

public class ELREBEXEnvironment : MonoBehaviour
{
	/// <summary>
	/// Length along x that the manager uses to place the next segment and to sum the total width.
	/// </summary>
	public float m_Width = 0.0f;
	public bool m_UnloadAfterUse = false;

	private Transform m_Transform = null;
	private Transform m_RootTransform = null;
	private string m_RootName = string.Empty;

	private Transform m_OriginalParent = null;

	public Transform poGetTransform()
	{
		return m_Transform;
	}

	public Transform poGetRootTransform()
	{
		return m_RootTransform;
	}

	private void Awake()
	{
		m_Transform = transform;
		m_RootTransform = m_Transform.root;
		m_RootName = m_RootTransform.name;

		m_OriginalParent = m_Transform.parent;

		StartCoroutine( vRegister() );
	}

	public void vOnPreRecycle()
	{
	}
	public void vOnPostSpawn()
	{
	}

	private IEnumerator vRegister()
	{
		// Yields one frame at a time until the manager instance exists.
		while ( IXTERENEnvironmentManager.poGetInstance() == false )
		{
			yield return true;
		}

		while ( !SceneManager.isSceneLoaded( "Models" ) )
		{
			yield return true;
		}

		yield return true;// waiting for one frame more to get things to settle down before spawning
		IXTERENEnvironmentManager.vRegisterEnvironment( this );

		yield return true;

		yield break;
	}

	public void vUnloadScene()
	{
		// Registration reparents it under the manager, so this restores the parent it had at Awake
		// before the scene is unloaded.
		m_Transform.parent = m_OriginalParent;
		SceneManager.UnloadScene( m_RootName );
	}

	void OnDestroy()
	{
		IXTERENEnvironmentManager.vUnregisterEnvironment( this );
	}
}
