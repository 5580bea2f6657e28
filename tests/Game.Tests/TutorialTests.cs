using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// The tutorials (TutorialManager, J32): the first time the runner meets an entity, the run
	/// pauses and the TutorialInGame scene shows the gesture; the gesture completes the tutorial.
	/// The menu's TutorialScreen resets them and turns them on or off.
	public class TutorialTests : MenuAndRunWorld
	{
		/// The Startup scene's TutorialManager knows the blood pig's tutorial, shown once the pig is on
		/// screen.
		private static void SetUpPigTutorial()
		{
			TutorialManager.TutorialData pig = new TutorialManager.TutorialData();
			pig.m_TutorialObject = ETutorialObject.BloodPig;
			pig.m_TriggerScreenPercentX = 0.8f;
			pig.m_AllowTouchRaycast = true;
			GameObject.Find("TutorialManager").GetComponent<TutorialManager>().m_TutorialData = new[] { pig };
		}

		/// The TutorialInGame scene: the ghost that brings the tutorial in and takes it away.
		private static void LoadTutorialInGameScene()
		{
			GameObject root = SceneRoot("TutorialInGame");
			TutorialScreenInGame screen = Add<TutorialScreenInGame>("TutorialScreenInGame", root);
			screen.m_ghostAnimation = AddClips(Child("Ghost", screen.gameObject), 0.5f, "GhostIntro", "GhostOutro");
			root.SetActive(true);
		}

		/// The TutorialScreen scene the menu loads: the progress bar, the reset button, the
		/// tutorials checkbox and the exit button.
		private static TutorialScreen LoadTutorialScreen()
		{
			GameObject root = SceneRoot("TutorialScreen");
			GameObject go = Child("TutorialScreen", root);
			TutorialScreen screen = go.AddComponent<TutorialScreen>();
			screen.m_progressSlider = Add<UISlider>("Progress", go);
			screen.m_progressSlider.thumb = Child("Thumb", screen.m_progressSlider.gameObject).transform;
			screen.m_ResetButtonCollider = Button("ResetButton", go, go, "ResetAllTutorials").GetComponent<Collider>();
			screen.m_ResetButtonCollider.gameObject.AddComponent<UIButton>();
			screen.m_toggleTutorialsCheckbox = Add<ToggleTutorialsCheckbox>("TutorialsCheckbox", go);
			screen.m_toggleTutorialsCheckbox.GetComponent<UICheckbox>().functionName = "SetTutorialsEnabled";
			screen.m_exitButton = Button("ExitButton", go, go, "CloseTutorial");
			root.SetActive(true);
			FrameLoop.Step();
			return screen;
		}

		[Fact]
		public void FirstPigPausesTheRunUntilItsGestureIsMade()
		{
			StartGame();
			SetUpPigTutorial();
			MainMenuScreen menu = LoadFrontendScene();
			HUD hud = LoadGameplayScene();
			StartRun(menu);
			GameObject pig = new GameObject("Pig");
			pig.transform.position = Camera.main.transform.position + 10f * Vector3.forward;

			// As the pig does when it comes on screen.
			TutorialManager.vInitTutorial(pig.transform, ETutorialObject.BloodPig);
			Assert.True(TutorialManager.bTutorialPaused());
			Assert.True(SceneManager.isSceneLoading("TutorialInGame"));
			Assert.Same(pig.transform, LeVamp.poGetTouchRaycast().theOnlyAllowedTransform);
			FrameLoop.Step();
			Assert.Equal(0f, Time.timeScale);
			Assert.False(hud.m_pauseButton.activeSelf);

			// A gesture made before the tutorial is on screen does not count.
			Assert.False(TutorialManager.bExitTutorial(pig, ETutorialObject.BloodPig));
			Assert.True(TutorialManager.bTutorialPaused());

			LoadTutorialInGameScene();
			FrameLoop.Step();
			// The pig's gesture handler, when the player makes it.
			Assert.True(TutorialManager.bExitTutorial(pig, ETutorialObject.BloodPig));
			Assert.True(PersistentData.m_TutorialComplete[(int)ETutorialObject.BloodPig]);
			Assert.False(TutorialManager.bTutorialPaused());
			Assert.Null(LeVamp.poGetTouchRaycast().theOnlyAllowedTransform);
			FrameLoop.Step();
			Assert.Equal(1f, Time.timeScale);
			Assert.True(hud.m_pauseButton.activeSelf);
			// The ghost takes the tutorial away, then its scene goes.
			Assert.True(FrameLoop.RunUntil(() => !SceneManager.isSceneLoaded("TutorialInGame"), 60));

			// Done once, it is not shown again.
			TutorialManager.vInitTutorial(pig.transform, ETutorialObject.BloodPig);
			Assert.False(TutorialManager.bTutorialPaused());
		}

		[Fact]
		public void TutorialScreenResetsTheTutorialsAndSavesItsCheckboxOnClose()
		{
			StartGame();
			SetUpPigTutorial();
			PersistentData.m_TutorialComplete[(int)ETutorialObject.BloodPig] = true;
			PersistentData.bTutorialsAreEnabled = false;

			// The menu's tutorials button.
			MainMenuScreen menu = LoadFrontendScene();
			FrameLoop.Step();
			menu.SendMessage("DisplayTutorial");
			Assert.True(SceneManager.isSceneLoading("TutorialScreen"));
			Assert.False(menu.m_startGameButtonCollider.gameObject.activeSelf);
			TutorialScreen screen = LoadTutorialScreen();
			UICheckbox checkbox = screen.m_toggleTutorialsCheckbox.GetComponent<UICheckbox>();
			Assert.False(checkbox.isChecked);
			Assert.True(screen.m_progressSlider.sliderValue > 0f);
			Assert.True(screen.m_ResetButtonCollider.enabled);

			// Reset: every tutorial is to be shown again, and tutorials are on.
			Click(screen.m_ResetButtonCollider.gameObject);
			Assert.False(PersistentData.m_TutorialComplete[(int)ETutorialObject.BloodPig]);
			Assert.Equal(0f, screen.m_progressSlider.sliderValue);
			Assert.False(screen.m_ResetButtonCollider.enabled);
			Assert.True(PersistentData.bTutorialsAreEnabled);
			Assert.True(checkbox.isChecked);

			// Unticked, then closed: the setting is applied and saved.
			Click(checkbox.gameObject);
			Assert.False(PersistentData.bTutorialsAreEnabled);
			DeleteSave();
			Click(screen.m_exitButton);
			FrameLoop.Step();
			Assert.False(SceneManager.isSceneLoaded("TutorialScreen"));
			Assert.True(menu.m_startGameButtonCollider.gameObject.activeSelf);
			Assert.False(GameObject.Find("PersistentObjects").transform.Find("TutorialManager").gameObject.activeSelf);
			Assert.True(TutorialManager.bTutorialComplete(ETutorialObject.BloodPig));

			// The next start reads it back, and leaves the tutorials off.
			vRestart();
			StartGame();
			Assert.False(PersistentData.bTutorialsAreEnabled);
			Assert.True(FrameLoop.RunUntil(() => GameObject.Find("TutorialManager") == null, 5));
		}
	}
}
