/*
 * Drives StatManager through a configured Startup scene to check how one adjusted stat feeds the
 * run's value, the running total and the best, and which Flurry events it logs. It then builds the
 * profile screen's objects by hand, lets it fill itself from those stats, and checks the category
 * tables, the formatted values and the rank badge, and what a profile delete resets or keeps
 * across a restart. Each test calls StartGame first, because every helper reads the managers it
 * configures.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// Stats (StatManager and Stat) as gameplay adjusts them, the profile screen that lists them
	/// (ProfileScreen, StatisticSet, StatisticRow), and its profile delete.
	public class StatTests : World
	{
		/// The Startup scene with the stats as the inspector lists them: two personal bests and
		/// two totals shown on the profile, one stat it doesn't show, and what the delete resets
		/// besides (a mission, two ranks, an upgrade, an achievement).
		private void StartGame()
		{
			// The delegate gets the persistent objects' transform and fills in the managers found
			// under it.
			apoStartGame(delegate(Transform persistent)
			{
				// BloodPigCaught has no m_Profile, so the profile shows four stats in two
				// categories, and its PowerupUse category has nothing to show.
				Manager<StatManager>(persistent).m_Stats = new Stat[]
				{
					new Stat { m_Stat = EStat.Score, m_Category = EStatCategory.PersonalBests, m_Profile = true, m_ProfileFormat = EProfileFormat.Int },
					new Stat { m_Stat = EStat.DistanceTravelled, m_Category = EStatCategory.PersonalBests, m_Profile = true, m_ProfileFormat = EProfileFormat.Int, m_ProfileUnitsLookup = "UnitsMeters" },
					new Stat { m_Stat = EStat.FrancCollected, m_Category = EStatCategory.Totals, m_Profile = true, m_ProfileFormat = EProfileFormat.Int, m_FlurryEach = true },
					new Stat { m_Stat = EStat.TimeSpentInGame, m_Category = EStatCategory.Totals, m_Profile = true, m_ProfileFormat = EProfileFormat.Time },
					new Stat { m_Stat = EStat.BloodPigCaught, m_Category = EStatCategory.PowerupUse, m_FlurryEachWithParameter = true, m_FlurryParameterEvent = "PigCaught", m_FlurryParameterCategory = "Kind", m_FlurrySession = true },
				};
				MissionManager missions = Manager<MissionManager>(persistent);
				// One mission slot, so after the delete the single active mission is at index 0.
				missions.m_MaxActiveMissions = 1;
				missions.m_Missions = new Mission[] { new Mission { m_Lookup = "MissionCollectNFrancs", m_Goal = 10, m_Reward = 1 } };
				// After three points are added in the delete test, the profile badge shows rank 1;
				// after the delete it is back to 0.
				Manager<RankManager>(persistent).m_Ranks = new RankManager.Rank[]
				{
					new RankManager.Rank { m_Lookup = "Rank0", m_MissionValues = new[] { 1, 1 }, m_Reward = 100 },
					new RankManager.Rank { m_Lookup = "Rank1", m_MissionValues = new[] { 1, 1, 1 }, m_Reward = 200 },
				};
				Manager<UpgradeManager>(persistent).m_Upgrades = new Upgrade[]
				{
					new Upgrade { m_Lookup = "UpgradeMaxHealth", m_Levels = new[] { new UpgradeLevel { m_Cost = 100, m_Value = 3 } } },
				};
				Manager<SocialManager>(persistent).m_AchievementDefinitions = new AchievementDefinition[]
				{
					new AchievementDefinition { m_AchievementEnum = EAchievement.SidePork, m_Goal = 1 },
				};
			});
		}

		private static int Events(string name)
		{
			// Counts matching events across the agent's whole log for the test, so counts taken
			// later include the earlier ones.
			return FlurryAgent.Instance.loggedEvents.Count(e => e.name == name);
		}

		[Fact]
		public void AdjustedStatGivesTheRunsValueTheTotalAndTheBest()
		{
			StartGame();
			Stat francs = null;

			// The ref starts null and is filled with the manager's own Stat for that id, so later
			// calls can pass it back.
			StatManager.vAdjustStat(ref francs, EStat.FrancCollected, 2.5f);
			Assert.Same(StatManager.poGetStat(EStat.FrancCollected), francs);
			Assert.Equal(2.5f, francs.fGetSessionValue());
			Assert.Equal(2.5f, PersistentData.m_StatsTotal[(int)EStat.FrancCollected]);
			Assert.Equal(2.5f, PersistentData.m_StatsBest[(int)EStat.FrancCollected]);
			Assert.True(francs.m_bImproved);
			// One event per whole franc.
			Assert.Equal(2, Events("FrancCollected"));

			// The next run: the total grows, the best stays until the run beats it.
			StatManager.vResetLevel();
			// Worked numbers: +2 then -1 leave the session at 2, so the -1 adds nothing; the total
			// is 2.5 + 2 = 4.5, and the best stays 2.5 because 2 is below it.
			StatManager.vAdjustStat(ref francs, EStat.FrancCollected, 2f);
			StatManager.vAdjustStat(ref francs, EStat.FrancCollected, -1f);
			Assert.Equal(2f, StatManager.fGetStatSession(ref francs, EStat.FrancCollected));
			Assert.Equal(4.5f, StatManager.fGetStatTotal(ref francs, EStat.FrancCollected));
			Assert.Equal(2.5f, StatManager.fGetStatBest(ref francs, EStat.FrancCollected));
			Assert.False(francs.m_bImproved);

			// Setting the session to 3 adds the difference of 1 to the total (5.5) and beats the
			// best of 2.5. The events are 2 from the first run, 2 from the +2 and 1 from this set.
			StatManager.vSetStat(ref francs, EStat.FrancCollected, 3f);
			Assert.Equal(3f, StatManager.fGetStatBest(ref francs, EStat.FrancCollected));
			Assert.Equal(5.5f, StatManager.fGetStatTotal(ref francs, EStat.FrancCollected));
			Assert.True(francs.m_bImproved);
			Assert.Equal(5, Events("FrancCollected"));
		}

		[Fact]
		public void StatsWithAFlurryParameterLogTheirEventEachTimeAndForTheRun()
		{
			StartGame();
			Stat pigs = null;

			// A stat with a parameter event logs that event once per whole unit, with the stat's
			// name under the configured category key.
			StatManager.vAdjustStat(ref pigs, EStat.BloodPigCaught, 2f);
			FlurryAgent.LoggedEvent[] caught = FlurryAgent.Instance.loggedEvents.Where(e => e.name == "PigCaught").ToArray();
			Assert.Equal(2, caught.Length);
			Assert.Equal("BloodPigCaught", caught[0].parameters["Kind"]);

			// At the end of the run, one event per whole unit of the run's value.
			StatManager.vAdjustStat(ref pigs, EStat.BloodPigCaught, 1f);
			// 2 + 1 = 3 units in the run, so three events under the stat's own name.
			StatManager.vFlurrySession();
			Assert.Equal(3, Events("BloodPigCaught"));
		}

		/// The ProfileScreenWithClipping scene: the main table holding the placeholder of the rank
		/// badge, the template of a category (its label, table and template row) and the delete
		/// button, and the rank badge prefabs, one per rank.
		private static ProfileScreen OpenProfile()
		{
			// The object stays inactive while its fields are wired, so the screen's Awake runs
			// only at SetActive(true), with every reference already set.
			GameObject go = new GameObject("ProfileScreen");
			go.SetActive(false);
			ProfileScreen screen = go.AddComponent<ProfileScreen>();
			screen.m_mainTable = Add<UITable>("MainTable", go);
			GameObject table = screen.m_mainTable.gameObject;
			screen.m_rankIndicatorPlaceholder = Child("RankPlaceholder", table);

			StatisticSet set = Add<StatisticSet>("StatisticSet", table);
			set.m_categoryLabel = Add<UILabel>("Category", set.gameObject);
			set.m_statTable = Add<UITable>("Table", set.gameObject);
			set.m_statRowTemplate = Add<StatisticRow>("Row", set.m_statTable.gameObject);
			set.m_statRowTemplate.m_nameLabel = Add<UILabel>("Name", set.m_statRowTemplate.gameObject);
			set.m_statRowTemplate.m_valueLabel = Add<UILabel>("Value", set.m_statRowTemplate.gameObject);
			screen.m_statSetTemplate = set;

			screen.m_deleteProfileButton = Add<BoxCollider>("DeleteButton", table).gameObject;
			// The prefabs are assets, kept here under an object that never wakes.
			GameObject prefabs = new GameObject("Prefabs");
			prefabs.SetActive(false);
			screen.m_rankIndicatorPrefabs = new RankIndicator[2];
			for (int i = 0; i < screen.m_rankIndicatorPrefabs.Length; ++i)
			{
				RankIndicator badge = Add<RankIndicator>("Rank" + i + "Badge", prefabs);
				badge.m_rankValue = i;
				badge.m_rankName = Add<UILabel>("Name", badge.gameObject);
				badge.m_pointMarkers = new[] { Add<UISprite>("Point1", badge.gameObject), Add<UISprite>("Point2", badge.gameObject), Add<UISprite>("Point3", badge.gameObject) };
				screen.m_rankIndicatorPrefabs[i] = badge;
			}
			go.SetActive(true);
			// Two frames give the screen's startup code time to build its sets and rows.
			FrameLoop.Run(2);
			return screen;
		}

		private static StatisticSet[] Sets(ProfileScreen screen)
		{
			// Without includeInactive, only active sets are returned, so a hidden template or a
			// dropped category is not counted.
			return screen.m_mainTable.GetComponentsInChildren<StatisticSet>();
		}

		private static string Value(ProfileScreen screen, EStat stat)
		{
			// Single throws unless exactly one active row shows the stat, so a duplicated row
			// fails the test.
			StatisticRow row = screen.m_mainTable.GetComponentsInChildren<StatisticRow>().Single(r => r.GetStat() == stat && r.gameObject.activeSelf);
			return row.m_valueLabel.text;
		}

		[Fact]
		public void ProfileShowsTheBestsAndTotalsOfItsStatsByCategory()
		{
			StartGame();
			Stat stat = null;
			// The ref is cleared before a different stat is adjusted, and kept when the same stat
			// is adjusted again after vResetLevel.
			StatManager.vAdjustStat(ref stat, EStat.Score, 900f);
			stat = null;
			StatManager.vAdjustStat(ref stat, EStat.DistanceTravelled, 120.7f);
			stat = null;
			StatManager.vAdjustStat(ref stat, EStat.TimeSpentInGame, 65f);
			stat = null;
			StatManager.vAdjustStat(ref stat, EStat.FrancCollected, 40f);
			StatManager.vResetLevel();
			StatManager.vAdjustStat(ref stat, EStat.FrancCollected, 2f);
			stat = null;
			StatManager.vAdjustStat(ref stat, EStat.Score, 300f);

			ProfileScreen screen = OpenProfile();

			// The categories without a shown stat are gone; the labels are the keys themselves.
			Assert.Equal(new[] { "StatCategoryPersonalBests", "StatCategoryTotals" }, Sets(screen).Select(s => s.m_categoryLabel.text));
			// Score: the best run, 900, wins over the later run's 300.
			Assert.Equal("900", Value(screen, EStat.Score));
			// The Int format drops the fraction (120.7 gives 120) and appends the units key.
			Assert.Equal("120UnitsMeters", Value(screen, EStat.DistanceTravelled));
			// Totals add across runs: 40 + 2 = 42.
			Assert.Equal("42", Value(screen, EStat.FrancCollected));
			// 65 seconds are split into 1 minute and 5 seconds.
			Assert.Equal("1UnitsMinutes:5UnitsSeconds", Value(screen, EStat.TimeSpentInGame));

			// The badge of the player's rank, in the table.
			RankIndicator badge = screen.m_mainTable.GetComponentInChildren<RankIndicator>();
			// The name shown is the rank number plus one, followed by the rank's lookup.
			Assert.Equal(0, badge.m_rankValue);
			Assert.Equal("1. Rank0", badge.m_rankName.text);
		}

		[Fact]
		public void DeletedProfileStartsAgainFromNothingButKeepsAchievementsAndSettings()
		{
			StartGame();
			PersistentData.vAdjustCoins(5000);
			PersistentData.nGamesPlayed = 7;
			PersistentData.bHasRemovedAds = false;
			// A PlayerPrefs value written outside the save, used to check that the delete leaves
			// it alone.
			PlayerPrefs.SetString("m_HatVariant", "Beret");
			Mission mission = null;
			MissionManager.vAdjustProgress(ref mission, "MissionCollectNFrancs", 4);
			RankManager.vAddPoints(3);
			UpgradeManager.vAcquireUpgrade(UpgradeManager.poGetUpgrade("UpgradeMaxHealth"));
			PersistentData.m_TutorialComplete[3] = true;
			Stat score = null;
			StatManager.vAdjustStat(ref score, EStat.Score, 900f);
			SocialManager.vEarnAchievement(SocialManager.poGetAchievementDefinition(EAchievement.SidePork));
			ProfileScreen screen = OpenProfile();
			Assert.Equal(1, screen.m_mainTable.GetComponentInChildren<RankIndicator>().m_rankValue);

			// Calls the handler the delete button would call; until the choice is made, the
			// button's collider is off so the prompt cannot be opened twice.
			screen.SendMessage("PromptProfileDeleteConfirmation", screen.m_deleteProfileButton);
			Assert.False(screen.m_deleteProfileButton.collider.enabled);
			screen.SendMessage("DeleteProfileSelected");
			// One frame for the delete to finish and the screen to refresh.
			FrameLoop.Step();

			Assert.True(screen.m_deleteProfileButton.collider.enabled);
			Assert.Equal(0, PersistentData.nCoins);
			// The mission slot is filled again, with its progress back to zero.
			Assert.True(MissionManager.poGetActiveMission(0).bActive());
			Assert.Equal(0f, MissionManager.poGetActiveMission(0).fGetProgress());
			Assert.Equal("0", Value(screen, EStat.Score));
			Assert.Equal(0, screen.m_mainTable.GetComponentInChildren<RankIndicator>().m_rankValue);
			Assert.Equal("Beret", PlayerPrefs.GetString("m_HatVariant"));

			// What was saved is what the next start loads.
			vRestart();
			StartGame();
			Assert.Equal(0, PersistentData.nCoins);
			Assert.Equal(0f, PersistentData.m_MissionProgress[0]);
			Assert.Equal(1, MissionManager.nGetActiveMissions());
			Assert.Equal(0, RankManager.nGetRank());
			Assert.Equal(0, RankManager.nGetPoints());
			// One entry per configured upgrade; 0 means no level bought.
			Assert.Equal(new[] { 0 }, PersistentData.m_UpgradeLevelsAcquired);
			Assert.DoesNotContain(true, PersistentData.m_TutorialComplete);
			Assert.Equal(0f, PersistentData.m_StatsBest[(int)EStat.Score]);
			Assert.Equal(0f, PersistentData.m_StatsTotal[(int)EStat.Score]);

			// These three come through the delete unchanged: the earned achievement's progress,
			// the games played and the ad setting.
			Assert.Equal(100, PersistentData.m_AchievementProgress[0]);
			Assert.Equal(7, PersistentData.nGamesPlayed);
			Assert.False(PersistentData.bHasRemovedAds);
		}
	}
}
