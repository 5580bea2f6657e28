/*
 * Runs the front-end main menu: it fills in missing scene references in Awake, refreshes audio
 * checkboxes, notifiers and pending auto-open requests each time it is enabled, and in Update
 * handles the back key, keeps the start button in step with a static flag and plays queued panel
 * animations. The mission, challenge and credits panels slide through toggle methods that flip a
 * visible flag, close the other panels, fade the logo, and then either play their clip at once or,
 * while m_CurAnimationTimeLeft is above zero, store it in m_QueuedAnimation for Update to play.
 * m_menuInputBlock gates those toggles and discards any queued animation; it is set when leaving
 * for another scene or popup and cleared when the sub-menu opens. StartGame passes control to
 * gameplay, and Reset restores flags and anchors when the menu is enabled again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MainMenuScreen : CBaseComponent
{
	// Challenges Issue Fields 
	private enum ChallengeListType
	{
		/// <summary>
		/// Which challenge tab is showing; ForceCloseChallengeInProgress treats NONE like
		/// INPROGRESS, so the first ToggleChallengeListType call switches to the NEW tab.
		/// </summary>
		INPROGRESS,
		NEW,
		NONE
	}

	// Animation Serialized Fields
	private enum MENU_MISSION_ANIMATION
	{
		/// <summary>
		/// ANIMATION_NONE means nothing is queued; Update only plays a queued entry when the value
		/// differs from it, then sets it back.
		/// </summary>
		ANIMATION_NONE = -1,
		CREDITS_SHOW,
		CREDITS_HIDE,
		MISSION_SHOW,
		MISSION_HIDE,
		CHALLENGE_SHOW,
		CHALLENGE_HIDE,
		CHALLENGE_INPROGRESS_SHOW,
		CHALLENGE_INPROGRESS_HIDE,
		CHALLENGE_NEW_SHOW,
		CHALLENGE_NEW_HIDE,
		ANIMATION_COUNT = 6
	}

	// GameObject Constants
	private const string m_startGameButtonName				= "StartGameButton";
	private const string m_subMenusListContainerName		= "SubMenusListContainer";
	private const string m_showSubMenusButtonName			= "ShowSubMenusButton";
	
	// Child Gameobject References.
	public   UICamera m_UiCamera;
	public   Collider m_startGameButtonCollider;
	/// <summary>
	/// Captured once in Awake; DetachUICamera disables these anchors and Reset enables them again,
	/// so anchors added after Awake are not affected.
	/// </summary>
	private  UIAnchor[]	m_childrenAnchors;
	/// <summary>
	/// Set in Start; Unity calls OnEnable before Start on the first activation, so Reset is skipped
	/// then and vRateMe waits on this flag.
	/// </summary>
	private  bool		m_Initialized;
	/// <summary>
	/// While true, Escape clicks HideSubMenuButton instead of asking to quit, and StartGame returns
	/// before starting the game.
	/// </summary>
	private  bool		m_bShowingSubMenuList;
	public   Transform	m_subMenusListContainer;
	public   Transform	m_showSubMenusButton;

	// Camera Event Handling.
	private MainCameraAnimationEvents m_cameraEventHandler;
	public string m_levelToLoad 						= string.Empty;
	/// <summary>
	/// Stops Update from pushing the start-button state during the transition into gameplay; Reset
	/// clears it.
	/// </summary>
	private bool m_startGameButtonPressed;

	// Mission animations and data members
	public MissionMenuManager m_missionList;
	/// <summary>
	/// The visible flags below are flipped by the toggle methods and cleared by the ForceClose
	/// methods and by Reset.
	/// </summary>
	private bool m_missionListVisible 						= false;

	// Toggle object for displaying list of Challenges
	public ChallengeMenuManager m_challengeList;

	public Transform m_inProgressChallengePanel;
	public Transform m_newChallengePanel;
	/// <summary>
	/// Switched between INPROGRESS and NEW by the ForceCloseChallenge methods;
	/// ForceShowInProgressChallenges sets it directly.
	/// </summary>
	private ChallengeListType m_challengeListType   = ChallengeListType.NONE;
	public GameObject m_missionsButton;

	private bool m_challengeListVisible 						= false;
	
	// One more screen for good measure.
	public CreditsScreen  m_creditsScreen;                  private bool m_creditsScreenVisible 					= false;
	public NewsScreen     m_newsScreen;                     private bool m_newsScreenVisible 						= false;
	public GamesScreen    m_gamesScreen;                    private bool m_gamesScreenVisible 						= false;
	
	// Animation state
	private MENU_MISSION_ANIMATION m_QueuedAnimation		= MENU_MISSION_ANIMATION.ANIMATION_NONE;
	public UILabel m_NewLabel;
	public UISprite m_logo;
	public UILabel m_startGameLabel;
	private GameObject m_goLogo;
	private UITweener m_logoTween;
	/// <summary>
	/// Only a TweenAlpha on the logo whose tweenGroup equals this value is used by FadeLogo; the
	/// three delays pick its start delay.
	/// </summary>
	public int m_logoToggleTweenGroup = 2;
	public float m_logoToggleTweenDelayFixed = 0.3f;
	public float m_logoToggleTweenDelayHide = 0.0f;
	public float m_logoToggleTweenDelayShow = 0.5f;
	/// <summary>
	/// Lets FadeLogo ignore requests that match the current state, so the tween is not replayed.
	/// </summary>
	private bool m_logoHidden = false;

	public UICheckbox m_MusicCheckbox;
	public UICheckbox m_SoundCheckbox;
	
	/// <summary>
	/// Seconds until the last started panel clip ends; Update subtracts deltaTime every frame, so
	/// it may go negative, and any value at or below zero means a new clip may play at once.
	/// </summary>
	private float m_CurAnimationTimeLeft					= 0.0f;

	public AudioClip m_SoundFETransToGameplay;
	
	public LeCryptCounter m_MarketCounter;

	public GameObject m_challengesNotifier;

	public GameObject m_giftingNotifier;

	public UIButton HideSubMenuButton;
	public string m_GamesSearchTerm = "examplegamestudio";
	/// <summary>
	/// Static, so a request survives while the menu object is inactive; OnEnable acts on at most
	/// one of these per enable, in the order LeCrypt, gifting, challenges, and clears it.
	/// </summary>
	private static bool m_autoOpenLeCryptMenu = false;
	private static bool m_autoOpenGiftingScreen = false;
	private static bool m_autoOpenChallengeList = false;

	//--------------------------------------------------------
	// Loading overlay
	//--------------------------------------------------------
	public GameObject m_loadingOverlay;

	//--------------------------------------------------------
	// Icons
	//--------------------------------------------------------
	public UILabel m_appLabel;
	public UISprite m_appIcon;
	public UISprite m_storeIcon;

	// Hide any pause screen related UI's because we have
	// return to be true and the UICamera seems to think
	// the pause screens are still up.
	private bool m_menuInputBlock       = false;
	/// <summary>
	/// Filled in Start from the start button; StartGame enables them only when the sub-menu list is
	/// closed.
	/// </summary>
	private UIButtonPlayAnimation[] m_startButtonPlayAnims;
	
	//--------------------------------------------------------------------------
	// MainMenuScreen  --  Static Public Methods
	//--------------------------------------------------------------------------
	
	private static bool m_startGameButtonEnabled = true;
	/// <summary>
	/// Sets a static request read by OnEnable; calling it while the menu is already enabled has no
	/// effect until the next enable.
	/// </summary>
	static public void AutoOpenLeCryptMenu()
	{
		m_autoOpenLeCryptMenu = true;
	}
	
	static public void AutoOpenGiftingScreen()
	{
		m_autoOpenGiftingScreen = true;
	}
	
	static public void AutoOpenChallengeList()
	{
		m_autoOpenChallengeList = true;
	}
	
	
	//--------------------------------------------------------------------------
	// MainMenuScreen  --  Overrides  --  CBaseComponent
	//--------------------------------------------------------------------------
	
	void Awake()
	{
		// Get all UIAnchors on all of our children, so we can disable them for the
		// game start up process.
		m_childrenAnchors = GetComponentsInChildren<UIAnchor>();

		// Attempt to locate a valid reference to our UICamera.
		GetUICameraRef();

		// Attempt to locate a valid reference to our m_subMenusListContainer.
		GetMenusListContainerRef();
		
		// Attempt to locate a valid reference to our m_showSubMenusButton.
		GetShowSubMenusButtonRef();

		// Attempt to locate a valid reference for our m_startGameButtonCollider.
		GetStartGameButtonColliderRef();

		// These panels start inactive; EnableSubMenu activates them again. The three references
		// must be assigned, as they are used without a null check.
		m_challengeList.gameObject.SetActive( false );
		m_missionList.gameObject.SetActive( false );
		m_creditsScreen.gameObject.SetActive( false );
	}
	
	/// <summary>
	/// Only runs when the inspector left the field empty; if GameObject.Find also fails, an error
	/// is logged and the field stays null.
	/// </summary>
	void GetMenusListContainerRef()
	{
		if(m_subMenusListContainer == null)
		{
			ELREBEXDebug.vLogWarning("MainMenuScreen's m_subMenuListContainer is null; attempting to initialize in Awake()...");
			
			GameObject containerObj = GameObject.Find(m_subMenusListContainerName);
			if((containerObj != null) && (containerObj.transform != null))
			{
				m_subMenusListContainer = containerObj.transform;
				return;
			}
			
			ELREBEXDebug.vLogError("Cannot locate valid reference for MainMenuScreen's m_subMenuListContainer!");
		}
	}
	
	void GetShowSubMenusButtonRef()
	{
		if(m_showSubMenusButton == null)
		{
			ELREBEXDebug.vLogWarning("MainMenuScreen's m_showSubMenusButton is null; attempting to initialize in Awake()...");
			
			GameObject buttonObj = GameObject.Find(m_showSubMenusButtonName);
			if((buttonObj != null) && (buttonObj.transform != null))
			{
				m_showSubMenusButton = buttonObj.transform;
				return;
			}
			
			ELREBEXDebug.vLogError("Cannot locate valid reference for MainMenuScreen's m_showSubMenusButton!");
		}
	}
	
	void GetStartGameButtonColliderRef()
	{
		if(m_startGameButtonCollider == null)
		{
			ELREBEXDebug.vLogWarning("MainMenuScreen's m_startGameButtonCollider is null; attempting to initialize in Awake()...");
			
			GameObject buttonObj = GameObject.Find(m_startGameButtonName);
			// The object must carry a collider as well, otherwise the field stays null and the
			// error is logged.
			if((buttonObj != null) && (buttonObj.collider != null))
			{
				m_startGameButtonCollider = buttonObj.collider;
				return;
			}
			
			ELREBEXDebug.vLogError("Cannot locate valid reference for MainMenuScreen's m_startGameButtonCollider!");
		}
	}

	void OnEnable()
	{
		// Counters default to 0, so the New label stays visible until the two counts add up to 2
		// or more; for example 1 and 1 hide it, 1 and 0 keep it.
		if(PlayerPrefs.GetInt("NewLeCryptCharms", 0) + PlayerPrefs.GetInt("NewLeCryptClothes", 0) >= 2)
		{
			m_NewLabel.gameObject.SetActive(false);
		}
		else
		{
			m_NewLabel.gameObject.SetActive(true);
		}
		
		// Puts the UI camera back at its parent's origin each time the menu returns.
		if(m_UiCamera)
		{
			m_UiCamera.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
		}
		
		// Checkboxes mirror AudioManager each enable, so changes made elsewhere show up here.
		m_MusicCheckbox.isChecked = AudioManager.getMusicEnabledState();
		m_SoundCheckbox.isChecked = AudioManager.getSoundEnabledState();
		
		// Cache off our Camera Event Handling object.
		m_cameraEventHandler = Camera.main.GetComponent("MainCameraAnimationEvents") as MainCameraAnimationEvents;
		// Registers this object as the listener so the camera's animation events are sent back to
		// this component.
		if(m_cameraEventHandler)
		{
			m_cameraEventHandler.SetAnimationEventListener(this.gameObject);
		}

		// Reset the StartGame level.
		if(m_Initialized)
		{
			// Runs only on re-enable, such as when returning from gameplay, since m_Initialized is
			// false until Start.
			Reset();
		}
		
		// cache off leCrypt counter
		if(m_MarketCounter)
		{
			m_MarketCounter.UpdateCounter ();
		}

		UpdateChallengesNotifier();
		UpdateGiftingNotifier();

		
		// Each auto-open first plays the sub-menu button's TweenPosition backwards, then opens its
		// target and clears the flag; the rate-me prompt is only considered when no request is
		// pending.
		if (m_autoOpenLeCryptMenu)
		{
			if (m_showSubMenusButton)
			{
				TweenPosition subMenuControl = m_showSubMenusButton.GetComponent<TweenPosition>();
				if (subMenuControl)
				{
					subMenuControl.Play(false);
				}
			}
			
			DisplayLeCrypt();
			m_autoOpenLeCryptMenu = false;
		}
		else
		if (m_autoOpenGiftingScreen)
		{
			if (m_showSubMenusButton)
			{
				TweenPosition subMenuControl = m_showSubMenusButton.GetComponent<TweenPosition>();
				if (subMenuControl)
				{
					subMenuControl.Play(false);
				}
			}
			
			DisplayGifts();
			m_autoOpenGiftingScreen = false;
		}
		else
		if (m_autoOpenChallengeList)
		{
			if (m_showSubMenusButton)
			{
				TweenPosition subMenuControl = m_showSubMenusButton.GetComponent<TweenPosition>();
				if (subMenuControl)
				{
					subMenuControl.Play(false);
				}
			}
			
			ToggleChallengeListVisibility();
			m_autoOpenChallengeList = false;
		}
		else
		if (PersistentData.bShouldShowRateMePrompt) 
		{
			StartCoroutine(vRateMe());
		}
		
		// Starts each tween on the missions button that fades from alpha 1, the same step as
		// ToggleMissionsButton.
		TweenAlpha[] tweenAlphas = m_missionsButton.GetComponentsInChildren<TweenAlpha>();
		foreach ( TweenAlpha myTween in tweenAlphas )
		{
			if ( myTween.from == 1 )
				myTween.Play( true );
		}
	}
	

	void Start()
	{
		// Marks setup done so later OnEnable calls run Reset and vRateMe can proceed.
		m_Initialized = true;
		
		// The TweenPosition is disabled so it does not run on its own; it is driven later through
		// Play calls in OnEnable, vRateMe and ResetMainMenuFromRateMe.
		TweenPosition subMenuControl = m_showSubMenusButton.GetComponent<TweenPosition>();
		if (subMenuControl && subMenuControl.enabled)
		{
			subMenuControl.enabled = false;
		}
		
		// The sub-menu container starts hidden; EnableSubMenu shows it.
		DisableSubMenu();

		AudioManager.vFadeInLoopingMusicCue(AudioManager.LoopingMusicCue.FrontEnd, 1.0f);

		// get in-world logo for later, so we don't have to do a find every time we want to
		// toggle visibility
		if (m_logo)
		{
			m_goLogo = m_logo.gameObject;
			// If several tweens match the group, the last one wins; FadeLogo relies on one being
			// found.
			TweenAlpha[] tweenAlphas = m_goLogo.GetComponents<TweenAlpha>();
			foreach (TweenAlpha t in tweenAlphas)
			{
				if (t.tweenGroup == m_logoToggleTweenGroup)
				{
					m_logoTween = t;
				}
			}
		}
		
		SetDeviceIcon();

		// The play-animation components are cached here for StartGame, which loops over them.
		if (m_startGameButtonCollider != null)
		{
			m_startButtonPlayAnims = m_startGameButtonCollider.GetComponents<UIButtonPlayAnimation>();
		}
	}
	
	void Update()
	{
		// Escape only acts when none of the named root objects of the overlay scenes exist, so
		// those scenes handle the key themselves.
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			if (GameObject.Find("Root_LeCryptMenuScreen") == null &&
				GameObject.Find("Root_PopupDialog") == null && 
				GameObject.Find("Root_TutorialScreen") == null &&
				GameObject.Find("Root_GiftingScreen") == null)
			{
				// With the sub-menu open, Escape sends the same OnClick message the hide button
				// would get.
				if (m_bShowingSubMenuList)
				{
					HideSubMenuButton.SendMessage ("OnClick");
				}
				else
				{
					vShowExitConfirmation();
				}
			}
		}
		// Force multi-touch off
		if( Input.multiTouchEnabled )
		{
			// Multi-touch is switched off every frame, in case other code turns it back on.
			Input.multiTouchEnabled = false;
		}

		// Once the environment is loaded, the button is pushed to the static wanted state, but not
		// after the start button was pressed.
		if (EnvironmentManager.bLoaded())
		{
			if (!m_startGameButtonPressed)
			{
				if (GetStartButtonEnabled() != m_startGameButtonEnabled)
					SetStartButtonEnabled(m_startGameButtonEnabled);
			}
		}

		// Attempt to locate a valid reference for Main's m_cameraEventHandler.
		if(m_cameraEventHandler == null)
		{
			// Keeps trying each frame until the main camera carries the events component.
			m_cameraEventHandler = Camera.main.GetComponent("MainCameraAnimationEvents") as MainCameraAnimationEvents;
		}
		
		// Verify that the MainCameraAnimationEvents component also has a listener (this sends the callbacks back to us).
		if((m_cameraEventHandler != null) && (m_cameraEventHandler.GetAnimationEventListener() == null))
		{
			m_cameraEventHandler.SetAnimationEventListener(this.gameObject);
		}
		
		// Update Mission and Menu animation time
		m_CurAnimationTimeLeft -= Time.deltaTime;
		// A queued animation waits until the current clip has ended and input is not blocked.
		if( ( m_CurAnimationTimeLeft <= 0.0f ) && ( m_QueuedAnimation != MENU_MISSION_ANIMATION.ANIMATION_NONE ) && !m_menuInputBlock)
		{
			// Each case plays its clip forward, reloads the countdown from the clip and clears the
			// queue, so at most one animation is pending.
			switch ( m_QueuedAnimation )
			{
				case MENU_MISSION_ANIMATION.CREDITS_HIDE:
					ActiveAnimation.Play(m_creditsScreen.animation, "CreditsListHide", AnimationOrTween.Direction.Forward);
					m_CurAnimationTimeLeft = m_creditsScreen.animation["CreditsListHide"].length;
					m_QueuedAnimation = MENU_MISSION_ANIMATION.ANIMATION_NONE;
					break;
				case MENU_MISSION_ANIMATION.CREDITS_SHOW:
					ActiveAnimation.Play(m_creditsScreen.animation, "CreditsListShow", AnimationOrTween.Direction.Forward);
					m_CurAnimationTimeLeft = m_creditsScreen.animation["CreditsListShow"].length;
					m_QueuedAnimation = MENU_MISSION_ANIMATION.ANIMATION_NONE;
				break;
				
				case MENU_MISSION_ANIMATION.MISSION_HIDE:
					ActiveAnimation.Play(m_missionList.animation, "MissionListHide", AnimationOrTween.Direction.Forward);
					m_CurAnimationTimeLeft = m_missionList.animation["MissionListHide"].length;
					m_QueuedAnimation = MENU_MISSION_ANIMATION.ANIMATION_NONE;
					break;
				case MENU_MISSION_ANIMATION.MISSION_SHOW:
					ActiveAnimation.Play(m_missionList.animation, "MissionListShow", AnimationOrTween.Direction.Forward);
					m_CurAnimationTimeLeft = m_missionList.animation["MissionListShow"].time;
					m_QueuedAnimation = MENU_MISSION_ANIMATION.ANIMATION_NONE;
				break;
				
				case MENU_MISSION_ANIMATION.CHALLENGE_HIDE:
					ActiveAnimation.Play(m_challengeList.animation, "ChallengeListHide", AnimationOrTween.Direction.Forward);
					m_CurAnimationTimeLeft = m_challengeList.animation["ChallengeListHide"].length;
					m_QueuedAnimation = MENU_MISSION_ANIMATION.ANIMATION_NONE;
					break;
				case MENU_MISSION_ANIMATION.CHALLENGE_SHOW:
					ActiveAnimation.Play(m_challengeList.animation, "ChallengeListShow", AnimationOrTween.Direction.Forward);
					m_CurAnimationTimeLeft = m_challengeList.animation["ChallengeListShow"].time;
					m_QueuedAnimation = MENU_MISSION_ANIMATION.ANIMATION_NONE;
					break;
				
				case MENU_MISSION_ANIMATION.CHALLENGE_INPROGRESS_SHOW:
					ActiveAnimation.Play(m_challengeList.animation, "ChallengeInProgressShow", AnimationOrTween.Direction.Forward);
					m_CurAnimationTimeLeft = m_challengeList.animation["ChallengeInProgressShow"].time;
					m_QueuedAnimation = MENU_MISSION_ANIMATION.ANIMATION_NONE;
					break;
				case MENU_MISSION_ANIMATION.CHALLENGE_INPROGRESS_HIDE:
					ActiveAnimation.Play(m_challengeList.animation, "ChallengeInProgressHide", AnimationOrTween.Direction.Forward);
					m_CurAnimationTimeLeft = m_challengeList.animation["ChallengeInProgressHide"].time;
					m_QueuedAnimation = MENU_MISSION_ANIMATION.ANIMATION_NONE;
					break;

				case MENU_MISSION_ANIMATION.CHALLENGE_NEW_SHOW:
					ActiveAnimation.Play(m_challengeList.animation, "ChallengeNewShow", AnimationOrTween.Direction.Forward);
					m_CurAnimationTimeLeft = m_challengeList.animation["ChallengeNewShow"].time;
					m_QueuedAnimation = MENU_MISSION_ANIMATION.ANIMATION_NONE;
					break;
				case MENU_MISSION_ANIMATION.CHALLENGE_NEW_HIDE:
					ActiveAnimation.Play(m_challengeList.animation, "ChallengeNewHide", AnimationOrTween.Direction.Forward);
					m_CurAnimationTimeLeft = m_challengeList.animation["ChallengeNewHide"].time;
					m_QueuedAnimation = MENU_MISSION_ANIMATION.ANIMATION_NONE;
					break;
			}
		}
		else
		if (m_menuInputBlock && m_QueuedAnimation != MENU_MISSION_ANIMATION.ANIMATION_NONE)
		{
			// While input is blocked, a pending animation is dropped and the countdown zeroed, so
			// the next toggle plays at once.
			m_QueuedAnimation = MENU_MISSION_ANIMATION.ANIMATION_NONE;
			m_CurAnimationTimeLeft = 0.0f;
		}
	}

	/// <summary>
	/// Called by name from the exit dialog's Yes button: blocks input, disables the start button,
	/// saves, then fades to black and asks for vTrueExit on this object.
	/// </summary>
	void vSelectYes()
	{
		m_menuInputBlock = true;
		m_startGameButtonCollider.enabled = false;

		PersistentData.vSave();

		FullscreenFade.FadeToBlack( "vTrueExit", this.gameObject, 1.0f );
	}
	/// <summary>
	/// Bound to the dialog's No button; it takes no action here.
	/// </summary>
	void vSelectNo()
	{
	}
	/// <summary>
	/// Reached through the fade callback started in vSelectYes.
	/// </summary>
	void vTrueExit()
	{
		Application.Quit();
	}
	/// <summary>
	/// Builds a two-button dialog with No at index 0 and Yes at index 1; the third slot is null, so
	/// only two buttons are set up.
	/// </summary>
	void vShowExitConfirmation()
	{
		PopupDialogInitializationArgs args = new PopupDialogInitializationArgs();
		args.message              = Localization.instance.Get("ExitPrompt");
		args.buttonTexts[0]       = Localization.instance.Get("No");
		args.buttonTexts[1]       = Localization.instance.Get("Yes");
		args.buttonTexts[2]       = null;
		args.buttonEventReceivers[0] = args.buttonEventReceivers[1] = this.gameObject;
		args.buttonCallbacks[0]   = "vSelectNo";
		args.buttonCallbacks[1]   = "vSelectYes";
		
		// In gameplay the result depends on game time: paused does nothing; over 2.5 s pauses if
		// the vampire is alive; over 0.5 s returns to the menu; below 0.001 s shows the dialog.
		// For example 1.0 s returns to the menu, and 0.2 s matches no branch and does nothing.
		switch ( SceneManager.CurrentScene )
		{
			case SceneManager.EScene.Gameplay:
				if ( Mathf.Approximately(Time.timeScale,0f) ) return;
				if ( SessionData.fGetGameplayTime() > 2.5f )
				{
					if ( LeVamp.poGetHealth().bAlive() )
					{
						HUD.poGetInstance().PauseGame();
					}
				}
				else if ( SessionData.fGetGameplayTime() > 0.5f )
				{
					HUD.poGetInstance().ReturnToMenu();
				}
				else if ( SessionData.fGetGameplayTime() < 0.001f )
				{
					PopupDialog.Open( args );
				}
				break;
			case SceneManager.EScene.AAR:
			case SceneManager.EScene.MissionCompleteScreen:
			// Every other scene, including AAR and the mission complete screen, shows the quit
			// dialog.
			default:
				PopupDialog.Open( args );
				break;
		}
	}
	
	/// <summary>
	/// Started from OnEnable, which can run before Start, so it waits for m_Initialized before
	/// touching menu state.
	/// </summary>
	private IEnumerator vRateMe()
	{
		// wait for async Awake and Start evaluation...
		while ( !m_Initialized )
		{
			// Yields once per frame until Start has run.
			yield
				return true;
		}
		
		// Clears the menu the same way the Display methods do, then slides the sub-menu button out
		// and opens a three-button dialog whose callbacks are the rate-process methods below.
		m_menuInputBlock = true;
		SetStartButtonEnabled(false);
		ForceCloseSlideOutSubMenus();
		FadeLogo( true, false );
		
		if (m_showSubMenusButton)
		{
			TweenPosition subMenuControl = m_showSubMenusButton.GetComponent<TweenPosition>();
			if (subMenuControl)
			{
				subMenuControl.Play(false);
			}
		}

		PopupDialogInitializationArgs args = new PopupDialogInitializationArgs();
		args.message         		= "Rate_Me_Message";
		args.buttonTexts[0]  		= "Rate_Me_Now";
		args.buttonTexts[1]  		= "Rate_Me_Later";
		args.buttonTexts[2]  		= "Rate_Me_Never";
		args.buttonCallbacks[0]     = "DoRateProcessNow";
		args.buttonCallbacks[1]     = "DoRateProcessLater";
		args.buttonCallbacks[2]     = "DisableRateProcess";
		args.buttonEventReceivers[0] = _gameobject;
		args.buttonEventReceivers[1] = _gameobject;
		args.buttonEventReceivers[2] = _gameobject;
		PopupDialog.Open( args );
	}

	/// <summary>
	/// Shows the logo with the fixed delay and re-enables start, then after one yield slides the
	/// sub-menu button back in; m_menuInputBlock is left set here.
	/// </summary>
	IEnumerator ResetMainMenuFromRateMe()
	{
		FadeLogo( false, true );
		SetStartButtonEnabled(true);
		yield
		return new WaitForSeconds( 0.0f );
		
		if (m_showSubMenusButton)
		{
			TweenPosition subMenuControl = m_showSubMenusButton.GetComponent<TweenPosition>();
			if (subMenuControl)
			{
				subMenuControl.Play(true);
			}
		}
	}

	/// <summary>
	/// Turns the prompt off for good and saves at once.
	/// </summary>
	void DoRateProcessNow()
	{
		PersistentData.bRateMePromptEnabled = false;
		PersistentData.vSave();
		StartCoroutine(ResetMainMenuFromRateMe());
	}

	/// <summary>
	/// Each target is optional; the sprite names and label text are fixed.
	/// </summary>
	void SetDeviceIcon()
	{
		if (m_appIcon)
		{
			m_appIcon.spriteName = "ConduitHD";
		}

		if (m_appLabel)
		{
			m_appLabel.text = "CONDUIT HD";
		}

		if (m_storeIcon)
		{
			m_storeIcon.spriteName = "Dangle_Button_GooglePlay";
		}
	}

	/// <summary>
	/// Resets the games-played count and does not call vSave here, unlike the other two choices.
	/// </summary>
	void DoRateProcessLater()
	{
		PersistentData.nGamesPlayed = 0;
		StartCoroutine(ResetMainMenuFromRateMe());
	}
		
	void DisableRateProcess()
	{
		PersistentData.bRateMePromptEnabled = false;
		PersistentData.vSave();
		StartCoroutine(ResetMainMenuFromRateMe());
	}
	
	/// <summary>
	/// Changes only the wanted state; Update applies it to the button once the environment is
	/// loaded and start was not pressed.
	/// </summary>
	static public void SetStartButtonEnabledFlag(bool enabled)
	{
		m_startGameButtonEnabled = enabled;
	}
	
	/// <summary>
	/// Shows or hides the start button and its label together. When the state changes, it resets
	/// the label's TweenColor, which must be present, and stores the new state in the static flag
	/// so Update's comparison agrees. Does nothing when there is no collider.
	/// </summary>
	public void SetStartButtonEnabled(bool enabled)
	{
		if (m_startGameButtonCollider)
		{
			DebugLogs.Log("StartGame: " + enabled);
			m_startGameButtonCollider.gameObject.SetActive(enabled);
			m_startGameLabel.gameObject.SetActive(enabled);
			
			if (m_startGameButtonEnabled != enabled)
			{
				m_startGameLabel.gameObject.GetComponent<TweenColor>().Reset();
				m_startGameButtonEnabled = enabled;
			}
		}
	}

	/// <summary>
	/// Reads activeSelf of the button object, so a hidden parent does not count; returns false with
	/// no collider.
	/// </summary>
	bool GetStartButtonEnabled()
	{
		if (m_startGameButtonCollider)
		{
			return m_startGameButtonCollider.gameObject.activeSelf;
		}

		return false;
	}
	
	/// <summary>
	/// Receives the start button's message. The pressed flag is set first so Update stops syncing
	/// the button.
	/// </summary>
	void StartGame(GameObject oSender)
	{
		m_startGameButtonPressed = true;

		// The button's play-animation components run only when the sub-menu list is closed.
		for (int i = 0; i < m_startButtonPlayAnims.Length; ++i)
		{
			m_startButtonPlayAnims[i].enabled = !m_bShowingSubMenuList;
		}
		
		if (m_bShowingSubMenuList)
		{
			return;
		}
		
		// Hides start and blocks the sub-menu button before the camera moves.
		SetStartButtonEnabled(false);
		m_showSubMenusButton.collider.enabled = false;
		
		// HUD camera and UI anchors are turned off before the camera checks, so an error return
		// leaves them off.
		LeVamp.vSetHUDCameraEnabled( false );
		DetachUICamera();
		if ( Camera.main == null )
		{
			ELREBEXDebug.vLogError( "Camera.main is null!" );
			return;
		}
		if ( Camera.main.animation == null )
		{
			ELREBEXDebug.vLogError( "Camera.main.animation is null!" );
			return;
		}
		// Order: flag the player as coming from the front end, mark the session ready, enable the
		// Gameplay scene, then restart the camera on its start clip.
		LeVamp.vSetFromFrontEnd();
		
		SessionData.vSetGameReady( true );
		SceneManager.EnableScene( "Gameplay" );
		
		Camera.main.animation.Stop();
		Camera.main.animation.Play("StartGameMainCameraTarget");

		AdsManager.displayBanner();
		AdsManager.requestInterstitial();
		
		
		AudioManager.vPlayUISound(m_SoundFETransToGameplay, 0.5f, 1.0f);
		AudioManager.vPlayLoopingMusicCue(AudioManager.LoopingMusicCue.Gameplay);
	}
	
	/// <summary>
	/// Disables every anchor cached in Awake so they stop repositioning UI; Reset turns them back
	/// on.
	/// </summary>
	void DetachUICamera()
	{
		foreach(UIAnchor anchor in m_childrenAnchors)
		{
			anchor.enabled = false;
		}
	}
	
	/// <summary>
	/// Called from OnEnable on re-entry. News and games flags and the challenge tab type are left
	/// unchanged.
	/// </summary>
	void Reset()
	{
		// Reset any flags.
		m_startGameButtonPressed    = false;
		m_challengeListVisible      = false;
		m_missionListVisible        = false;
		m_creditsScreenVisible      = false;
		
		// Set this to not disabled.
		if (m_showSubMenusButton)
		{
			m_showSubMenusButton.GetComponent<BoxCollider>().enabled = true;
		}
		
		// Reattach the UICamera.
		foreach(UIAnchor anchor in m_childrenAnchors)
		{
			anchor.enabled = true;
		}

		// Fades the front-end music in over 1.5 s, longer than the 1.0 s used in Start.
		AudioManager.vFadeInLoopingMusicCue(AudioManager.LoopingMusicCue.FrontEnd, 1.5f);
	}
	
	/// <summary>
	/// UIButton children are gated by their BoxCollider, UIImageButton children by their
	/// UIButtonMessage; each change is logged.
	/// </summary>
	private void SetSubMenuListButtonsEnabled(bool bEnable)
	{
		if(m_subMenusListContainer)
		{
			UIButton[] uiButtons = m_subMenusListContainer.GetComponentsInChildren<UIButton>();
			foreach (UIButton button in uiButtons)
			{
				BoxCollider boxCollider = button.GetComponent<BoxCollider>();
				if (boxCollider)
				{
					boxCollider.enabled = bEnable;
					NGUIDebug.Log(button.name + "'s BoxCollider is " + (bEnable ? "enabled" : "disabled"));
				}
			}
			
			UIImageButton[] uiImageButtons = m_subMenusListContainer.GetComponentsInChildren<UIImageButton>();
			foreach (UIImageButton button in uiImageButtons)
			{
				NGUIDebug.Log(button.name);
				UIButtonMessage ubm = button.GetComponent<UIButtonMessage>();
				if (ubm)
				{
					ubm.enabled = bEnable;
				}
			}
		}
	}
	
	private void EnableSubMenuListButtons()
	{
	}
	
	/// <summary>
	/// Ends the sub-menu session: blocks input, clears the shown flag, re-enables the show button,
	/// closes panels, shows the logo and the start button.
	/// </summary>
	public void DisableSubMenuListButtons()
	{
		m_menuInputBlock = true;
		m_bShowingSubMenuList = false;
		m_showSubMenusButton.GetComponent<BoxCollider>().enabled = true;
		ForceCloseSlideOutSubMenus();
		FadeLogo( false, true );
		SetStartButtonEnabled(true);
	}
	
	/// <summary>
	/// Reverse of DisableSubMenuListButtons: unblocks input, activates the panels hidden in Awake,
	/// and fetches gifts and challenges only when online and logged in.
	/// </summary>
	private void EnableSubMenu()
	{
		m_menuInputBlock = false;
		m_challengeList.gameObject.SetActive( true );
		m_missionList.gameObject.SetActive( true );
		m_creditsScreen.gameObject.SetActive( true );

		if (FacebookManager.HasInternet() && FacebookManager.IsLoggedIn())
		{
			FacebookManager.FetchGifts();
			FacebookManager.FetchChallenges();
		}

		SetSubMenuEnabled(true);
		m_bShowingSubMenuList = true;
		// Start and the show button are both disabled while the list is open.
		SetStartButtonEnabled(false);
		m_showSubMenusButton.GetComponent<BoxCollider>().enabled = false;
	}
	
	/// <summary>
	/// Hides the container only; input blocking and the start button are untouched.
	/// </summary>
	private void DisableSubMenu()
	{
		SetSubMenuEnabled(false);
		m_bShowingSubMenuList = false;
	}
	
	/// <summary>
	/// Does nothing when the container reference was not found.
	/// </summary>
	private void SetSubMenuEnabled(bool bEnabled)
	{
		if(m_subMenusListContainer)
		{
			m_subMenusListContainer.gameObject.SetActive(bEnabled);
		}
	}
	
	/// <summary>
	/// Passes straight to AudioManager; the music toggle below does the same.
	/// </summary>
	private void SetSoundEnabled(bool bEnabled)
	{
		AudioManager.vSetSoundEnabled(bEnabled);
	}
	
	private void SetMusicEnabled(bool bEnabled)
	{
		AudioManager.vSetMusicEnabled(bEnabled);
	}
	
	/// <summary>
	/// Leaves for a separate scene: blocks input, hides start, closes panels, hides the logo, then
	/// loads the scene.
	/// </summary>
	private void DisplayChallengeIssue()
	{
		m_menuInputBlock = true;
		SetStartButtonEnabled(false);
		ForceCloseSlideOutSubMenus();
		FadeLogo( true, false );
		SceneManager.LoadScene("ChallengeIssue");
	}
	
	private void DisplayGifts()
	{
		m_menuInputBlock = true;
		SetStartButtonEnabled(false);
		ForceCloseSlideOutSubMenus();
		FadeLogo( true, false );
		// Gifts are fetched before the gifting scene loads, only when logged in.
		if (FB.IsLoggedIn)
		{
			FacebookManager.FetchGifts();
		}

		SceneManager.LoadScene("GiftingScreen");
	}
	
	/// <summary>
	/// Unlike the other Display methods, this neither blocks input nor hides the logo.
	/// </summary>
	private void DisplayGameCenter()
	{
		// Disable MAIN start game and sub menu buttons.
		SetStartButtonEnabled(false);
		
		ForceCloseSlideOutSubMenus();
		SocialManager.ShowLeaderboard();
	}
	
	/// <summary>
	/// Loads the tutorial without blocking input or hiding the logo.
	/// </summary>
	private void DisplayTutorial()
	{
		SetStartButtonEnabled(false);
		ForceCloseSlideOutSubMenus();
		SceneManager.LoadScene("TutorialScreen");
	}
	
	/// <summary>
	/// Same steps as DisplayChallengeIssue; OnEnable reaches it through AutoOpenLeCryptMenu.
	/// </summary>
	private void DisplayLeCrypt()
	{
		m_menuInputBlock = true;
		SetStartButtonEnabled(false);
		ForceCloseSlideOutSubMenus();
		FadeLogo( true, false );
		SceneManager.LoadScene("LeCryptMenuScreen");
	}
	private void DisplayELREBEXGamePage()
	{
		Application.OpenURL("market://details?id=com.example.theconduit");
	}
	
	private void PlaySubMenuContainerIdleAnimation()
	{
		if(m_subMenusListContainer)
		{
			Animation anim = m_subMenusListContainer.animation;
			if(anim)
			{
			}
		}
	}
	
	private void StopSubMenuContainerIdleAnimation()
	{
		if(m_subMenusListContainer)
		{
			Animation anim = m_subMenusListContainer.animation;
			if(anim)
			{
			}
		}
	}
	
	/// <summary>
	/// Acts only when the state changes. The delay is fixed when asked, otherwise hide or show
	/// delay; Play(true) runs the tween forward to hide. For example FadeLogo(false, true) uses 0.3
	/// s, FadeLogo(false, false) 0.5 s.
	/// </summary>
	public void FadeLogo(bool hide, bool fixedDelay)
	{
		if (m_logoHidden != hide)
		{
			if (fixedDelay)
			{
				m_logoTween.delay = m_logoToggleTweenDelayFixed;
			}
			else if (hide)
			{
				m_logoTween.delay = m_logoToggleTweenDelayHide;
			}
			else
			{
				m_logoTween.delay = m_logoToggleTweenDelayShow;
			}

			m_logoTween.Play(hide);
			m_logoHidden = hide;			
		}
	}
	
	/// <summary>
	/// Each ForceClose acts only on a visible panel that has an animation: it clears the flag,
	/// plays the hide clip and loads the countdown, so a following show is queued instead of
	/// overlapping.
	/// </summary>
	private void ForceCloseMissionList()
	{
		if( m_missionListVisible && m_missionList && m_missionList.animation )
		{
			m_missionListVisible = false;
			ActiveAnimation.Play(m_missionList.animation, "MissionListHide", AnimationOrTween.Direction.Forward);
			m_CurAnimationTimeLeft = m_missionList.animation["MissionListHide"].length;
		}
	}
	
	private void ForceCloseChallengeList()
	{
		if( m_challengeListVisible && m_challengeList && m_challengeList.animation )
		{
			m_challengeListVisible = false;
			ActiveAnimation.Play(m_challengeList.animation, "ChallengeListHide", AnimationOrTween.Direction.Forward);
			m_CurAnimationTimeLeft = m_challengeList.animation["ChallengeListHide"].length;
		}
	}
	
	/// <summary>
	/// Closing the in-progress tab also switches the type to NEW, which is the tab
	/// ToggleChallengeListType then shows.
	/// </summary>
	private void ForceCloseChallengeInProgress()
	{
		if (m_challengeListType == ChallengeListType.INPROGRESS || m_challengeListType == ChallengeListType.NONE )   // only close in progress if it's visible
		{
			if (m_challengeList && m_challengeList.animation)
			{
				m_challengeListType = ChallengeListType.NEW;
				ActiveAnimation.Play( m_challengeList.animation, "ChallengeInProgressHide", AnimationOrTween.Direction.Forward );
				m_CurAnimationTimeLeft = m_challengeList.animation["ChallengeInProgressHide"].length;
			}
		}
	}
	
	/// <summary>
	/// The reverse step: closing the NEW tab switches the type to INPROGRESS.
	/// </summary>
	private void ForceCloseChallengeNew()
	{
		if (m_challengeListType == ChallengeListType.NEW)  // only close if visible
		{
			if (m_challengeList && m_challengeList.animation)
			{
				m_challengeListType = ChallengeListType.INPROGRESS;
				ActiveAnimation.Play(m_challengeList.animation, "ChallengeNewHide", AnimationOrTween.Direction.Forward);
				m_CurAnimationTimeLeft = m_challengeList.animation["ChallengeNewHide"].length;
			}
		}
	}
	
	private void ForceCloseCredits()
	{
		if( m_creditsScreenVisible && m_creditsScreen && m_creditsScreen.animation )
		{
			m_creditsScreenVisible = false;
			ActiveAnimation.Play(m_creditsScreen.animation, "CreditsListHide", AnimationOrTween.Direction.Forward);
			m_CurAnimationTimeLeft = m_creditsScreen.animation["CreditsListHide"].length;
		}
	}
	
	/// <summary>
	/// News and games toggle their animation and do not set the countdown.
	/// </summary>
	private void ForceCloseNews()
	{
		if( m_newsScreenVisible && m_newsScreen && m_newsScreen.animation )
		{
			m_newsScreenVisible = false;
			ActiveAnimation.Play(m_newsScreen.animation, AnimationOrTween.Direction.Toggle);
		}
	}
	
	private void ForceCloseGames()
	{
		if( m_gamesScreenVisible && m_gamesScreen && m_gamesScreen.animation )
		{
			m_gamesScreenVisible = false;
			ActiveAnimation.Play(m_gamesScreen.animation, AnimationOrTween.Direction.Toggle);
		}
	}
	
	/// <summary>
	/// Closes all five panels; the challenge tab type is not changed.
	/// </summary>
	private void ForceCloseSlideOutSubMenus()
	{
		ForceCloseChallengeList();
		ForceCloseMissionList();
		ForceCloseCredits();
		ForceCloseNews();
		ForceCloseGames();
	}
	
	/// <summary>
	/// Ignored while input is blocked. Opening first closes the other panels, which loads the
	/// countdown; for example with challenges open and a 0.4 s hide clip, MISSION_SHOW is queued
	/// and Update plays it 0.4 s later.
	/// </summary>
	private void ToggleMissionListVisibility()
	{
		if(m_menuInputBlock)
		{
			return;
		}
		
		m_missionListVisible = !m_missionListVisible;
		if( m_missionListVisible )
		{
			ForceCloseChallengeList();
			ForceCloseCredits();
			ForceCloseNews();
			ForceCloseGames();
		}
		FadeLogo( m_missionListVisible, false );

		// A show or hide requested while a clip runs replaces any earlier queued entry.
		if ( m_CurAnimationTimeLeft > 0.0f )
		{
			if ( m_missionListVisible == false )
			{
				m_QueuedAnimation = MENU_MISSION_ANIMATION.MISSION_HIDE;
			}
			else
			{
				m_QueuedAnimation = MENU_MISSION_ANIMATION.MISSION_SHOW;

				// hide the notifier for JUST the main menu list view
				HideMainMenuChallengesNotifier();
				
				// hide the notifier for just the mission list view
				m_missionList.UpdateChallengesNotifier();
			}
		}
		else
		{
			if( m_missionListVisible == false )
			{
				ActiveAnimation.Play(m_missionList.animation, "MissionListHide", AnimationOrTween.Direction.Forward);
				m_CurAnimationTimeLeft = m_missionList.animation["MissionListHide"].length;
			}
			else
			{
				ActiveAnimation.Play(m_missionList.animation, "MissionListShow", AnimationOrTween.Direction.Forward);
				m_CurAnimationTimeLeft = m_missionList.animation["MissionListShow"].length;

				// hide the notifier for JUST the main menu list view
				HideMainMenuChallengesNotifier();
				
				// hide the notifier for just the mission list view
				m_missionList.UpdateChallengesNotifier();
			}
		}
	}
	
	/// <summary>
	/// Public so OnEnable's auto-open and the missions button message can call it. Showing also
	/// clears the main menu and missions list notifiers and fills the list through Init.
	/// </summary>
	public void ToggleChallengeListVisibility()
	{
		if(m_menuInputBlock)
		{
			return;
		}
		
		m_challengeListVisible = !m_challengeListVisible;
		
		if( m_challengeListVisible )
		{
			ForceCloseMissionList();
			ForceCloseCredits();
			ForceCloseNews();
			ForceCloseGames();
		}
		FadeLogo( m_challengeListVisible, false );
		if ( m_CurAnimationTimeLeft > 0.0f )
		{
			// queue this animation to happen once the last one finishes
			if ( m_challengeListVisible == false )
			{
				m_QueuedAnimation = MENU_MISSION_ANIMATION.CHALLENGE_HIDE;
			}
			else
			{
				m_QueuedAnimation = MENU_MISSION_ANIMATION.CHALLENGE_SHOW;

				// hide the notifier for JUST the main menu list view
				HideMainMenuChallengesNotifier();
				
				// hide the notifier for just the challenges list view
				HideMissionsListNotifier();

				// propogate the challenge list
				m_challengeList.Init();
			}
		}
		else
		{
			// just make the animation happen, as nothing is in the queue
			if ( m_challengeListVisible == false )
			{
				ActiveAnimation.Play(m_challengeList.animation, "ChallengeListHide", AnimationOrTween.Direction.Forward);
				m_CurAnimationTimeLeft = m_challengeList.animation["ChallengeListHide"].length;
			}
			else
			{
				ActiveAnimation.Play(m_challengeList.animation, "ChallengeListShow", AnimationOrTween.Direction.Forward);
				m_CurAnimationTimeLeft = m_challengeList.animation["ChallengeListShow"].length;

				// hide the notifier for JUST the main menu list view
				HideMainMenuChallengesNotifier();
				
				// hide the notifier for just the challenges list view
				HideMissionsListNotifier();
				
				m_challengeList.Init();
			}
		}
	}
	
	/// <summary>
	/// Closing the current tab switches the type, so the switch below shows the other tab. For
	/// example from NONE the in-progress hide plays, the type becomes NEW and, with the countdown
	/// loaded, CHALLENGE_NEW_SHOW is queued.
	/// </summary>
	private void ToggleChallengeListType()
	{
		if (m_challengeListType == ChallengeListType.NEW)
		{
			ForceCloseChallengeNew();
		}
		else
		{
			ForceCloseChallengeInProgress();
		}

		// The NEW list is filled and its notifier cleared at once, even when its slide-in is
		// queued.
		if (m_CurAnimationTimeLeft > 0.0f)
		{
			switch (m_challengeListType)
			{
			case ChallengeListType.INPROGRESS:
				m_QueuedAnimation = MENU_MISSION_ANIMATION.CHALLENGE_INPROGRESS_SHOW;
				break;
			case ChallengeListType.NEW:
				m_QueuedAnimation = MENU_MISSION_ANIMATION.CHALLENGE_NEW_SHOW;

				// initialize the challenges list
				string[] challengeIDs = FacebookManager.GetChallengeIDList();
				HideChallengesListNotifier();
				m_challengeList.InitNewChallenges();
				break;
			}
		}
		else
		{
			switch (m_challengeListType)
			{
			case ChallengeListType.INPROGRESS:
				ActiveAnimation.Play( m_challengeList.animation, "ChallengeInProgressShow", AnimationOrTween.Direction.Forward );
				m_CurAnimationTimeLeft = m_challengeList.animation["ChallengeInProgressShow"].length;
				break;
			case ChallengeListType.NEW:
				ActiveAnimation.Play(m_challengeList.animation, "ChallengeNewShow", AnimationOrTween.Direction.Forward);
				m_CurAnimationTimeLeft = m_challengeList.animation["ChallengeNewShow"].length;
				HideChallengesListNotifier();
				m_challengeList.InitNewChallenges();
				break;
			}
		}
	}
	
	/// <summary>
	/// Forces the show in progress challenges.
	/// </summary>
	public void ForceShowInProgressChallenges()
	{
		// Places both panels directly, with no animation: the in-progress panel at origin and the
		// new panel 1400 units to the left.
		m_challengeList.Init();
		m_inProgressChallengePanel.localPosition = new Vector3(0f, 0f, 0f);
		m_newChallengePanel.localPosition = new Vector3(-1400f, 0f, 0f);
		m_challengeListType = ChallengeListType.INPROGRESS;
	}
	
	/// <summary>
	/// Ignored while input is blocked. The credits scroll is restarted when shown and stopped when
	/// hidden, before any slide animation is queued or played.
	/// </summary>
	private void ToggleCreditsVisibility()
	{
		if(m_menuInputBlock)
		{
			return;
		}
		
		m_creditsScreenVisible = !m_creditsScreenVisible;
		if( m_creditsScreenVisible )
		{
			ForceCloseChallengeList();
			ForceCloseMissionList();
			ForceCloseNews();
			ForceCloseGames();
			
			// Start the credits from the top!
			m_creditsScreen.ResetCreditsAnimation();
		}
		else
		{
			// Stop the credits from running!
			m_creditsScreen.StopCreditsAnimation();
		}
		
		FadeLogo( m_creditsScreenVisible, false );
		if ( m_CurAnimationTimeLeft > 0.0f )
		{
			if ( m_creditsScreenVisible == false )
			{
				m_QueuedAnimation = MENU_MISSION_ANIMATION.CREDITS_HIDE;
			}
			else
			{
				m_QueuedAnimation = MENU_MISSION_ANIMATION.CREDITS_SHOW;
			}
		}
		else
		{
			if( m_creditsScreenVisible == false )
			{
				ActiveAnimation.Play(m_creditsScreen.animation, "CreditsListHide", AnimationOrTween.Direction.Forward);
				m_CurAnimationTimeLeft = m_creditsScreen.animation["CreditsListHide"].length;
			}
			else
			{
				ActiveAnimation.Play(m_creditsScreen.animation, "CreditsListShow", AnimationOrTween.Direction.Forward);
				m_CurAnimationTimeLeft = m_creditsScreen.animation["CreditsListShow"].length;
			}
		}
	}
	
	/// <summary>
	/// Shows no panel: the flag stays false, the other panels close, the logo returns and an
	/// external web page opens.
	/// </summary>
	private void ToggleNewsVisibility()
	{
		m_newsScreenVisible = false;
		ForceCloseCredits();
		ForceCloseMissionList();
		ForceCloseChallengeList();
		ForceCloseGames();

		FadeLogo( m_newsScreenVisible, false );
		Application.OpenURL("http://www.studio.example/games.htm");
	}
	
	/// <summary>
	/// Same pattern as news, but opens the store page through DisplayELREBEXGamePage.
	/// </summary>
	private void ToggleGamesVisibility()
	{
		m_gamesScreenVisible = false;
		ForceCloseCredits();
		ForceCloseMissionList();
		ForceCloseChallengeList();
		ForceCloseNews();

		FadeLogo( m_gamesScreenVisible, false );
		DisplayELREBEXGamePage();
	}
	
	/// <summary>
	/// Swaps the button between Missions and Challenges by changing its localize key and the
	/// message function it sends. Several localized spellings of the missions key are accepted; any
	/// other key leaves it unchanged. Then plays the tweens that fade from alpha 0.
	/// </summary>
	public void BeginMissionButtonToggle()
	{
		UILabel label = m_missionsButton.GetComponentInChildren<UILabel>();
		UIButtonMessage msg = m_missionsButton.GetComponent<UIButtonMessage>();
		if ( label != null && msg != null )
		{
			string key = label.GetComponent<UILocalize>().key;
			if ( key == "Missions" || key == "Aufgaben" || key == "Missioni" || key == "Missoes" || key == "Misiones" )
			{
				label.GetComponent<UILocalize>().key = "Challenges";
				label.GetComponent<UILocalize>().Localize();
				msg.functionName = "ToggleChallengeListVisibility";
			}
			else if ( key == "Challenges")
			{
				label.GetComponent<UILocalize>().key = "Missions";
				label.GetComponent<UILocalize>().Localize();
				msg.functionName = "ToggleMissionListVisibility";
			}
		}
		TweenAlpha[] tweenAlphas = m_missionsButton.GetComponentsInChildren<TweenAlpha>();
		foreach ( TweenAlpha myTween in tweenAlphas )
		{
			if ( myTween.from == 0 )
				myTween.Play( true );
		}
	}
	
	/// <summary>
	/// Plays the tweens that fade from alpha 1, the counterpart of the ones in
	/// BeginMissionButtonToggle.
	/// </summary>
	public void ToggleMissionsButton()
	{
		TweenAlpha[] tweenAlphas = m_missionsButton.GetComponentsInChildren<TweenAlpha>();
		foreach ( TweenAlpha myTween in tweenAlphas )
		{
			if ( myTween.from == 1 )
				myTween.Play( true );
		}
	}
	
	void test()
	{
		NGUIDebug.Log("----------> TEST!");
	}
	
	/// <summary>
	/// Falls back to UICamera.mainCamera when the field is empty and logs an error if that gives
	/// nothing.
	/// </summary>
	void GetUICameraRef()
	{
		if(m_UiCamera == null)
		{
			ELREBEXDebug.vLogWarning("MainMenuScreen's m_UiCamera is null; attempting to initialize in Awake()...");
			
			m_UiCamera = UICamera.mainCamera.GetComponent<UICamera>();
			if(m_UiCamera != null)
			{
				return;
			}
			
			ELREBEXDebug.vLogError("Cannot locate valid reference for MainMenuScreen's m_UiCamera!");
		}
	}
	
	/// <summary>
	/// Restarts the UI camera's default clip from the beginning.
	/// </summary>
	void PlayUICameraAnimation()
	{
		if(m_UiCamera)
		{
			if(m_UiCamera.animation != null)
			{
				m_UiCamera.animation.Stop();
				m_UiCamera.animation.Play();
			}
			else
			{
				ELREBEXDebug.vLogError("MainMenuScreen::PlayUICameraAnimation(): The UICamera does not have any Animations!");
			}
		}
	}
	
	/// <summary>
	/// Always activates the container and disables its buttons. Hiding when already hidden
	/// deactivates it; otherwise the shown flag is stored and input is blocked exactly when the
	/// list is hidden.
	/// </summary>
	void ToggleSubMenusVisibility(bool bShow)
	{
		m_subMenusListContainer.gameObject.SetActive(true);
		SetSubMenuListButtonsEnabled(false);
		
		if ((m_bShowingSubMenuList == bShow) && bShow == false)
		{
			m_subMenusListContainer.gameObject.SetActive(false);
		}
		else
		{
			m_bShowingSubMenuList = bShow;
			if(m_bShowingSubMenuList)
			{
				m_menuInputBlock = false;
			}
			else
			{
				m_menuInputBlock = true;
			}
		}
	}
	
	/// <summary>
	/// Turns the container and its buttons on and flips the shown flag instead of setting it.
	/// </summary>
	void ShowSubMenus(GameObject sender)
	{
		m_subMenusListContainer.gameObject.SetActive(true);
		SetSubMenuListButtonsEnabled(true);
		m_bShowingSubMenuList = !m_bShowingSubMenuList;
	}
	
	/// <summary>
	/// Shown only when online and logged in and any challenge ID lacks its main-menu key or has it
	/// set to 1. For example IDs a and b with a at 0 and b unset show it; offline always hides it.
	/// </summary>
	public void UpdateChallengesNotifier()
	{
		bool show = false;
		if (FacebookManager.HasInternet() && FB.IsLoggedIn)
		{
			string[] IDs = FacebookManager.GetChallengeIDList();
			foreach (string ID in IDs)
			{
				if (!PlayerPrefs.HasKey(ID + "_IsNew_MainMenu") || PlayerPrefs.GetInt(ID + "_IsNew_MainMenu") == 1)
				{
					show = true;
					break;
				}
			}
		}
		
		m_challengesNotifier.SetActive(show);
	}
	
	//--------------------------------------------------------------------------
	// Gift notifier
	//--------------------------------------------------------------------------
	public void UpdateGiftingNotifier()
	{
		// Same rule as the challenges notifier, but using the gift IDs and the _IsNew key.
		bool show = false;
		if (FacebookManager.HasInternet() && FB.IsLoggedIn)
		{
			string[] IDs = FacebookManager.GetGiftIDList();
			foreach (string ID in IDs)
			{
				if (!PlayerPrefs.HasKey(ID + "_IsNew") || PlayerPrefs.GetInt(ID + "_IsNew") == 1)
				{
					show = true;
					break;
				}
			}
		}

		m_giftingNotifier.SetActive(show);
	}
	
	/// <summary>
	/// Hides the main menu challenges notifier.
	/// </summary>
	private void HideMainMenuChallengesNotifier()
	{
		// Writes 0 for every current challenge ID, so UpdateChallengesNotifier stays hidden until
		// a new ID appears.
		string[] IDs = FacebookManager.GetChallengeIDList();
		foreach (string ID in IDs)
		{
			PlayerPrefs.SetInt(ID + "_IsNew_MainMenu", 0);
		}
		
		m_challengesNotifier.SetActive(false);
	}
	
	/// <summary>
	/// Hides the missions list notifier.
	/// </summary>
	private void HideMissionsListNotifier()
	{
		// Uses its own key suffix, so seen state is tracked per view; the notifier object lives on
		// the mission list.
		string[] IDs = FacebookManager.GetChallengeIDList();
		foreach (string ID in IDs)
		{
			PlayerPrefs.SetInt(ID + "_IsNew_MissionsList", 0);
		}
		
		m_missionList.m_challengesNotifier.SetActive(false);
	}
	
	/// <summary>
	/// Hides the challenges list notifier.
	/// </summary>
	private void HideChallengesListNotifier()
	{
		// Same pattern for the challenge list view's new-challenges notifier.
		string[] IDs = FacebookManager.GetChallengeIDList();
		foreach (string ID in IDs)
		{
			PlayerPrefs.SetInt(ID + "_IsNew_ChallengesList", 0);
		}
		
		m_challengeList.m_newChallengesNotifier.SetActive(false);
	}

	/// <summary>
	/// Loading overlay control
	/// </summary>
	/// <param name="p_show"></param>
	public void ShowLoadingOverlay(bool p_show)
	{
		// Does nothing when no overlay is assigned.
		if ( m_loadingOverlay )
		{
			m_loadingOverlay.SetActive( p_show );
		}
	}
}
