/*
 * Runs a single-instance gifting menu that links its exit button to the main menu and, each time
 * it is enabled, picks one of three layouts: offline, logged in to Facebook, or logged out. In the
 * logged-in layout it loads the gift IDs and shows a notification mark when PlayerPrefs marks any
 * gift as new. Gift buttons record the chosen gift type and then swap scenes to the friends list,
 * the inbox button swaps to the inbox scene, and Escape acts as an exit click.
 */
using UnityEngine;

public class GiftingScreen : CBaseComponent
{
	private static GiftingScreen s_poSingleton = null;

	public static GiftingScreen poGetInstance()
	{
		return s_poSingleton;
	}

	public GameObject m_exitButton;
	public GameObject m_giftButtons;
	public UILabel m_messageLabel;
	public GameObject m_inboxButton;
	public GameObject m_notificationMark;
	public GameObject m_loginButton;

	private MainMenuScreen m_mainMenuScreen;
	private string[] m_giftIds;
	private bool m_initFBLogin;

	private void Awake()
	{
		// The first instance to wake becomes the singleton, and any later one removes itself, so
		// only the first one wires references.
		if(s_poSingleton)
		{
			// Destroying the component removes only this script and leaves its GameObject in
			// place.
			Destroy(this);
		}
		else
		{
			s_poSingleton = this;

			InitializeMainMenuScreenObjectReferences();
		}
	}

	private void InitializeMainMenuScreenObjectReferences()
	{
		if(m_mainMenuScreen == null)
		{
			GameObject oMainMenuScreenGO = GameObject.Find("MainMenuScreen");

			if(oMainMenuScreenGO)
			{
				m_mainMenuScreen = oMainMenuScreenGO.GetComponent<MainMenuScreen>();
			}
		}

		if(m_exitButton && m_mainMenuScreen)
		{
			UIButtonMessage poUIButtonMessage = m_exitButton.GetComponent<UIButtonMessage>();

			// Only an unset target is filled, so a target assigned in the inspector is kept.
			if(poUIButtonMessage && poUIButtonMessage.target == null)
			{
				poUIButtonMessage.target = m_mainMenuScreen.gameObject;
			}

			UIButtonActivate poUIButtonActivate = m_exitButton.GetComponent<UIButtonActivate>();

			if(poUIButtonActivate && poUIButtonActivate.target == null)
			{
			}

			UIButtonTween[] poUIButtonTweenArray = m_exitButton.GetComponents<UIButtonTween>();

			// Tweens that are disabled, target-less reverse tweens and target-less DoNothing
			// tweens are left alone; only a target-less forward EnableThenPlay tween is pointed at
			// the main menu's show-submenus button.
			foreach(UIButtonTween poUIButtonTween in poUIButtonTweenArray)
			{
				if(poUIButtonTween.enabled)
				{
					if(poUIButtonTween.playDirection == AnimationOrTween.Direction.Reverse && poUIButtonTween.tweenTarget == null)
					{
						continue;
					}
					else if(poUIButtonTween.playDirection == AnimationOrTween.Direction.Forward && poUIButtonTween.tweenTarget == null)
					{
						if(poUIButtonTween.ifDisabledOnPlay == AnimationOrTween.EnableCondition.DoNothing)
						{
							continue;
						}
						else if(poUIButtonTween.ifDisabledOnPlay == AnimationOrTween.EnableCondition.EnableThenPlay)
						{
							poUIButtonTween.tweenTarget = m_mainMenuScreen.m_showSubMenusButton.gameObject;
						}
					}
				}
			}
		}

	}

	private void Start()
	{
	}

	public void Init()
	{
		// The internet check comes first, so with no connection the offline message shows whatever
		// the login state.
		if(FacebookManager.HasInternet() == false)
		{
			m_giftButtons.SetActive(false);
			m_inboxButton.SetActive(false);

			m_messageLabel.GetComponent<UILocalize>().key = "No internet connection";
			m_messageLabel.GetComponent<UILocalize>().Localize();

			m_messageLabel.gameObject.SetActive(true);

			m_loginButton.SetActive(false);
		}
		else if(FacebookManager.IsLoggedIn())
        {
			m_giftButtons.SetActive(true);
			m_inboxButton.SetActive(true);

			m_messageLabel.gameObject.SetActive(false);

			// The IDs must be loaded before the next call, which loops over this array.
			m_giftIds = FacebookManager.GetGiftIDList();

			m_notificationMark.SetActive(s_poSingleton.AreNewItemsAvailable());

			m_loginButton.SetActive(false);
		}
		else
		{
			m_giftButtons.SetActive(false);
			m_inboxButton.SetActive(false);

			m_messageLabel.GetComponent<UILocalize>().key = "You must log in to Facebook to use this feature";
			m_messageLabel.GetComponent<UILocalize>().Localize();

			m_messageLabel.gameObject.SetActive(true);

			m_loginButton.SetActive(true);
		}
	}

    private void OnEnable()
	{
		Init();
	}

	private void OnLoginButton()
	{
		FacebookManager.CallFBLogin();
	}

	private bool AreNewItemsAvailable()
	{
		bool bGiftAvailable = false;

		for(int i = 0; i < m_giftIds.Length; i++)
		{
			// A gift counts as new if its "_IsNew" key is missing or equals 1; for IDs a and b
			// with a_IsNew set to 0 and no key for b, the result is true. An empty list gives
			// false.
			if(!PlayerPrefs.HasKey(m_giftIds[i] + "_IsNew") || PlayerPrefs.GetInt(m_giftIds[i] + "_IsNew") == 1)
			{
				bGiftAvailable = true;
			}
		}
		return bGiftAvailable;
	}
	
	private void DisableGiftingScreen()
	{
		// Unloading this scene also re-enables the main menu's start button, if that screen was
		// found.
		SceneManager.UnloadScene("GiftingScreen");

		if(m_mainMenuScreen)
		{
			m_mainMenuScreen.SetStartButtonEnabled(true);
		}
	}
	
	private void OpenInbox()
	{
		AudioManager.vPlayLoopingMusicCue(AudioManager.LoopingMusicCue.AAR);

		// Frontend and this screen are disabled rather than unloaded before the inbox scene loads.
		SceneManager.DisableScene("Frontend");
		SceneManager.DisableScene("GiftingScreen");

		SceneManager.LoadScene("GiftingInbox");
	}

	private void SetGiftToLife()
	{
		// The gift type and object ID are set before the shared scene switch that follows.
		FacebookManager.SetGiftType(GiftType.Life, "LIFE_GIFT_OBJECT_ID");
		OnGiftButton();
	}

	private void SetGiftToLeFranc()
	{
		FacebookManager.SetGiftType(GiftType.LeFranc, "LEFRANC_GIFT_OBJECT_ID");
		OnGiftButton();
	}

	private void SetGiftToPowerUp()
	{
		FacebookManager.SetGiftType(GiftType.PowerUp, "POWERUP_GIFT_OBJECT_ID");
		OnGiftButton();
	}

	private void OnGiftButton()
	{
		AudioManager.vPlayLoopingMusicCue(AudioManager.LoopingMusicCue.AAR);

		SceneManager.DisableScene("Frontend");
		SceneManager.DisableScene("GiftingScreen");

		SceneManager.LoadScene("GiftingFriendsList");
	}

	void Update()
	{
		if(Input.GetKeyDown (KeyCode.Escape)) 
		{	
			// Escape runs the exit button's own click handling by sending it OnClick.
			m_exitButton.SendMessage ("OnClick");
		}
	}
}
