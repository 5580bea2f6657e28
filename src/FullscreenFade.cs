/*
 * Covers the screen with a sprite whose color is tweened between transparent and a chosen color,
 * through static calls that act on the instance registered in Start. FadeTo and FadeFrom share
 * ConfigureTween to set the tween's duration and finish callback, then set its end colors and
 * reset it. FadeToBlack with no callback targets this object's FadeFromBlackDefaultCallback, so a
 * plain fade to black is followed by a fade back in. Static calls made before Start do nothing.
 */
using UnityEngine;

[RequireComponent(typeof(TweenColor))]
[RequireComponent(typeof(UISprite))]
public class FullscreenFade : CBaseComponent
{
	// ############################################################
	// ########## CONSTANTS #######################################
	// ############################################################

	private const string	c_szAARScene					= "AAR";
	private const string	c_szMissionCompleteScreenScene	= "MissionCompleteScreen";
	private const string	c_szChallengeCompleteScreenScene = "ChallengeComplete";


	// ############################################################
	// ########## PUBLIC MEMBERS ##################################
	// ############################################################
	
	public bool m_test;
	
	/// <summary>
	/// Used when a fade-out gets a duration of zero or less, so FadeToBlack() with no arguments
	/// lasts one second.
	/// </summary>
	public float	m_defaultFadeOutDuration			= 1f;
	/// <summary>
	/// Used for fade-ins with a non-positive duration, so FadeFromBlack() lasts half a second.
	/// </summary>
	public float	m_defaultFadeInDuration				= 0.5f;
	
	// ############################################################
	// ########## PRIVATE MEMBERS #################################
	// ############################################################
	
	private UISprite	m_sprite						= null;
	private TweenColor	m_tween							= null;
	/// <summary>
	/// Each instance assigns itself here in Start, so the static calls act on the last one started.
	/// </summary>
	private static FullscreenFade			s_poSingleton			= null;
	
	public static FullscreenFade poGetInstance()
	{
		return s_poSingleton;
	}
	
	
	// ############################################################
	// ########## STATIC FUNCTIONS ################################
	// ############################################################
	
	public static void FadeTo(Color toColor, float duration, string callWhenFinished, GameObject eventReceiver)
	{
		if (s_poSingleton)
		{
			if (duration <= 0f)
				duration = s_poSingleton.m_defaultFadeOutDuration;
			
			s_poSingleton.ConfigureTween(duration, callWhenFinished, eventReceiver);
			
			// A fade-out always starts from fully transparent, whatever the overlay's current
			// color.
			s_poSingleton.m_tween.from	= Color.clear;
			s_poSingleton.m_tween.to	= toColor;
			// Reset comes after the new settings so the tween starts over with them.
			s_poSingleton.m_tween.Reset();
		}
	}
	
	public static void FadeToBlack(string callWhenFinished = "", GameObject eventReceiver = null, float duration = 0f)
	{
		if (string.IsNullOrEmpty(callWhenFinished))
			callWhenFinished = "FadeFromBlackDefaultCallback";
		// With no singleton the receiver stays null, and FadeTo then ignores the call anyway.
		if (eventReceiver == null && s_poSingleton)
			eventReceiver = s_poSingleton.gameObject;
		
		FadeTo(Color.black, duration, callWhenFinished, eventReceiver);
	}
	
	public static void FadeFrom(Color fromColor, float duration, string callWhenFinished, GameObject eventReceiver)
	{
		if (s_poSingleton)
		{
			if (duration <= 0f)
				duration = s_poSingleton.m_defaultFadeInDuration;
			
			s_poSingleton.ConfigureTween(duration, callWhenFinished, eventReceiver);
			
			s_poSingleton.m_tween.from	= fromColor;
			s_poSingleton.m_tween.to	= Color.clear;
			s_poSingleton.m_tween.Reset();
		}
	}
	
	public static void FadeFromBlack(string callWhenFinished = "", GameObject eventReceiver = null, float duration = 0f)
	{
		// The default empty callback replaces any earlier one, so the fade-in does not chain into
		// another fade.
		FadeFrom(Color.black, duration, callWhenFinished, eventReceiver);
	}
	
	public void FadeFromBlackDefaultCallback()
	{
		FadeFromBlack(string.Empty, null, 0f);
	}
	
	public void PublicFadeToBlack()
	{
		FadeToBlack(string.Empty, null, 0f);
	}
	
	
	// ############################################################
	// ########## NON-PUBLIC FUNCTIONS ############################
	// ############################################################
	
	private void ConfigureTween(float duration, string callWhenFinished, GameObject eventReceiver)
	{
		if (s_poSingleton)
		{
			s_poSingleton.m_tween.enabled		= true;
			
			s_poSingleton.m_tween.duration		= duration;
			s_poSingleton.m_tween.callWhenFinished	= callWhenFinished;
			s_poSingleton.m_tween.eventReceiver		= eventReceiver;
		}
	}
	
	
	// ############################################################
	// ########## MONO FUNCTIONS ##################################
	// ############################################################
	
	void Start()
	{
		s_poSingleton = this;
		
		m_sprite = GetComponent<UISprite>();
		// The overlay starts transparent with the tween disabled, leaving the screen uncovered
		// until the first fade.
		m_sprite.color = Color.clear;
		
		m_tween = GetComponent<TweenColor>();
		m_tween.enabled = false;
	}
	
	void Update()
	{
		if (m_test)
		{
			FadeToBlack(string.Empty, null, 0f);
			// Cleared after one use so the test fade fires once rather than every frame.
			m_test = false;
		}
	}
}
