using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// The end of a run (J16): once the runner's death has faded the screen to black, LeVamp's
	/// TransitionFromDeath leaves the Gameplay scene for the mission ceremony, the challenge reward
	/// or the after-action report (AARScreen), which counts the game, saves and counts the score up.
	public class AARTests : MenuAndRunWorld
	{
		private const int SessionScore = 1234;
		private const string ReachDistance = "MissionReachNDistance";

		/// The Startup scene's StatManager keeps the score, and TutorialManager knows the store's
		/// tutorial (already done unless asked otherwise).
		private static void SetUpStartup(bool storeTutorialDone)
		{
			StatManager.poGetInstance().m_Stats = new[] { new Stat { m_Stat = EStat.Score } };
			TutorialManager.TutorialData store = new TutorialManager.TutorialData();
			store.m_TutorialObject = ETutorialObject.Store;
			store.m_TriggerScreenPercentX = 1f;
			GameObject.Find("TutorialManager").GetComponent<TutorialManager>().m_TutorialData = new[] { store };
			PersistentData.m_TutorialComplete[(int)ETutorialObject.Store] = storeTutorialDone;
		}

		/// A run started from the menu, with the scenes the death sequence preloads, and the
		/// session's score as SessionData keeps it.
		private static AARScreen RunUntilDeath(bool storeTutorialDone)
		{
			SetUpStartup(storeTutorialDone);
			MainMenuScreen menu = LoadFrontendScene();
			LoadGameplayScene();
			StartRun(menu);
			AARScreen aar = LoadPostRunScenes();
			Stat score = null;
			StatManager.vSetStat(ref score, EStat.Score, SessionScore);
			return aar;
		}

		/// The scenes the death sequence preloads: each disables itself as soon as it is loaded,
		/// until the end of the run enables one. The AAR has its lists' animations, its replay and
		/// menu buttons, and the score.
		private static AARScreen LoadPostRunScenes()
		{
			foreach (string scene in new[] { "ChallengeComplete", "MissionCompleteScreen" })
			{
				GameObject root = SceneRoot(scene);
				root.GetComponent<RootManager>().m_DisableOnAwake = true;
				root.SetActive(true);
			}
			GameObject aarRoot = SceneRoot("AAR");
			aarRoot.GetComponent<RootManager>().m_DisableOnAwake = true;
			GameObject go = Child("AARScreen", aarRoot);
			AARScreen aar = go.AddComponent<AARScreen>();
			aar.m_animLeaderboard = AddClips(Child("Leaderboard", go), 0.5f, "LeaderboardShow");
			aar.m_animMissionList = AddClips(Child("MissionList", go), 0.5f, "MissionListShow", "MissionListHide");
			aar.m_animChallengeList = AddClips(Child("ChallengeList", go), 0.5f, "MissionListShow", "MissionListHide");
			aar.m_underScoreLabel = Add<UILabel>("UnderScore", go).gameObject.AddComponent<UILocalize>();
			aar.m_possibleGroundedText = new[] { "AAR_Grounded" };
			aar.m_replayButton = Button("ReplayButton", go, go, "RestartLevel");
			aar.m_replayButton.AddComponent<UIButtonPlayAnimation>().clipName = "MissionListHide";
			Button("MenuButton", go, go, "PrepareToReturnToMainMenu");
			Add<Score>("Score", go);
			aarRoot.SetActive(true);
			Assert.False(aarRoot.activeSelf);
			return aar;
		}

		/// The first scene, whose managers' inspector data hold a mission and a friend challenge:
		/// one rank dealing one-point missions into one slot, and one challenge slot. PersistentData
		/// sizes its mission and challenge arrays once, from the first managers it meets.
		private void StartGameWithAMissionAndAChallenge()
		{
			apoStartGame(managers =>
			{
				RankManager.Rank rank = new RankManager.Rank();
				rank.m_MissionValues = new[] { 1, 1 };
				Manager<RankManager>(managers).m_Ranks = new[] { rank };
				MissionManager missions = Manager<MissionManager>(managers);
				missions.m_MaxActiveMissions = 1;
				missions.m_Missions = new[] { new Mission { m_Lookup = ReachDistance, m_Goal = 500f } };
				ChallengeManager challenges = Manager<ChallengeManager>(managers);
				challenges.m_MaxActiveChallenges = 1;
				challenges.m_Challenges = new[] { new Challenge { m_Lookup = ReachDistance, m_Goal = 500f } };
			});
			AddMainCameraClips();
			Assert.Equal(1, MissionManager.nGetActiveMissions());
		}

		/// The end of the death sequence: its fade to black calls LeVamp back by this name.
		private static void EndOfDeath()
		{
			LeVamp.poGetGameObject().SendMessage("TransitionFromDeath");
		}

		private static bool SceneOn(string scene)
		{
			return GameObject.Find("Root_" + scene) != null;
		}

		[Fact]
		public void DeathLeadsToTheAARWhichCountsTheGameSavesAndCountsTheScoreUp()
		{
			StartGame();
			AARScreen aar = RunUntilDeath(true);
			UILabel score = aar.GetComponentInChildren<Score>(true).GetComponent<UILabel>();
			Collider replay = aar.m_replayButton.GetComponent<Collider>();
			DeleteSave();

			EndOfDeath();
			Assert.False(SceneOn("Gameplay"));
			Assert.True(SceneOn("AAR"));
			Assert.False(SceneOn("MissionCompleteScreen"));
			Assert.False(SceneOn("ChallengeComplete"));
			Assert.False(EnvironmentManager.poGetInstance().gameObject.activeSelf);
			Assert.Equal(1, PersistentData.nGamesPlayed);
			Assert.True(File.Exists(SaveFile));

			// The score counts up from 0 in 2 s, the buttons staying off until it is done.
			Assert.Equal("0", score.text);
			FrameLoop.Run(60);
			Assert.InRange(int.Parse(score.text), SessionScore / 4, 3 * SessionScore / 4);
			Assert.False(replay.enabled);
			Assert.True(FrameLoop.RunUntil(() => score.text == SessionScore.ToString(), 65));
			Assert.True(FrameLoop.RunUntil(() => replay.enabled, 5));

			// The next start reads the count back.
			vRestart();
			StartGame();
			Assert.Equal(1, PersistentData.nGamesPlayed);
		}

		[Fact]
		public void BackOnTheMenuFromTheAARTheBackKeyAsksToQuit()
		{
			StartGame();
			AARScreen aar = RunUntilDeath(true);
			EndOfDeath();

			// The menu button's fade to black calls the AAR back by this name.
			aar.SendMessage("ReturnToMainMenu");
			Assert.True(SceneOn("Frontend"));
			GameObject.Find("MainMenuScreen").SendMessage("vShowExitConfirmation");
			Assert.True(SceneManager.isSceneLoading("PopupDialog"));
		}

		/// The AAR's friends leaderboard: its add-friends button, its table, and the row it copies
		/// for each cell; the AAR screen's label under the score, which it rewrites.
		private static AARLeaderboard OpenAARLeaderboard()
		{
			GameObject go = new GameObject("Leaderboard");
			go.SetActive(false);
			AARLeaderboard leaderboard = go.AddComponent<AARLeaderboard>();
			leaderboard.m_AddFriendsButton = Child("AddFriendsButton", go);
			leaderboard.m_FriendsList = Add<UITable>("FriendsList", go).gameObject;
			leaderboard.m_EntryPrefab = new GameObject("Entry");
			Add<UILabel>("Label", leaderboard.m_EntryPrefab).font = leaderboard.m_EntryPrefab.AddComponent<UIFont>();
			GameObject aar = Child("AARScreen", go);
			aar.SetActive(false);
			leaderboard.m_AARScreen = aar.AddComponent<AARScreen>();
			leaderboard.m_AARScreen.m_underScoreLabel = Add<UILabel>("UnderScore", aar).gameObject.AddComponent<UILocalize>();
			leaderboard.m_AARScreen.m_newHighScoreText = "AAR_HighScore";
			leaderboard.m_AARScreen.m_groundedText = "AAR_Grounded";
			go.SetActive(true);
			return leaderboard;
		}

		[Fact]
		public void SignedInWithAFriendTheAARShowsTheFriendsBoardAndANewHighScore()
		{
			PlayGameServices.vTestSignIn("g-1001", "Jacques");
			PlayGameServices.vTestAddFriend("g-1002", "Marie");
			StartGame();
			StatManager.poGetInstance().m_Stats = new[] { new Stat { m_Stat = EStat.Score, m_LeaderboardBest = "ELREBEX_LeVamp_1" } };
			LoadFrontendScene();
			Assert.True(FrameLoop.RunUntil(() => SocialManager.authenticationComplete, 5));
			// An earlier run's best is on the board; this run beats it.
			Stat score = null;
			StatManager.vSetStat(ref score, EStat.Score, 880);
			StatManager.vReportToLeaderboards();
			StatManager.vResetLevel();
			StatManager.vSetStat(ref score, EStat.Score, SessionScore);

			AARLeaderboard leaderboard = OpenAARLeaderboard();
			Assert.True(FrameLoop.RunUntil(() => leaderboard.m_FriendsList.GetComponentsInChildren<UILabel>().Length == 3, 60));
			Assert.False(leaderboard.m_AddFriendsButton.activeSelf);
			UILabel[] cells = leaderboard.m_FriendsList.GetComponentsInChildren<UILabel>();
			Assert.Equal(new[] { "1", "AAR_Leaderboard_LocalPlayer", SessionScore.ToString() }, cells.Select(cell => cell.text));
			Assert.Equal("AAR_HighScore", leaderboard.m_AARScreen.m_underScoreLabel.key);
		}

		/// What the runner does with ScreenClose's report (LeVamp.vScreenClosed, whose flag only the
		/// death coroutine reads, and that coroutine needs the runner's art to start).
		private class ScreenClosedReceiver : MonoBehaviour
		{
			public ScreenClose m_Report;

			private void vScreenClosed(ScreenClose screenClose)
			{
				m_Report = screenClose;
			}
		}

		[Fact]
		public void DeathScreenClosesInOnTheRunnerThenTellsIt()
		{
			StartGame();
			GameObject runner = new GameObject("LeVamp");
			runner.transform.position = Camera.main.transform.position + 10f * Vector3.forward;
			ScreenClosedReceiver receiver = runner.AddComponent<ScreenClosedReceiver>();
			GameObject go = new GameObject("ScreenClose");
			go.SetActive(false);
			ScreenClose screenClose = go.AddComponent<ScreenClose>();
			screenClose.m_Target = runner;
			screenClose.m_TargetCallback = "vScreenClosed";
			screenClose.m_Distance = 2f;
			screenClose.m_Duration = 0.5f;
			screenClose.m_StartScale = 4f;
			screenClose.m_EndScale = 1f;

			// The runner's death turns it on: it sits between the camera and the runner, and
			// shrinks onto the runner in half a second.
			go.SetActive(true);
			Assert.Equal(Camera.main.transform.position + 2f * Vector3.forward, go.transform.position);
			FrameLoop.Run(15);
			Assert.InRange(go.transform.localScale.x, 2f, 3f);
			Assert.Null(receiver.m_Report);
			Assert.True(FrameLoop.RunUntil(() => receiver.m_Report == screenClose, 20));
			Assert.Equal(Vector3.one, go.transform.localScale);
		}

		[Fact]
		public void CompletedChallengeAndMissionAreCelebratedBeforeTheAAR()
		{
			StartGameWithAMissionAndAChallenge();
			RunUntilDeath(true);

			// A friend's challenge completed in the run: its reward comes instead of the AAR.
			Challenge challenge = null;
			Assert.Equal(0, ChallengeManager.nActivateChallenge(ReachDistance));
			ChallengeManager.vSetComplete(ref challenge, ReachDistance);
			EndOfDeath();
			Assert.True(SceneOn("ChallengeComplete"));
			Assert.False(SceneOn("AAR"));
			Assert.False(SceneOn("Gameplay"));
			Assert.Equal(0, PersistentData.nGamesPlayed);

			// The next run completes the challenge again, and the mission: its ceremony comes
			// first.
			SceneManager.DisableScene("ChallengeComplete");
			SceneManager.EnableScene("Gameplay");
			ChallengeManager.vSetComplete(ref challenge, ReachDistance);
			Mission mission = null;
			MissionManager.vSetComplete(ref mission, ReachDistance);
			EndOfDeath();
			Assert.True(SceneOn("MissionCompleteScreen"));
			Assert.False(SceneOn("ChallengeComplete"));
			Assert.False(SceneOn("AAR"));
		}

		[Fact]
		public void StoreTutorialAfterTheFirstScoreOffersTheCrypt()
		{
			StartGame();
			AARScreen aar = RunUntilDeath(false);
			EndOfDeath();

			// Once the score is counted, the store's tutorial asks.
			Assert.True(FrameLoop.RunUntil(() => SceneManager.isSceneLoading("PopupDialog"), 150));
			PopupDialog dialog = LoadPopupDialogScene();
			Assert.Equal("Tutorial_Store", dialog.m_message.GetComponent<UILabel>().text);
			Assert.False(aar.m_replayButton.GetComponent<Collider>().enabled);

			// Yes: back to the menu, which opens the crypt; the tutorial is done.
			Click(dialog.m_buttons[0]);
			Assert.True(PersistentData.m_TutorialComplete[(int)ETutorialObject.Store]);
			Assert.False(TutorialManager.bTutorialPaused());
			Assert.False(SceneOn("AAR"));
			Assert.True(SceneOn("Frontend"));
			Assert.True(SceneManager.isSceneLoading("LeCryptMenuScreen"));
			Assert.Equal("Menu Camera", CameraManager.Instance().GetActiveCamera().name);
			Assert.False(SessionData.bGameReady());
		}
	}
}
