using UnityEngine;
using System.Collections.Generic;

public class ChallengeFriendsList : CBaseComponent {
	public UITable m_table;
	public GameObject m_itemPrefab;
	public GameObject m_sendButton;
	public UILabel m_messageLabel;
	public GameObject m_exitButton;
	public UILabel m_issueAChallengeLabel;
	public GameObject m_loadingOverlay;
	
	private MainMenuScreen m_mainMenuScreen;

	private Dictionary<string, string> m_friendsDict = new Dictionary<string, string>();
	private List<string> m_checkedFriendIDs = new List<string>();

	private void Awake(){
		// References are resolved in Awake so the exit button targets are set before any click can
		// arrive.
		InitializeMainMenuScreenObjectReferences ();
	}

	// Initialize references to main menu screen.
	private void InitializeMainMenuScreenObjectReferences()
	{
		if (m_mainMenuScreen == null)
		{
			GameObject oMainMenuScreenObject = GameObject.Find("MainMenuScreen");
			if (oMainMenuScreenObject)
			{
				m_mainMenuScreen = oMainMenuScreenObject.GetComponent<MainMenuScreen>();
			}
		}

		// Initialize exit button.
		if (m_exitButton && m_mainMenuScreen)
		{
			// Initialize button message.
			UIButtonMessage[] buttonMessages = m_exitButton.GetComponents<UIButtonMessage>();
			for (int i = 0; i < buttonMessages.Length; ++i)
			{
				// Only empty targets are filled, so targets assigned in the editor are kept.
				if (buttonMessages[i] && buttonMessages[i].target == null)
				{
					buttonMessages[i].target = m_mainMenuScreen.gameObject;
				}
			}

			// Initialize tween button.
			UIButtonTween[] buttonTween = m_exitButton.GetComponents<UIButtonTween>();
			foreach (UIButtonTween currButtonTween in buttonTween)
			{
				if (currButtonTween.enabled == true)
				{
					// Enabled tweens with no target are left alone when they play in reverse, or
					// forward with DoNothing; forward EnableThenPlay tweens are pointed at the
					// main menu submenu button.
					if (currButtonTween.playDirection == AnimationOrTween.Direction.Reverse && currButtonTween.tweenTarget == null)
					{
						continue;
					}
					else if (currButtonTween.playDirection == AnimationOrTween.Direction.Forward && currButtonTween.tweenTarget == null)
					{
						if (currButtonTween.ifDisabledOnPlay == AnimationOrTween.EnableCondition.DoNothing)
						{
							continue;
						}
						else if (currButtonTween.ifDisabledOnPlay == AnimationOrTween.EnableCondition.EnableThenPlay)
						{
							currButtonTween.tweenTarget = m_mainMenuScreen.m_showSubMenusButton.gameObject;
						}
					}
				}
			}
		}
	}

	// Use this for initialization.
	private void Start () {
		// Hide the original prefab.
		m_itemPrefab.SetActive (false);

		// Refresh table.
		m_table.Reposition ();
	}

	// determine whether it is time for a component to do it's work.
	private void OnEnable()
	{
		// General initialization.
		Init();
	}

	// General initialization.
	private void Init()
	{
		// Rows and checks of an earlier enable are cleared first.
		for (int i = m_table.transform.childCount - 1; i >= 0; i--)
		{
			GameObject oldRow = m_table.transform.GetChild(i).gameObject;
			if (oldRow != m_itemPrefab)
			{
				oldRow.transform.parent = null;
				Destroy(oldRow);
			}
		}
		m_checkedFriendIDs.Clear();

		string[] friendIDs = FacebookManager.GetChallengeFriendIDList ();
		string[] friendNames = FacebookManager.GetChallengeFriendNameList ();

		// The lists are paired by index, so the table is shown only when both are non-empty and
		// the same length.
		if(friendIDs.Length > 0 && friendIDs.Length == friendNames.Length){
			m_table.gameObject.SetActive(true);
			Dictionary<string, string> tempDict = new Dictionary<string, string>();
			for(int i =0; i < friendIDs.Length; i++){
				// Dictionary.Add throws on a repeated friend ID.
				tempDict.Add(friendIDs[i], friendNames[i]);
			}
			SetFriendsDict(tempDict);

			m_messageLabel.text = string.Empty;
			m_messageLabel.gameObject.SetActive(false);

			// let the language localization work on the UILabel text.
			m_messageLabel.GetComponent<UILocalize>().Localize();
		}
		else{
			m_table.gameObject.SetActive(false);
			// The key is assigned before Localize so the label shows the translated no-friends
			// message.
			m_messageLabel.GetComponent<UILocalize>().key = "No available friends to challenge";
			m_messageLabel.GetComponent<UILocalize>().Localize();
			m_messageLabel.gameObject.SetActive(true);
		}

		// Send stays hidden until at least one friend is checked.
		m_sendButton.SetActive (false);
	}

	// Gets all current online player's friend name and id.
	public void SetFriendsDict(Dictionary<string, string> p_dict)
	{ 
		// Replaces the dictionary and adds a row for each friend; Init has cleared the rows of an
		// earlier enable.
		m_friendsDict = p_dict;
		foreach (KeyValuePair<string, string> kp in m_friendsDict) 
		{ 
			CreateListItem(kp.Key, kp.Value);
		} 
	}

	// Create individual items inside the scroller.
	private void CreateListItem(string p_id, string p_name)
	{
		// Create item.
		GameObject itemInstance = NGUITools.AddChild(m_table.gameObject, m_itemPrefab);

		// Activate listeners.
		if (itemInstance) 
		{
			ChallengeFriendsListItem poFriendsListItem = itemInstance.GetComponent<ChallengeFriendsListItem>();
			if(poFriendsListItem)
			{
				poFriendsListItem.friendId = p_id;
				poFriendsListItem.SetName(p_name);
			}
			
			itemInstance.SetActive(true);
		}

		// Reposition items.
		m_table.Reposition();
	}

	// Check or entry inside the scroller.
	public void CheckEntry(ChallengeFriendsListItem p_item)
	{
		if (p_item.isChecked == true) 
		{
			// The contains checks keep each ID at most once in the checked list.
			if(m_checkedFriendIDs.Contains(p_item.friendId) == false)
			{
				m_checkedFriendIDs.Add(p_item.friendId);
			}
		}
		else
		{
			if(m_checkedFriendIDs.Contains(p_item.friendId) == true)
			{
				m_checkedFriendIDs.Remove(p_item.friendId);
			}
		}
		
		m_sendButton.SetActive (m_checkedFriendIDs.Count > 0);
	}

	// Activated when the user clicks the send button.
	private void OnSendButton()
	{
		string[] friendIDs = m_checkedFriendIDs.ToArray ();

		if(friendIDs != null)
		{
			// The label's current text is sent as the challenge message.
			FacebookManager.IssueChallenges (friendIDs, m_issueAChallengeLabel.text);
			ShowLoadingOverlay(true);
			FacebookManager.CoroutineCheckConnectionWhileFetching(m_loadingOverlay);
			FacebookManager.SetCheckConnectionStatus(false);
		}
		else
		{
			Debug.Log("No selected friends");
		}
	}

	// Shows the loading overlay
	public void ShowLoadingOverlay(bool p_show)
	{
		if(m_loadingOverlay)
		{
			m_loadingOverlay.SetActive(p_show);
		}
	}

	// Called when exiting the menu
	private void OnExitButton()
	{
		ExitScreen();
	}

	// Exit menu.
	public void ExitScreen()
	{
		AudioManager.vFadeInLoopingMusicCue(AudioManager.LoopingMusicCue.FrontEnd, 1.0f);
		// The menu is restored after the unload call, using the reference cached in Awake.
		SceneManager.UnloadScene("ChallengeFriendsList");

		if(m_mainMenuScreen)
		{
			// Enable the start button.
			m_mainMenuScreen.SetStartButtonEnabled(true);

			// Disable the submenu list buttons.
			m_mainMenuScreen.DisableSubMenuListButtons();

			// Reset references to all TweenPosition components attached to this game object.
			m_mainMenuScreen.m_showSubMenusButton.GetComponent<TweenPosition>().Reset();
		}
	}

	// Update is called once per frame.
	void Update () {
		// Escape, the Android back key, closes the screen the same way the exit button does.
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			ExitScreen();
		}
	}
}
