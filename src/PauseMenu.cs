/*
 * Runs the pause screen: it mirrors sound and music settings into two checkboxes, resumes,
 * restarts or quits the game, and switches between a mission list and a challenge list using named
 * animations. m_CurAnimationTimeLeft holds the length of the last list animation started. While it
 * is positive, Update turns off every child collider, and a show request is stored in
 * m_QueuedAnimation and played once the countdown ends. The two visibility flags choose which list
 * the resume, restart and home buttons animate. Escape presses are forwarded to the resume button.
 */
using UnityEngine;

public class PauseMenu : CBaseComponent 
{
    public HUD m_HUD;
    public UICheckbox m_SoundCheckbox;
    public UICheckbox m_MusicCheckbox;
    /// <summary>
    /// Cached from AudioManager; a checked box means the setting is off.
    /// </summary>
    private bool m_bSoundEnabled;
    private bool m_bMusicEnabled;

    /// <summary>
    /// Seconds left in the current list animation. While positive it blocks input and defers show
    /// requests.
    /// </summary>
    private float m_CurAnimationTimeLeft = 0;
    public MissionMenuManager m_missionList;
    public ChallengeMenuManager m_challengeList;
    private bool m_missionListVisible = true;
    private bool m_challengeListVisible = false;

    /// <summary>
    /// Update acts only on the four show/hide values; ANIMATION_NONE means nothing is queued.
    /// </summary>
    enum MENU_MISSION_ANIMATION
    {
        ANIMATION_NONE = -1,
        MISSION_SHOW,
        MISSION_HIDE,
        CHALLENGE_SHOW,
        CHALLENGE_HIDE,
        ANIMATION_COUNT
    };

    MENU_MISSION_ANIMATION m_QueuedAnimation = MENU_MISSION_ANIMATION.ANIMATION_NONE;
    public GameObject m_resumeBtn;
    public GameObject m_restartLvl;
    public GameObject m_homeBtn;
    /// <summary>
    /// When set, the countdown uses real elapsed time, so it still advances while Time.timeScale is
    /// zero and Time.deltaTime is zero.
    /// </summary>
    public bool m_ignoreTimeScale = false;
    /// <summary>
    /// Real time at the previous Update, refreshed only while time scale is ignored.
    /// </summary>
    private float m_lastInterval;
    /// <summary>
    /// Tracks the last state applied, so the child collider search runs only when the state changes
    /// rather than every frame.
    /// </summary>
    private bool m_collidersEnabled = false;

    void Awake()
    {
    }

    /// <summary>
    /// Re-reads the audio states each time the menu opens, turns colliders back on (the main-menu
    /// fade turns them off) and retargets the buttons at whichever list is visible.
    /// </summary>
    void OnEnable()
    {
        m_bSoundEnabled = AudioManager.getSoundEnabledState();
        m_bMusicEnabled = AudioManager.getMusicEnabledState();

        m_SoundCheckbox.isChecked = !m_bSoundEnabled;
        m_MusicCheckbox.isChecked = !m_bMusicEnabled;

        EnabledAllColliders();
        UpdateAnimationSequence();
    }

    /// <summary>
    /// Runs once before the first Update and hides the menu, so it starts closed until other code
    /// activates it.
    /// </summary>
    void Start() 
    {
        gameObject.SetActive(false);
    }

    public void IgnoreTimeScale(bool p_bWillIgnore)
    {
        m_ignoreTimeScale = p_bWillIgnore;
    }

    void Update()
    {
        // Escape is ignored while an object named Root_RejuvDialog exists or the resume button is
        // inactive. Otherwise the click is forwarded and the rest of this frame's Update is
        // skipped.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (GameObject.Find("Root_RejuvDialog") == null)
            {
                // Since we are on an instance of PauseMenu, we find the actual UI button and click it to update the UI.
                if (m_resumeBtn.activeSelf)
                {
                     m_resumeBtn.SendMessage("OnClick");
                     return;
                }
            }
        }
        float deltaTime = Time.deltaTime;
        if (m_ignoreTimeScale && Application.isPlaying)
        {
            float t = Time.realtimeSinceStartup;
            deltaTime = t - m_lastInterval;
            m_lastInterval = t;
        }

        m_CurAnimationTimeLeft -= deltaTime;

        // When the countdown ends, a queued animation plays and restarts the countdown with its
        // clip length, and colliders come back on. If a clip just started, the next frame sees a
        // positive countdown and turns them off again. Both lists use the clips named
        // MissionListHide and MissionListShow.
        if (m_CurAnimationTimeLeft <= 0)
        {
            switch (m_QueuedAnimation)
            {
                case MENU_MISSION_ANIMATION.MISSION_HIDE:
                    ActiveAnimation.Play(m_missionList.animation, "MissionListHide", AnimationOrTween.Direction.Forward);
                    m_CurAnimationTimeLeft = m_missionList.animation["MissionListHide"].length;
                    m_QueuedAnimation = MENU_MISSION_ANIMATION.ANIMATION_NONE;
                    break;
                case MENU_MISSION_ANIMATION.MISSION_SHOW:
                    ActiveAnimation.Play(m_missionList.animation, "MissionListShow", AnimationOrTween.Direction.Forward);
                    m_CurAnimationTimeLeft = m_missionList.animation["MissionListShow"].length;
                    m_QueuedAnimation = MENU_MISSION_ANIMATION.ANIMATION_NONE;
                    break;
                case MENU_MISSION_ANIMATION.CHALLENGE_HIDE:
                    ActiveAnimation.Play(m_challengeList.animation, "MissionListHide", AnimationOrTween.Direction.Forward);
                    m_CurAnimationTimeLeft = m_challengeList.animation["MissionListHide"].length;
                    m_QueuedAnimation = MENU_MISSION_ANIMATION.ANIMATION_NONE;
                    break;
                case MENU_MISSION_ANIMATION.CHALLENGE_SHOW:
                    ActiveAnimation.Play(m_challengeList.animation, "MissionListShow", AnimationOrTween.Direction.Forward);
                    m_CurAnimationTimeLeft = m_challengeList.animation["MissionListShow"].length;
                    m_QueuedAnimation = MENU_MISSION_ANIMATION.ANIMATION_NONE;
                    break;
                default:
                    break;
            }
            if (!m_collidersEnabled)
            {
                SetAllCollidersEnabled(true);
            }
        }
        else
        {
            if (m_collidersEnabled)
            {
                SetAllCollidersEnabled(false);
            }
        }
    }

    /// <summary>
    /// Restores the default visibility flags without playing any animation.
    /// </summary>
    public void Reset()
    {
        m_missionListVisible = true;
        m_challengeListVisible = false;
        m_challengeList.CheckFBStatus();
    }
    
    /// <summary>
    /// The mission list wins if both flags are set. If neither is set, the button targets are left
    /// as they were.
    /// </summary>
    public void UpdateAnimationSequence()
    {
        if (m_missionListVisible)
        {
            m_resumeBtn.GetComponent<UIButtonPlayAnimation>().target = m_missionList.animation;
            m_restartLvl.GetComponent<UIButtonPlayAnimation>().target = m_missionList.animation;
            m_homeBtn.GetComponent<UIButtonPlayAnimation>().target = m_missionList.animation;
        }
        else if (m_challengeListVisible)
        {
            m_resumeBtn.GetComponent<UIButtonPlayAnimation>().target = m_challengeList.animation;
            m_restartLvl.GetComponent<UIButtonPlayAnimation>().target = m_challengeList.animation;
            m_homeBtn.GetComponent<UIButtonPlayAnimation>().target = m_challengeList.animation;
        }
    }

    public void ResumeGame()
    {
        AdsManager.displayBanner();
        UnPauseGame();
    }

    /// <summary>
    /// Does nothing at all when m_HUD is unset. Otherwise it stops ignoring time scale, shows the
    /// HUD, hides this menu and tells SessionData the pause menu is closed.
    /// </summary>
    public void UnPauseGame()
    {
        if (m_HUD)
        {
            m_ignoreTimeScale = false;
            m_HUD.gameObject.SetActive(true);
            gameObject.SetActive(false);
            SessionData.vSetPauseMenuActive(false);
        }
    }

    /// <summary>
    /// Closes the menu and resets the HUD and level first. The Gameplay scene is then disabled and
    /// re-enabled to restart it, and the camera, environment and music are set up again afterward.
    /// </summary>
    private void RestartLevel()
    {
        ResumeGame();
        m_HUD.vResetHUD();
        CharmCurseManager.vResetLevel();
        // Call before disabling/reenabling Gameplay scene so we can get objects
        LeVamp.vFlurrySession("Restart");
        LeVamp.vOnPreDisable();
        SceneManager.DisableScene("Gameplay");
        SceneManager.EnableScene("Gameplay");
        CameraManager.Instance().SetActiveCamera("Gameplay Camera");
        EnvironmentManager.poGetInstance().vReset();
        EnvironmentManager.poGetInstance().gameObject.SetActive(true);
        AudioManager.vStopCurrentLoopingMusicCue();
        AudioManager.vPlayLoopingMusicCue(AudioManager.LoopingMusicCue.Gameplay);
        AudioManager.vResetPowerUpCount();
    }

    /// <summary>
    /// Colliders go off before the fade so the menu takes no more input while the screen darkens.
    /// The fade is given the ReturnToMainMenu name and this object.
    /// </summary>
    private void PrepareToReturnToMainMenu()
    {
        DisableAllColliders();
        FullscreenFade.FadeToBlack("ReturnToMainMenu", this.gameObject, 0f);
    }

    /// <summary>
    /// The audio listener is muted before the scenes change and faded back in over 1 s at the end,
    /// so the switch to Frontend is silent. The Gameplay scene is disabled and re-enabled as on
    /// restart, but the menu camera becomes active.
    /// </summary>
    public void ReturnToMainMenu()
    {
        FullscreenFade.FadeFromBlack(string.Empty, null, 0f);
        UnityEngine.AudioListener.volume = 0;
        AudioManager.vStopCurrentLoopingMusicCue();
        AudioManager.vKillUISounds();
        UnPauseGame();
        CharmCurseManager.vResetLevel();
        MainMenuScreen.SetStartButtonEnabledFlag(true);

        LeVamp.vFlurrySession("Quit");
        LeVamp.vOnPreDisable();
        SessionData.vSetGameReady(false);
        SceneManager.LoadScene("Frontend");
        SceneManager.DisableScene("Gameplay");
        SceneManager.EnableScene("Gameplay");
        CameraManager.Instance().SetActiveCamera("Menu Camera");
        AdMob.destroyBanner();
        AdsManager.displayInterstitial();
        EnvironmentManager.poGetInstance().gameObject.SetActive(true);
        EnvironmentManager.poGetInstance().vReset();
        AudioManager.vResetPowerUpCount();
        AudioManager.vFadeAudioListener(AudioManager.MusicFadeType.In, 1.0f);
    }

    /// <summary>
    /// Reads the current state from AudioManager rather than the cached field, flips it, writes it
    /// back, and shows it inverted on the checkbox. ToggleMusicEnabled works the same way for
    /// music.
    /// </summary>
    private void ToggleSoundEnabled()
    {
        m_bSoundEnabled = AudioManager.getSoundEnabledState();
        m_bSoundEnabled = (m_bSoundEnabled ? false : true);
        AudioManager.vSetSoundEnabled(m_bSoundEnabled);
        m_SoundCheckbox.isChecked = !m_bSoundEnabled;
    }

    private void ToggleMusicEnabled()
    {
        m_bMusicEnabled = AudioManager.getMusicEnabledState();
        m_bMusicEnabled = (m_bMusicEnabled ? false : true);
        AudioManager.vSetMusicEnabled(m_bMusicEnabled);
        m_MusicCheckbox.isChecked = !m_bMusicEnabled;
    }

    private void DisableAllColliders()
    {
        SetAllCollidersEnabled(false);
    }

    private void EnabledAllColliders()
    {
        SetAllCollidersEnabled(true);
    }

    /// <summary>
    /// GetComponentsInChildren includes this object but, with its default arguments, not inactive
    /// children, so colliders on hidden children keep their state.
    /// </summary>
    private void SetAllCollidersEnabled(bool enabled)
    {
        Collider[] colliders = GetComponentsInChildren<Collider>();
        for (int i =  0; i < colliders.Length; ++i)
        {
            colliders[i].enabled = enabled;
        }
        m_collidersEnabled = enabled;
    }

    /// <summary>
    /// Closing the mission list starts its hide clip and sets the countdown, so the show is
    /// normally queued and plays after the hide. For example, a 0.5 s hide makes the challenge list
    /// appear about 0.5 s later. If the mission list was already closed and no clip is running, the
    /// show plays at once.
    /// </summary>
    void ShowChallengesList()
    {
        m_challengeListVisible = true;
        ForceCloseMissionList();
        if (m_CurAnimationTimeLeft > 0)
        {
            m_QueuedAnimation = MENU_MISSION_ANIMATION.CHALLENGE_SHOW;
        }
        else
        {
            ActiveAnimation.Play(m_challengeList.animation, "MissionListShow", AnimationOrTween.Direction.Forward);
            m_CurAnimationTimeLeft = m_challengeList.animation["MissionListShow"].length;
        }
        
        UpdateAnimationSequence();
    }

    void ShowMissionsList()
    {
        m_missionListVisible = true;
        ForceCloseChallengeList();
        if (m_CurAnimationTimeLeft > 0)
        {
            m_QueuedAnimation = MENU_MISSION_ANIMATION.MISSION_SHOW;
        }
        else
        {
            ActiveAnimation.Play(m_missionList.animation, "MissionListShow", AnimationOrTween.Direction.Forward);
            m_CurAnimationTimeLeft = m_missionList.animation["MissionListShow"].length;
        }

        UpdateAnimationSequence();
    }

    /// <summary>
    /// The visibility flag is cleared only when the hide clip actually plays, which needs both the
    /// list and its animation. ForceCloseMissionList follows the same rule for the mission list.
    /// </summary>
    void ForceCloseChallengeList()
    {
        if (m_challengeListVisible)
        {
            if (m_challengeList)
            {
                if (m_challengeList.animation)
                {
                    m_challengeListVisible = false;
                    ActiveAnimation.Play(m_challengeList.animation, "MissionListHide", AnimationOrTween.Direction.Forward);
                    m_CurAnimationTimeLeft = m_challengeList.animation["MissionListHide"].length;
                }
            }
        }
    }

    void ForceCloseMissionList()
    {
        if (m_missionListVisible)
        {
            if (m_missionList)
            {
                if (m_missionList.animation)
                {
                    m_missionListVisible = false;
                    ActiveAnimation.Play(m_missionList.animation, "MissionListHide", AnimationOrTween.Direction.Forward);
                    m_CurAnimationTimeLeft = m_missionList.animation["MissionListHide"].length;
                }
            }
        }
    }
}
