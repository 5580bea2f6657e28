using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// Upgrades (UpgradeManager): levels set in the inspector, bought one at a time with
	/// vAcquireUpgrade, read by name where they take effect, and the lock on starting health.
	public class UpgradeTests : World
	{
		private const string StartingHealth = "UpgradeStartingHealth";
		private const string MaxHealth = "UpgradeMaxHealth";
		private const string BatForm = "UpgradeBatForm";

		private static UpgradeLevel Level(int cost, float value)
		{
			return new UpgradeLevel { m_Lookup = "UpgradeLevel", m_Cost = cost, m_Value = value };
		}

		/// The Startup scene's UpgradeManager with three upgrades as the inspector holds them, and
		/// the achievements that buying earns. FranclyMyDear's goal is a level's cost.
		private void StartGame()
		{
			apoStartGame(delegate(Transform persistent)
			{
				Manager<UpgradeManager>(persistent).m_Upgrades = new Upgrade[]
				{
					new Upgrade { m_Lookup = StartingHealth, m_Levels = new[] { Level(100, 2f), Level(200, 3f), Level(400, 4f) } },
					new Upgrade { m_Lookup = MaxHealth, m_Levels = new[] { Level(100, 3f), Level(200, 4f), Level(400, 5f), Level(800, 6f) } },
					new Upgrade { m_Lookup = BatForm, m_Levels = new[] { Level(5000, 2f) }, m_IsPowerup = true },
				};
				Manager<SocialManager>(persistent).m_AchievementDefinitions = new AchievementDefinition[]
				{
					new AchievementDefinition { m_AchievementEnum = EAchievement.TreatYoSelf, m_Goal = 1 },
					new AchievementDefinition { m_AchievementEnum = EAchievement.Vamp4Life, m_Goal = 1 },
					new AchievementDefinition { m_AchievementEnum = EAchievement.FranclyMyDear, m_Goal = 500 },
				};
			});
		}

		private static Upgrade Buy(string lookup)
		{
			Upgrade upgrade = UpgradeManager.poGetUpgrade(lookup);
			UpgradeManager.vAcquireUpgrade(upgrade);
			return upgrade;
		}

		private static bool Earned(EAchievement achievement)
		{
			return SocialManager.poGetAchievementDefinition(achievement).bCompleted();
		}

		[Fact]
		public void EachLevelBoughtGivesItsValueWhereTheUpgradeIsReadUntilTheLastLevel()
		{
			StartGame();
			Upgrade maxHealth = UpgradeManager.poGetUpgrade(MaxHealth);
			Assert.False(UpgradeManager.bUpgradeAcquired(maxHealth));
			Assert.Equal(100, UpgradeManager.nGetUpgradeCost(maxHealth));

			Buy(MaxHealth);
			Assert.Equal(0, maxHealth.nGetLevel());
			Assert.Equal(3f, UpgradeManager.fGetUpgradeValue(maxHealth));
			Assert.Equal(200, UpgradeManager.nGetUpgradeCost(maxHealth));
			Assert.Equal(new[] { 0, 1, 0 }, PersistentData.m_UpgradeLevelsAcquired);

			// LeVamp's health looks both health upgrades up by name when a run starts.
			GameObject character = new GameObject("LeVamp");
			character.SetActive(false);
			LeVampHealth health = character.AddComponent<LeVampHealth>();
			character.SetActive(true);
			Assert.Equal(3f, health.fGetHealthMax());
			Assert.Equal(1f, health.fGetHealth());

			// Past the last level nothing more is bought and nothing costs anything.
			for (int i = 0; i < 5; ++i)
			{
				Buy(MaxHealth);
			}
			Assert.Equal(6f, UpgradeManager.fGetUpgradeValue(maxHealth));
			Assert.Equal(0, UpgradeManager.nGetUpgradeCost(maxHealth));
			Assert.Equal(4, PersistentData.m_UpgradeLevelsAcquired[1]);
		}

		[Fact]
		public void StartingHealthIsLockedWhileItWouldReachMaxHealth()
		{
			StartGame();
			Upgrade startingHealth = UpgradeManager.poGetUpgrade(StartingHealth);
			Assert.False(UpgradeManager.bUpgradeLocked(startingHealth));

			// Starting health 2 against the default max health of 2.
			Buy(StartingHealth);
			Assert.True(UpgradeManager.bUpgradeLocked(startingHealth));
			Assert.False(UpgradeManager.bUpgradeLocked(UpgradeManager.poGetUpgrade(MaxHealth)));

			Buy(MaxHealth);
			Assert.False(UpgradeManager.bUpgradeLocked(startingHealth));

			// 3 against 3, then the last level, which is never locked.
			Buy(StartingHealth);
			Assert.True(UpgradeManager.bUpgradeLocked(startingHealth));
			Buy(StartingHealth);
			Assert.False(UpgradeManager.bUpgradeLocked(startingHealth));
		}

		[Fact]
		public void BuyingUpgradesEarnsTheirAchievementsButPowerUpsEarnNone()
		{
			StartGame();

			Buy(BatForm);
			Assert.False(Earned(EAchievement.TreatYoSelf));
			Assert.False(Earned(EAchievement.FranclyMyDear));

			Buy(MaxHealth);
			Assert.True(Earned(EAchievement.TreatYoSelf));
			Assert.False(Earned(EAchievement.Vamp4Life));

			// The third level costs 400, within the goal of 500; the fourth, 800, is above it.
			Buy(MaxHealth);
			Buy(MaxHealth);
			Assert.False(Earned(EAchievement.Vamp4Life));
			Assert.False(Earned(EAchievement.FranclyMyDear));
			Buy(MaxHealth);
			Assert.True(Earned(EAchievement.Vamp4Life));
			Assert.True(Earned(EAchievement.FranclyMyDear));
		}
	}
}
