using UnityEngine;

// Shows the new challenge picked in the challenge list, and accepts or declines it.
public class ChallengeDetails : CBaseComponent
{
	public UISprite m_icon;
	public UILabel m_descriptionLabel;
	public UILabel m_senderNameLabel;
	public GameObject m_loadingOverlay;

	// determine whether it is time for a component to do it's work.
	private void OnEnable()
	{
		// General initialization.
		Init();
	}

	// General initialization.
	private void Init()
	{
		NewChallengeItem poChallengeItem = FacebookManager.GetNewChallengeItem();
		if (poChallengeItem == null)
		{
			return;
		}

		// The challenge ID is a mission index, as in NewChallengeItem.
		Mission poMission = MissionManager.poGetInstance().m_Missions[int.Parse(poChallengeItem.challengeID)];
		m_descriptionLabel.text = poMission.szGetText();
		m_icon.spriteName = poMission.m_Icon.spriteName;
		m_senderNameLabel.text = poChallengeItem.senderName;
	}

	// Called when the user accepts the challenge.
	public void OnAcceptButton()
	{
		NewChallengeItem poChallengeItem = FacebookManager.GetNewChallengeItem();
		if (poChallengeItem == null)
		{
			return;
		}

		// The challenge shares its lookup key with the mission at that index.
		Mission poMission = MissionManager.poGetInstance().m_Missions[int.Parse(poChallengeItem.challengeID)];
		int nSlot = ChallengeManager.nActivateChallenge(poMission.m_Lookup);
		if (nSlot < 0)
		{
			// Already running or no free slot: the challenge stays in the new list.
			Debug.Log("No free slot for challenge " + poMission.m_Lookup);
			ExitScreen();
			return;
		}

		ChallengeManager.poGetActiveChallenges(nSlot).vSetChallengerName(poChallengeItem.senderName);

		// The slot ends one day from now, the same day a friend stays blocked after being challenged.
		PlayerPrefs.SetString("challengeSlot" + nSlot + "_TimeRemaining", System.DateTime.Now.AddDays(1.0f).ToString());
		PlayerPrefs.SetString("challengeSlot" + nSlot + "_Challenge", poMission.m_Lookup);

		ShowLoadingOverlay(true);
		FacebookManager.CoroutineCheckConnectionWhileFetching(m_loadingOverlay);
		FacebookManager.SetCheckConnectionStatus(false);
		FacebookManager.DeleteChallengeOnAccept(poChallengeItem.uniqueID);
	}

	// Called when the user declines the challenge.
	public void OnDeclineButton()
	{
		NewChallengeItem poChallengeItem = FacebookManager.GetNewChallengeItem();
		if (poChallengeItem == null)
		{
			return;
		}

		ShowLoadingOverlay(true);
		FacebookManager.CoroutineCheckConnectionWhileFetching(m_loadingOverlay);
		FacebookManager.SetCheckConnectionStatus(false);
		FacebookManager.DeleteChallengeOnDecline(poChallengeItem.uniqueID);
	}

	// Shows the loading overlay
	public void ShowLoadingOverlay(bool p_show)
	{
		if(m_loadingOverlay)
		{
			m_loadingOverlay.SetActive(p_show);
		}
	}

	/// <summary>
	/// Loads the front end, which opens straight to the challenge list, before unloading this scene.
	/// </summary>
	public void ExitScreen()
	{
		AudioManager.vFadeInLoopingMusicCue(AudioManager.LoopingMusicCue.FrontEnd, 1.0f);
		MainMenuScreen.AutoOpenChallengeList();
		SceneManager.LoadScene("Frontend");

		if (SceneManager.isSceneLoaded("ChallengeDetails"))
		{
			SceneManager.UnloadScene("ChallengeDetails");
		}
		CameraManager.Instance().SetActiveCamera("Menu Camera");
	}

	// Update is called once per frame.
	private void Update()
	{
		// Escape, the Android back key, closes the screen the same way the exit button does.
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			ExitScreen();
		}
	}
}
