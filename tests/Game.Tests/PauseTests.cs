using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// Pausing a run (HUD.PauseGame and PauseMenu, J15): the pause menu replaces the HUD and stops
	/// the game clock and the sound; it resumes, restarts or quits to the main menu.
	public class PauseTests : MenuAndRunWorld
	{
		private MainMenuScreen m_Menu;

		/// A run started from the menu, with ads on, and its pause menu open.
		private HUD PausedRun()
		{
			StartGame();
			PersistentData.bHasRemovedAds = false;
			m_Menu = LoadFrontendScene();
			HUD hud = LoadGameplayScene();
			StartRun(m_Menu);
			Click(hud.m_pauseButton);
			Assert.True(hud.m_pauseMenu.gameObject.activeSelf);
			return hud;
		}

		private static void SuspendAndResumeApp()
		{
			GameObject persistentData = GameObject.Find("PersistentData");
			persistentData.SendMessage("OnApplicationPause", true);
			Assert.True(AudioListener.pause);
			persistentData.SendMessage("OnApplicationPause", false);
		}

		private static bool FlurryLogged(string endCondition)
		{
			KeyValuePair<string, string> parameter = new KeyValuePair<string, string>("EndCondition", endCondition);
			return FlurryAgent.Instance.loggedEvents.Any(e => e.name == "GameplayTime_Flurry" && e.parameters.Contains(parameter));
		}

		[Fact]
		public void PauseStopsTheRunAndResumeStartsItAgain()
		{
			HUD hud = PausedRun();
			PauseMenu pause = hud.m_pauseMenu;
			Assert.False(hud.gameObject.activeSelf);
			Assert.Equal(0f, Time.timeScale);
			Assert.True(AudioListener.pause);
			Assert.False(AdMob.isBannerShowing);
			float time = Time.time;
			FrameLoop.Run(10);
			Assert.Equal(time, Time.time);

			Click(pause.m_resumeBtn);
			Assert.False(pause.gameObject.activeSelf);
			Assert.True(hud.gameObject.activeSelf);
			Assert.Equal(1f, Time.timeScale);
			Assert.False(AudioListener.pause);
			Assert.True(AdMob.isBannerShowing);
			FrameLoop.Step();
			Assert.True(Time.time > time);

			// The app suspended and resumed during play comes back paused, and silent.
			SuspendAndResumeApp();
			Assert.True(pause.gameObject.activeSelf);
			Assert.Equal(0f, Time.timeScale);
			Assert.True(AudioListener.pause);
		}

		[Fact]
		public void PauseMenuCheckboxesMuteTheSoundAndTheMusic()
		{
			PauseMenu pause = PausedRun().m_pauseMenu;
			FrameLoop.Step();
			Assert.False(pause.m_SoundCheckbox.isChecked);
			Assert.False(pause.m_MusicCheckbox.isChecked);

			Click(pause.m_SoundCheckbox.gameObject);
			Assert.False(AudioManager.getSoundEnabledState());
			Assert.True(AudioManager.getMusicEnabledState());
			Click(pause.m_MusicCheckbox.gameObject);
			Assert.False(AudioManager.getMusicEnabledState());
			Assert.True(pause.m_SoundCheckbox.isChecked);
			Assert.True(pause.m_MusicCheckbox.isChecked);
		}

		[Fact]
		public void RestartStartsTheRunAfresh()
		{
			HUD hud = PausedRun();
			SessionData.vAddCoins(5);
			Assert.Equal(5, SessionData.nGetCoins());

			Click(hud.m_pauseMenu.m_restartLvl);
			Assert.True(hud.gameObject.activeSelf);
			Assert.False(hud.m_pauseMenu.gameObject.activeSelf);
			Assert.Equal(1f, Time.timeScale);
			Assert.True(SessionData.bGameReady());
			Assert.Equal(0, SessionData.nGetCoins());
			Assert.Equal("Gameplay Camera", CameraManager.Instance().GetActiveCamera().name);
			Assert.True(FlurryLogged("Restart"));
		}

		[Fact]
		public void QuitFadesOutToTheMainMenuWithoutSaving()
		{
			HUD hud = PausedRun();
			GameObject frontend = m_Menu.transform.parent.gameObject;
			DeleteSave();

			Click(hud.m_pauseMenu.m_homeBtn);
			Assert.False(hud.m_pauseMenu.m_resumeBtn.GetComponent<Collider>().enabled);
			// The fade to black (1 s) runs while the game clock is stopped.
			FrameLoop.Run(30);
			Assert.False(frontend.activeSelf);
			Assert.True(FrameLoop.RunUntil(() => frontend.activeSelf, 60));
			Assert.False(SessionData.bGameReady());
			Assert.Equal(1f, Time.timeScale);
			Assert.False(AudioListener.pause);
			Assert.Equal("Menu Camera", CameraManager.Instance().GetActiveCamera().name);
			Assert.False(AdMob.isBannerShowing);
			Assert.True(FlurryLogged("Quit"));
			Assert.False(File.Exists(SaveFile));
			FrameLoop.Step();
			Assert.True(m_Menu.m_startGameButtonCollider.gameObject.activeSelf);

			// Out of play, the app resumed from a suspension is not paused.
			SuspendAndResumeApp();
			Assert.False(hud.m_pauseMenu.gameObject.activeSelf);
			Assert.False(AudioListener.pause);
		}
	}
}
