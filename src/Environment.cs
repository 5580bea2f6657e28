/*
 * Describes one level segment of width m_Width and hands it to EnvironmentManager once the manager
 * exists and the Models scene is loaded, checking once a frame. On destroy it leaves the manager
 * again, and vUnloadScene puts it back under its first parent and unloads the scene named after
 * its root.
 */
using UnityEngine;
using System.Collections;

public class Environment : CBaseComponent 
{
	public float m_Width;
	public bool  m_UnloadAfterUse;

	Transform m_Transform;
	Transform m_RootTransform;
	string m_RootName;
	Transform m_OriginalParent;
	
	public Transform poGetTransform()
	{
		return m_Transform;
	}
	
	public Transform poGetRootTransform()
	{
		return m_RootTransform;
	}

	void Awake()
	{
		m_Transform = _transform;
		m_RootTransform = m_Transform.root;
		// Taken before registration moves this object under the manager, so the name stays that of
		// its own root.
		m_RootName = m_RootTransform.name;
		m_OriginalParent = m_Transform.parent;

		StartCoroutine(vRegister());
	}
	
	public void vOnPreRecycle()
	{
		
	}
	
	public void vOnPostSpawn()
	{
		
	}

	IEnumerator vRegister()
	{
        while (EnvironmentManager.poGetInstance() == null)
        {
            yield return true;
        }

        while (!SceneManager.isSceneLoaded("Models"))
        {
            yield return true;
        }

        yield return true;
		EnvironmentManager.vRegisterEnvironment(this);
		yield return true;
	}
	
	public void vUnloadScene()
	{
		m_Transform.parent = m_OriginalParent;
		SceneManager.UnloadScene(m_RootName);
	}
	
	void OnDestroy()
	{
		EnvironmentManager.vUnregisterEnvironment(this);
	}
	
}
