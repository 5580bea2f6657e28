using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// The scenes of the front end and of the run, as their scene files would hold them, for the
	/// tests of the main menu, the pause menu, the tutorials and the after-action report: only the
	/// objects and fields the tested paths touch. Each scene's root is made inactive, its objects
	/// and their inspector settings are added, and it wakes as a scene load wakes it.
	public abstract class MenuAndRunWorld : World
	{
		protected string SaveFile { get { return Path.Combine(m_DataPath, "levamp.pd2"); } }

		/// No save file: whatever is on disk afterwards was saved by the code under test.
		protected void DeleteSave()
		{
			File.Delete(SaveFile);
			File.Delete(Path.Combine(m_DataPath, "levamp.ppd2"));
		}

		/// The first scene, with the main camera's clips.
		protected void StartGame()
		{
			apoStartGame();
			AddMainCameraClips();
		}

		/// The main camera's clips (art: the start has none) that the menu's camera moves play.
		protected static void AddMainCameraClips()
		{
			AddClips(Camera.main.gameObject, 0.5f, "IdleUICamera", "StartGameMainCameraTarget");
			FrameLoop.Step();
		}

		/// The Frontend scene: MainMenuScreen with its start button, audio checkboxes, logo,
		/// notifiers and the lists it keeps hidden until the sub-menu opens.
		protected static MainMenuScreen LoadFrontendScene()
		{
			GameObject root = SceneRoot("Frontend");
			GameObject screen = Child("MainMenuScreen", root);
			MainMenuScreen menu = screen.AddComponent<MainMenuScreen>();
			menu.m_UiCamera = Add<UICamera>("UICamera", screen);
			menu.m_startGameButtonCollider = Button("StartGameButton", screen, screen, "StartGame").GetComponent<Collider>();
			menu.m_startGameLabel = Add<UILabel>("StartGameLabel", screen);
			menu.m_startGameLabel.gameObject.AddComponent<TweenColor>();
			menu.m_showSubMenusButton = Button("ShowSubMenusButton", screen, screen, "EnableSubMenu").transform;
			menu.m_subMenusListContainer = Child("SubMenusListContainer", screen).transform;
			menu.m_missionList = Add<MissionMenuManager>("MissionList", screen);
			menu.m_challengeList = Add<ChallengeMenuManager>("ChallengeList", screen);
			menu.m_creditsScreen = Add<CreditsScreen>("Credits", screen);
			foreach (Component list in new Component[] { menu.m_missionList, menu.m_challengeList, menu.m_creditsScreen })
			{
				list.gameObject.SetActive(false);
			}
			menu.m_NewLabel = Add<UILabel>("NewLabel", screen);
			menu.m_MusicCheckbox = Add<UICheckbox>("MusicCheckbox", screen);
			menu.m_MusicCheckbox.eventReceiver = screen;
			menu.m_MusicCheckbox.functionName = "SetMusicEnabled";
			menu.m_SoundCheckbox = Add<UICheckbox>("SoundCheckbox", screen);
			menu.m_SoundCheckbox.eventReceiver = screen;
			menu.m_SoundCheckbox.functionName = "SetSoundEnabled";
			menu.m_challengesNotifier = Child("ChallengesNotifier", screen);
			menu.m_giftingNotifier = Child("GiftingNotifier", screen);
			menu.m_missionsButton = Child("MissionsButton", screen);
			menu.m_logo = Add<UISprite>("Logo", screen);
			menu.m_logo.gameObject.AddComponent<TweenAlpha>().tweenGroup = menu.m_logoToggleTweenGroup;
			root.SetActive(true);
			return menu;
		}

		/// The health bar of the HUD, with the marks it places when the run starts.
		private static void AddHealthBar(GameObject hud)
		{
			GameObject go = Child("HealthBar", hud);
			HealthBar bar = go.AddComponent<HealthBar>();
			bar.m_healthSlider = go.GetComponent<UISlider>();
			GameObject fill = Child("Fill", go);
			fill.AddComponent<UISprite>();
			fill.AddComponent<TweenColor>();
			bar.m_healthSlider.foreground = fill.transform;
			bar.m_healthSlider.thumb = Add<UISprite>("Thumb", go).transform;
			bar.m_armorSlider = Add<UISlider>("Armor", go);
			bar.m_armorSlider.foreground = Child("ArmorFill", bar.m_armorSlider.gameObject).transform;
			bar.m_armorSprite = Add<UISprite>("ArmorHeart", go);
			bar.m_heartSprite = Add<UISprite>("Heart", go);
			bar.m_healthHashMarks = new UISprite[5];
			for (int i = 0; i < bar.m_healthHashMarks.Length; ++i)
			{
				bar.m_healthHashMarks[i] = Add<UISprite>("HashMark" + i, go);
			}
		}

		/// A checkbox of the pause menu: a click ticks it, then tells the menu.
		private static UICheckbox Checkbox(string name, GameObject pauseMenu, string functionName)
		{
			UICheckbox checkbox = Add<UICheckbox>(name, pauseMenu);
			UIButtonMessage message = checkbox.gameObject.AddComponent<UIButtonMessage>();
			message.target = pauseMenu;
			message.functionName = functionName;
			return checkbox;
		}

		/// The HUD's pause button, a toggle: each change, the first one at its start included,
		/// asks the HUD to pause.
		private static GameObject PauseButton(GameObject hud)
		{
			UICheckbox toggle = Add<UICheckbox>("PauseButton", hud);
			toggle.gameObject.AddComponent<BoxCollider>();
			toggle.eventReceiver = hud;
			toggle.functionName = "PauseGame";
			return toggle.gameObject;
		}

		/// The pause menu, beside the HUD it replaces; its lists are hidden.
		private static PauseMenu AddPauseMenu(GameObject root, HUD hud)
		{
			PauseMenu pause = Add<PauseMenu>("PauseMenu", root);
			GameObject go = pause.gameObject;
			pause.m_HUD = hud;
			pause.m_SoundCheckbox = Checkbox("SoundCheckbox", go, "ToggleSoundEnabled");
			pause.m_MusicCheckbox = Checkbox("MusicCheckbox", go, "ToggleMusicEnabled");
			pause.m_missionList = Add<MissionMenuManager>("MissionList", go);
			pause.m_challengeList = Add<ChallengeMenuManager>("ChallengeList", go);
			pause.m_missionList.gameObject.SetActive(false);
			pause.m_challengeList.gameObject.SetActive(false);
			pause.m_resumeBtn = Button("ResumeButton", go, go, "ResumeGame");
			pause.m_restartLvl = Button("RestartButton", go, go, "RestartLevel");
			pause.m_homeBtn = Button("HomeButton", go, go, "PrepareToReturnToMainMenu");
			foreach (GameObject button in new[] { pause.m_resumeBtn, pause.m_restartLvl, pause.m_homeBtn })
			{
				button.AddComponent<UIButtonPlayAnimation>();
			}
			return pause;
		}

		/// The Gameplay scene, loaded at the start and disabled until a run starts: the runner (its
		/// model is art, so it waits for it), the treadmill, the session, the power-ups, an
		/// environment with no chunks (art too), and the HUD with its camera, pause button and
		/// health bar, beside the pause menu.
		protected static HUD LoadGameplayScene()
		{
			GameObject root = SceneRoot("Gameplay");
			RootManager rootManager = root.GetComponent<RootManager>();
			rootManager.m_DisableOnAwake = true;
			rootManager.m_DisableAfterFrames = 1;
			Treadmill treadmill = Add<Treadmill>("Treadmill", root);
			Add<SessionData>("SessionData", root).m_MoveTreadmill = true;
			Add<PowerUpManager>("PowerUpManager", root).m_PowerUpData = new PowerUpManager.PowerUpData[0];
			EnvironmentManager environment = Add<EnvironmentManager>("EnvironmentManager", root);
			environment.m_StartupScenes = new string[0];
			environment.m_Scenes = new string[0];
			environment.m_DesiredWidth = 0f;

			GameObject hudObject = Child("HUD", root);
			Add<UICamera>("HUDCamera", hudObject);
			HUD hud = hudObject.AddComponent<HUD>();
			hud.m_pauseButton = PauseButton(hudObject);
			hud.m_jitterbeanButtons = new[] { Add<UIButton>("JitterbeanButton", hudObject) };
			hud.CharmCurseTween = hudObject.AddComponent<TweenAlpha>();
			hud.CharmCurseGrid = Add<UIGrid>("CharmCurseGrid", hudObject);
			hud.ActiveCharmsGrid = Add<UIGrid>("ActiveCharmsGrid", hudObject);
			hud.CharmCurseItems = new CharmCurseItem[0];
			hud.ActiveCharms = new TweenScale[0];
			hud.TimerAudio = hudObject.AddComponent<AudioSource>();
			AddHealthBar(hudObject);
			hud.m_pauseMenu = AddPauseMenu(root, hud);

			GameObject runner = Child("LeVamp", root);
			runner.AddComponent<AnimationEventList>();
			runner.AddComponent<Model>();
			runner.AddComponent<TouchRaycast>();
			LeVamp leVamp = runner.AddComponent<LeVamp>();
			leVamp.m_TreadmillObject = treadmill.gameObject;
			leVamp.m_HUDObject = hudObject;

			root.SetActive(true);
			FrameLoop.Run(2);
			Assert.False(root.activeSelf);
			return hud;
		}

		/// A run started from the menu: the start button, then the main camera's animation events.
		protected static void StartRun(MainMenuScreen menu)
		{
			Click(menu.m_startGameButtonCollider.gameObject);
			FrameLoop.Step();
			Camera.main.gameObject.SendMessage("AnimTrigger_BeginGameplay");
			Camera.main.gameObject.SendMessage("AnimTrigger_ExitToGameplay");
			FrameLoop.Step();
		}

		/// The PopupDialog scene, as the load that PopupDialog.Open asks for would bring it: the
		/// message, three buttons whose click closes the dialog, and the outro that unloads it.
		protected static PopupDialog LoadPopupDialogScene()
		{
			GameObject root = SceneRoot("PopupDialog");
			GameObject go = Child("PopupDialog", root);
			PopupDialog dialog = go.AddComponent<PopupDialog>();
			dialog.m_message = Add<UILabel>("Message", go).gameObject.AddComponent<UILocalize>();
			for (int i = 0; i < dialog.m_buttons.Length; ++i)
			{
				dialog.m_buttons[i] = Button("Button" + i, go, go, "Close");
				Add<UILabel>("Label", dialog.m_buttons[i]).gameObject.AddComponent<UILocalize>();
			}
			dialog.m_confirmationAnim = AddClips(Child("Confirmation", go), 0.5f, "MainOutro");
			root.SetActive(true);
			FrameLoop.Step();
			return dialog;
		}

		/// What the game writes to the log while the action runs (Application.OpenURL and Quit only
		/// log what they are asked).
		protected static string LogOf(System.Action action)
		{
			TextWriter output = System.Console.Out;
			using (StringWriter log = new StringWriter())
			{
				System.Console.SetOut(log);
				try
				{
					action();
				}
				finally
				{
					System.Console.SetOut(output);
				}
				return log.ToString();
			}
		}

		protected static string Text(GameObject go)
		{
			return go.GetComponentInChildren<UILabel>().text;
		}
	}

	/// The main menu (MainMenuScreen, J5) and the start of a run from it (J6).
	public class MainMenuTests : MenuAndRunWorld
	{
		[Fact]
		public void MenuShowsTheSavedAudioSwitchesAndItsCheckboxesChangeThem()
		{
			StartGame();
			AudioManager.vSetMusicEnabled(false);

			MainMenuScreen menu = LoadFrontendScene();
			FrameLoop.Step();
			Assert.False(menu.m_MusicCheckbox.isChecked);
			Assert.True(menu.m_SoundCheckbox.isChecked);
			// Logged out of Facebook: nothing new to show.
			Assert.False(menu.m_challengesNotifier.activeSelf);
			Assert.False(menu.m_giftingNotifier.activeSelf);

			Click(menu.m_SoundCheckbox.gameObject);
			Assert.False(AudioManager.getSoundEnabledState());
			Click(menu.m_MusicCheckbox.gameObject);
			Assert.True(AudioManager.getMusicEnabledState());
		}

		[Fact]
		public void NotifiersShowGiftsAndChallengesNotSeenYet()
		{
			// Alice sends Bob a gift and a challenge; Bob then plays on this device.
			FB.vTestLogIn("1001", "Alice");
			FB.vTestAddFriend("1002", "Bob");
			StartGame();
			FB.AppRequest("A gift", OGActionType.Send, "LIFE_GIFT_OBJECT_ID", new[] { "1002" }, "Life");
			FB.AppRequest("A challenge", OGActionType.Send, null, new[] { "1002" }, "challenge_1");
			FB.vTestLogIn("1002", "Bob");
			FacebookManager.FetchGifts();
			FacebookManager.FetchChallenges();
			Assert.True(FrameLoop.RunUntil(() => FacebookManager.GetGiftIDList().Length == 1 && FacebookManager.GetChallengeIDList().Length == 1, 20));

			MainMenuScreen menu = LoadFrontendScene();
			Assert.True(menu.m_giftingNotifier.activeSelf);
			Assert.True(menu.m_challengesNotifier.activeSelf);

			// Seen: the inbox has shown the gift, and the menu's challenge list the challenge.
			PlayerPrefs.SetInt(FacebookManager.GetGiftIDList()[0] + "_IsNew", 0);
			PlayerPrefs.SetInt(FacebookManager.GetChallengeIDList()[0] + "_IsNew_MainMenu", 0);
			SceneManager.DisableScene("Frontend");
			SceneManager.EnableScene("Frontend");
			Assert.False(menu.m_giftingNotifier.activeSelf);
			Assert.False(menu.m_challengesNotifier.activeSelf);
		}

		[Fact]
		public void ExitPromptYesSavesThenQuitsOnceTheScreenIsBlack()
		{
			StartGame();
			MainMenuScreen menu = LoadFrontendScene();
			FrameLoop.Step();

			// The back key asks (the stand-in has no keys: the test asks in its place).
			menu.SendMessage("vShowExitConfirmation");
			PopupDialog dialog = LoadPopupDialogScene();
			Assert.Equal("ExitPrompt", dialog.m_message.GetComponent<UILabel>().text);
			Assert.Equal("Yes", Text(dialog.m_buttons[1]));

			DeleteSave();
			string log = LogOf(() =>
			{
				Click(dialog.m_buttons[1]);
				Assert.True(File.Exists(SaveFile));
				Assert.False(menu.m_startGameButtonCollider.enabled);
				FrameLoop.Run(30);
			});
			Assert.DoesNotContain("Application.Quit", log);
			Assert.Contains("Application.Quit", LogOf(() => FrameLoop.Run(60)));
		}

		[Fact]
		public void SubMenuShowsTheListsAndItsPagesAndClosingItBringsTheStartButtonBack()
		{
			StartGame();
			MainMenuScreen menu = LoadFrontendScene();
			Animation missionList = AddClips(menu.m_missionList.gameObject, 0.5f, "MissionListShow", "MissionListHide");
			FrameLoop.Step();

			Click(menu.m_showSubMenusButton.gameObject);
			Assert.True(menu.m_subMenusListContainer.gameObject.activeSelf);
			Assert.True(menu.m_missionList.gameObject.activeSelf);
			Assert.False(menu.m_startGameButtonCollider.gameObject.activeSelf);
			Assert.False(menu.m_showSubMenusButton.GetComponent<Collider>().enabled);

			// The sub-menu's buttons.
			menu.SendMessage("ToggleMissionListVisibility");
			Assert.True(missionList.IsPlaying("MissionListShow"));
			Assert.Contains("Application.OpenURL: http://www.studio.example/games.htm", LogOf(() => menu.SendMessage("ToggleNewsVisibility")));
			Assert.True(missionList.IsPlaying("MissionListHide"));
			Assert.Contains("Application.OpenURL: market://details?id=com.example.theconduit", LogOf(() => menu.SendMessage("ToggleGamesVisibility")));

			// Asked while the list slides away, it slides back once that is done; then the close
			// button.
			menu.SendMessage("ToggleMissionListVisibility");
			Assert.False(missionList.IsPlaying("MissionListShow"));
			FrameLoop.Run(40);
			Assert.True(missionList.IsPlaying("MissionListShow"));
			menu.SendMessage("DisableSubMenuListButtons");
			Assert.True(missionList.IsPlaying("MissionListHide"));
			Assert.True(menu.m_startGameButtonCollider.gameObject.activeSelf);
			Assert.True(menu.m_showSubMenusButton.GetComponent<Collider>().enabled);
		}

		[Fact]
		public void RateMePromptOnEvenGameCountsAndItsThreeAnswers()
		{
			StartGame();
			PersistentData.nGamesPlayed = 1;
			MainMenuScreen menu = LoadFrontendScene();
			FrameLoop.Step();
			Assert.False(SceneManager.isSceneLoading("PopupDialog"));

			// Later: the count starts again, and nothing is saved.
			PersistentData.nGamesPlayed = 2;
			PopupDialog dialog = ReopenMenuWithRateMePrompt();
			Assert.Equal("Rate_Me_Message", dialog.m_message.GetComponent<UILabel>().text);
			Assert.Equal(new[] { "Rate_Me_Now", "Rate_Me_Later", "Rate_Me_Never" }, new[] { Text(dialog.m_buttons[0]), Text(dialog.m_buttons[1]), Text(dialog.m_buttons[2]) });
			Assert.False(menu.m_startGameButtonCollider.gameObject.activeSelf);
			DeleteSave();
			Click(dialog.m_buttons[1]);
			Assert.Equal(0, PersistentData.nGamesPlayed);
			Assert.True(PersistentData.bRateMePromptEnabled);
			Assert.False(File.Exists(SaveFile));
			Assert.True(menu.m_startGameButtonCollider.gameObject.activeSelf);

			// Now, and Never: the prompt is off for good, and saved so.
			foreach (int button in new[] { 0, 2 })
			{
				PersistentData.bRateMePromptEnabled = true;
				PersistentData.nGamesPlayed = 4;
				dialog = ReopenMenuWithRateMePrompt();
				DeleteSave();
				Click(dialog.m_buttons[button]);
				Assert.False(PersistentData.bRateMePromptEnabled);
				Assert.True(File.Exists(SaveFile));
			}
			vRestart();
			StartGame();
			Assert.False(PersistentData.bRateMePromptEnabled);
		}

		[Fact]
		public void StartGameStartsTheRunAndTheCameraHandsOverToGameplay()
		{
			StartGame();
			// Ads are on (the save or the store's receipt check says so).
			PersistentData.bHasRemovedAds = false;
			MainMenuScreen menu = LoadFrontendScene();
			HUD hud = LoadGameplayScene();
			GameObject gameplay = hud.transform.parent.gameObject;
			GameObject frontend = menu.transform.parent.gameObject;

			int interstitialRequests = InterstitialRequests();
			Click(menu.m_startGameButtonCollider.gameObject);
			Assert.True(gameplay.activeSelf);
			Assert.True(SessionData.bGameReady());
			Assert.False(menu.m_startGameButtonCollider.gameObject.activeSelf);
			Assert.True(Camera.main.animation.IsPlaying("StartGameMainCameraTarget"));
			Assert.True(AdMob.isBannerShowing);
			// An interstitial is asked of each network, for the end of the run.
			Assert.Equal(interstitialRequests + 2, InterstitialRequests());
			FrameLoop.Step();

			// The camera's flight sends its events: the menu goes, then the gameplay camera takes
			// over and the runner's HUD and controls come on.
			Camera.main.gameObject.SendMessage("AnimTrigger_BeginGameplay");
			Assert.False(frontend.activeSelf);
			Assert.False(LeVamp.bIntroComplete());
			Camera.main.gameObject.SendMessage("AnimTrigger_ExitToGameplay");
			Assert.Equal("Gameplay Camera", CameraManager.Instance().GetActiveCamera().name);
			Assert.True(LeVamp.bIntroComplete());
			Assert.True(LeVamp.bHUDCameraEnabled());
			Assert.True(LeVamp.poGetTouchRaycast().enabled);
		}

		/// The interstitials asked of AdMob and Chartboost so far.
		private static int InterstitialRequests()
		{
			return AdMob.requestLog.Count(request => request.StartsWith("requestInterstital")) + Chartboost.requestLog.Count(request => request == "cacheInterstitial None");
		}

		/// Leaves the menu and comes back to it, as after a run: it asks for a rating.
		private static PopupDialog ReopenMenuWithRateMePrompt()
		{
			SceneManager.DisableScene("Frontend");
			SceneManager.EnableScene("Frontend");
			Assert.True(SceneManager.isSceneLoading("PopupDialog"));
			return LoadPopupDialogScene();
		}
	}
}
