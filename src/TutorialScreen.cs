/*
 * Tutorial settings screen opened over the main menu. Awake finds the object named MainMenuScreen
 * and fills any empty targets on the exit button's message, activate and tween scripts with parts
 * of that menu. Each enable plays a sound and sets the progress slider and reset button from
 * TutorialManager's counts; resetting clears progress, turns tutorials back on and updates both
 * again. Escape goes through the exit button's click, and CloseTutorial unloads the scene and
 * re-enables the menu's start button.
 */
using UnityEngine;

public class TutorialScreen : CBaseComponent
{
    private MainMenuScreen m_mainMenuScreen;

    public GameObject m_exitButton;

    public AudioClip m_SoundTutorialScreenInvoked;

    public ToggleTutorialsCheckbox m_toggleTutorialsCheckbox;

    public UISlider m_progressSlider;
    public Collider m_ResetButtonCollider;

    public TutorialScreen()
        : base()
    {
    }

    // Use this for initialization
    private void Awake()
    {
        InitializeMainMenuScreenObjectReferences();
    }

    private void Update()
    {
        // handle 'back' button being pressed
        if (Input.GetKeyDown(KeyCode.Escape) == true)
        {
            // Sending OnClick makes Escape run the same button scripts a tap would.
            m_exitButton.SendMessage("OnClick");
        }
    }

    void InitializeMainMenuScreenObjectReferences()
    {
        if (m_mainMenuScreen == null)
        {
            GameObject mainMenuScreenObject = GameObject.Find("MainMenuScreen");
            if ( mainMenuScreenObject )
            {
                m_mainMenuScreen = mainMenuScreenObject.GetComponent<MainMenuScreen>();
            }
        }

        if ( m_exitButton != null && m_mainMenuScreen != null)
        {
            UIButtonMessage MessageScript = m_exitButton.GetComponent<UIButtonMessage>();
            // Only targets left null are filled, so any set in the editor are kept.
            if ( MessageScript != null && MessageScript.target == null )
            {
                MessageScript.target = m_mainMenuScreen.gameObject;
            }
            UIButtonActivate ActivateScript = m_exitButton.GetComponent<UIButtonActivate>();
            if ( ActivateScript != null && ActivateScript.target == null )
            {
                ActivateScript.target = m_mainMenuScreen.m_startGameLabel.gameObject;
            }

            UIButtonTween[] TweenScripts = m_exitButton.GetComponents<UIButtonTween>();
            foreach (UIButtonTween tweenScript in TweenScripts)
            {
                if (tweenScript.enabled)
                {
                    // Reverse tweens get the logo; forward tweens get the start label when they do
                    // nothing if disabled, or the sub-menus button when they enable first.
                    if (tweenScript.playDirection == AnimationOrTween.Direction.Reverse && tweenScript.tweenTarget == null)
                    {
                        tweenScript.tweenTarget = m_mainMenuScreen.m_logo.gameObject;
                    }
                    else if (tweenScript.playDirection == AnimationOrTween.Direction.Forward && tweenScript.tweenTarget == null)
                    {
                        if ( tweenScript.ifDisabledOnPlay == AnimationOrTween.EnableCondition.DoNothing )
                        {
                            tweenScript.tweenTarget = m_mainMenuScreen.m_startGameLabel.gameObject;
                        }
                        else if (tweenScript.ifDisabledOnPlay == AnimationOrTween.EnableCondition.EnableThenPlay)
                        {
                            tweenScript.tweenTarget = m_mainMenuScreen.m_showSubMenusButton.gameObject;
                        }
                    }
                }
            }
        }
    }

	private void OnEnable()
	{
        AudioManager.vPlayUISound(m_SoundTutorialScreenInvoked, 0.5f);
        UpdateProgressBar();
        UpdateResetButton();
    }

    private void UpdateProgressBar()
    {
        if (m_progressSlider)
        {
            m_progressSlider.numberOfSteps = TutorialManager.nGetTotalNumTutorials();
            // Example: 3 of 8 completed gives 8 steps and a value of 0.375.
            m_progressSlider.sliderValue = (float)TutorialManager.nGetNumCompletedTutorials() / (float)m_progressSlider.numberOfSteps;

            if (m_progressSlider.thumb)
            {
                // The thumb is hidden only when the value is exactly 0, as with no completed
                // tutorials.
                bool thumbActive = m_progressSlider.sliderValue != 0;
                m_progressSlider.thumb.gameObject.SetActive(thumbActive);
            }

            m_progressSlider.ForceUpdate();
        }
    }

    private void UpdateResetButton()
    {
        if (m_ResetButtonCollider)
        {
            // Reset is only usable once at least one tutorial is completed.
            bool enableCollider = TutorialManager.nGetNumCompletedTutorials() > 0;
            bool updatedCollider = false;
            UIButton[] uiButtons = m_ResetButtonCollider.GetComponents<UIButton>();
            for (int i = 0; i < uiButtons.Length; ++i)
            {
                // Only the first button whose state differs has isEnabled set; every later one
                // only gets UpdateColor, and buttons before it that already match are left alone.
                // Example: two disabled buttons and one completed tutorial enable the first and
                // recolor the second.
                if (uiButtons[i].isEnabled != enableCollider && !updatedCollider)
                {
                    uiButtons[i].isEnabled = enableCollider;
                    updatedCollider = true;
                }
                else if (updatedCollider)
                {
                    uiButtons[i].UpdateColor(enableCollider);
                }
            }
        }
    }

    void ResetAllTutorials()
    {
        TutorialManager.vResetAllTutorials();
        UpdateProgressBar();

        // Tutorials are re-enabled after a reset, with the checkbox redrawn to match.
        if (m_toggleTutorialsCheckbox != null)
        {
            m_toggleTutorialsCheckbox.SetTutorialsEnabled(true);
            m_toggleTutorialsCheckbox.UpdateCheckedState();
        }

        UpdateResetButton();
    }

    void CloseTutorial()
    {
        SceneManager.UnloadScene(SceneManager.Scene.TutorialScreen);

        if (m_mainMenuScreen)
        {
            m_mainMenuScreen.SetStartButtonEnabled(true);
        }
    }
}
