/*
 * Drives the health and armor display: two sliders, a heart icon and an armor icon that pulse in
 * scale, and a fill sprite that cycles through a list of sprite names. Enabling the component
 * starts GameplayInit, which waits until persistent data, the upgrade manager and the player's
 * health object all exist, then sets both sliders, places hash marks and resets heart scale before
 * starting the endless per-frame vUpdate loop. StartHeartScaleUpTween and StartHeartScaleDownTween
 * only set shared animation fields, and vUpdate reads them each frame to scale the icons and tint
 * the fill.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(UISlider))]
[RequireComponent(typeof(Transform))]
public class HealthBar : CBaseComponent
{
    /// <summary>
    /// Count of hash marks cleared by InitHashmarks, so m_healthHashMarks must hold at least this
    /// many entries.
    /// </summary>
    private const int MAX_ATTAINABLE_HP = 5;

    /// <summary>
    /// Multiplied by the default heart scale: 1.5 turns 76x65 into 114x97.5 for the grow pulse, and
    /// 0.5 gives 38x32.5 for the shrink pulse.
    /// </summary>
    public float m_healthGainHeartScaleTweenFactor = 3.0f / 2.0f;
    public float m_healthLossHeartScaleTweenFactor = 1.0f / 2.0f;
    public UISlider m_armorSlider;
    public UISlider m_healthSlider;
    private bool m_bResetScale;
    public UISprite[] m_healthBarFillSprites;
    public UISprite[] m_healthHashMarks;

    /// <summary>
    /// Counts down by Time.deltaTime in UpdateFillSprite; when it drops below zero it is refilled
    /// from m_healthBarFillSwapRate and the next fill sprite is shown.
    /// </summary>
    private float m_healthBarFillSwapTimer;
    private int m_currentHealthBarFillSpriteIndex;
    public float m_healthBarFillSwapRate = 1.0f;

    public Color m_healthGainColorTint;
    public Color m_damagedColorTint;
    public Color m_defaultColorTint;

    public UISprite m_armorSprite;
    public UISprite m_heartSprite;
    /// <summary>
    /// Set in Awake, so the most recently awakened HealthBar is the one returned and refreshed.
    /// </summary>
    public static HealthBar s_poSingleton;

    /// <summary>
    /// Each pulse leg (out to the target scale, then back to default) lasts half of this, and so
    /// does each colour tween.
    /// </summary>
    public float m_totalHeartAnimationTime;
    private float m_curAnimationTime;
    private Vector3 m_smallHeartScale;
    private Vector3 m_largeHeartScale;
    private Vector3 m_defaultHeartScale;

    /// <summary>
    /// Pulse state shared by the two Start*Tween methods and vUpdate: m_bAnimating marks a pulse in
    /// progress, and the from/to vectors are the ends of the current leg.
    /// </summary>
    private bool m_bAnimating;
    private Vector3 m_fromScaleVector;
    private Vector3 m_toScaleVector;

    private TweenColor m_fillColorTween;

    private UISprite m_fillSprite;
    private UISprite m_thumbSprite;

    private Collider m_SliderThumbCollider;

    public static HealthBar poGetInstance()
    {
        return s_poSingleton;
    }

    /// <summary>
    /// Reruns the full initialization, including waiting for the health data, on the singleton.
    /// </summary>
    public static void vForceHealthRefresh()
    {
        s_poSingleton.StartCoroutine(s_poSingleton.GameplayInit());
    }

    /// <summary>
    /// Caches the health slider's fill tween, fill sprite, thumb sprite and thumb collider, and
    /// hides the armor fill and icon until GameplayInit finds positive armor.
    /// </summary>
    private void Awake()
    {
        s_poSingleton = this;

        if (m_healthSlider)
        {
            m_fillColorTween = m_healthSlider.foreground.GetComponent<TweenColor>();
            m_fillSprite = m_healthSlider.foreground.GetComponent<UISprite>();

            m_thumbSprite = m_healthSlider.thumb.GetComponent<UISprite>();
            m_SliderThumbCollider = m_healthSlider.thumb.collider;
        }

        if (m_armorSlider)
        {
            m_armorSlider.foreground.gameObject.SetActive(false);
        }

        if (m_armorSprite)
        {
            m_armorSprite.gameObject.SetActive(false);
        }
    }

    private void OnEnable()
    {
        // Set here, before the init coroutine starts, because InitHeartScale copies it onto both
        // icons and derives the small and large scales from it.
        m_defaultHeartScale.x = 76;
        m_defaultHeartScale.y = 65;
        m_defaultHeartScale.z = 1;

        StartCoroutine(GameplayInit());
    }

    private IEnumerator GameplayInit()
    {
        // Restarting the timer means the first fill-sprite swap comes one full swap interval after
        // init.
        m_healthBarFillSwapTimer = m_healthBarFillSwapRate;
        m_fillColorTween.from = m_defaultColorTint;

        // With its collider off, the health slider's thumb can't be hit by input, so the bar is
        // display-only.
        if (m_SliderThumbCollider)
        {
            m_SliderThumbCollider.enabled = false;
        }

        // Yielding any value waits one frame, so this polls every frame until all three
        // dependencies are available.
        while (!PersistentData.isLoaded || !UpgradeManager.poGetInstance() || !LeVamp.poGetHealth())
        {
            yield return (true);
        }

        LeVampHealth t_HealthData = LeVamp.poGetHealth();
        float fStartingHealth = t_HealthData.fGetStartingHealth();
        float fMaxHealth = t_HealthData.fGetMaxHealth();
        float fArmor = t_HealthData.fGetArmor();

        if (fArmor > 0)
        {
            m_armorSlider.foreground.gameObject.SetActive(true);
            m_armorSprite.gameObject.SetActive(true);
        }
        else
        {
            m_armorSlider.foreground.gameObject.SetActive(false);
            m_armorSprite.gameObject.SetActive(false);
        }

        // A max of zero gives 0 rather than dividing by zero; e.g. armor 1 and max 4 put the armor
        // slider at 0.25.
        m_armorSlider.sliderValue = fMaxHealth > 0 ? fArmor / fMaxHealth : 0;
        m_healthSlider.sliderValue = fMaxHealth > 0 ? fStartingHealth / fMaxHealth : 0;

        // The thumb sprite is shown again here because vUpdate hides it when health reaches zero
        // and nothing else turns it back on.
        m_fillColorTween.enabled = false;
        m_thumbSprite.enabled = true;

        InitHashmarks();

        InitHeartScale();

        StartCoroutine(vUpdate());
    }

    /// <summary>
    /// Uses the health slider itself to measure positions: it sets the value to i/max, reads where
    /// the thumb landed and moves hash mark i-1 there. With a max of 4, marks 0, 1 and 2 sit at
    /// 0.25, 0.5 and 0.75, and the rest stay hidden. The slider is left at the last mark's value,
    /// and vUpdate's first pass replaces it with the real health percent because they differ.
    /// </summary>
    public void InitHashmarks()
    {
        int i;

        float fMaxHealth = LeVamp.poGetHealth().fGetMaxHealth();

        for (i = 0; i < MAX_ATTAINABLE_HP; ++i)
        {
            m_healthHashMarks[i].alpha = 0f;
        }
        // Stops before i reaches the max, so there is no mark at the full end; a max of 3.5 gives
        // marks at 1, 2 and 3.
        for (i = 1; i < fMaxHealth; ++i)
        {
            m_healthSlider.sliderValue = i / fMaxHealth;
            m_healthHashMarks[i - 1].alpha = 1.0f;
            
            Vector3 sliderPos = m_healthSlider.thumb.localPosition;
            m_healthHashMarks[i - 1].cachedTransform.localPosition = sliderPos;
        }
    }

    /// <summary>
    /// Restores both icons to the default scale and clears the pulse state, so a pulse in progress
    /// is dropped. Does nothing outside play mode.
    /// </summary>
    void InitHeartScale()
    {
        if (!Application.isPlaying)
        {
            return;
        }

        m_heartSprite.cachedTransform.localScale = m_defaultHeartScale;
        m_armorSprite.cachedTransform.localScale = m_defaultHeartScale;
        m_smallHeartScale = m_heartSprite.cachedTransform.localScale * m_healthLossHeartScaleTweenFactor;
        m_largeHeartScale = m_heartSprite.cachedTransform.localScale * m_healthGainHeartScaleTweenFactor;

        m_curAnimationTime = 0f;
        m_bResetScale = false;
        m_bAnimating = false;
    }

    /// <summary>
    /// The pulse runs as three states. While the leg time is at most half the total, it lerps the
    /// icons from the from-vector to the to-vector; Vector3.Lerp clamps past 1 on the last frame.
    /// When that leg ends, the second branch flips m_bResetScale, tweens the tint back to default
    /// and sets up a return leg from the current scale to default. When the return leg also passes
    /// half time, the third branch ends the animation. Example: a total of 0.4 s gives two 0.2 s
    /// legs.
    /// </summary>
    private IEnumerator vUpdate()
    {
        for (; ; )
        {
            UpdateFillSprite();

            if (m_curAnimationTime <= (m_totalHeartAnimationTime / 2.0f) && m_bAnimating == true)
            {
                m_curAnimationTime += Time.deltaTime;
                float fPerc = m_curAnimationTime / (m_totalHeartAnimationTime / 2.0f);
                Vector3 scaleVec = Vector3.Lerp(m_fromScaleVector, m_toScaleVector, fPerc);
                m_heartSprite.cachedTransform.localScale = scaleVec;
                m_armorSprite.cachedTransform.localScale = scaleVec;
            }
            else if (!m_bResetScale && m_bAnimating == true)
            {
                m_bResetScale = !m_bResetScale;

                m_fillColorTween.duration = (m_totalHeartAnimationTime / 2.0f);
                m_fillColorTween.to = m_defaultColorTint;
                m_fillColorTween.Reset();
                m_fillColorTween.enabled = true;

                m_curAnimationTime = 0;
                m_fromScaleVector = m_heartSprite.cachedTransform.localScale;
                m_toScaleVector = m_defaultHeartScale;
            }
            else if (m_bAnimating && m_curAnimationTime >= (m_totalHeartAnimationTime / 2.0f) && m_bResetScale)
            {
                m_bAnimating = false;
                m_fillColorTween.Reset();
                m_fillColorTween.enabled = false;
            }

            // Health and armor are copied every frame from percentages computed by the health
            // object, not from the raw values used in GameplayInit.
            LeVampHealth t_HealthData = LeVamp.poGetHealth();
            if (t_HealthData)
            {
                float fHealthPct = t_HealthData.fGetHealthPercent();
                float fArmorPct = t_HealthData.fGetArmorPercent();

                // The health slider is written only on change. At exactly zero the thumb is
                // hidden, and only GameplayInit shows it again.
                if (m_healthSlider.sliderValue != fHealthPct)
                {
                    m_healthSlider.sliderValue = fHealthPct;

                    // Hide the thumb sprite.
                    if (m_healthSlider.sliderValue == 0)
                    {
                        m_thumbSprite.enabled = false;
                    }
                }

                m_armorSlider.sliderValue = fArmorPct;

                // Zero armor hides the armor fill and icon; any other value re-activates each of
                // them only if it is inactive.
                if (m_armorSlider.sliderValue == 0)
                {
                    m_armorSlider.foreground.gameObject.SetActive(false);
                    m_armorSprite.gameObject.SetActive(false);
                }
                else
                {
                    if (!m_armorSlider.foreground.gameObject.activeSelf)
                    {
                        m_armorSlider.foreground.gameObject.SetActive(true);
                    }

                    if (!m_armorSprite.gameObject.activeSelf)
                    {
                        m_armorSprite.gameObject.SetActive(true);
                    }
                }
            }
            yield return (true);
        }
    }

    /// <summary>
    /// The index wraps to 0 after the last entry. With a rate of 1 and three sprites, the fill
    /// shows entries 1, 2, 0, 1 at about one-second steps. The bounds and null check skips an empty
    /// array or a missing entry, and only the sprite name is copied onto the fill.
    /// </summary>
    private void UpdateFillSprite()
    {
        m_healthBarFillSwapTimer -= Time.deltaTime;
        if (m_healthBarFillSwapTimer < 0f)
        {
            m_healthBarFillSwapTimer = m_healthBarFillSwapRate;
            m_currentHealthBarFillSpriteIndex++;

            if (m_currentHealthBarFillSpriteIndex > m_healthBarFillSprites.Length - 1)
            {
                m_currentHealthBarFillSpriteIndex = 0;
            }

            if (m_currentHealthBarFillSpriteIndex < m_healthBarFillSprites.Length
                && m_healthBarFillSprites[m_currentHealthBarFillSpriteIndex])
            {
                m_fillSprite.spriteName = m_healthBarFillSprites[m_currentHealthBarFillSpriteIndex].spriteName;
            }
        }
    }

    /// <summary>
    /// If a pulse has run (time above zero), the grow leg starts from the icon's current scale so
    /// it doesn't jump; otherwise it starts from the default scale. The fill tint tweens toward the
    /// gain colour over half the total time.
    /// </summary>
    public void StartHeartScaleUpTween()
    {
        if (m_curAnimationTime > 0)
        {
            m_curAnimationTime = 0f;
            m_bResetScale = false;
            m_bAnimating = true;
            m_fromScaleVector = m_heartSprite.cachedTransform.localScale;
            m_toScaleVector = m_largeHeartScale;
        }
        else
        {
            m_curAnimationTime = 0f;
            m_bResetScale = false;
            m_bAnimating = true;
            m_fromScaleVector = m_defaultHeartScale;
            m_toScaleVector = m_largeHeartScale;
        }

        m_fillColorTween.duration = (m_totalHeartAnimationTime / 2.0f);
        m_fillColorTween.to = m_healthGainColorTint;
        m_fillColorTween.Reset();
        m_fillColorTween.enabled = true;
    }

    /// <summary>
    /// Same as the grow pulse, but the icons shrink toward m_smallHeartScale and the fill tints
    /// toward the damage colour.
    /// </summary>
    public void StartHeartScaleDownTween()
    {
        if (m_curAnimationTime > 0)
        {
            m_curAnimationTime = 0f;
            m_bResetScale = false;
            m_bAnimating = true;
            m_fromScaleVector = m_heartSprite.cachedTransform.localScale;
            m_toScaleVector = m_smallHeartScale;
        }
        else
        {
            m_curAnimationTime = 0f;
            m_bResetScale = false;
            m_bAnimating = true;
            m_fromScaleVector = m_defaultHeartScale;
            m_toScaleVector = m_smallHeartScale;
        }

        m_fillColorTween.duration = (m_totalHeartAnimationTime / 2.0f);
        m_fillColorTween.to = m_damagedColorTint;
        m_fillColorTween.Reset();
        m_fillColorTween.enabled = true;
    }
}
