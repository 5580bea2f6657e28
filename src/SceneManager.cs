/*
 * Tracks additively loaded scenes by name, each mapped to the RootManager on its root object, and
 * enables, disables or unloads a scene by toggling or destroying that root. A name mapped to null
 * means a load is in flight; the scene's RootManager replaces the null when its Awake calls
 * vRegisterRootManager. The first root registered becomes the primary one. The single instance is
 * kept only so static code can start coroutines.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SceneManager : CBaseComponent
{
	public enum EScene
	{
		Gameplay,
		AAR,
		MissionCompleteScreen,
		
		Max,
		Nil = -1
	}

	/// <summary>
	/// Scene names, equal to the names the other scripts pass as strings.
	/// </summary>
	public static class Scene
	{
		public const string Frontend = "Frontend";
		public const string GiftingInbox = "GiftingInbox";
		public const string GiftingFriendsList = "GiftingFriendsList";
		public const string ProfileScreenWithClipping = "ProfileScreenWithClipping";
		public const string TutorialScreen = "TutorialScreen";
	}
	
	private static Dictionary<string, RootManager> m_LoadedScenes = new Dictionary<string, RootManager>();
	private static SceneManager instance = null;
	private static RootManager m_PrimaryRootManager = null;

    public static SceneManager.EScene CurrentScene { get; private set; }
    
	private static void Reset()
	{
		if(m_LoadedScenes != null)
			m_LoadedScenes.Clear();
	}
	
	void Awake()
	{
    	// don't call base.Awake because this is the first object created
    	// the SceneManager must be created in the primary scene
		instance = this;
		enabled = false; // We just need this for coroutines
	}
	
	public static SceneManager Instance()
	{
		return instance;
	}
	
	public static bool isSceneLoading(string sceneName)
	{
		// True only between LoadScene adding its null entry and the scene's root registering;
		// after that the scene counts as loaded instead.
		return m_LoadedScenes.ContainsKey(sceneName) && m_LoadedScenes[sceneName] == null;
	}
	
	public static bool isSceneLoaded(string sceneName)
	{
		return GetSceneObject(sceneName) != null;
	}
	
	public static void LoadScene(string sceneName)
	{
		// Loading is skipped only after the device check has run and failed; before the check
		// finishes, scenes still load.
		if ((DeviceManager.genuineTestDone) && (!DeviceManager.isGenuine))
		{
			return;
		}
		
		RootManager root = poGetRootManager(sceneName);
		// An already registered scene is re-enabled, unless its root disables itself on awake.
		if(root)
		{
			if(!root.m_DisableOnAwake)
				EnableScene(sceneName);
		}
		else if(!isSceneLoading(sceneName))
		{
			// The null placeholder stops a second async load of the same name until the root
			// registers.
			m_LoadedScenes.Add(sceneName, null);
			AsyncOperation asyncOp = Application.LoadLevelAdditiveAsync(sceneName);
			if(instance != null)
				instance.StartCoroutine(coUnloadAssets(asyncOp));
		}
	}

	private static IEnumerator coUnloadAssets(AsyncOperation t_Async)
	{
		// Polls every 0.1 seconds until the additive load finishes, then frees assets that are no
		// longer referenced.
		while (!t_Async.isDone)
		{
			yield return new WaitForSeconds(0.1f);
		}
		Resources.UnloadUnusedAssets();
	}
		
	public static void vRegisterRootManager(RootManager poRootManager)
	{
		if(poRootManager == null)
		{
			ELREBEXDebug.vLogError("SceneManager::vRegisterSceneObject(): null root manager");
			return;
		}
		
		if(m_PrimaryRootManager == null)
		{
			m_PrimaryRootManager = poRootManager;

            Application.targetFrameRate = 60;
        }
		
		// A root named "Root_Gameplay" registers as "Gameplay".
		string name = szGetSceneNameFromRootObject(poRootManager.gameObject);
		
		if(isSceneLoaded(name))
			ELREBEXDebug.vLogError("SceneManager::vRegisterSceneObject('" + name + "'): scene already loaded");
		// This replaces LoadScene's null placeholder or adds a scene that was loaded another way;
		// if the same name registers twice, the later root wins.
		if(!m_LoadedScenes.ContainsKey(name))
			m_LoadedScenes.Add(name, poRootManager);
		else
			m_LoadedScenes[name] = poRootManager;
	}
		
	public static RootManager poGetPrimaryRootManager()
	{
		return m_PrimaryRootManager;
	}
	
	static private RootManager poGetRootManager(string sceneName)
	{
		return m_LoadedScenes.ContainsKey(sceneName) ? m_LoadedScenes[sceneName] : null;
	}
	
	private static GameObject GetSceneObject(string sceneName)
	{
		RootManager root = poGetRootManager(sceneName);
		return root != null ? root.gameObject : null;
	}

    public static void DisableScene(string sceneName)
    {
        GameObject scene = GetSceneObject(sceneName);
        if (scene != null)
        {
            scene.SetActive(false);		
            Resources.UnloadUnusedAssets();
	}
    }

    public static void EnableScene(string sceneName)
    {
        // The scene enabled last is the current one; a name that is not an EScene reads as Nil.
        CurrentScene = System.Enum.IsDefined(typeof(EScene), sceneName) ? (EScene)System.Enum.Parse(typeof(EScene), sceneName) : EScene.Nil;
        GameObject scene = GetSceneObject(sceneName);
        if (scene != null)
        {
            scene.SetActive(true);
            Resources.UnloadUnusedAssets();
        }
    }

	public static void UnloadScene(string sceneName)
	{
		GameObject scene = GetSceneObject(sceneName);
		if(scene != null)
		{
			Destroy(scene);	
			// Removing the entry lets a later LoadScene load this scene again.
			m_LoadedScenes.Remove(sceneName);	
			Resources.UnloadUnusedAssets();
		}
	}
	
	public static string szGetSceneNameFromRootObject(GameObject poObject)
	{
		// Drops the first five characters without checking them, so "Root_AAR" gives "AAR".
		return poObject != null ? poObject.name.Substring("Root_".Length) : string.Empty;
	}
}
