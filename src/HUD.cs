/*
 * Runs the in-game HUD as a singleton. It forwards Escape to the pause button and shows a randomly
 * chosen Jitterbean pickup button for a timed window. It opens the charm and curse selection menu
 * at the start of a run and closes it once the treadmill distance passes a limit. It keeps the row
 * of active charm icons in step with CharmCurseManager. Static fields carry the Jitterbean state,
 * so the static SpawnJitterbeanPowerup can request a pickup that the next Update then shows.
 * Pausing hands control to the PauseMenu and disables this object, which runs OnDisable.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HUD : CBaseComponent
{
	#region Public Vars
	public PauseMenu m_pauseMenu;
	public GameObject m_pauseButton;
	/// <summary>
	/// Not static, so each HUD instance ignores its own first PauseGame call.
	/// </summary>
	private bool m_bPauseButtonHasInitialized = false;

	public UIButton[] m_jitterbeanButtons;
	/// <summary>
	/// Set in Start from the button array; SpawnJitterbeanPowerup does nothing while it is 0.
	/// </summary>
	private static int m_numJitterbeanButtons = 0;

	private AudioSource m_AudioSource;

	private static bool m_initialized = false;
	#endregion

	#region Private Vars
	private static float m_jitterbeanTimer = 0;
    #endregion

	#region Singleton
	private static HUD s_poSingleton = null;
	public static HUD poGetInstance ()
	{
		return HUD.s_poSingleton;
	}
	#endregion

	#region Unity Callbacks
	/// <summary>
	/// A second HUD destroys only this component and returns before registering audio, leaving the
	/// first instance in place.
	/// </summary>
	private void Awake ()
	{
		#region Singleton check
		if (HUD.s_poSingleton)
		{
			UnityEngine.Object.Destroy (this);
			return;
		}
		else
		{
			HUD.s_poSingleton = this;
		}
		#endregion

	    m_AudioSource = _audio;
	    AudioManager.vRegisterAudioSource(m_AudioSource);
	}
    #endregion

    #region Charm/Curse selection
    /// <summary>
    /// These flags hand a request from the static spawn call to Update. Spawning sets the flag and
    /// a random index, and Update shows that button and clears the flag. The index returns to -1
    /// when the display timer runs out.
    /// </summary>
    private static bool m_jitterbeanHasBeenSpawned = false;
    private static int m_currentJitterbeanIndex = -1;
    private static bool m_jitterbeanPickupShouldBeVisible = false;

    public UIGrid CharmCurseGrid;
    public TweenAlpha CharmCurseTween;
    public float m_jitterbeanDisplayDuration = 2.0f;
    /// <summary>
    /// Paired by index with ActiveCharms in Update, so both arrays need the same order and
    /// ActiveCharms needs at least as many entries.
    /// </summary>
    public CharmCurseItem[] CharmCurseItems = new CharmCurseItem[6];
    /// <summary>
    /// True while the selection menu is open; Update uses it so the menu opens once at the start of
    /// a run and the close starts once.
    /// </summary>
    bool m_fCharmCurseMenuShowing = false;
    public float CharmCurseMenuMaxDistance = 40f;

    public static bool bIsInitialized
    {
        get
        {
            return HUD.m_initialized;
        }
    }
    #endregion

    #region Active charms
    public TweenScale[] ActiveCharms = new TweenScale[6];
    public UIGrid ActiveCharmsGrid;
    int m_nActiveCharmCount = 0;
    #endregion
    // The flashing alphatween applied to the LivreFree component
    public TweenAlpha LivreFreeFlash;

	//=====//
	// Hard set to off
	//=====//
	public void vResetHUD()
	{
		// Stopping the close coroutine keeps a pending close from running after the reset.
		m_fCharmCurseMenuShowing = false;
		StopCoroutine("ieBeginCloseCharms");
		TimerAudio.Stop ();
		CharmCurseTween.Reset ();
	}

    #region Methods
    void Start()
    {
        #region Initialize Jitterbean
        // Fallback when no buttons are assigned: any child UIButton whose name contains Jitterbean
        // is used.
        if (m_jitterbeanButtons.Length == 0)
        {
            ELREBEXDebug.vLogWarning("The HUD's Jitterbean Button references are missing!  Attempting to locate now... ");
            UIButton[] Buttons = GetComponentsInChildren<UIButton>();
            List<UIButton> foundButtons = new List<UIButton>();
            foreach (UIButton Button in Buttons )
            {
                if (Button.name.Contains("Jitterbean"))
                    foundButtons.Add(Button);
            }
            m_jitterbeanButtons = foundButtons.ToArray();
            if (m_jitterbeanButtons.Length == 0)
            {
                ELREBEXDebug.vLogError("Could not locate valid references for the HUD's Jitterbean Buttons!");
            }
        }
        m_numJitterbeanButtons = m_jitterbeanButtons.Length;
        #endregion
        LeVamp.vDisableHUD();
        m_initialized = true;
    }

    void OnEnable()
    {
        // A sentinel so the next Update finds it different from the enabled charm count and
        // rebuilds the active charm icons.
        m_nActiveCharmCount = int.MaxValue;
        m_currentJitterbeanIndex = -1;
        
        Input.multiTouchEnabled = true;

        // OnEnable runs before Start on the first enable, so it calls Start itself to have the
        // button array ready before the loop below.
        if (!m_initialized)
        {
            Start();
        }
        
        // Every pickup button starts hidden; PlayJitterbeanButtonAnimation activates the chosen
        // one when a spawn is shown.
        foreach (UIButton jitterBeanButton in m_jitterbeanButtons)
        {
            jitterBeanButton.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Also runs when PauseGame deactivates this object, so pausing hides the power-up background
    /// and turns multi-touch off until OnEnable turns it back on.
    /// </summary>
    private void OnDisable()
    {
        if (PowerUpsHUDManager.poGetInstance())
        {
            PowerUpsHUDManager.poGetInstance().ShowBackground(false);
        }

        Input.multiTouchEnabled = false;
    }

    void Update()
    {
        // Escape clicks the pause button through SendMessage unless a Root_RejuvDialog object
        // exists or the button is hidden. In that frame the rest of Update is skipped.
        if (Input.GetKeyDown(KeyCode.Escape) && GameObject.Find("Root_RejuvDialog") == null && m_pauseButton.activeSelf)
        {
            m_pauseButton.SendMessage("OnClick");
        }
        else
        {

            if (m_jitterbeanHasBeenSpawned)
            {
                m_jitterbeanTimer = m_jitterbeanDisplayDuration;
                PlayJitterbeanButtonAnimation(m_currentJitterbeanIndex, true);
                m_jitterbeanHasBeenSpawned = false;

                // Pans the pickup sound toward the button: index 1 plays mostly left at -0.75,
                // index 2 mostly right at 0.75, and any other index plays centred.
                switch (m_currentJitterbeanIndex)
                {
                    case 1:
                        m_AudioSource.pan = -0.75f;
                        break;
                    case 2:
                        m_AudioSource.pan = 0.75f;
                        break;
                    default:
                        m_AudioSource.pan = 0.0f;
                        break;
                }
                m_AudioSource.Play();
            }

            if (m_jitterbeanTimer > 0)
            {
                m_jitterbeanTimer -= Time.deltaTime;
            }

            // Example with the default duration of 2: the timer drops by Time.deltaTime each
            // frame. About two seconds after the button shows, it plays its hide animation, the
            // index returns to -1 and the sound stops.
            if (m_jitterbeanTimer <= 0 && m_currentJitterbeanIndex > -1)
            {
                PlayJitterbeanButtonAnimation(m_currentJitterbeanIndex, false);
                m_currentJitterbeanIndex = -1;
                m_AudioSource.Stop();
                m_AudioSource.pan = 0.0f;
            }

            // Keeps the pause button hidden exactly while the tutorial is paused, calling
            // SetActive only when the two disagree.
            if (m_pauseButton && m_pauseButton.activeSelf == TutorialManager.bTutorialPaused())
            {
                m_pauseButton.SetActive(!TutorialManager.bTutorialPaused());
            }

            #region new charm/curse selection
            // distance to run before menu opens
            if (SessionData.bGameReady() && Treadmill.poGetInstance().fGetTotalDistance() < 2.5f &&
                !m_fCharmCurseMenuShowing)
            {
                // Opens the menu when the game is ready and the run has covered less than 2.5
                // distance; the showing flag stops it reopening each frame.
                OpenCharmCurseMenu(true);
            }

            // distance to run before menu closes
            if (Treadmill.poGetInstance().fGetTotalDistance() > CharmCurseMenuMaxDistance &&
                m_fCharmCurseMenuShowing)
            {
                // moved to a coroutine so that the switch will play its sound when the menu is removed
                m_fCharmCurseMenuShowing = false;
                // The flag is cleared first so this block starts the close only once. The
                // coroutine then waits 3 seconds with the timer sound before closing.
                StartCoroutine("ieBeginCloseCharms", 3f);
            }
            #endregion

            #region active charms
            // The icons are rebuilt only when the enabled count changes. Newly enabled items pop
            // in with a forward tween, and disabled ones are deactivated.
            if (m_nActiveCharmCount != CharmCurseManager.nGetEnabledCharmCount())
            {
                m_nActiveCharmCount = CharmCurseManager.nGetEnabledCharmCount();

                // pop out new charms
                for (int i = 0; i < CharmCurseItems.Length; ++i)
                {
                    ECharmCurse ECC = CharmCurseItems[i].CharmCurseType;

                    if (CharmCurseManager.bItemEnabled(ECC))
                    {
                        if (!ActiveCharms[i].gameObject.activeSelf)
                        {
                            ActiveCharms[i].gameObject.SetActive(true);
                            ActiveCharms[i].Play(true);
                        }
                    }
                    else if (ActiveCharms[i].gameObject.activeSelf)
                    {
                        ActiveCharms[i].Play(false);
                        ActiveCharms[i].gameObject.SetActive(false);
                    }
                }

                // The grid shifts left 109 units per active charm, so three charms put it at x =
                // -327 before Reposition lays out the children.
                ActiveCharmsGrid.transform.localPosition = new Vector3((float)(-109 * m_nActiveCharmCount), -250f, 0f);
                ActiveCharmsGrid.Reposition();
            }
            #endregion
        }
    }

    public void vStartLivreFreeCountdown()
    {
        this.LivreFreeFlash.enabled = true;
        this.LivreFreeFlash.Play(true);
    }
    
    /// <summary>
    /// Static so callers need no HUD reference. A button already showing is hidden first, then a
    /// new index from 0 to the button count minus one is picked for the next Update to show.
    /// </summary>
    public static void SpawnJitterbeanPowerup()
    {
        if (m_numJitterbeanButtons > 0)
        {
            if (m_currentJitterbeanIndex > -1 && HUD.s_poSingleton)
            {
                HUD.s_poSingleton.PlayJitterbeanButtonAnimation(m_currentJitterbeanIndex, false);
            }
            m_currentJitterbeanIndex = UnityEngine.Random.Range(0, m_numJitterbeanButtons);
            m_jitterbeanHasBeenSpawned = true;
        }
    }
    public void SpawnJitterbeanPowerupTest()
    {
        SpawnJitterbeanPowerup();
    }

    public void ReturnToMenu()
    {
        if (!m_pauseMenu)
        {
            return;
        }
        m_pauseMenu.ReturnToMainMenu();
    }

    public void PauseGame()
    {
        // The first call on this instance only sets the flag and returns; pausing happens from the
        // second call on.
        if (!m_bPauseButtonHasInitialized)
        {
            m_bPauseButtonHasInitialized = true;
            return;
        }

        //Added for Tutorial
        if (TutorialManager.bTutorialPaused())
            return;
        
        if (!SessionData.bGameReady())
            return;


        // Nothing happens without a pause menu or while it is already open.
        if (!m_pauseMenu || m_pauseMenu.gameObject.activeInHierarchy)
        {
            return;
        }
        // Destroy the banner
        AdsManager.destroyBanner();
        
        m_pauseMenu.Reset();
		m_pauseMenu.UpdateAnimationSequence();
		m_pauseMenu.IgnoreTimeScale(true);
        m_pauseMenu.gameObject.SetActive(true);
        // Disabling this object runs OnDisable, and the session is flagged as paused afterward.
        gameObject.SetActive(false);
        SessionData.vSetPauseMenuActive(true);
    }
    #endregion

    #region Jitterbean Methods
    /// <summary>
    /// Shows or hides the pickup button at nIndex and ignores out-of-range indexes. Showing
    /// activates the object first so its tweens can run, while hiding only plays the tweens in
    /// reverse and leaves the object active. The collider follows bShow, so a hidden button cannot
    /// be tapped.
    /// </summary>
    private void PlayJitterbeanButtonAnimation(int nIndex, bool bShow)
    {
        if (nIndex >= 0 && m_numJitterbeanButtons > nIndex)
        {
            m_jitterbeanPickupShouldBeVisible = bShow;
            if (bShow)
            {
                m_jitterbeanButtons[nIndex].gameObject.SetActive(true);
            }

            BoxCollider collider = m_jitterbeanButtons[nIndex].GetComponent<BoxCollider>();
            if (collider)
            {
                collider.enabled = bShow;
            }
            TweenPosition tweenPosition = m_jitterbeanButtons[nIndex].GetComponent<TweenPosition>();
            if (tweenPosition)
            {
                tweenPosition.Play(bShow);
            }
            TweenRotation tweenRotation = m_jitterbeanButtons[nIndex].GetComponent<TweenRotation>();
            if (tweenRotation)
            {
                tweenRotation.Play(bShow);
            }
        }
    }

    /// <summary>
    /// Disabling the collider on the first click makes later clicks return early, so a button with
    /// a collider adds the power-up once.
    /// </summary>
    void JitterbeanButtonClicked(GameObject goSender)
    {
        BoxCollider collider = goSender.GetComponent<BoxCollider>();
        if (collider)
        {
            // Do not pick up the item again and break the game
            if (!collider.enabled)
                return;
            collider.enabled = false;
        }
        
        PowerUpManager.vAddPowerUp(EPowerUp.Jitterbean);
        m_AudioSource.Stop();
        m_AudioSource.pan = 0.0f;
    }

    /// <summary>
    /// Deactivates the given tween's object only while no pickup is meant to be visible, so a tween
    /// finishing while a button is shown leaves it up; an argument that is not a UITweener is
    /// ignored.
    /// </summary>
    void DeactivateJitterbean(object go)
    {
        if (!m_jitterbeanPickupShouldBeVisible)
        {
            UITweener tweenComponent = go as UITweener;
            if (tweenComponent)
            {
                tweenComponent.gameObject.SetActive(false);
            }
        }
    }
    #endregion

    #region charm/curse methods
    public AudioSource TimerAudio;
    public AudioClip CharmSFX, CurseSFX;
    private int m_nCCCount = 0;

    IEnumerator ieBeginCloseCharms(float p_rTime)
    {
        m_fCharmCurseMenuShowing = false;
        // With no items offered, the timer sound and the wait are skipped and the menu closes at
        // once.
        if (m_nCCCount != 0)
        {
            TimerAudio.Play();
            yield return new WaitForSeconds(p_rTime);
            TimerAudio.Stop();
        }
        OpenCharmCurseMenu(false);
    }

    private void OpenCharmCurseMenu(bool t_fOpen)
    {
        // Any pending close is cancelled first, so opening the menu during the close delay keeps
        // it open.
        StopCoroutine("ieBeginCloseCharms");
        if (t_fOpen)
        {
            m_fCharmCurseMenuShowing = true;
            CharmCurseTween.Play(true);
            foreach (var activeCharm in ActiveCharms)
            {
                activeCharm.gameObject.SetActive(false);
            }
            InitializeCharmCurseSelection();
        }
        else
        {
            // Closing clamps the session multiplier and, if LivreFree was enabled during
            // selection, activates it.
            SessionData.vClampMultiplier();
            m_fCharmCurseMenuShowing = false;
            CharmCurseTween.Play(false);
            if (CharmCurseManager.bItemEnabled(ECharmCurse.LivreFree))
            {
                CharmCurseManager.poGetInstance().bActivateItem(ECharmCurse.LivreFree);
            }
        }
    }

    private void InitializeCharmCurseSelection()
    {
        CharmCurseManager.vResetLevel();

        Dictionary<ECharmCurse, int> dictCharmCurse = CharmCurseManager.dictGetCharmCurseCount();
        // Counts only items whose type is a key in the manager's dictionary. Each shown item gets
        // its collider back, its icon restored and its VFX hidden.
        m_nCCCount = 0;
        // just check which charms and curses will be shown
		foreach (CharmCurseItem CCD in CharmCurseItems)
        {
            if (dictCharmCurse.ContainsKey(CCD.CharmCurseType))
            {
                ++m_nCCCount;
                CCD.gameObject.SetActive(true);
                CCD.collider.enabled = true;
                CCD.vShowIcon();
                CCD.vHideVFX();
            }
            else
            {
                CCD.gameObject.SetActive(false);
            }
        }

        //! since the list can be of variable size, need to call reposition each time.
        float fGridWidth = CharmCurseGrid.cellWidth * m_nCCCount;
        // Centres the grid: with cellWidth 200 and three items the width is 600 and x becomes -300
        // + 100 = -200.
        CharmCurseGrid.transform.localPosition = new Vector3(-fGridWidth / 2 + 100, CharmCurseGrid.transform.localPosition.y, 0f);
		CharmCurseGrid.Reposition ();
    }

    /// <summary>
    /// Handler for a tapped selection item. Only when CharmCurseManager.bEnableItem accepts the
    /// type is the collider turned off and the VFX and icon-hide animations played, so a refused
    /// type leaves the item unchanged.
    /// </summary>
    private void ActivateCharmCurse(GameObject t_goSender)
    {
        CharmCurseItem ccd = t_goSender.GetComponent<CharmCurseItem>();
        // this will disable the opposite charm/curse
        if (ccd && CharmCurseManager.bEnableItem(ccd.CharmCurseType))
        {
            ccd.collider.enabled = false;
            ccd.vShowVFX();
            ccd.vHideIcon();

            //! disable the flash outline effect on livre free 
            if (ccd.CharmCurseType == ECharmCurse.LivreFree)
            {
                this.LivreFreeFlash.alpha = 1f;
                this.LivreFreeFlash.enabled = false;
            }

            // Relies on enum order: every value below BabyMonsters plays the charm sound, and
            // BabyMonsters and all later values play the curse sound.
            if ((int) ccd.CharmCurseType < (int) ECharmCurse.BabyMonsters)
            {
                AudioManager.vPlayUISound(CharmSFX);
            }
            else
            {
                AudioManager.vPlayUISound(CurseSFX);
            }
        }
    }
    #endregion
}
