// The start: plays Unity's part for the game's first scene, Startup, and no more. Unity would load
// the scene file; there are no scenes here, so this creates the scene's objects with the game's own
// classes and their inspector settings, wakes them as a scene load does, runs frames until the save
// is loaded and BatsInit has asked for its next scene, saves, and quits as Unity does (OnApplicationQuit,
// PlayerPrefs written). GAME_DATA_PATH chooses the data folder; the log goes to standard output.
using System;
using UnityEngine;

public static class Program
{
	private const int c_nMaxFrames = 600;
	private const int c_nContentPacks = 8;

	public static int Main(string[] args)
	{
		Debug.Log("[Host] Starting the first scene, Startup; data folder " + Application.persistentDataPath);
		using (PushServer poPushServer = new PushServer())
		{
			poPushServer.Start();
			// The connection test and the push server's addresses point at this machine.
			FacebookManager.m_szConnectionTestHost = "localhost";

			GameObject[] apoRoots = apoBuildStartup(poPushServer.RegisterURL, poPushServer.SendURL);
			// The genuine check is part of the scene: once DeviceManager is awake, no scene loads.
			poNew("DeviceManager", apoRoots[1].transform).AddComponent<DeviceManager>();
			vWake(apoRoots);

			bool bReady = FrameLoop.RunUntil(() => PersistentData.isLoaded && (BatsInit.m_bInitialVideoStarted || BatsInit.m_bIntroCinemaDone), c_nMaxFrames);
			if (!bReady)
			{
				Debug.LogError("[Host] The save did not load, or BatsInit asked for no scene, within " + c_nMaxFrames + " frames.");
				return 1;
			}
			Debug.Log("[Host] BatsInit asked for " + (BatsInit.m_bInitialVideoStarted ? "IntroCinema" : "Frontend")
				+ " after " + Time.frameCount + " frames; intro seen: " + PersistentData.bHasSeenIntroCinema + ", coins: " + PersistentData.nCoins);

			PersistentData.vSave();

			// Quitting: Unity sends OnApplicationQuit and writes PlayerPrefs.
			foreach (GameObject poRoot in apoRoots)
			{
				poRoot.BroadcastMessage("OnApplicationQuit", null, SendMessageOptions.DontRequireReceiver);
			}
			PlayerPrefs.Save();
			FrameLoop.Reset();
		}
		Debug.Log("[Host] Quit.");
		return 0;
	}

	/// The Startup scene's roots (Root_Startup, PersistentObjects, BatsInit), asleep, with their
	/// inspector settings; the push manager posts to the given addresses. The tests build the first
	/// scene with it too (a test may leave DeviceManager out).
	public static GameObject[] apoBuildStartup(string szPushRegisterURL, string szPushSendURL)
	{
		return new GameObject[] { poBuildRootStartup(), poBuildPersistentObjects(szPushRegisterURL, szPushSendURL), poBuildBatsInit() };
	}

	/// A scene load wakes its objects once they all exist, with their settings in place.
	public static void vWake(GameObject[] apoRoots)
	{
		foreach (GameObject poRoot in apoRoots)
		{
			poRoot.SetActive(true);
		}
	}

	/// An object of the scene, inactive until the scene wakes.
	private static GameObject poNew(string szName, Transform poParent)
	{
		GameObject poObject = new GameObject(szName);
		if (poParent != null)
		{
			poObject.transform.parent = poParent;
		}
		else
		{
			poObject.SetActive(false);
		}
		return poObject;
	}

	private static GameObject poBuildRootStartup()
	{
		GameObject poRoot = poNew("Root_Startup", null);
		poRoot.AddComponent<RootManager>();
		poRoot.AddComponent<SceneManager>();
		return poRoot;
	}

	private static GameObject poBuildPersistentObjects(string szPushRegisterURL, string szPushSendURL)
	{
		GameObject poRoot = poNew("PersistentObjects", null);
		Transform poParent = poRoot.transform;

		poNew("PersistentData", poParent).AddComponent<PersistentData>();
		poNew("SaveLoadProcess", poParent).AddComponent<SaveLoadProcess>();
		poNew("SocialManager", poParent).AddComponent<SocialManager>();
		poNew("CharmCurseManager", poParent).AddComponent<CharmCurseManager>();
		poNew("ChaseManager", poParent).AddComponent<ChaseManager>();
		MissionCompletePopup poPopup = poNew("MissionCompletePopup", poParent).AddComponent<MissionCompletePopup>();
		poNew("MissionManager", poParent).AddComponent<MissionManager>().m_missionCompletePopup = poPopup;
		poNew("ChallengeManager", poParent).AddComponent<ChallengeManager>().m_missionCompletePopup = poPopup;
		poNew("ClothingManager", poParent).AddComponent<ClothingManager>();
		poNew("RankManager", poParent).AddComponent<RankManager>();
		poNew("UpgradeManager", poParent).AddComponent<UpgradeManager>();
		poNew("StatManager", poParent).AddComponent<StatManager>();
		poNew("AudioManager", poParent).AddComponent<AudioManager>();
		poNew("TutorialManager", poParent).AddComponent<TutorialManager>();
		vBuildCameras(poParent);
		poNew("FullscreenFade", poParent).AddComponent<FullscreenFade>();

		// One icon per content pack the store sells (iap08 to iap15); the icons are art, so blank
		// sprites stand in for them.
		BatsStoreKitEventListener poStore = poNew("BatsStoreKitEventListener", poParent).AddComponent<BatsStoreKitEventListener>();
		poStore.ContentPackIcons = new UISprite[c_nContentPacks];
		for (int i = 0; i < poStore.ContentPackIcons.Length; ++i)
		{
			poStore.ContentPackIcons[i] = poNew("ContentPackIcon" + i, poStore.transform).AddComponent<UISprite>();
		}

		poNew("FacebookManager", poParent).AddComponent<FacebookManager>();
		poNew("AdsManager", poParent).AddComponent<AdsManager>();
		PushNotificationManager poPush = poNew("PushNotificationManager", poParent).AddComponent<PushNotificationManager>();
		poPush.m_databaseRegisterURL = szPushRegisterURL;
		poPush.m_pushNotifRequestURL = szPushSendURL;
		poNew("LocalNotificationManager", poParent).AddComponent<LocalNotificationManager>();
		return poRoot;
	}

	/// The cameras the screens switch between by name, and the main camera, which stays on and
	/// plays the menu's camera moves.
	private static void vBuildCameras(Transform poParent)
	{
		GameObject poManager = poNew("CameraManager", poParent);
		GameObject poMain = poNew("Main Camera", poManager.transform);
		poMain.tag = "MainCamera";
		poMain.AddComponent<Camera>();
		// Its clips (the menu's camera moves, the damage pulse) are art: none here.
		poMain.AddComponent<Animation>();
		poMain.AddComponent<MainCameraAnimationEvents>();
		GameObject poMenu = poNew("Menu Camera", poManager.transform);
		poMenu.AddComponent<Camera>();
		poNew("Gameplay Camera", poManager.transform).AddComponent<Camera>();
		poManager.AddComponent<CameraManager>().defaultCamera = poMenu;
	}

	private static GameObject poBuildBatsInit()
	{
		GameObject poRoot = poNew("BatsInit", null);
		BatsInit poInit = poRoot.AddComponent<BatsInit>();
		poInit.m_IntroCinemaSceneName = "IntroCinema";
		poInit.m_FrontEndSceneName = "Frontend";
		return poRoot;
	}
}
