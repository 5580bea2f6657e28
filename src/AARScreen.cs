/*
 * Runs the after-action screen. On enable it counts and saves a played game, reports stats, picks
 * the text shown under the score, and shows the mission list. The mission and challenge lists
 * share one animation timer: a show request made while an animation is running is kept in a single
 * queued slot, and Update plays it once the timer runs out. Screen colliders are disabled while an
 * animation plays or an exit fade starts, and are re-enabled only after the score ticker has
 * finished and the store tutorial is complete. The exit paths disable input, fade to black, and
 * then switch scenes, cameras, ads and music.
 */
using UnityEngine;


public class AARScreen : CBaseComponent 
{
    private enum AAR_ANIMATION
    {
        ANIMATION_NONE = -1,
        MISSIONLIST_SHOW,
        MISSIONLIST_HIDE,
        CHALLENGELIST_SHOW,
        CHALLENGELIST_HIDE,
        LEADERBOARD_SHOW
    }
    /// <summary>
    /// Only one animation can wait here; a later show request overwrites an earlier one that has
    /// not yet played.
    /// </summary>
    private AAR_ANIMATION m_QueuedAnimation = AAR_ANIMATION.ANIMATION_NONE;
	public Animation m_animMissionList = null;
    public Animation m_animChallengeList = null;
    public Animation m_animLeaderboard = null;
    public UILocalize m_underScoreLabel = null;

    [HideInInspector]
    public string m_groundedText;
    [HideInInspector]
    public string m_newHighScoreText;
    /// <summary>
    /// Localization keys; Initialize picks one at random each time the screen opens.
    /// </summary>
    public string[] m_possibleGroundedText;

	public AudioClip m_SoundAARStart;
    public GameObject m_replayButton = null;

	/// <summary>
	/// Filled lazily by the first DisableAllColliders call with every collider under this object;
	/// EnableAllColliders does nothing to colliders while this is null.
	/// </summary>
	Collider[] m_colliders;
	
    Score m_score;
	bool m_scoreAnimationDone;
    /// <summary>
    /// Set by the Score component once its count-up has reached the final score.
    /// </summary>
    public bool scoreAnimationDone { get { return m_scoreAnimationDone; } set { m_scoreAnimationDone = value; } }
    bool m_buttonsAreReady = false;
    bool m_storeTutorialCompleted = false;
	bool m_allCollidersEnabled = false;
    /// <summary>
    /// Counts down every frame in Update and goes negative while idle; show requests compare it
    /// against zero to decide between playing now and queueing.
    /// </summary>
    float m_CurAnimationTimeLeft = 0.0f;
    bool m_missionListVisible = false;
    bool m_challengeListVisible = false;

    UIButtonPlayAnimation m_replayButtonPlayAnim;

	void Start()
	{      
		if(m_score == null)
			m_score = GetComponentInChildren<Score>();
	}
	
	void OnEnable () 
	{
        // The games-played counter is saved on every enable, before anything else on the screen is
        // set up.
        PersistentData.nGamesPlayed++;
        PersistentData.vSave();

		Initialize();
		AudioManager.vPlayUISound(m_SoundAARStart, 0.3f, 1f);
		ShowMissionList();
    }
	
	void Update()
	{
		// The Escape key, which Unity also raises for the Android back button, leaves for the main
		// menu immediately.
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			PrepareToReturnToMainMenu();
			return;
		}
		
		// Buttons become ready only once both the store tutorial is complete and the score ticker
		// is done. m_storeTutorialCompleted makes this happen once per opening.
		if(TutorialManager.bTutorialComplete(ETutorialObject.Store) && !m_storeTutorialCompleted && m_scoreAnimationDone)
		{
			m_buttonsAreReady = true;
            m_storeTutorialCompleted = true;
		}

        m_CurAnimationTimeLeft -= Time.deltaTime;
        {
            if (m_CurAnimationTimeLeft <= 0)
            {
                // When the shared timer expires, any queued show is played, the timer is set from
                // that clip, and the slot is cleared.
                switch (m_QueuedAnimation)
                {
                    case AAR_ANIMATION.MISSIONLIST_SHOW:
                        ActiveAnimation.Play(m_animMissionList.animation, "MissionListShow", AnimationOrTween.Direction.Forward);
                        m_CurAnimationTimeLeft = m_animMissionList.animation["MissionListShow"].time;
                        m_QueuedAnimation = AAR_ANIMATION.ANIMATION_NONE;
                        m_missionListVisible = true;
                        break;
                    case AAR_ANIMATION.MISSIONLIST_HIDE:
                        ActiveAnimation.Play(m_animMissionList.animation, "MissionListHide", AnimationOrTween.Direction.Forward);
                        m_CurAnimationTimeLeft = m_animMissionList.animation["MissionListHide"].length;
                        m_QueuedAnimation = AAR_ANIMATION.ANIMATION_NONE;
                        m_missionListVisible = false;
                        break;
                    case AAR_ANIMATION.CHALLENGELIST_SHOW:
                        ActiveAnimation.Play(m_animChallengeList.animation, "MissionListShow", AnimationOrTween.Direction.Forward);
                        m_CurAnimationTimeLeft = m_animChallengeList.animation["MissionListShow"].time;
                        m_QueuedAnimation = AAR_ANIMATION.ANIMATION_NONE;
                        m_challengeListVisible = true;
                        break;
                    case AAR_ANIMATION.CHALLENGELIST_HIDE:
                        ActiveAnimation.Play(m_animChallengeList.animation, "MissionListHide", AnimationOrTween.Direction.Forward);
                        m_CurAnimationTimeLeft = m_animChallengeList.animation["MissionListHide"].length;
                        m_QueuedAnimation = AAR_ANIMATION.ANIMATION_NONE;
                        m_challengeListVisible = false;
                        break;
                    default:
                        break;
                }
                {
                    // Colliders are turned back on only when no animation is running and the
                    // buttons are ready; while the timer is positive they are kept off.
                    if (!m_allCollidersEnabled && m_buttonsAreReady)
                        EnableAllColliders(true);
                }
            }
            else
            {
                if (m_allCollidersEnabled)
                    DisableAllColliders();
            }
        }
	}
	
	void Initialize()
	{
		// Resets the screen's state each time it opens. The first DisableAllColliders call also
		// caches the collider list.
		CharmCurseManager.vResetLevel();
        m_scoreAnimationDone = false;
        m_buttonsAreReady = false;
        m_storeTutorialCompleted = false;
		
		DisableAllColliders();
		
		ActiveAnimation.Play(m_animLeaderboard.animation, "LeaderboardShow", AnimationOrTween.Direction.Forward);
		
		ActiveAnimation.Play(m_animMissionList.animation, "MissionListShow", AnimationOrTween.Direction.Forward);
        m_missionListVisible = true;
        
        // Finds the replay button's play-animation component whose clip is the hide clip, so the
        // replay button can hide whichever list is currently showing.
        UIButtonPlayAnimation[] replayButtonPlayAnims = m_replayButton.GetComponents<UIButtonPlayAnimation>();
        for (int i = 0;i < replayButtonPlayAnims.Length;i++)
        {
            if (replayButtonPlayAnims[i].clipName == "MissionListHide")
            {
                m_replayButtonPlayAnim = replayButtonPlayAnims[i];
                break;
            }
        }

        if (m_replayButton != null)
        {           
           m_replayButtonPlayAnim.target = m_animMissionList;
        }
							
		AudioManager.vPlayLoopingMusicCue(AudioManager.LoopingMusicCue.AAR);
		AudioManager.vResetPowerUpCount();
        StatManager.vReportToLeaderboards();
        StatManager.vFlurrySession();

        //Computing globals vars for Underscore's UILocalize, timewise
        m_newHighScoreText = Localization.instance.Get("AAR_HighScore");

        // Random.Range with int arguments excludes the upper bound, so the index falls in 0 to
        // Length - 1.
        int nTextIndex = UnityEngine.Random.Range(0, m_possibleGroundedText.Length);
        m_groundedText = m_possibleGroundedText[nTextIndex];
        m_groundedText = Localization.instance.Get(m_groundedText);

        // Shows high-score text when the score improved and the player is not authenticated.
        // Otherwise the grounded text is shown here, and AARLeaderboard sets this label again once
        // friends' scores load.
        if (StatManager.poGetStat(EStat.Score).m_bImproved && !SocialManager.authenticationComplete)
        {
            m_underScoreLabel.key = m_newHighScoreText;
            m_underScoreLabel.Localize();
        }
        else
        {
            m_underScoreLabel.key = m_groundedText;
            m_underScoreLabel.Localize();
        }
	}

    public void CompleteInitialization()
    {
    }
	
	public void PresentMarketTutorial()
	{
		// Score calls this every frame after its count-up ends, so it must do nothing unless the
		// store tutorial is incomplete and no PopupDialog scene is loaded or loading.
		if(!TutorialManager.bTutorialComplete(ETutorialObject.Store) && !SceneManager.isSceneLoaded("PopupDialog") && !SceneManager.isSceneLoading("PopupDialog"))
		{
			DisableAllColliders();
			TutorialManager.vInitTutorial(_transform, ETutorialObject.Store);
		}
	}
	
	void EnableAllColliders(bool enable)
	{
		if(m_colliders != null)
		{
			for(int i=0; i<m_colliders.Length; i++)
			{
				// Colliders already in the requested state are skipped; the flag is updated once
				// every collider has been checked.
				if(m_colliders[i].enabled != enable)
				{
					m_colliders[i].enabled = enable;
					
					if(m_colliders[i].GetComponent<UIButton>())
						m_colliders[i].GetComponent<UIButton>().UpdateColor(enable, true);
				}
			}
		}
			
		m_allCollidersEnabled = enable;
	}

	void PrepareToRestartLevel()
	{
		DisableAllColliders();
	}

	void PrepareToOpenLeCryptMenu()
	{
		DisableAllColliders();
		// The fade is given the name of a method on this class and this object; only colliders are
		// disabled before it starts.
		FullscreenFade.FadeToBlack("OpenLeCryptMenu", gameObject, 0);
	}
	
	void PrepareToReturnToMainMenu()
	{
		DisableAllColliders();
		FullscreenFade.FadeToBlack("ReturnToMainMenu", gameObject, 0);
	}
	
	void DisableAllColliders()
	{
		if(m_colliders == null)
			m_colliders = GetComponentsInChildren<Collider>();
		
		EnableAllColliders(false);
	}
	
	void OpenLeCryptMenu()
	{
		// Flags the main menu to open the LeCrypt menu on its own, then takes the normal
		// return-to-menu path.
		MainMenuScreen.AutoOpenLeCryptMenu();		
		ReturnToMainMenu();
	}
	
	void RestartLevel()
	{
		// Switches back to gameplay: enables the gameplay scene, disables AAR, changes camera and
		// ads, resets the environment, and starts gameplay music.
		SceneManager.EnableScene("Gameplay");
		SceneManager.DisableScene("AAR");
		CameraManager.Instance().SetActiveCamera("Gameplay Camera");
		AdsManager.displayBanner();
		AdsManager.requestInterstitial();
		EnvironmentManager.poGetInstance().vReset();
		EnvironmentManager.poGetInstance().gameObject.SetActive(true);
		AudioManager.vPlayLoopingMusicCue(AudioManager.LoopingMusicCue.Gameplay);
	}
	
	void ReturnToMainMenu()
	{          
		// Ends the fade, re-enables the start button, marks the game not ready, and loads the
		// Frontend scene in place of AAR.
		FullscreenFade.FadeFromBlack(string.Empty, null, 0);
		MainMenuScreen.SetStartButtonEnabledFlag(true);
		SessionData.vSetGameReady(false);
		SceneManager.LoadScene("Frontend");
		SceneManager.DisableScene("AAR");
		CameraManager.Instance().SetActiveCamera("Menu Camera");
		AdsManager.displayInterstitial();
		EnvironmentManager.poGetInstance().vReset();
		EnvironmentManager.poGetInstance().gameObject.SetActive(true);
	}

	public void OnAddFriendActivate()
	{
		ELREBEX_Analytics.track("GamecenterAddFriend");
		// Opens the Game Center friends page through a URL scheme.
		Application.OpenURL("gamecenter:/friends");
    }	

    public void OnFBActivate()
    {
		ELREBEX_Analytics.track("FacebookOnFBActivate");
        DoFacebookPost();
	}



    private void DoFacebookPost(){
        Debug.Log("Facebook Post");
        ELREBEX_Analytics.track("FacebookPost");

        Stat poScoreStat = null;

        string currentScore = ((int)StatManager.fGetStatSession(ref poScoreStat, EStat.Score)).ToString();
        string postTitle = Localization.instance.Get("FacebookPostTitle").Replace("<P>", currentScore);
        string postCaption = Localization.instance.Get("FacebookPostCaption").Replace("<P>", currentScore);
        string postDescription = Localization.instance.Get("FacebookPostDescription").Replace("<P>", currentScore);

        string requestString = "https://www.facebook.com/dialog/feed?";
        requestString += "app_id=YOUR_FACEBOOK_APP_ID&";
        requestString += "redirect_uri=https://game.example/&";
        requestString += "display=touch&";
        requestString += "link="+Localization.instance.Get("FacebookPostLinkURL")+"&";
        requestString += "picture="+Localization.instance.Get("FacebookPostPicURL")+"&";
        requestString += "name="+postTitle+"&";
        requestString += "caption="+postCaption+"&";
        requestString += "description="+postDescription;
		 

        // Only spaces are encoded, as %20, before the dialog URL is opened.
        Application.OpenURL(requestString.Replace(" " ,"%20") );
    }


	void ShowMissionList()
    {
        // Closing the challenge list starts its hide animation and sets the timer, so the show
        // below is queued until the hide finishes.
        if (m_challengeListVisible)
            ForceCloseChallengeList();
        if (m_CurAnimationTimeLeft > 0)
            m_QueuedAnimation = AAR_ANIMATION.MISSIONLIST_SHOW;
        else
        {
		    ActiveAnimation.Play(m_animMissionList.animation, "MissionListShow", AnimationOrTween.Direction.Forward);
            m_CurAnimationTimeLeft = m_animMissionList.animation["MissionListShow"].length;
        }
		
        // Points the replay button's hide animation at the mission list, so replay hides the list
        // now in front.
        m_replayButtonPlayAnim.target = m_animMissionList;    
	}

    void ShowChallengeList()
    {
        // Same handoff as ShowMissionList: the mission list's hide runs first, and the challenge
        // show is queued behind it.
        if (m_missionListVisible)
            ForceCloseMissionList();
        if (m_CurAnimationTimeLeft > 0)
            m_QueuedAnimation = AAR_ANIMATION.CHALLENGELIST_SHOW;
        else
        {
            ActiveAnimation.Play(m_animChallengeList.animation, "MissionListShow", AnimationOrTween.Direction.Forward);
            m_CurAnimationTimeLeft = m_animChallengeList.animation["MissionListShow"].length;
        }
				
        m_replayButtonPlayAnim.target = m_animChallengeList;
    }

    void ForceCloseMissionList()
    {
        // Plays the hide at once, even if another animation is running, and restarts the shared
        // timer from this clip.
        ActiveAnimation.Play(m_animMissionList.animation, "MissionListHide", AnimationOrTween.Direction.Forward);
        m_CurAnimationTimeLeft = m_animMissionList.animation["MissionListHide"].length;
        m_missionListVisible = false;
    }

    void ForceCloseChallengeList()
    {
        ActiveAnimation.Play(m_animChallengeList.animation, "MissionListHide", AnimationOrTween.Direction.Forward);
        m_CurAnimationTimeLeft = m_animChallengeList.animation["MissionListHide"].length;
        m_challengeListVisible = false;
    }

    void OnMissionsButtonClicked()
    {
        ShowMissionList();
    }

    void OnChallengesButtonClicked()
    {
        ShowChallengeList();
    }
}
