/*
 * Runs a modal dialog that lives in its own scene. Callers fill a PopupDialogInitializationArgs
 * and call the static Open, which stores the args in a static field and reloads the scene; the new
 * instance's Start reads them to set the message, the button labels and which buttons show. A
 * button press reaches Close, which maps the sender to its index, runs that slot's delegate or
 * SendMessage callback, exits any active tutorial and plays the outro. The scene is unloaded by a
 * finish callback placed on whichever outro lasts longest. While time is paused, position tweens
 * replace the Animation clips. Only one instance is tracked statically, and a newer one closes
 * itself.
 */
using System;

using UnityEngine;

/// <summary>
/// Per-button data is matched by index to PopupDialog.m_buttons, so slot i here drives button i.
/// </summary>
public class PopupDialogInitializationArgs
{
	public const int c_numButtons = 3; // Hard set this...shouldn't be flexible

	public string message = string.Empty;
	public string[] buttonTexts = new string[c_numButtons];
	public string[] buttonCallbacks = new string[c_numButtons];
	public GameObject[] buttonEventReceivers = new GameObject[c_numButtons];
	/// <summary>
	/// A delegate in a slot takes priority over that slot's receiver and callback name.
	/// </summary>
	public Callback[] buttonDelegates = new Callback[c_numButtons];
}

// not really Singleton
public class PopupDialog : IgnoreTimeScale
{
	private const string c_sceneName = "PopupDialog";

	// This must match the amount in the Confirmation Window script
	private const int c_numButtons = 3;

	private const string c_animClipNameConfirmationIntro = "MainIntro";
	private const string c_animClipNameConfirmationOutro = "MainOutro";
	private const string c_animClipNameGhostIntro = "GhostIntro";
	private const string c_animClipNameGhostOutro = "GhostOutro";


	/// <summary>
	/// Returns null when no dialog is open, and after Close or ForceClose clears the reference.
	/// </summary>
	public static PopupDialog poGetInstance()
	{
		return s_poSingleton;
	}

	private static PopupDialog s_poSingleton = null;

	// Used for setting the initialization arguments for the popup dialog
	private static string s_message = null;
	private static string s_buttonText1 = null;
	private static string s_buttonText2 = null;
	private static string s_buttonCallback1 = null;
	private static string s_buttonCallback2 = null;
	
	private static PopupDialogInitializationArgs s_args = null;


	// Animations
	public Animation m_ghostAnim;
	public Animation m_confirmationAnim;

	// Tweens
	public TweenPosition m_ghostTween;
	public TweenPosition m_confirmationTween;


	// Widgets
	public UILocalize		m_message;
	/// <summary>
	/// The order must match the args slots, because the sender lookup in Close compares against
	/// these references.
	/// </summary>
	public GameObject[]		m_buttons = new GameObject[c_numButtons];
	public TweenAlpha		m_backgroundAlphaTween;
	
	// Sounds
	public AudioClip		m_SoundPopupPanelInvoke;
	public AudioClip		m_SoundGhostAnimIn;
	public AudioClip		m_SoundButtonSelect;
	public AudioClip		m_SoundPopupPanelDismiss;


	
	public static void Open(PopupDialogInitializationArgs args)
	{
		// The args are stored before the load so that Start on the new instance can read them. Any
		// dialog scene already loaded is unloaded first, so a fresh instance always starts.
		s_args = args;

		if(SceneManager.isSceneLoaded(c_sceneName))
			SceneManager.UnloadScene(c_sceneName);
		SceneManager.LoadScene(c_sceneName);
	}
    
	
	
	private void Start()
	{
        // If another instance is already registered, this one shuts itself down without reading
        // the args.
        if (s_poSingleton && s_poSingleton != this)
        {
            ForceClose();
            return;
        }
        else { s_poSingleton = this; }
        
		// set values based on passed args
		if (s_args != null)
		{
			if(m_message != null && !String.IsNullOrEmpty(s_args.message))
			{
				m_message.key = s_args.message;
				m_message.Localize();
			}

			for (int i = 0; i < m_buttons.Length; ++i)
			{
				// Set both the button text and initialize the event callbacks in one loop since they usually go together
				string buttonText = s_args.buttonTexts[i];
				// A null or empty text hides that button. For example, texts only in slots 0 and 1
				// give a two-button dialog.
				bool isEnabled = true;
				if (!String.IsNullOrEmpty(buttonText))
				{
					// With a UILocalize child, the text is treated as a localization key; without
					// one, the raw text goes straight to the label.
					UILocalize buttonLocalize = m_buttons[i].GetComponentInChildren<UILocalize>();
					if( buttonLocalize != null )
					{
						buttonLocalize.key = buttonText;
						buttonLocalize.Localize();
					}
					else
					{
						m_buttons[i].GetComponentInChildren<UILabel>().text = buttonText;
					}
				}
				else
				{
					isEnabled = false;
				}
				m_buttons[i].SetActive(isEnabled);
			}

			AudioManager.vPlayUISound(m_SoundPopupPanelInvoke,0.5f,1f);
			AudioManager.vPlayUISound(m_SoundGhostAnimIn,0.5f,1f);
		}


		// With time scale at 0, the Animation clips are stopped and the position tweens bring the
		// panels in instead.
		if(Time.timeScale == 0)
		{
			m_confirmationAnim.Stop();
			m_ghostAnim.Stop();
			m_confirmationTween.Play(true);
			m_ghostTween.Play(true);
		}

		if(m_backgroundAlphaTween != null)
			m_backgroundAlphaTween.Play(true);
	}

	public bool test = false;
	private void Update()
	{
		UpdateRealTimeDelta();

		// Inspector switch: ticking it opens a sample two-button dialog once, then clears itself.
		if(test)
		{
			PopupDialogInitializationArgs args = new PopupDialogInitializationArgs();
			args.message = "TEST";
			args.buttonTexts[0] = "TEST1";
			args.buttonTexts[1] = "TEST2";

			Open(args);
			test = false;
		}
	}
	
	private void Close(GameObject sender)
	{
		if(s_poSingleton == this)
			s_poSingleton = null;
		


		// Find which button was pressed to respect the callbacks that Unity needs
		int buttonIndex = 0;
		// If the sender matches no button, the loop ends with buttonIndex equal to
		// m_buttons.Length (3). That fails the bounds check below, so no callback runs and no
		// tutorial is exited.
		for(buttonIndex = 0; buttonIndex < m_buttons.Length; ++buttonIndex)
		{
			if (m_buttons[buttonIndex] == sender)
			{
				break;
			}
		}


		// This check also covers an m_buttons array with more entries than the three argument
		// slots.
		if (buttonIndex < s_args.buttonEventReceivers.Length && buttonIndex < s_args.buttonCallbacks.Length)
		{
			GameObject buttonEventReceiver = s_args.buttonEventReceivers[buttonIndex];
			string buttonCallback = s_args.buttonCallbacks[buttonIndex];
			Callback buttonDelegate = s_args.buttonDelegates[buttonIndex];

			if (buttonDelegate != null)
			{
				buttonDelegate();
			}
			else if (buttonEventReceiver != null && !String.IsNullOrEmpty(buttonCallback))
			{
				// With DontRequireReceiver, a missing method on the receiver is ignored without
				// error. The dialog's own GameObject is passed as the argument.
				buttonEventReceiver.SendMessage(s_args.buttonCallbacks[buttonIndex], gameObject, SendMessageOptions.DontRequireReceiver);
			}
			
			GameObject tutorialObject		= TutorialManager.poGetTutorialObject();
			ETutorialObject tutorialType	= TutorialManager.eGetTutorialObject();
			// Any active tutorial is ended after a matched button's callback, whichever button it
			// was.
			if (tutorialObject != null && tutorialType != ETutorialObject.None)
			{
				TutorialManager.bExitTutorial(tutorialObject, tutorialType);
			}
		}


		// Paused path: both tweens reverse, and only the ghost tween carries the unload callback.
		if(Time.timeScale == 0)
		{
			m_confirmationTween.Play(false);
			m_ghostTween.Play(false);
			m_ghostTween.callWhenFinished = "UnloadPopupDialog";
			m_ghostTween.eventReceiver = gameObject;
		}
		else
		{
			ActiveAnimation ghostAnimation = null;
			ActiveAnimation confirmationAnimation = null;

			float ghostAnimationTimeLength = 0f;
			float confirmationAnimationLength = 0f;



			AudioManager.vPlayUISound(m_SoundButtonSelect,0.35f,1f);
			AudioManager.vPlayUISound(m_SoundPopupPanelDismiss,0.35f,1f);

			if( m_ghostAnim != null )
			{
				AnimationState ghostAnimationState = m_ghostAnim[c_animClipNameGhostOutro];
				AnimationClip ghostAnimationClip = m_ghostAnim.GetClip(c_animClipNameGhostOutro);
				if(ghostAnimationClip != null && ghostAnimationState != null)
				{
					// An outro is played and timed only when both its clip and its state exist; a
					// missing one leaves its length at 0.
					ghostAnimation = ActiveAnimation.Play(m_ghostAnim,c_animClipNameGhostOutro, AnimationOrTween.Direction.Forward);
					ghostAnimationTimeLength = ghostAnimationState.length;
				}
			}

			if( m_confirmationAnim != null )
			{
				AnimationState confirmationAnimationState = m_confirmationAnim[c_animClipNameConfirmationOutro];
				AnimationClip confirmationAnimationClip = m_confirmationAnim.GetClip(c_animClipNameConfirmationOutro);
				if(confirmationAnimationClip != null && confirmationAnimationState != null)
				{
					confirmationAnimation = ActiveAnimation.Play(m_confirmationAnim,c_animClipNameConfirmationOutro, AnimationOrTween.Direction.Forward);
					confirmationAnimationLength = confirmationAnimationState.length;
				}
			}

			ActiveAnimation animationToPlay = null;
			if(ghostAnimation == null && confirmationAnimation != null)
			{
				animationToPlay = confirmationAnimation;
			}
			else if(ghostAnimation != null && confirmationAnimation == null)
			{
				animationToPlay = ghostAnimation;
			}
			else if(ghostAnimation != null && confirmationAnimation != null)
			{
				// The longer outro carries the unload callback so the scene stays until both have
				// finished. For example, ghost at 0.8 s and confirmation at 0.5 s picks ghost, and
				// a tie picks confirmation. If neither outro plays, no callback is set.
				if(ghostAnimationTimeLength > confirmationAnimationLength)
				{
					animationToPlay = ghostAnimation;
				}
				else
				{
					animationToPlay = confirmationAnimation;
				}
			}

			if(animationToPlay != null)
			{
				animationToPlay.callWhenFinished = "UnloadPopupDialog";
				animationToPlay.eventReceiver = gameObject;
			}
		}

		
		
		if(m_backgroundAlphaTween != null)
			m_backgroundAlphaTween.Play(false);
	}

	
	/// <summary>
	/// Follows the same outro steps as Close but runs no button callback and no tutorial exit. It
	/// then unloads the scene directly at the end instead of relying only on the outro callback.
	/// </summary>
	public void ForceClose()
	{
        if (s_poSingleton == this)
            s_poSingleton = null;

        Debug.Log("Force Close!");

		if(Time.timeScale == 0)
		{
			m_confirmationTween.Play(false);
			m_ghostTween.Play(false);
			m_ghostTween.callWhenFinished = "UnloadPopupDialog";
			m_ghostTween.eventReceiver = gameObject;
		}
		else
		{
			ActiveAnimation ghostAnimation = null;
			ActiveAnimation confirmationAnimation = null;
			
			float ghostAnimationTimeLength = 0f;
			float confirmationAnimationLength = 0f;
			
			
			
			AudioManager.vPlayUISound(m_SoundButtonSelect,0.35f,1f);
			AudioManager.vPlayUISound(m_SoundPopupPanelDismiss,0.35f,1f);
			
			if( m_ghostAnim != null )
			{
				AnimationState ghostAnimationState = m_ghostAnim[c_animClipNameGhostOutro];
				AnimationClip ghostAnimationClip = m_ghostAnim.GetClip(c_animClipNameGhostOutro);
				if(ghostAnimationClip != null && ghostAnimationState != null)
				{
					ghostAnimation = ActiveAnimation.Play(m_ghostAnim,c_animClipNameGhostOutro, AnimationOrTween.Direction.Forward);
					ghostAnimationTimeLength = ghostAnimationState.length;
				}
			}
			
			if( m_confirmationAnim != null )
			{
				AnimationState confirmationAnimationState = m_confirmationAnim[c_animClipNameConfirmationOutro];
				AnimationClip confirmationAnimationClip = m_confirmationAnim.GetClip(c_animClipNameConfirmationOutro);
				if(confirmationAnimationClip != null && confirmationAnimationState != null)
				{
					confirmationAnimation = ActiveAnimation.Play(m_confirmationAnim,c_animClipNameConfirmationOutro, AnimationOrTween.Direction.Forward);
					confirmationAnimationLength = confirmationAnimationState.length;
				}
			}
			
			ActiveAnimation animationToPlay = null;
			if(ghostAnimation == null && confirmationAnimation != null)
			{
				animationToPlay = confirmationAnimation;
			}
			else if(ghostAnimation != null && confirmationAnimation == null)
			{
				animationToPlay = ghostAnimation;
			}
			else if(ghostAnimation != null && confirmationAnimation != null)
			{
				if(ghostAnimationTimeLength > confirmationAnimationLength)
				{
					animationToPlay = ghostAnimation;
				}
				else
				{
					animationToPlay = confirmationAnimation;
				}
			}
			
			if(animationToPlay != null)
			{
				animationToPlay.callWhenFinished = "UnloadPopupDialog";
				animationToPlay.eventReceiver = gameObject;
			}
		}
		
		
		
		if(m_backgroundAlphaTween != null)
			m_backgroundAlphaTween.Play(false);

		SceneManager.UnloadScene(c_sceneName);
	}
	
	
	
	/// <summary>
	/// Target of the finish callbacks set in Close and ForceClose, which invoke it by name.
	/// </summary>
	void UnloadPopupDialog()
	{
		SceneManager.UnloadScene(c_sceneName);
	}
}
