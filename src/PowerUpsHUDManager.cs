/*
 * Keeps the power-up HUD in step with PowerUpManager each frame. Each slot is shown only while a
 * power-up is equipped in it, its icon is swapped to the entry of m_powerUpSprites at the
 * power-up's enum value, and its slider gets time remaining over duration. After bConsumePowerUp
 * activates a slot, the slot flashes once its remaining time falls below a quarter of what it had
 * at activation. A backing sprite slides in when the equipped count rises from zero and out when
 * it drops to zero.
 */
using UnityEngine;

public class PowerUpsHUDManager : CBaseComponent
{
    public PowerUpSlot[] m_powerUpSlots;
    public UISprite[] m_powerUpSprites;
    public Color m_defaultColor;
    public Color m_flashTweenColor;
    public UISprite m_backingSprite;

    /// <summary>
    /// Per-slot arrays parallel to m_powerUpSlots, sized in Start.
    /// </summary>
    private float[] m_backgroundFlashTimerThresholds;

    private bool[] m_isFlashTweenPlaying;
    private bool[] m_isPowerupActive;
    private bool m_startBeenCalled = false;
    /// <summary>
    /// Equipped count from the previous frame. Being static, it is shared by all instances and
    /// survives a new instance being created.
    /// </summary>
    static int m_numPowerUps = 0;

    private static PowerUpsHUDManager s_poSingleton = null;

    public static PowerUpsHUDManager poGetInstance()
    {
        return (s_poSingleton);
    }

    private void Awake()
    {
        s_poSingleton = this;
    }

    /// <summary>
    /// Hides every slot at start; Update re-shows the equipped ones from the first frame on.
    /// </summary>
    private void Start()
    {
        m_startBeenCalled = true;
        int iPowerupCount = 0;
        foreach (PowerUpSlot pcPowerUp in m_powerUpSlots)
        {
            pcPowerUp.gameObject.SetActive(false);
            ++iPowerupCount;
        }

        s_poSingleton.m_isPowerupActive = new bool[iPowerupCount];
        s_poSingleton.m_isFlashTweenPlaying = new bool[iPowerupCount];
        s_poSingleton.m_backgroundFlashTimerThresholds = new float[iPowerupCount];
    }

    /// <summary>
    /// Returns before Start has run, because the arrays don't exist yet. Flash thresholds are left
    /// unchanged.
    /// </summary>
    public void vResetHudPowerups()
    {
        if (!m_startBeenCalled)
        {
            return;
        }

        for (int i = 0; i < m_isFlashTweenPlaying.Length; ++i)
        {
            m_isFlashTweenPlaying[i] = false;
        }

        for (int i = 0; i < m_isPowerupActive.Length; ++i)
        {
            m_isPowerupActive[i] = false;
        }
    }

    public void ShowBackground(bool show)
    {
        m_backingSprite.enabled = show;
    }

    void Update()
    {
        int _powerupCountTotal = 0;

        for (int iPowerupSlot = 0; iPowerupSlot < m_powerUpSlots.Length; ++iPowerupSlot)
        {
            PowerUpSlot pcPowerupSlot = m_powerUpSlots[iPowerupSlot];
            EPowerUp ePowerupEquipped = PowerUpManager.eGetPowerUpInSlot(iPowerupSlot);
            bool equipped = ePowerupEquipped != EPowerUp.None;

            m_powerUpSlots[iPowerupSlot].gameObject.SetActive(equipped);

            if (equipped)
            {
                ++_powerupCountTotal;

                // The enum value indexes m_powerUpSprites, so that array must follow EPowerUp
                // order.
                int iPowerUpEquipped = (int)ePowerupEquipped;
                UIImageButton imgButton = pcPowerupSlot.GetComponent<UIImageButton>();

                if (imgButton && imgButton.target)
                {
                    string targetSpriteName = imgButton.target.spriteName;
                    string expectedSpriteName = m_powerUpSprites[iPowerUpEquipped].spriteName;
                    if (targetSpriteName != expectedSpriteName)
                    {
                        pcPowerupSlot.SetImage(m_powerUpSprites[iPowerUpEquipped]);
                    }
                }

                float fDuration = PowerUpManager.fGetPowerUpDuration(iPowerupSlot);
                // Slots with zero duration get no progress bar and no flash.
                if (fDuration > 0)
                {
                    float fTimeRemaining = PowerUpManager.fGetPowerUpTimeRemaining(iPowerupSlot);
                    float fTimePct = fTimeRemaining / fDuration;

					// Treat 2% as zero to handle weird slider behavior.
					if (fTimePct < 0.02f && m_isFlashTweenPlaying[iPowerupSlot])
                    {
						m_isPowerupActive[iPowerupSlot] = false;
                        m_isFlashTweenPlaying[iPowerupSlot] = false;
                        pcPowerupSlot.m_powerUpFlashColor.enabled = false;
                    }

                    // Example: 20 s remaining at activation gives a 5 s threshold. Below 5 s an
                    // active, non-flashing slot starts its flash tween. Once the fraction drops
                    // under 0.02, the check above stops the flash and marks the slot inactive.
                    if (fTimeRemaining < m_backgroundFlashTimerThresholds[iPowerupSlot] && !m_isFlashTweenPlaying[iPowerupSlot] && m_isPowerupActive[iPowerupSlot])
                    {
                        m_isFlashTweenPlaying[iPowerupSlot] = true;
                        TweenColor tween = pcPowerupSlot.m_powerUpFlashColor;
                        tween.from = m_defaultColor;
                        tween.to = m_flashTweenColor;
                        tween.enabled = true;
                        AudioManager.vSetPowerUpEnable(true);
                    }
                    pcPowerupSlot.UpdatePowerUpTimeRemaining(fTimePct);
                }
            }
        }

        // A change from 0 to 2 slides the backing forward, and from 2 to 0 slides it back and
        // resets the audio power-up count. From 1 to 2 it only enables the tween without replaying
        // it.
        if (m_numPowerUps != _powerupCountTotal)
        {
            if (m_backingSprite)
            {
                m_backingSprite.enabled = true;
                TweenPosition tween = m_backingSprite.GetComponent<TweenPosition>();
                if (tween)
                {
                    tween.enabled = true;
                    if (m_numPowerUps == 0 && _powerupCountTotal > 0)
                    {
                        tween.Play(true);
                    }
                    else if (_powerupCountTotal == 0)
                    {
                        tween.Play(false);
                        AudioManager.vResetPowerUpCount();
                    }
                }
            }
            m_numPowerUps = _powerupCountTotal;
        }
    }

    /// <summary>
    /// Finds the slot by reference and logs a warning if it isn't one of this manager's slots. On
    /// success it sets the flash threshold to a quarter of the fresh remaining time, stops the
    /// slot's animation, clears any flash and restores the default colour. It returns false if the
    /// slot is unknown or PowerUpManager refuses.
    /// </summary>
    public bool bConsumePowerUp(PowerUpSlot selectedSlot)
    {
        int iSlotIndex = -1;
        for (int i = 0; i < m_powerUpSlots.Length; ++i)
            if (selectedSlot == m_powerUpSlots[i])
            {
                iSlotIndex = i;
                break;
            }

        if (iSlotIndex != -1)
        {
            if (PowerUpManager.bUsePowerUp(iSlotIndex))
            {
                // After activating a power-up, time until the slot will flash near expiration.
                m_backgroundFlashTimerThresholds[iSlotIndex] = PowerUpManager.fGetPowerUpTimeRemaining(iSlotIndex) / 4.0f;
                selectedSlot.animation.Stop();
                m_isPowerupActive[iSlotIndex] = true;

                selectedSlot.m_powerUpFlashColor.enabled = false;
                selectedSlot.setSpriteColor(m_defaultColor);

                return (true);
            }
        }
        else
        {
            ELREBEXDebug.vLog("WARNING: HUDPickupManager::ConsumePowerUp() received an invalid slotButton argument (" + selectedSlot.gameObject.name + ")");
        }


        return (false);
    }

    /// <summary>
    /// Returns the slot's world position, or the zero vector for an index past the end.
    /// </summary>
    public Vector3 GetPowerupSlotWorldPosition(int slotNum)
    {
        if (slotNum < m_powerUpSlots.Length)
        {
            return m_powerUpSlots[slotNum].transform.position;
        }
        return Vector3.zero;
    }
}
