using UnityEngine;
using System.Collections;

public class TutorialManager : CBaseComponent
{
	// Tutorial data to initialize.
	[System.Serializable]
	public class TutorialData
	{
		public ETutorialObject	m_TutorialObject;
		public float			m_TriggerScreenPercentX;
		public bool				m_AllowTouchRaycast;
	}

	// Tutorial data to initialize.
	public TutorialData[]		m_TutorialData;

	// Temporary near clip plane (for close-up tutorial object shadows).
	public float				m_NearClipPlane;

	// Singleton.
	private static TutorialManager	s_poSingleton = null;

	// Currently active tutorial object.
	static private GameObject		m_TutorialObject = null;

	// Currently active tutorial object (enum).
	static private ETutorialObject	m_TutorialObjectEnum = ETutorialObject.None;

	// True if tutorial is paused.
	static private bool				m_TutorialPaused = false;

	// Original near clip plane (for close-up tutorial object shadows).
	static private float			m_OriginalNearClipPlane = 0.0f;

	// Initialize persistent tutorial complete data.
	public static void vInitPersistentData()
	{
		// Resets every completion slot.
		for (int i = 0; i < PersistentData.m_TutorialComplete.Length; i++)
		{
			PersistentData.m_TutorialComplete[i] = false;
		}

		PersistentData.bTutorialsAreEnabled = true;
	}

	// Destroy duplicate this->
	private void Awake()
	{
		// A second manager destroys only its own component, so the first instance stays the one
		// all static calls reach.
		if (s_poSingleton)
		{
			Destroy(this);
			return;
		}

		s_poSingleton = this;

	}

	// Called when activated.
	void OnEnable()
	{	
		// Initialize.
		m_TutorialObject = null;
		// The static state is cleared on every enable, so re-enabling the manager drops any
		// tutorial that was mid-flight without marking it complete.
		m_TutorialObjectEnum = ETutorialObject.None;
		m_TutorialPaused = false;

		// Wait some time and check if tutorials should be disabled.
		StartCoroutine(vGetReady());
	}

	// Wait some time to check if tutorials are enabled.
	IEnumerator vGetReady()
	{
		// The enabled flag is read only after persistent data finishes loading; reading it earlier
		// would act on default values.
		while (PersistentData.isLoaded == false)
		{
			yield return true;
		}

		// Disable tutorial system if not active.
		if (PersistentData.bTutorialsAreEnabled == false)
		{
			vSetActiveState(false);
		}
	}
	
	// Set tutorial system active state.
	static public void vSetActiveState(bool active)
	{
		if (s_poSingleton)
		{
			s_poSingleton.gameObject.SetActive(active);
		}
	}

	// Is the current tutorial paused?
	static public bool bTutorialPaused()
	{
		return m_TutorialPaused;
	}

	// Get current tutorial object visibility (for gameplay UI hiding).
	static public GameObject poGetTutorialObject()
	{
		// Return tutorial object.
		return m_TutorialObject;
	}

	// Get currently active tutorial object (enum).
	static public ETutorialObject eGetTutorialObject()
	{
		return m_TutorialObjectEnum;
	}

	// Is tutorial complete?
	static public bool bTutorialComplete(ETutorialObject eTutorialObject)
	{
		// Return true if free tutorial manager is not in the scene.
		if (s_poSingleton == false || s_poSingleton.gameObject.activeInHierarchy == false)
		{
			// With no active manager every tutorial counts as complete, so callers never wait on a
			// tutorial that cannot run.
			return true;
		}

		// Search for tutorial by type.
		TutorialData poTutorialData = s_poSingleton.poGetTutorialData(eTutorialObject);

		// Return false if not found.
		if (poTutorialData == null)
		{
			// A type with no configured entry reports incomplete, unlike the missing-manager case
			// above.
			return false;
		}

		// Tutorial is complete.
		return PersistentData.m_TutorialComplete[(int)poTutorialData.m_TutorialObject];
	}

	// Get total number of tutorials.
	static public int nGetTotalNumTutorials()
	{
		// Return total number of tutorials.
		return PersistentData.m_TutorialComplete.Length;
	}

	// Get total number of completed tutorials.
	static public int nGetNumCompletedTutorials()
	{
		// Search through all tutorials.
		int nCompleteCount = 0;
		for (int i = 0; i < PersistentData.m_TutorialComplete.Length; i++)
		{
			if (PersistentData.m_TutorialComplete[i])
			{
				nCompleteCount++;
			}
		}

		// Return number of total complete tutorials.
		return nCompleteCount;
	}

	// Init tutorial.
	static public void vInitTutorial(Transform poTransform, ETutorialObject eTutorialObject)
	{
		// Return if free tutorial manager is not in scene.
		if (s_poSingleton == false || 
			s_poSingleton.gameObject.activeInHierarchy == false)
		{
			return;
		}

		// Return if Le Vamp is not in the scene, or if tutorial object is already in use or is invalid
		// (an incomplete store tutorial still goes on).
		if (LeVamp.poGetGameObject() == false ||
			LeVamp.poGetGameObject().activeInHierarchy == false ||
			m_TutorialObject || 
			eTutorialObject == ETutorialObject.None ||
			PersistentData.m_TutorialComplete[(int)eTutorialObject] ||
			m_TutorialPaused ||
			LeVamp.bIntroComplete() == false ||
			(LeVamp.poGetHealth() && LeVamp.poGetHealth().bDead()))
		{
			// Any blocking condition aborts, except for a Store tutorial that is still incomplete,
			// which goes ahead even if another tutorial is active or play is paused.
			if (eTutorialObject != ETutorialObject.Store ||
				eTutorialObject == ETutorialObject.Store && PersistentData.m_TutorialComplete[(int)eTutorialObject])
			{
				return;
			}
		}

		// Search for tutorial by type.
		TutorialData poTutorialData = s_poSingleton.poGetTutorialData(eTutorialObject);

		// Return if not found.
		if (poTutorialData == null)
		{
			return;
		}

		// Return if on screen percentage is not met.
		if (poTransform)
		{
			if (Camera.main == false)
			{
				return;
			}

			// Screen X is normalised to 0..1; for example an object at 480 px on a 960 px wide
			// screen gives 0.5 and triggers only if the threshold is at least 0.5.
			float fScreenPosX = Camera.main.WorldToScreenPoint(poTransform.position).x / Screen.width;

			if (fScreenPosX > poTutorialData.m_TriggerScreenPercentX)
			{
				return;
			}
		}

		// Initialize tutorial.
		m_TutorialObject = (poTransform) ? poTransform.gameObject : null;
		m_TutorialObjectEnum = eTutorialObject;
		// The paused flag doubles as a lock, so no second tutorial can start until this one exits.
		m_TutorialPaused = true;

		// Get and initialize touch raycast.
		TouchRaycast poTouchRaycast = LeVamp.poGetTouchRaycast();
		if (poTouchRaycast)
		{
			poTouchRaycast.bRunWhilePaused = poTutorialData.m_AllowTouchRaycast;
			poTouchRaycast.bAllowVFX = false;
			// Touch input is restricted to the tutorial object; a null transform is assigned when
			// the tutorial has no object.
			poTouchRaycast.theOnlyAllowedTransform = poTransform;
		}

		// Special case for store tutorials.
		if (m_TutorialObjectEnum == ETutorialObject.Store &&
			m_TutorialObject.GetComponent<AARScreen>() != null)
		{
			// Initiate a popup dialog for a YES/NO response.
			PopupDialogInitializationArgs args = new PopupDialogInitializationArgs();
			// The message and button texts are keys handed to the popup; only the Yes button has a
			// callback, sent to the tutorial object.
			args.message = "Tutorial_Store";
			args.buttonTexts[0] = "Yes";
			args.buttonTexts[1] = "No";
			args.buttonCallbacks[0] = "OpenLeCryptMenu";
			args.buttonEventReceivers[0] = m_TutorialObject;
			PopupDialog.Open(args);
		}
		else
		{
			// Initialize in-game tutorial.
			TutorialScreenInGame.InitializeTutorial();
		}

		// Store original near clip plane.
		if (Camera.main)
		{
			// The original near plane is captured only once, while the stored value is still zero,
			// so a repeat start does not overwrite it with the tutorial value.
			if (m_OriginalNearClipPlane == 0.0f)
			{
				m_OriginalNearClipPlane = Camera.main.nearClipPlane;
			}

			// The near plane is changed while the tutorial runs; leaving this tutorial restores
			// it.
			Camera.main.nearClipPlane = s_poSingleton.m_NearClipPlane;
		}
	}

	// Exit full tutorial (use when closing a screen).
	static public bool bExitTutorial(GameObject poObject, ETutorialObject eTutorialObject)
	{
		// Is this the current tutorial object?
		if (poObject && m_TutorialObject)
		{
			// Exits only when the given object is the one that started the tutorial, yet the
			// completion state is returned either way.
			if (poObject == m_TutorialObject)
			{
				vExitTutorial();
			}
		}

		// Return true if tutorial is complete.
		return bTutorialComplete(eTutorialObject);
	}

	// Exit tutorial process.
	static public void vExitTutorial(ETutorialObject eTutorialObject)
	{
		// Return if not this object.
		if (m_TutorialObject != null || 
			eTutorialObject != m_TutorialObjectEnum)
		{
			// This overload exits only tutorials started without an object, and only when the type
			// matches the active one.
			return;
		}
		
		// Exit tutorial.
		vExitTutorial();
	}

	// Exit tutorial process.
	static private void vExitTutorial()
	{
		// Return if not tutorial object enabled or not ready to process input.
		if (m_TutorialObjectEnum == ETutorialObject.None ||
			(m_TutorialObjectEnum != ETutorialObject.Store && TutorialScreenInGame.GetIsReadyToProcessInput() == false))
		{
			// A non-store tutorial cannot close until the in-game tutorial screen accepts input,
			// so early taps leave it running.
			return;
		}

		// Tutorial is complete.
		PersistentData.m_TutorialComplete[(int)m_TutorialObjectEnum] = true;

		// Exit tutorial.
		m_TutorialObject = null;
		// Completion is saved before the state is cleared, because the index comes from the enum
		// being reset here.
		m_TutorialObjectEnum = ETutorialObject.None;
		m_TutorialPaused = false;

		// Get and initialize touch raycast.
		TouchRaycast poTouchRaycast = LeVamp.poGetTouchRaycast();
		if (poTouchRaycast)
		{
			poTouchRaycast.bRunWhilePaused = false;
			poTouchRaycast.bAllowVFX = true;
			poTouchRaycast.theOnlyAllowedTransform = null;
		}

		// Show the remaining HUD elements.
		LeVamp.vEnableHUD();

		// Exit tutorial.
		TutorialScreenInGame.TutorialComplete();

		// Restore original near clip plane.
		Camera.main.nearClipPlane = m_OriginalNearClipPlane;
	}

	// Get tutorial data by type.
	private TutorialData poGetTutorialData(ETutorialObject eTutorialObject)
	{
		// "None" is always invalid.
		if (eTutorialObject == ETutorialObject.None)
		{
			// None never matches an entry, so it is rejected before the search.
			return null;
		}

		// Iterate through all tutorial entries.
		foreach (TutorialData poTutorialData in m_TutorialData)
		{
			// Return tutorial data if type matches.
			if (poTutorialData.m_TutorialObject == eTutorialObject)
			{
				return poTutorialData;
			}
		}

		// Return null if not found.
		return null;
	}

	// Convert tutorial object to power-up enum.
	static public EPowerUp eConvertTutorialObjectToPowerUp(ETutorialObject eTutorialObject)
	{
		// Convert tutorial object to power-up enum.
		switch (eTutorialObject)
		{
			// Invalid.
			default:
			{
				// Tutorial types with no power-up map to None.
				return EPowerUp.None;
			}

			// Bat.
			case ETutorialObject.Bat:
			{
				return EPowerUp.Bat;
			}

			// Coin multiplier.
			case ETutorialObject.CoinMultiplier:
			{
				return EPowerUp.CoinMultiplier;
			}

			// Hypnosis.
			case ETutorialObject.Hypnosis:
			{
				return EPowerUp.Hypnosis;
			}

			// Jitterbean.
			case ETutorialObject.Jitterbean:
			{
				return EPowerUp.Jitterbean;
			}

			// Sunblock.
			case ETutorialObject.Sunblock:
			{
				return EPowerUp.Sunblock;
			}
		}
	}

	// Reset all tutorials to zero.
	static public void vResetAllTutorials()
	{
		// Iterate through all tutorial objects.
		for (int i = 0; i < PersistentData.m_TutorialComplete.Length; i++)
		{
			// Set complete state to false.
			PersistentData.m_TutorialComplete[i] = false;
		}
	}
}
