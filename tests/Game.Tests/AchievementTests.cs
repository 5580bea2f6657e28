using System.Linq;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Xunit;

namespace Game.Tests
{
	/// Achievements kept by SocialManager as gameplay earns them, and the stats' leaderboards it
	/// reports to once the player is signed in to Play Games.
	public class AchievementTests : World
	{
		private const string BestScoreBoard = "ELREBEX_LeVamp_1";
		private const string TotalDistanceBoard = "ELREBEX_LeVamp_2";
		private const string PlayerID = "g-1001";

		/// The Startup scene's SocialManager and StatManager with their inspector data: two
		/// achievements, and two stats with a leaderboard each (the best score, the total distance).
		private void StartGame()
		{
			apoStartGame(delegate(Transform persistent)
			{
				Manager<SocialManager>(persistent).m_AchievementDefinitions = new AchievementDefinition[]
				{
					new AchievementDefinition { m_AchievementEnum = EAchievement.SidePork, m_GameCenterID = "CgkI_side_pork", m_Goal = 1 },
					new AchievementDefinition { m_AchievementEnum = EAchievement.LetsBeFranc, m_GameCenterID = "CgkI_lets_be_franc", m_Goal = 10 },
				};
				Manager<StatManager>(persistent).m_Stats = new Stat[]
				{
					new Stat { m_Stat = EStat.Score, m_LeaderboardBest = BestScoreBoard },
					new Stat { m_Stat = EStat.DistanceTravelled, m_LeaderboardTotal = TotalDistanceBoard },
				};
			});
		}

		/// The Frontend scene comes up (its root registers): SocialManager then authenticates the
		/// player signed in to Play Games, whose answer comes a frame later.
		private static void LoadFrontend()
		{
			new GameObject("Root_Frontend").AddComponent<RootManager>();
			Assert.True(FrameLoop.RunUntil(() => SocialManager.authenticationComplete, 5));
		}

		private static FlurryAgent.LoggedEvent[] Unlocks()
		{
			return FlurryAgent.Instance.loggedEvents.Where(e => e.name == "AchievementUnlocked.2").ToArray();
		}

		private static IScore[] Scores(string board)
		{
			IScore[] scores = null;
			Social.LoadScores(board, delegate(IScore[] loaded) { scores = loaded; });
			return scores;
		}

		[Fact]
		public void AchievementEarnedByGameplayIsCompleteAndLoggedOnce()
		{
			StartGame();
			AchievementDefinition cached = null;

			SocialManager.vEarnAchievement(ref cached, EAchievement.SidePork);

			Assert.Same(SocialManager.poGetAchievementDefinition(EAchievement.SidePork), cached);
			Assert.True(cached.bCompleted());
			Assert.Equal(new double[] { 100, 0 }, PersistentData.m_AchievementProgress);
			FlurryAgent.LoggedEvent unlock = Assert.Single(Unlocks());
			Assert.Equal("SidePork", unlock.parameters["Achievement"]);

			// Earned again: nothing changes and nothing more is logged.
			SocialManager.vEarnAchievement(ref cached, EAchievement.SidePork);
			Assert.Single(Unlocks());
		}

		[Fact]
		public void ProgressTowardAGoalIsAPercentageThatStopsAtAHundred()
		{
			StartGame();
			AchievementDefinition cached = null;

			// 4 francs of 10.
			SocialManager.vAddAchievementProgressTowardGoal(ref cached, EAchievement.LetsBeFranc, 4);
			Assert.Equal(40, cached.fGetProgress(), 3);
			Assert.False(cached.bCompleted());
			SocialManager.vAddAchievementProgressTowardGoal(ref cached, EAchievement.LetsBeFranc, 0);
			Assert.Equal(40, cached.fGetProgress(), 3);
			Assert.Empty(Unlocks());

			SocialManager.vAddAchievementProgressTowardGoal(ref cached, EAchievement.LetsBeFranc, 9);
			Assert.Equal(100, cached.fGetProgress());
			Assert.True(cached.bCompleted());
			Assert.Single(Unlocks());
		}

		[Fact]
		public void AchievementsStayOnTheDeviceUntilShowingThemSignsIn()
		{
			StartGame();

			// Nobody is signed in: asking for the achievements screen tries to sign in, and fails,
			// which is reported once.
			SocialManager.ShowAchievements();
			FrameLoop.Run(2);
			Assert.False(SocialManager.authenticationComplete);
			Assert.Single(FlurryAgent.Instance.loggedErrors, e => e.message.StartsWith("Could Not Initialize Google Play"));

			PlayGameServices.vTestAddAchievement("CgkI_side_pork");
			PlayGameServices.vTestSignIn(PlayerID, "Jacques");
			SocialManager.ShowAchievements();
			Assert.True(FrameLoop.RunUntil(() => SocialManager.authenticationComplete, 5));

			// Signed in, progress earned from then on is reported to the platform too.
			SocialManager.vEarnAchievement(SocialManager.poGetAchievementDefinition(EAchievement.SidePork));
			Assert.Equal(100, PersistentData.m_AchievementProgress[0]);
			IAchievement[] reported = null;
			Social.LoadAchievements(delegate(IAchievement[] loaded) { reported = loaded; });
			Assert.Equal("CgkI_side_pork", Assert.Single(reported).id);
			Assert.True(reported[0].completed);
		}

		[Fact]
		public void BestAndTotalStatsReachTheirLeaderboardsOnlyOnceSignedIn()
		{
			StartGame();
			Stat score = null;
			Stat distance = null;
			StatManager.vAdjustStat(ref score, EStat.Score, 1234.9f);
			StatManager.vAdjustStat(ref distance, EStat.DistanceTravelled, 300f);

			// Not signed in when the run ends: the after-action screen reports nothing.
			StatManager.vReportToLeaderboards();
			PlayGameServices.vTestSignIn(PlayerID, "Jacques");
			Assert.Empty(Scores(BestScoreBoard));

			// Signed in to the platform, but the game authenticates only once the front end is up.
			FrameLoop.Run(5);
			Assert.False(SocialManager.authenticationComplete);
			StatManager.vReportToLeaderboards();
			Assert.Empty(Scores(BestScoreBoard));

			LoadFrontend();
			StatManager.vReportToLeaderboards();
			Assert.Equal(1234, Assert.Single(Scores(BestScoreBoard)).value);

			// A second run: the best stays, the total grows.
			StatManager.vResetLevel();
			StatManager.vAdjustStat(ref score, EStat.Score, 500f);
			StatManager.vAdjustStat(ref distance, EStat.DistanceTravelled, 200f);
			StatManager.vReportToLeaderboards();
			Assert.Equal(1234, Assert.Single(Scores(BestScoreBoard)).value);
			Assert.Equal(500, Assert.Single(Scores(TotalDistanceBoard)).value);
		}

		[Fact]
		public void LeaderboardButtonSignsInFirst()
		{
			StartGame();
			PlayGameServices.vTestSignIn(PlayerID, "Jacques");

			SocialManager.ShowLeaderboard();

			Assert.True(FrameLoop.RunUntil(() => SocialManager.authenticationComplete, 5));
		}

		/// The LeaderboardMenu scene: its title, its table, and the template row it copies.
		private static LeaderboardMenu OpenLeaderboardMenu()
		{
			GameObject go = new GameObject("LeaderboardMenu");
			go.SetActive(false);
			LeaderboardMenu menu = go.AddComponent<LeaderboardMenu>();
			menu.m_titleLabel = Add<UILabel>("Title", go);
			menu.m_itemTable = new GameObject("Table").AddComponent<UITable>();
			menu.m_itemTable.transform.parent = go.transform;
			GameObject row = Child("Row", go);
			row.SetActive(false);
			LeaderboardListItem item = row.AddComponent<LeaderboardListItem>();
			item.m_rank = Add<UILabel>("Rank", row);
			item.m_name = Add<UILabel>("Name", row);
			item.m_date = Add<UILabel>("Date", row);
			item.m_score = Add<UILabel>("Score", row);
			menu.m_goTemplate = row;
			go.SetActive(true);
			return menu;
		}

		[Fact]
		public void LeaderboardMenuListsTheScoresLoadedLast()
		{
			PlayGameServices.vTestSignIn(PlayerID, "Jacques");
			StartGame();
			LoadFrontend();
			Stat score = null;
			StatManager.vAdjustStat(ref score, EStat.Score, 880f);
			StatManager.vReportToLeaderboards();

			SocialManager.LoadLeaderboard(BestScoreBoard);
			Assert.True(SocialManager.LeaderboardLoaded());
			LeaderboardMenu menu = OpenLeaderboardMenu();

			Assert.Equal("LeaderBoard_01", menu.m_titleLabel.text);
			LeaderboardListItem row = Assert.Single(menu.m_itemTable.GetComponentsInChildren<LeaderboardListItem>());
			Assert.Equal("1.", row.m_rank.text);
			Assert.Equal(PlayerID, row.m_name.text);
			Assert.Equal("880", row.m_score.text);
			Assert.Equal("0001", row.name);
		}
	}
}
