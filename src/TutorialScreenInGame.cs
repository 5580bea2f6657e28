/*
 * Shows an in-game tutorial prompt from its own scene. The static InitializeTutorial loads that
 * scene, or flags a restart if it is already loaded or loading, and Update carries out that
 * restart. On enable, StartTutorial reads the current subject from TutorialManager, sets the
 * portrait, localized text and gesture guide, and plays the ghost intro, whose finish calls
 * SetReadyToProcessInput. When m_delayInputProcessing is set, GetIsReadyToProcessInput stays false
 * until that callback runs. TutorialComplete either unloads the scene at once or plays the outro,
 * and Update unloads the scene once the outro timer reaches the clip length.
 */
using System;
using UnityEngine;

/// <summary>
/// Pairs a localization key with a portrait sprite; they default to an empty key and no sprite.
/// </summary>
internal struct TutorialEventComponents
{
	public string m_textKey;
	public UISprite m_portrait;
	
	public TutorialEventComponents(string p_strKey = "", UISprite p_Sprite = null)
	{
		m_textKey = p_strKey;
		m_portrait = p_Sprite;
	}
}

public class TutorialScreenInGame : IgnoreTimeScale
{
	private const	string	c_sceneName		= "TutorialInGame";
	private const	string	c_tutorialAssetNamePrefix = "Tutorial_";
	
	public Camera m_uiCam;
	public Transform m_gestureGuide;
	public UILabel m_messageLabel;
	public UISprite m_portrait;
	public Animation m_ghostAnimation;
	public AudioClip m_SoundTutorialStartSingle;
	public AudioClip m_SoundTutorialStartDouble;
	private bool m_bUseDoubleBloopSound = false;
	public bool m_useOutroAnimation = true;
	
	/// <summary>
	/// These fields are static so that the static TutorialComplete can reach the portrait
	/// animation, the live instance and the gesture guide.
	/// </summary>
	private static Animation	s_portraitAnim;
	private static TutorialScreenInGame s_poInstance;
	private static GameObject	s_gestureContainer;

	private GameObject m_currentSubject = null;
	private ETutorialObject m_currentSubjectEnum = ETutorialObject.None;
	private ActiveAnimation m_introActiveAnim = null;
	private static ActiveAnimation s_outroActiveAnim = null;
	/// <summary>
	/// Set by InitializeTutorial when the scene already exists; Update restarts the tutorial on the
	/// live instance and clears it.
	/// </summary>
	private static bool m_reset = false;
	
	public Vector2 m_LightShaftPositionOffset ;
	
	public bool m_delayInputProcessing = false;
	/// <summary>
	/// Shared input gate, set by the intro callback and cleared by TutorialComplete.
	/// </summary>
	private static bool m_readyToProcessInput = false;
	public Collider m_fullScreenCollider = null;
	
	/// <summary>
	/// The timer starts equal to the duration, which keeps Update's outro countdown idle until
	/// TutorialComplete zeroes it.
	/// </summary>
	private float m_ghostOutroAnimDuration = 0.0f;
	private float m_ghostOutroAnimTimer = 0.0f;
	/// <summary>
	/// Used only with delayed input: Update replays the gesture when the timer reaches the clip
	/// length. Without delayed input, the animation's finish callback loops it instead.
	/// </summary>
	private float m_gestureAnimDuration = 0.0f;
	private float m_gestureAnimTimer = 0.0f;
	
	private void Awake()
	{
		s_poInstance = this;
		
		// Requires a clip named GhostOutro on m_ghostAnimation.
		m_ghostOutroAnimDuration = m_ghostAnimation["GhostOutro"].length;
		m_ghostOutroAnimTimer = m_ghostOutroAnimDuration;
	}
	
	public static void InitializeTutorial()
	{
		if( !SceneManager.isSceneLoaded(c_sceneName) && !SceneManager.isSceneLoading(c_sceneName) )
		{
			SceneManager.LoadScene(c_sceneName);
		}
		else
		{
			m_reset = true;
		}
	}
	
	private void SetReadyToProcessInput()
	{
		m_readyToProcessInput = true;
		
		// With delayed input, the gesture guide appears only now, after the intro has finished.
		if( m_gestureGuide && m_delayInputProcessing )
		{
			s_gestureContainer = m_gestureGuide.gameObject;
			s_gestureContainer.SetActive(true);
		
			PlayGestureGuideAnimation();
		}
		if (m_fullScreenCollider != null)
		{
			// The full-screen collider is enabled again only for the Clovis subject.
			if (m_currentSubjectEnum == ETutorialObject.Clovis)
			m_fullScreenCollider.enabled = true;
		}
	}
	
	public static bool GetIsReadyToProcessInput()
	{
		// No instance returns false, an instance without delayed input returns true, and an
		// instance with delayed input returns the shared flag.
		if (s_poInstance && s_poInstance.m_delayInputProcessing)
		{
			return m_readyToProcessInput;
		}
		else if (s_poInstance == null)
		{
			return false;
		}
		
		return true;
	}
	
	private void StartTutorial()
	{
		// Don't expect the input to be processed until the tutorial is done prompting
		if (m_fullScreenCollider != null)
		{
			m_fullScreenCollider.enabled = false;
		}
		
		m_currentSubjectEnum = TutorialManager.eGetTutorialObject();
		
		// Must run before the sound is chosen, because it sets m_bUseDoubleBloopSound.
		SetSubjectPortrait(m_currentSubjectEnum);
		string subjectName = m_currentSubjectEnum.ToString();
		SetSubjectText(subjectName);
		
		m_currentSubject = TutorialManager.poGetTutorialObject();
		
		if( m_gestureGuide )
		{
			s_gestureContainer = m_gestureGuide.gameObject;
			
			s_gestureContainer.SetActive(!m_delayInputProcessing);
			
			if(!m_delayInputProcessing)
			{
				PlayGestureGuideAnimation();
			}
		}

		if ( m_ghostAnimation )
		{
			if (m_introActiveAnim != null)
				m_introActiveAnim.enabled = true;
				
			m_introActiveAnim = ActiveAnimation.Play(m_ghostAnimation, "GhostIntro", AnimationOrTween.Direction.Forward);
			m_introActiveAnim.eventReceiver = gameObject;
			// The intro's finish callback is what opens input processing.
			m_introActiveAnim.callWhenFinished = "SetReadyToProcessInput";
		}

		AudioManager.vDuckAudioListener(true);
		
		if (m_bUseDoubleBloopSound) {
			AudioManager.vPlayUISound(m_SoundTutorialStartDouble, 1f, 1f);
		} else {
			AudioManager.vPlayUISound(m_SoundTutorialStartSingle, 1f, 1f);
		}
	}
	
	protected override void OnEnable()
	{
		base.OnEnable();
		StartTutorial();
	}
	
	void test(ActiveAnimation aa)
	{
	}
	
	public static void TutorialComplete()
	{
		if (s_poInstance != null)
		{
			m_readyToProcessInput = false;
			AudioManager.vDuckAudioListener(false);
			// Without an outro the scene unloads immediately; otherwise Update unloads it after
			// the outro's length.
			if (!s_poInstance.m_useOutroAnimation)
			{
				s_poInstance.CloseTutorial();
			}
			else
			{
				// play ghost animation
				if (s_poInstance.m_ghostAnimation != null)
				{
					s_poInstance.m_ghostOutroAnimTimer = 0.0f;
					s_outroActiveAnim = ActiveAnimation.Play(s_poInstance.m_ghostAnimation, "GhostOutro", AnimationOrTween.Direction.Forward);
				}
				
				if ( s_gestureContainer )
				{
					s_gestureContainer.SetActive(false);
				}
			    if (s_portraitAnim) 
				{
					// Reversing the portrait's intro animation plays it backwards.
					ActiveAnimation.Play(s_portraitAnim, AnimationOrTween.Direction.Reverse);
				}
			}
		}
	}
	
	private void CloseTutorial()
	{
		SceneManager.UnloadScene(c_sceneName);
	}
	
	private void Update() 
	{ 
		float realTimeDelta = UpdateRealTimeDelta();
		
		if (m_reset) 
		{ 
			// Resetting the timer stops a pending outro countdown from unloading the restarted
			// tutorial.
			m_ghostOutroAnimTimer = m_ghostOutroAnimDuration;
			StartTutorial();
			m_reset = false;
		}
		
		if (m_ghostOutroAnimTimer < m_ghostOutroAnimDuration)
		{
			// The outro counts scaled Time.deltaTime, while the gesture timer below counts the
			// real-time delta from IgnoreTimeScale.
			m_ghostOutroAnimTimer += Time.deltaTime;
			if (m_ghostOutroAnimTimer >= m_ghostOutroAnimDuration)
			{
				CloseTutorial();
			}
		}
		
		if (m_delayInputProcessing && m_gestureAnimTimer < m_gestureAnimDuration)
		{
			m_gestureAnimTimer += realTimeDelta;
			if (m_gestureAnimTimer >= m_gestureAnimDuration)
			{
				PlayGestureGuideAnimation();
			}
		}
	}

	private void SetSubjectText(string subjectName)
	{
		if (m_messageLabel)
		{
			UILocalize localize = m_messageLabel.GetComponent<UILocalize>();
			if (localize != null)
			{
				localize.key = c_tutorialAssetNamePrefix + subjectName;
				localize.Localize();
			}
		}
	}
	    
	private void SetSubjectPortrait(ETutorialObject subjectType)
	{
		if (m_portrait != null)
		{
			// For example, the Clovis subject gives the sprite name "Tutorial_Clovis".
			string tutorialTypeName = c_tutorialAssetNamePrefix + m_currentSubjectEnum.ToString();
			
			bool isThere = ( m_portrait.atlas.GetSprite(tutorialTypeName) != null );
			Transform portraitBg = m_portrait.cachedTransform.parent;
			// The portrait background is hidden when the atlas has no sprite for the subject.
			portraitBg.gameObject.SetActive(isThere);
			
			m_bUseDoubleBloopSound = isThere;
			
			if (isThere)
			{
				m_portrait.spriteName = tutorialTypeName;
				m_portrait.MakePixelPerfect();
				s_portraitAnim = portraitBg.animation;
				ActiveAnimation.Play(s_portraitAnim, AnimationOrTween.Direction.Forward);
			}
		}
	}

	private void SetGestureGuidePosition(GameObject tutorialSubject)
	{
		if( m_gestureGuide )
		{
			bool bNoCollider = false;
			Collider tutorialCollider = null;
			
			if (tutorialSubject == null)
			{
				bNoCollider = true;
			}
			else
			{
				tutorialCollider = tutorialSubject.collider;
				
				// search children for collider
				if (tutorialCollider == null)
				{
					ELREBEXDebug.vLogWarning(@"Tutorial subject's GameObject does not have a collider.  Attempting to locate a Collider in its children...");
					// Falls back to the first collider found on the subject or its children.
					tutorialCollider = tutorialSubject.GetComponentInChildren<Collider>();
				}
				
				if (tutorialCollider == null)
				{
					ELREBEXDebug.vLogWarning(@"Tutorial subject's children GameObjects do not have a collider!");
					bNoCollider = true;
				}
			}
			
			Vector3 worldPosition = Vector3.zero;
			Vector3 viewportPosition = Vector3.zero;
			
			if (!bNoCollider)
			{
				Vector3 guidePosition = tutorialCollider.bounds.center;
				
				if (m_currentSubjectEnum == ETutorialObject.LightShaft)
				{
					guidePosition.x += m_LightShaftPositionOffset.x;
					guidePosition.y += m_LightShaftPositionOffset.y;
				}
				
				viewportPosition = Camera.main.WorldToViewportPoint(guidePosition);
			}
			else if (m_currentSubjectEnum == ETutorialObject.Bat ||
					 m_currentSubjectEnum == ETutorialObject.CoinMultiplier ||
					 m_currentSubjectEnum == ETutorialObject.Hypnosis ||
					 m_currentSubjectEnum == ETutorialObject.Jitterbean ||
					 m_currentSubjectEnum == ETutorialObject.Sunblock)
			{
				// Power-up subjects without a collider point at their HUD slot: slot 1 if it holds
				// that power-up, otherwise slot 0.
				EPowerUp powerupType = TutorialManager.eConvertTutorialObjectToPowerUp(m_currentSubjectEnum);
				int powerupSlot = (PowerUpManager.eGetPowerUpInSlot(1) == powerupType) ? 1 : 0;
				
				Vector3 powerupWorldPosition = PowerUpsHUDManager.poGetInstance().GetPowerupSlotWorldPosition(powerupSlot);
				if (powerupWorldPosition != Vector3.zero)
				{
					UICamera hudUiCam = NGUITools.FindInParents<UICamera>(HUD.poGetInstance().gameObject);
					if (hudUiCam != null)
					{
						viewportPosition = hudUiCam.camera.WorldToViewportPoint(powerupWorldPosition);
					}
				}
			}
			
			// Scales the viewport depth by the UI camera's z lossy scale before converting to
			// UI-camera world space. If no branch set viewportPosition, it stays zero, which is
			// the viewport's bottom-left corner.
			viewportPosition.z *= m_uiCam.transform.lossyScale.z;
			worldPosition = m_uiCam.ViewportToWorldPoint( viewportPosition );
			
			m_gestureGuide.position = worldPosition;
		}
	}
 
 	private void PlayGestureGuideAnimation()
	{
		if (m_currentSubjectEnum == ETutorialObject.None)
		{
			return;
		}
		
		SetGestureGuidePosition(m_currentSubject);
		
		if( m_gestureGuide )
		{
			Animation tutorialAnimation = m_gestureGuide.animation;
						
			if( tutorialAnimation )
			{
				string animationName = c_tutorialAssetNamePrefix;

				// Power-up subjects share "Tutorial_PowerUp", Coin reuses
				// "Tutorial_PumpkinHazard", and every other subject uses "Tutorial_" plus its enum
				// name.
				if (m_currentSubjectEnum == ETutorialObject.Bat ||
					m_currentSubjectEnum == ETutorialObject.CoinMultiplier ||
					m_currentSubjectEnum == ETutorialObject.Hypnosis ||
					m_currentSubjectEnum == ETutorialObject.Jitterbean ||
					m_currentSubjectEnum == ETutorialObject.Sunblock)
				{
					animationName += "PowerUp";
				}
				else if (m_currentSubjectEnum == ETutorialObject.Coin)
				{
					animationName += ETutorialObject.PumpkinHazard.ToString();
				}
				else
				{
					animationName += m_currentSubjectEnum.ToString();
				}
				
				ActiveAnimation tutorialGestureActiveAnim = ActiveAnimation.Play(tutorialAnimation, animationName, AnimationOrTween.Direction.Forward);
				if( tutorialGestureActiveAnim == null )
				{
					ELREBEXDebug.vLogWarning("Cannot locate/play animation clip named " + animationName);
				}
				else if (!m_delayInputProcessing)
				{
					tutorialGestureActiveAnim.callWhenFinished = "PlayGestureGuideAnimation";
					tutorialGestureActiveAnim.eventReceiver = base.gameObject;
				}
				else
				{
					// In delayed mode the loop runs on Update's real-time timer instead of a
					// finish callback.
					m_gestureAnimDuration = tutorialAnimation[animationName].length;
					m_gestureAnimTimer = 0.0f;
				}
			}
		}
	}
	
	private void HandleClovisTutorial()
	{
		// Exits through TutorialManager only when the current subject is Clovis.
		if (m_currentSubjectEnum == ETutorialObject.Clovis)
		{
			TutorialManager.bExitTutorial(TutorialManager.poGetTutorialObject(), ETutorialObject.Clovis);
		}
	}
}
