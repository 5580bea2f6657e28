/*
 * Tests AudioManager through its static calls. The first test checks that sound switched off is
 * read back from PlayerPrefs after a restart, that it mutes a source registered later, and that
 * music stays on. The second test checks the power-up warning's count of requests.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class AudioManagerTests : World
	{
		[Fact]
		public void SoundSwitchedOffStaysOffAfterPlayerPrefsAreReadBack()
		{
			new GameObject("AudioManager").AddComponent<AudioManager>();
			// What MainMenuScreen.SetSoundEnabled and PauseMenu.ToggleSoundEnabled call.
			AudioManager.vSetSoundEnabled(false);

			// A restart: every object goes, and PlayerPrefs are read back from their file.
			vRestart();
			new GameObject("AudioManager").AddComponent<AudioManager>();
			AudioSource poSource = new GameObject("Source").AddComponent<AudioSource>();
			AudioManager.vRegisterAudioSource(poSource);

			Assert.False(AudioManager.getSoundEnabledState());
			Assert.True(poSource.mute);
			Assert.True(AudioManager.getMusicEnabledState());
		}

		[Fact]
		public void PowerUpWarningPlaysWhileAnyWarningIsCountedAndResetStopsIt()
		{
			AudioManager poManager = new GameObject("AudioManager").AddComponent<AudioManager>();
			poManager.m_SoundPowerUpWarning = AudioClip.Create("Warning", 44100, 1, 44100, false);

			AudioManager.vSetPowerUpEnable(true);
			AudioManager.vSetPowerUpEnable(true);
			// Two requests on and one off leave a count of one, so the warning must still be
			// playing.
			AudioManager.vSetPowerUpEnable(false);
			Assert.True(bWarningPlaying(poManager));

			AudioManager.vResetPowerUpCount();
			Assert.False(bWarningPlaying(poManager));
		}

		private static bool bWarningPlaying(AudioManager poManager)
		{
			// Every AudioSource on the manager's object is checked, because the test holds no
			// reference to the one playing the warning.
			foreach (AudioSource poSource in poManager.GetComponents<AudioSource>())
			{
				if (poSource.isPlaying && poSource.clip == poManager.m_SoundPowerUpWarning)
				{
					return true;
				}
			}
			return false;
		}
	}
}
