/*
 * Drives a UILabel that shows the current score multiplier and a stepped slider that fills toward
 * the next multiplier rank. Each frame in Standard mode, Update reads the multiplier and step from
 * SessionData, formats the label and picks its colour from m_bonusColors. When a step reaches 1,
 * Update shifts the slider colours up one rank and replays the rank-up VFX tweens. OnEnable
 * restores slider colours to match the multiplier already reached. ShowNotification and
 * HideNotification switch Update's label writing on and off.
 */
using UnityEngine;

[RequireComponent(typeof(UILabel))]
public class ComboMultiplierNotification : CBaseComponent
{
    #region Public Vars
    public enum ComboMultiplierMode
    {
        Standard = 0,
        CharmsCurses = 1
    }
    public ComboMultiplierMode m_Mode;

    /// <summary>
    /// Indexed by the whole multiplier minus one, clamped to this array. m_comboBackgroundColors is
    /// indexed with the same value and the one above it, so it needs at least as many entries as
    /// this array and no fewer than two.
    /// </summary>
    public Color[] m_bonusColors;

    public Color[] m_comboBackgroundColors;

    public UISlider m_ComboPointGraphic;
    public Transform m_SliderBackground;
    public Transform m_SliderForeground;

    public UISprite m_rankUpVFX;

    public Color m_penaltyColor = Color.red;

    /// <summary>
    /// Public static, so it is shared by every instance and persists across enables; Update
    /// overwrites it in Standard mode and whenever the multiplier is below 1.
    /// </summary>
    public static Color m_cCurMultColor = Color.white;
    #endregion

    #region Private Vars
    private UILabel m_label;
    private TweenAlpha m_tweenAlpha;
    private bool m_bColorHasChanged;
    /// <summary>
    /// False only until the first OnEnable, which then applies the first two background colours
    /// instead of deriving them from the multiplier.
    /// </summary>
    private bool m_alreadyBeenInitialized;
    private float m_currentValue = 1f;
    private bool m_isVisible = true;
    #endregion

    #region Methods
    /// <summary>
    /// On the first enable Unity runs OnEnable before Start, so m_label is still unset there, which
    /// is why OnEnable checks it. The slider is limited to five discrete positions.
    /// </summary>
    void Start()
    {
        this.m_label = this.GetComponent<UILabel>();
        this.m_label.alpha = 0f;
        this.m_tweenAlpha = this.GetComponent<TweenAlpha>();
        this.m_tweenAlpha.enabled = false;
        this.m_ComboPointGraphic.numberOfSteps = 5;
    }

    void OnEnable()
    {
        if (this.m_label) { this.m_label.alpha = 0f; }
        this.m_currentValue = 1f;

        // When the player dies, the combo pip lost is due to 1x, this is because the HUD sets the scale to be 1 when it should be growing
        this.m_ComboPointGraphic.sliderValue = 0.0f;

        if (this.m_alreadyBeenInitialized)
        {
            switch (this.m_Mode)
            {
                case ComboMultiplierMode.Standard:
                    this.m_currentValue = SessionData.fGetStandardMultiplier();
                    break;
                case ComboMultiplierMode.CharmsCurses:
                    break;
                default:
                    break;
            }

            // Example with five bonus colours: a multiplier of 3.0 gives index 2, so the
            // background uses colour 2 and the foreground colour 3. A multiplier of 5 or more
            // gives index 4, past Length - 2, so both parts use colour 4 because there is no
            // higher rank to fill toward.
            int nColorIndex = Mathf.Clamp((int)this.m_currentValue - 1, 0, this.m_bonusColors.Length - 1);
            if (nColorIndex > this.m_bonusColors.Length - 2)
            {
                nColorIndex = this.m_bonusColors.Length - 1;
                this.m_SliderBackground.GetComponent<UISprite>().color = this.m_comboBackgroundColors[nColorIndex];
                this.m_SliderForeground.GetComponent<UIFilledSprite>().color = this.m_comboBackgroundColors[nColorIndex];
            }
            else
            {
                this.m_SliderBackground.GetComponent<UISprite>().color = this.m_comboBackgroundColors[nColorIndex];
                this.m_SliderForeground.GetComponent<UIFilledSprite>().color = this.m_comboBackgroundColors[nColorIndex + 1];
            }
        }
        else
        {
            this.m_alreadyBeenInitialized = true;
            this.m_SliderBackground.GetComponent<UISprite>().color = this.m_comboBackgroundColors[0];
            this.m_SliderForeground.GetComponent<UIFilledSprite>().color = this.m_comboBackgroundColors[1];
        }
        this.m_rankUpVFX.gameObject.SetActive(false);
    }

    void Update()
    {
        // While the player is dead the visible display is frozen; when the notification is hidden
        // the mode switch still runs, so m_cCurMultColor keeps tracking the multiplier.
        if (!LeVamp.poGetHealth().bAlive() && this.m_isVisible) return;

        int nColorIndex = 0;
        switch (this.m_Mode)
        {
            case ComboMultiplierMode.Standard:
                this.m_currentValue = SessionData.fGetStandardMultiplier();
                nColorIndex = Mathf.Clamp((int)this.m_currentValue - 1, 0, this.m_bonusColors.Length - 1);
                if (nColorIndex >= m_bonusColors.Length) nColorIndex = m_bonusColors.Length - 1;
                m_cCurMultColor = this.m_bonusColors[nColorIndex];
                break;
            // CharmsCurses mode leaves m_currentValue at its last value and nColorIndex at 0, so
            // the rank-up test below works from the first colours.
            case ComboMultiplierMode.CharmsCurses:
                break;
            default:
                this.m_currentValue = 1f;
                break;
        }

        if (this.m_isVisible)
        {
            string displayValue = ((int)this.m_currentValue).ToString();
            // Whole values print without decimals and fractional ones with two places: 3.0 shows
            // as 3 and 1.25 as 1.25.
            if (this.m_currentValue - (int)m_currentValue > 0f)
            {
                displayValue = this.m_currentValue.ToString("#.00");
            }
            // Color red when talismen is lost by omega dart
            if (m_currentValue < 1)
                m_cCurMultColor = m_penaltyColor;
            // Text appears only above 1x; at 1x or below the label is cleared, though the colour
            // is still applied.
            if (this.m_currentValue > 1f)
            {
                this.m_label.text = "*" + displayValue;
            }
            else
            {
                this.m_label.text = string.Empty;
            }

            // THIS IS A BAD WAY TO DO THIS. 
            float currentStepResult = SessionData.fGetMultiplierStep();
            // A full step promotes the slider one rank: the old foreground colour becomes the
            // background and the next colour fills in. The index check stops promotion at the last
            // background colour, and the stepper is reset once the promotion is shown.
            if (currentStepResult >= 1.0f && nColorIndex < m_comboBackgroundColors.Length - 1)
            {
                this.m_SliderBackground.GetComponent<UISprite>().color = this.m_SliderForeground.GetComponent<UIFilledSprite>().color;
                this.m_SliderForeground.GetComponent<UIFilledSprite>().color = this.m_comboBackgroundColors[nColorIndex + 1];
                this.m_rankUpVFX.gameObject.SetActive(true);
                // Each tween on the rank-up sprite is enabled and reset so the effect restarts on
                // every promotion.
                UITweener[] tweens = this.m_rankUpVFX.GetComponents<UITweener>();
                for (int i = 0; i < tweens.Length; i++)
                {
                    tweens[i].enabled = true;
                    tweens[i].Reset();
                }
                this.m_bColorHasChanged = true;
                SessionData.vResetStepper();
            }
            else if (currentStepResult == 0 && this.m_currentValue == 1f && this.m_bColorHasChanged)
            {
                // When a multiplier that had promoted the slider is back at exactly 1 with an
                // empty step, the slider returns to the first two colours.
                this.m_SliderBackground.GetComponent<UISprite>().color = this.m_comboBackgroundColors[0];
                this.m_SliderForeground.GetComponent<UIFilledSprite>().color = this.m_comboBackgroundColors[1];
            }
            this.m_ComboPointGraphic.sliderValue = currentStepResult;
            this.m_label.color = m_cCurMultColor;
        }
    }

    private void DeactivateVFX()
    {
        this.m_rankUpVFX.gameObject.SetActive(false);
    }
    /// <summary>
    /// Used to return to the game after powerup is over
    /// by default it shows the notification
    /// </summary>
    private void ShowNotification()
    {
        // Turns the per-frame label updates in Update back on, clears the text until the next
        // frame fills it, and plays the alpha tween forward.
        this.m_isVisible = true;
        this.m_label.text = string.Empty;
        if (this.m_tweenAlpha)
        {
            this.m_tweenAlpha.Play(true);
        }
    }

    /// <summary>
    /// Used to ensure we dont see the multiplier when it is below x1
    /// when jetpack or a smiliar powerup is active
    /// </summary>
    private void HideNotification()
    {
        // Stops Update from rewriting the label, so the "x1" text set here stays until
        // ShowNotification runs; Toggle reverses the alpha tween's direction.
        this.m_isVisible = false;
        this.m_label.text = "x1";
        if (this.m_tweenAlpha)
        {
            this.m_tweenAlpha.Toggle();
        }
    }
    #endregion
}
