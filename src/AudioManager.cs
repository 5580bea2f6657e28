using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Plays the music cues, the UI sounds and the manager-owned gameplay sounds, fades and ducks the
/// listener, and keeps the sound and music switches. The static interface does nothing while no
/// AudioManager exists, except the switches, which live in PlayerPrefs.
/// </summary>
public class AudioManager : CBaseComponent
{
	public enum LoopingMusicCue
	{
		FrontEnd,
		Gameplay,
		AAR,
	}

	public enum MusicFadeType
	{
		In,
		Out,
	}


	//
	// member accessible:
	//

	// Music; a cue without a clip stays silent.
	public AudioClip m_MusicFrontEnd;
	public AudioClip m_MusicGameplay;
	public AudioClip m_MusicAAR;
	public AudioClip m_MusicIntroCinema;

	// Gameplay sounds.
	public AudioClip m_SoundGameOverStinger;
	public AudioClip m_SoundPowerUpWarning;
	public AudioClip m_SoundSuperCoin;
	public AudioClip m_SoundMaxMultiplier;
	public AudioClip m_SoundMultiplierIncrease;
	public AudioClip m_SoundMultiplierReset;

	// Listener volume while a tutorial ducks the game.
	public float m_DuckVolume = 0.5f;


	//
	// statics:
	//

	private const string c_szSoundEnabledKey = "AudioSoundEnabled";
	private const string c_szMusicEnabledKey = "AudioMusicEnabled";

	// Fades count frames at the rate SceneManager asks for (Application.targetFrameRate).
	private const float c_fFramesPerSecond = 60.0f;
	private const float c_fDuckSeconds = 0.25f;

	// Each multiplier step raises the increase sound's pitch by this much.
	private const float c_fMultiplierPitchStep = 0.05f;

	private static AudioManager s_poSingleton = null;


	//
	// members:
	//

	private List<AudioSource> m_RegisteredSources = new List<AudioSource>();
	private AudioSource m_MusicSource;
	private AudioSource m_UISource;
	private AudioSource m_UILoopSource;
	private AudioSource m_SFXSource;
	private AudioSource m_WarningSource;
	private AudioHelper.AudioSourceContainer m_CoinSFX;

	private LoopingMusicCue m_eCurrentCue;
	private bool m_bCueActive = false;
	private bool m_bJitterbeanActive = false;
	private int m_nPowerUpCount = 0;
	private FadeData m_MusicFade;
	private FadeData m_ListenerFade;
	private float m_fLastRealTime;


	//
	// singleton access:
	//

	public static AudioManager poGetInstance()
	{
		return s_poSingleton;
	}	// poGetInstance


	//
	// switches:
	//

	public static bool getSoundEnabledState()
	{
		return (PlayerPrefs.GetInt(c_szSoundEnabledKey, 1) != 0);
	}


	public static bool getMusicEnabledState()
	{
		return (PlayerPrefs.GetInt(c_szMusicEnabledKey, 1) != 0);
	}


	public static void vSetSoundEnabled(bool bEnabled)
	{
		// Saved at once, so the switch survives a restart without waiting for the game's save.
		PlayerPrefs.SetInt(c_szSoundEnabledKey, bEnabled ? 1 : 0);
		PlayerPrefs.Save();
		if (s_poSingleton)
		{
			s_poSingleton.vApplySoundState();
		}
	}


	public static void vSetMusicEnabled(bool bEnabled)
	{
		PlayerPrefs.SetInt(c_szMusicEnabledKey, bEnabled ? 1 : 0);
		PlayerPrefs.Save();
		if (s_poSingleton)
		{
			s_poSingleton.vApplyMusicState();
		}
	}


	//
	// sources:
	//

	/// <summary>
	/// The sound switch mutes the registered sources along with the manager's own.
	/// </summary>
	public static void vRegisterAudioSource(AudioSource poSource)
	{
		if (!s_poSingleton || !poSource)
		{
			return;
		}
		s_poSingleton.vForgetDestroyedSources();
		if (!s_poSingleton.m_RegisteredSources.Contains(poSource))
		{
			s_poSingleton.m_RegisteredSources.Add(poSource);
		}
		poSource.mute = !getSoundEnabledState();
	}


	//
	// UI sounds:
	//

	public static void vPlayUISound(AudioClip poClip, float fVolume = 1f, float fPitch = 1f)
	{
		if (!s_poSingleton || !poClip)
		{
			return;
		}
		s_poSingleton.m_UISource.pitch = fPitch;
		s_poSingleton.m_UISource.PlayOneShot(poClip, fVolume);
	}


	public static void vKillUISounds()
	{
		if (!s_poSingleton)
		{
			return;
		}
		s_poSingleton.m_UISource.Stop();
		s_poSingleton.m_UILoopSource.Stop();
	}


	public static void vPlayCoinIncrementLoop(AudioClip poClip)
	{
		if (!s_poSingleton || !poClip)
		{
			return;
		}
		s_poSingleton.m_UILoopSource.clip = poClip;
		s_poSingleton.m_UILoopSource.Play();
	}


	/// <summary>
	/// The loop has a source of its own, so stopping it leaves the UI one-shots playing.
	/// </summary>
	public static void vStopLoopingUISound()
	{
		if (!s_poSingleton)
		{
			return;
		}
		s_poSingleton.m_UILoopSource.Stop();
	}


	//
	// music:
	//

	/// <summary>
	/// Asking for the cue that is already playing leaves it playing where it is (menus ask for
	/// theirs on every visit); stop it first to start it over.
	/// </summary>
	public static void vPlayLoopingMusicCue(LoopingMusicCue eCue)
	{
		if (s_poSingleton)
		{
			s_poSingleton.vStartCue(eCue, 0.0f);
		}
	}


	public static void vFadeInLoopingMusicCue(LoopingMusicCue eCue, float fSeconds)
	{
		if (s_poSingleton)
		{
			s_poSingleton.vStartCue(eCue, fSeconds);
		}
	}


	public static void vStopCurrentLoopingMusicCue()
	{
		if (s_poSingleton)
		{
			s_poSingleton.vStopCue();
		}
	}


	/// <summary>
	/// The intro's music plays once and is no cue, so the music switch does not bring it back.
	/// </summary>
	public static void vPlayIntroCinema()
	{
		if (!s_poSingleton)
		{
			return;
		}
		s_poSingleton.vStopCue();
		AudioSource poMusic = s_poSingleton.m_MusicSource;
		poMusic.clip = s_poSingleton.m_MusicIntroCinema;
		poMusic.loop = false;
		poMusic.volume = 1.0f;
		if (getMusicEnabledState() && poMusic.clip)
		{
			poMusic.Play();
		}
	}


	/// <summary>
	/// The music fades out over fSeconds and its cue ends; the stinger plays over it.
	/// </summary>
	public static void vPlayGameOverStingerAndFade(float fSeconds)
	{
		if (!s_poSingleton)
		{
			return;
		}
		s_poSingleton.vPlaySFX(s_poSingleton.m_SoundGameOverStinger, 1.0f);
		vStartFade(ref s_poSingleton.m_MusicFade, false, s_poSingleton.m_MusicSource.volume, 0.0f, fSeconds);
		s_poSingleton.vStepFades(0.0f);
	}


	/// <summary>
	/// Called when the app is suspended or resumed: a cue the system stopped starts again.
	/// </summary>
	public static void vUpdateMusicPlaybackState()
	{
		if (s_poSingleton)
		{
			s_poSingleton.vApplyMusicState();
		}
	}


	/// <summary>
	/// Called when the pause menu closes, after the listener is unpaused.
	/// </summary>
	public static void vRestartSuspendedMusic()
	{
		if (s_poSingleton)
		{
			s_poSingleton.vApplyMusicState();
		}
	}


	//
	// listener:
	//

	/// <summary>
	/// In brings the listener back to full volume, Out to silence. The fade runs on real time, as
	/// the pause menu asks for one while the game clock is stopped.
	/// </summary>
	public static void vFadeAudioListener(MusicFadeType eType, float fSeconds)
	{
		if (!s_poSingleton)
		{
			return;
		}
		bool bFadeIn = (eType == MusicFadeType.In);
		vStartFade(ref s_poSingleton.m_ListenerFade, bFadeIn, AudioListener.volume, bFadeIn ? 1.0f : 0.0f, fSeconds);
		s_poSingleton.vStepFades(0.0f);
	}


	public static void vDuckAudioListener(bool bDuck)
	{
		if (!s_poSingleton)
		{
			return;
		}
		vStartFade(ref s_poSingleton.m_ListenerFade, !bDuck, AudioListener.volume, bDuck ? s_poSingleton.m_DuckVolume : 1.0f, c_fDuckSeconds);
	}


	//
	// power-ups:
	//

	/// <summary>
	/// Counts the power-ups whose warning is sounding; the warning loop plays while any is.
	/// </summary>
	public static void vSetPowerUpEnable(bool bEnable)
	{
		if (!s_poSingleton)
		{
			return;
		}
		if (bEnable)
		{
			++s_poSingleton.m_nPowerUpCount;
		}
		else if (s_poSingleton.m_nPowerUpCount > 0)
		{
			--s_poSingleton.m_nPowerUpCount;
		}
		s_poSingleton.vUpdatePowerUpWarning();
	}


	public static void vResetPowerUpCount()
	{
		if (!s_poSingleton)
		{
			return;
		}
		s_poSingleton.m_nPowerUpCount = 0;
		s_poSingleton.vUpdatePowerUpWarning();
	}


	/// <summary>
	/// While the Jitterbean slows the game down, the music slows with it.
	/// </summary>
	public static void vStartJitterbeanAudioEvent()
	{
		if (s_poSingleton)
		{
			s_poSingleton.m_bJitterbeanActive = true;
		}
	}


	public static void vFinishJitterbeanAudioEvent()
	{
		if (s_poSingleton)
		{
			s_poSingleton.m_bJitterbeanActive = false;
			s_poSingleton.m_MusicSource.pitch = 1.0f;
		}
	}


	//
	// gameplay sounds:
	//

	/// <summary>
	/// The clip is placed in the world, so the sound switch is checked here rather than by a mute.
	/// </summary>
	public static void vPlaySFXAtPoint(AudioHelper.AudioClipContainer oSound, Transform poTransform, float fVolume = 1f)
	{
		if (!s_poSingleton || !getSoundEnabledState() || oSound == null || oSound.m_audioClips == null || !poTransform)
		{
			return;
		}
		AudioClip poClip = oSound.getAudioClip();
		if (poClip)
		{
			oSound.setLastPlayedClip(poClip);
			AudioSource.PlayClipAtPoint(poClip, poTransform.position, fVolume);
		}
	}


	/// <summary>
	/// Coins come in bursts: they share one source, where the containers' priorities decide, panned
	/// toward the coin's side of the screen.
	/// </summary>
	public static void vPlayCoinCollectSFX(AudioHelper.AudioClipContainer oSound, Transform poTransform)
	{
		if (!s_poSingleton || oSound == null || oSound.m_audioClips == null)
		{
			return;
		}
		float fPan = 0.0f;
		Camera poCamera = Camera.main;
		if (poCamera && poTransform)
		{
			fPan = Mathf.Clamp(poCamera.WorldToViewportPoint(poTransform.position).x * 2.0f - 1.0f, -1.0f, 1.0f);
		}
		s_poSingleton.m_CoinSFX.vPlay2DSoundFromContainer(oSound, fPan);
	}


	public static void vPlaySuperCoinSFX()
	{
		if (s_poSingleton)
		{
			s_poSingleton.vPlaySFX(s_poSingleton.m_SoundSuperCoin, 1.0f);
		}
	}


	public static void vPlayMaxMultiplierSound()
	{
		if (s_poSingleton)
		{
			s_poSingleton.vPlaySFX(s_poSingleton.m_SoundMaxMultiplier, 1.0f);
		}
	}


	/// <summary>
	/// The pitch rises with the multiplier: x1 plays at 1, x5 at 1.2.
	/// </summary>
	public static void vPlayMultiplierIncreaseSound(float fMultiplier)
	{
		if (s_poSingleton)
		{
			s_poSingleton.vPlaySFX(s_poSingleton.m_SoundMultiplierIncrease, 1.0f + (fMultiplier - 1.0f) * c_fMultiplierPitchStep);
		}
	}


	public static void vPlayMultiplierResetSound()
	{
		if (s_poSingleton)
		{
			s_poSingleton.vPlaySFX(s_poSingleton.m_SoundMultiplierReset, 1.0f);
		}
	}


	//
	// interface:
	//

	private void Awake()
	{
		// A second instance removes only this component and leaves the first singleton in place.
		if (s_poSingleton)
		{
			Object.Destroy(this);
			return;
		}
		s_poSingleton = this;

		// UI sounds ignore the listener pause, so the pause menu's buttons are heard.
		m_MusicSource = poAddSource(true, false);
		m_UISource = poAddSource(false, true);
		m_UILoopSource = poAddSource(true, true);
		m_SFXSource = poAddSource(false, false);
		m_WarningSource = poAddSource(true, false);
		m_CoinSFX = new AudioHelper.AudioSourceContainer();
		m_CoinSFX.m_AudioSource = poAddSource(false, false);

		m_fLastRealTime = Time.realtimeSinceStartup;
		vApplySoundState();
	}	// Awake


	private void Update()
	{
		// Real time, as the game clock stops while paused.
		float fRealTime = Time.realtimeSinceStartup;
		vStepFades((fRealTime - m_fLastRealTime) * c_fFramesPerSecond);
		m_fLastRealTime = fRealTime;

		// A stopped clock (pause) leaves the pitch as it was.
		if (m_bJitterbeanActive && Time.timeScale > 0.0f)
		{
			m_MusicSource.pitch = Time.timeScale;
		}
	}	// Update


	private AudioSource poAddSource(bool bLoop, bool bIgnoreListenerPause)
	{
		AudioSource poSource = _gameobject.AddComponent<AudioSource>();
		poSource.loop = bLoop;
		poSource.ignoreListenerPause = bIgnoreListenerPause;
		return poSource;
	}


	private void vForgetDestroyedSources()
	{
		// Sources go with their scenes and are never unregistered.
		for (int i = m_RegisteredSources.Count - 1; i >= 0; --i)
		{
			if (!m_RegisteredSources[i])
			{
				m_RegisteredSources.RemoveAt(i);
			}
		}
	}


	private void vApplySoundState()
	{
		bool bMute = !getSoundEnabledState();
		m_UISource.mute = bMute;
		m_UILoopSource.mute = bMute;
		m_SFXSource.mute = bMute;
		m_WarningSource.mute = bMute;
		m_CoinSFX.m_AudioSource.mute = bMute;
		vForgetDestroyedSources();
		foreach (AudioSource poSource in m_RegisteredSources)
		{
			poSource.mute = bMute;
		}
	}


	/// <summary>
	/// Music off stops the music; music on starts the current cue again if it is not playing.
	/// </summary>
	private void vApplyMusicState()
	{
		if (!getMusicEnabledState())
		{
			m_MusicSource.Stop();
			return;
		}
		if (m_bCueActive && !m_MusicSource.isPlaying && m_MusicSource.clip)
		{
			m_MusicSource.Play();
		}
	}


	private void vStartCue(LoopingMusicCue eCue, float fFadeSeconds)
	{
		if (!m_bCueActive || m_eCurrentCue != eCue || !m_MusicSource.isPlaying)
		{
			vStopCue();
			m_eCurrentCue = eCue;
			m_bCueActive = true;
			switch (eCue)
			{
			case LoopingMusicCue.FrontEnd:	m_MusicSource.clip = m_MusicFrontEnd;	break;
			case LoopingMusicCue.Gameplay:	m_MusicSource.clip = m_MusicGameplay;	break;
			case LoopingMusicCue.AAR:		m_MusicSource.clip = m_MusicAAR;		break;
			}
			m_MusicSource.loop = true;
			m_MusicSource.volume = 0.0f;
			vApplyMusicState();
		}
		// A cue fading out (game over) fades back in from where it is.
		vStartFade(ref m_MusicFade, true, m_MusicSource.volume, 1.0f, fFadeSeconds);
		vStepFades(0.0f);
	}


	private void vStopCue()
	{
		m_bCueActive = false;
		m_bJitterbeanActive = false;
		m_MusicFade.fadeInProgress = false;
		m_MusicSource.Stop();
		m_MusicSource.pitch = 1.0f;
	}


	private void vUpdatePowerUpWarning()
	{
		if (m_nPowerUpCount <= 0)
		{
			m_WarningSource.Stop();
		}
		else if (!m_WarningSource.isPlaying && m_SoundPowerUpWarning)
		{
			m_WarningSource.clip = m_SoundPowerUpWarning;
			m_WarningSource.Play();
		}
	}


	private void vPlaySFX(AudioClip poClip, float fPitch)
	{
		if (poClip)
		{
			m_SFXSource.pitch = fPitch;
			m_SFXSource.PlayOneShot(poClip);
		}
	}


	//
	// fades:
	//

	/// <summary>
	/// A fade of no length reaches its target at the next step.
	/// </summary>
	private static void vStartFade(ref FadeData oFade, bool bFadeIn, float fFrom, float fTo, float fSeconds)
	{
		oFade.fadeTypeIsFadeIn = bFadeIn;
		oFade.initialVolume = fFrom;
		oFade.targetVolume = fTo;
		oFade.fadeDurationInFrames = Mathf.Max(0.0f, fSeconds * c_fFramesPerSecond);
		oFade.fadeTimer = 0.0f;
		oFade.fadeInProgress = true;
	}


	private void vStepFades(float fFrames)
	{
		if (m_MusicFade.fadeInProgress)
		{
			m_MusicSource.volume = fStepFade(ref m_MusicFade, fFrames);
			// A finished fade-out ends the cue.
			if (!m_MusicFade.fadeInProgress && !m_MusicFade.fadeTypeIsFadeIn)
			{
				vStopCue();
			}
		}
		if (m_ListenerFade.fadeInProgress)
		{
			AudioListener.volume = fStepFade(ref m_ListenerFade, fFrames);
		}
	}


	private static float fStepFade(ref FadeData oFade, float fFrames)
	{
		oFade.fadeTimer += fFrames;
		if (oFade.fadeTimer >= oFade.fadeDurationInFrames)
		{
			oFade.fadeInProgress = false;
			return oFade.targetVolume;
		}
		return Mathf.Lerp(oFade.initialVolume, oFade.targetVolume, oFade.fadeTimer / oFade.fadeDurationInFrames);
	}
}
