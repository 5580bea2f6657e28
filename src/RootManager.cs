/*
 * Runs on each scene's root object. Awake registers the root with SceneManager, keeps the
 * persistent objects alive for the startup root, and hides debug objects in scenes other than the
 * primary one. It then loads the listed scenes and either disables the root after a set number of
 * frames or finishes at once. Disabling the root disables each listed scene that is loaded.
 */
using System.Collections;
using UnityEngine;

public class RootManager : CBaseComponent
{
	private static bool m_StartupSceneExists = false;
	public bool m_DisableOnAwake;
	public int m_DisableAfterFrames;
	public string[] m_ScenesToLoadOnStartup;
	public string[] m_ScenesToDisableOnDisable;
	public GameObject m_DebugObjects;
	
	private void MarkAsDontDestroyOnLoad(string strName)
	{
		GameObject obj = GameObject.Find(strName);
		if(obj != null)
			DontDestroyOnLoad(obj);
	}
	
	public static bool bStartupExists()
	{
		return m_StartupSceneExists;
	}
	
	void Awake()
	{
		SceneManager.vRegisterRootManager(this);
		
		if(name == "Root_Startup")
		{
			m_StartupSceneExists = true;
			// With a leading slash, GameObject.Find matches only a top-level object of that name.
			MarkAsDontDestroyOnLoad("/PersistentObjects");
		}
		else
		{
			// Only the primary scene can show debug objects.
			// This is to avoid duplicates of the objects.
			if(this != SceneManager.poGetPrimaryRootManager())
			{
				if(m_DebugObjects == null)
					m_DebugObjects = GameObject.Find("/" + this.name + "/DebugObjects");
				if(m_DebugObjects != null)
					m_DebugObjects.SetActive(false);
			}
		}
		
		foreach(string scene in m_ScenesToLoadOnStartup)
		{
			if (!SceneManager.isSceneLoaded(scene))
				SceneManager.LoadScene(scene);
		}
	
		if(m_DisableOnAwake && this != SceneManager.poGetPrimaryRootManager())
			StartCoroutine(vDisableAfterFrames());
		else
			vDone();
	}
	
	private IEnumerator vDisableAfterFrames()
	{
		int nFramesRemaining = m_DisableAfterFrames;
		// Post-decrement: a value of 3 yields three frames. Zero or a negative value yields none,
		// so the root is disabled during the StartCoroutine call inside Awake.
		while(nFramesRemaining-- > 0)
			yield return true;
		
		gameObject.SetActive(false);
		vDone();
	}
	
	private void vDone()
	{
		// do nothing after it's disabled
		// this way we don't have to deal with its OnEnable being called
		if(m_ScenesToDisableOnDisable.Length == 0)
			enabled = false;
	}
	
	void OnDisable()
	{
		foreach(string scene in m_ScenesToDisableOnDisable)
		{
			if(SceneManager.isSceneLoaded(scene))
				SceneManager.DisableScene(scene);
		}
	}
}
