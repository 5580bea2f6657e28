using UnityEngine;

// Lists the challenges a player can send, and goes on to the friends list once one is picked.
public class ChallengeIssue : CBaseComponent
{
	public GameObject m_exitButton;
	public GameObject m_issueButton;
	public UITable m_table;
	public GameObject m_itemPrefab;

	private MainMenuScreen m_mainMenuScreen;

	private void Awake()
	{
		InitializeMainMenuScreenObjectReferences();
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

			// Only targets left empty in the scene are filled in, so ones set by hand are kept.
			if(poUIButtonMessage && poUIButtonMessage.target == null)
			{
				poUIButtonMessage.target = m_mainMenuScreen.gameObject;
			}

			UIButtonTween[] poUIButtonTweenArray = m_exitButton.GetComponents<UIButtonTween>();

			foreach(UIButtonTween poUIButtonTween in poUIButtonTweenArray)
			{
				if(poUIButtonTween.enabled)
				{
					// Tweens with no target are skipped, except forward ones set to enable then
					// play, which get the main menu's show-submenus button.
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
		// Hide the original prefab.
		m_itemPrefab.SetActive(false);

		// The scene is only disabled while the friends list is up, so the rows are built once.
		Init();

		// Issue stays hidden until a challenge is picked.
		m_issueButton.SetActive(false);
	}

	/// <summary>
	/// One row per challenge, identified by the index of the mission with the same lookup key, which
	/// is the ID the receiver's NewChallengeItem reads.
	/// </summary>
	private void Init()
	{
		Mission[] apoMissions = MissionManager.poGetInstance().m_Missions;

		foreach(Challenge poChallenge in ChallengeManager.poGetInstance().m_Challenges)
		{
			for(int i = 0; i < apoMissions.Length; i++)
			{
				if(apoMissions[i].m_Lookup == poChallenge.m_Lookup)
				{
					CreateListItem(i.ToString());
					break;
				}
			}
		}

		m_table.Reposition();
	}

	private void CreateListItem(string p_id)
	{
		GameObject itemInstance = NGUITools.AddChild(m_table.gameObject, m_itemPrefab);

		if(itemInstance)
		{
			ChallengeIssueItem poIssueItem = itemInstance.GetComponent<ChallengeIssueItem>();
			if(poIssueItem)
			{
				poIssueItem.Init(p_id);
			}

			itemInstance.SetActive(true);
		}
	}

	// Picks the challenge that the friends list sends.
	public void SetChallengeID(string p_id)
	{
		FacebookManager.SetChallengeID(p_id);

		m_issueButton.SetActive(true);
	}

	private void DisableChallengeIssueScreen()
	{
		SceneManager.UnloadScene("ChallengeIssue");

		if(m_mainMenuScreen)
		{
			m_mainMenuScreen.SetStartButtonEnabled(true);
		}
	}

	/// <summary>
	/// The front end stays enabled under the friends list, which finds MainMenuScreen by name when it
	/// wakes and hands the menu back to it on exit.
	/// </summary>
	private void OnIssueButton()
	{
		AudioManager.vPlayLoopingMusicCue(AudioManager.LoopingMusicCue.AAR);

		SceneManager.DisableScene("ChallengeIssue");

		SceneManager.LoadScene("ChallengeFriendsList");
	}

	void Update()
	{
		if(Input.GetKeyDown (KeyCode.Escape))
		{
			// Escape goes through the exit button's OnClick, so the back key takes the same path
			// as a tap.
			m_exitButton.SendMessage ("OnClick");
		}
	}
}
