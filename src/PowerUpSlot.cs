/*
 * Implements one power-up button in the HUD. A click asks PowerUpsHUDManager to consume the slot's
 * power-up, and if that succeeds it disables its collider and shows a progress slider. The manager
 * then sets the slider each frame through UpdatePowerUpTimeRemaining and changes the icon through
 * SetImage. OnEnable can run before Start, so it calls Start itself when components aren't cached
 * yet.
 */
using UnityEngine;

[RequireComponent(typeof(UIImageButton))]
[RequireComponent(typeof(UISlider))]
[RequireComponent(typeof(BoxCollider))]
public class PowerUpSlot : CBaseComponent
{
    UIImageButton m_imageButton;
    UISlider m_progressTimer;
    BoxCollider m_boxCollider;

    private bool m_initialized = false;
    
    public TweenColor m_powerUpFlashColor;

	void Start()
	{
		if (m_imageButton == null)
        {
            m_imageButton = GetComponent<UIImageButton>();
        }

        if (m_progressTimer == null)
        {
			m_progressTimer = GetComponentInChildren<UISlider>();
        }

        if (m_boxCollider == null)
        {
            m_boxCollider = _boxcollider;
        }
        
		m_initialized = true;
	}

    /// <summary>
    /// Each enable makes the slot clickable again, hides the progress slider and re-fetches the
    /// flash tween from the slider's fill, replacing any value set in the inspector.
    /// </summary>
    void OnEnable()
    {
        if (!m_initialized)
        {
            Start();
        }

        m_boxCollider.enabled = true;
        m_progressTimer.gameObject.SetActive(false);
        m_powerUpFlashColor = m_progressTimer.foreground.GetComponent<TweenColor>();
    }

    void OnClick()
    {       
        // Clicks are ignored while the tutorial is paused and its screen isn't ready. If the
        // manager refuses the power-up, the slot stays clickable.
        if (TutorialManager.bTutorialPaused() && !TutorialScreenInGame.GetIsReadyToProcessInput())
        {
            return;
        }
        if (!PowerUpsHUDManager.poGetInstance().bConsumePowerUp(this))
        {
            return;
        }
        m_boxCollider.enabled = false;
        m_progressTimer.gameObject.SetActive(true);
    }

    /// <summary>
    /// A null image or an unchanged name does nothing. Otherwise the name goes to the first
    /// UISprite found on this object or its children and to every state of the image button, and
    /// the button's sprite is resized to its pixel size.
    /// </summary>
    public void SetImage(UISprite image)
    {
        if (image)
        {
            string spriteName = image.spriteName;
            UISprite sprite = GetComponentInChildren<UISprite>();
            if (sprite.spriteName != spriteName)
            {
                sprite.spriteName = spriteName;
                if (m_imageButton)
                {
                    m_imageButton.target.spriteName = spriteName;
                    m_imageButton.hoverSprite = spriteName;
                    m_imageButton.pressedSprite = spriteName;
                    m_imageButton.normalSprite = spriteName;
                    DebugLogs.Log("MakePixelPerfect");
                    m_imageButton.target.MakePixelPerfect();
                }
            }
        }
    }

    /// <summary>
    /// Sizes the box collider to the sprite's world scale with zero depth; returns early without an
    /// image button.
    /// </summary>
    void UpdateBoxColliderSize(UISprite image)
    {
        if (!m_imageButton)
        {
            return;
        }

        if (m_boxCollider)
        {
            float scaleX = image.cachedTransform.lossyScale.x;
            float scaleY = image.cachedTransform.lossyScale.y;
            m_boxCollider.size = new Vector3(scaleX, scaleY, 0);
        }
    }

    public void setSpriteColor(Color colorToSet)
    {
        m_progressTimer.foreground.GetComponent<UIFilledSprite>().color = colorToSet;
    }
    
    /// <summary>
    /// At zero or less the slider is hidden and disabled, and its value is written only while time
    /// remains.
    /// </summary>
    public void UpdatePowerUpTimeRemaining(float fTimePct)
    {
		m_progressTimer.gameObject.SetActive(fTimePct > 0);
		m_progressTimer.enabled = fTimePct > 0;
		
        if (m_progressTimer.enabled)
        {
            m_progressTimer.sliderValue = fTimePct;
        }
    }
}
