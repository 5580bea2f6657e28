/*
 * Drives the crypt menu: it ties its exit button to the main menu screen, shows the "new" badges
 * from saved flags, and routes each button to a scene change. Awake finds the main menu by object
 * name and fills in any exit-button targets left empty. The store buttons record the chosen store
 * kind in static state exposed through static properties. They then load a store scene and
 * disable, rather than unload, the Frontend and menu scenes. The Escape key and the exit button
 * share one path through the button's OnClick.
 */
using UnityEngine;

public class LeCryptMenuScreen : CBaseComponent 
{
	public GameObject 		m_exitButton;
	public AudioClip       	m_leCryptMenuInvoked;

	/// <summary>
	/// Found by name in Awake and may stay null; when it does, exit-button wiring and start-button
	/// re-enabling are skipped.
	/// </summary>
	private MainMenuScreen	m_mainMenuScreen;

	public UILabel 			m_NewClothesLabel;
	public UILabel 			m_NewCharmsLabel;

	const string   c_generalStoreSceneName 			= "GeneralStore";
	const string   c_clippedGeneralStoreSceneName 	= "GeneralStoreWithClipping";

	/// <summary>
	/// Picks which of the two store scene names every store button loads.
	/// </summary>
	public bool    m_useClippedGeneralStore = false;

	public static bool m_PreviousPurchaseFailed = false;

	/// <summary>
	/// Store kind set by the most recent store button; it stays None until one is pressed.
	/// </summary>
	public static GeneralStore.eStoreType   selectedStore
	{
		get { return m_eSelectedStore; }
		set { m_eSelectedStore = value; }
	}

	public static bool					    openStoreWithFade
	{
		get { return m_bOpenStoreWithFade; }
		set { m_bOpenStoreWithFade = value; }
	}

	private static bool						m_bOpenStoreWithFade = false;
	private static GeneralStore.eStoreType	m_eSelectedStore = GeneralStore.eStoreType.None;

	void Awake()
	{
		InitializeMainMenuScreenObjectReferences();
	}
	
	/// <summary>
	/// Only targets that are still null are filled, so values set in the inspector are kept.
	/// Calling this again leaves a found main menu reference as it is.
	/// </summary>
	void InitializeMainMenuScreenObjectReferences()
	{
		if(m_mainMenuScreen == null)
		{	
			GameObject mainMenuAsGO = GameObject.Find("MainMenuScreen");

			if( mainMenuAsGO != null ) 
			{
				m_mainMenuScreen = mainMenuAsGO.GetComponent<MainMenuScreen>();
			}
		}

		if(m_exitButton != null && m_mainMenuScreen != null)
		{
			UIButtonMessage buttonMessage = m_exitButton.GetComponent<UIButtonMessage>();

			if(buttonMessage && buttonMessage.target == null)
			{
				buttonMessage.target = m_mainMenuScreen.gameObject;
			}

			UIButtonActivate buttonActivate = m_exitButton.GetComponent<UIButtonActivate>();

			if(buttonActivate && buttonActivate.target == null)
			{
			}

			var buttonTweens = m_exitButton.GetComponents<UIButtonTween>();
			// Reverse tweens without a target and Forward tweens set to DoNothing are left alone.
			// Forward tweens set to EnableThenPlay with no target are pointed at the main menu's
			// show-sub-menus button.
			foreach(UIButtonTween buttonTween in buttonTweens)
			{
				if(buttonTween.enabled)
				{
					if(buttonTween.playDirection == AnimationOrTween.Direction.Reverse
					   && buttonTween.tweenTarget == null)
					{
						continue;
					}
				
					if(buttonTween.playDirection == AnimationOrTween.Direction.Forward
					   && buttonTween.tweenTarget == null)
					{
						if(buttonTween.ifDisabledOnPlay == AnimationOrTween.EnableCondition.DoNothing)
						{
							continue;
						}
						else if(buttonTween.ifDisabledOnPlay == AnimationOrTween.EnableCondition.EnableThenPlay)
						{
							buttonTween.tweenTarget = m_mainMenuScreen.m_showSubMenusButton.gameObject;
						}
					}
				}		
			}
		}
	}

	// Use this for initialization
	void Start () 
	{
		ELREBEXDebug.vLog( "@@@@@@@@@@@@@@@@@@@@@@@@@ LeCrypt Start");
		BatsStoreKitEventListener.vUpdateProductList();
	}

	void OnEnable()
	{
		// A missing key reads as 0, so the badge shows until the flag is saved as 1 or more.
		if( PlayerPrefs.GetInt("NewLeCryptClothes", 0) >= 1 )
		{
			m_NewClothesLabel.gameObject.SetActive(false);
		}
		else 
		{
			m_NewClothesLabel.gameObject.SetActive(true);
		}
			

		if( PlayerPrefs.GetInt("NewLeCryptCharms", 0) >= 1 )
			{
				m_NewCharmsLabel.gameObject.SetActive(false);
			}
			else
			{
				m_NewCharmsLabel.gameObject.SetActive(true);
		}
			
		AudioManager.vPlayUISound( m_leCryptMenuInvoked, 1f, 1f);
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Sending OnClick to the exit button makes Escape do exactly what a tap on it does.
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			m_exitButton.SendMessage("OnClick");
		}
	}
	
	/// <summary>
	/// Unloads only this menu's scene; Frontend stays loaded, and its start button is turned back
	/// on when the main menu was found.
	/// </summary>
	void DisableLeCrypt()
	{
		SceneManager.UnloadScene("LeCryptMenuScreen");

		if(m_mainMenuScreen)
		{
			m_mainMenuScreen.SetStartButtonEnabled(true);
		}
	}
	
	void AchievementsButtonPressed()
	{
		SocialManager.ShowAchievements();
	}

	/// <summary>
	/// The store kind is set before the store scene loads. The same steps are repeated for clothes,
	/// bank, power-ups and upgrades, with only the kind changing.
	/// </summary>
	void CharmsButtonPressed()
	{		
		m_eSelectedStore = GeneralStore.eStoreType.Charms;
		AudioManager.vPlayLoopingMusicCue(AudioManager.LoopingMusicCue.AAR);
		SceneManager.LoadScene( m_useClippedGeneralStore ? c_clippedGeneralStoreSceneName : c_generalStoreSceneName);
		SceneManager.DisableScene("Frontend");	
		SceneManager.DisableScene("LeCryptMenuScreen");
	}

	void ClothingButtonPressed()
	{
		m_eSelectedStore = GeneralStore.eStoreType.Clothes;
		AudioManager.vPlayLoopingMusicCue(AudioManager.LoopingMusicCue.AAR);
		SceneManager.LoadScene( m_useClippedGeneralStore ? c_clippedGeneralStoreSceneName : c_generalStoreSceneName);
		SceneManager.DisableScene("Frontend");	
		SceneManager.DisableScene("LeCryptMenuScreen");
	}
	
	void FilmButtonPressed()
	{
		// The name passed to the fade matches PlayIntroCinema below, which loads the cinema once
		// the screen is black.
		FullscreenFade.FadeToBlack("PlayIntroCinema", gameObject, 0f);
	}

	void PlayIntroCinema()
	{
		SceneManager.LoadScene("IntroCinema");
		SceneManager.DisableScene("Frontend");
		SceneManager.DisableScene("LeCryptMenuScreen");

		// Activate the menu camera
		CameraManager.Instance().SetActiveCamera("Menu Camera");
	}
	
	void BancButtonPressed()
	{
		m_eSelectedStore = GeneralStore.eStoreType.Bank;
		AudioManager.vPlayLoopingMusicCue(AudioManager.LoopingMusicCue.AAR);
		SceneManager.LoadScene( m_useClippedGeneralStore ? c_clippedGeneralStoreSceneName : c_generalStoreSceneName);
		SceneManager.DisableScene("Frontend");	
		SceneManager.DisableScene("LeCryptMenuScreen");
	}

	void PowerUpsButtonPressed()
	{
		m_eSelectedStore = GeneralStore.eStoreType.PowerUps;
		AudioManager.vPlayLoopingMusicCue(AudioManager.LoopingMusicCue.AAR);
		SceneManager.LoadScene( m_useClippedGeneralStore ? c_clippedGeneralStoreSceneName : c_generalStoreSceneName);
		SceneManager.DisableScene("Frontend");	
		SceneManager.DisableScene("LeCryptMenuScreen");
	}

	void ProfileButtonPressed()
	{
		// Unlike the store buttons, this always loads the clipped profile scene and leaves the
		// selected store and music unchanged.
		SceneManager.LoadScene("ProfileScreenWithClipping");
		SceneManager.DisableScene("Frontend");	
		SceneManager.DisableScene("LeCryptMenuScreen");
	}

	void UpgradesButtonPressed()
	{
		m_eSelectedStore = GeneralStore.eStoreType.Upgrades;
		AudioManager.vPlayLoopingMusicCue(AudioManager.LoopingMusicCue.AAR);
		SceneManager.LoadScene( m_useClippedGeneralStore ? c_clippedGeneralStoreSceneName : c_generalStoreSceneName);
		SceneManager.DisableScene("Frontend");	
		SceneManager.DisableScene("LeCryptMenuScreen");
	}
}
