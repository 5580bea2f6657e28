using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// Power-ups in a run: picked up on the track (PowerUp) or from the HUD's Jitterbean buttons,
	/// kept in PowerUpManager's two slots, used from the HUD's slots (PowerUpSlot,
	/// PowerUpsHUDManager), and timed out.
	public class PowerUpTests : RunWorld
	{
		/// A power-up of the track as the power-up spawner places it, with its model.
		private static PowerUp poBuildPowerUp(EPowerUp eType)
		{
			GameObject poObject = new GameObject(eType.ToString());
			poObject.SetActive(false);
			poObject.transform.parent = Treadmill.poGetTransform();
			Model poModel = poObject.AddComponent<Model>();
			poModel.m_Instantiate = false;
			poModel.m_Model = Child("Model", poObject);
			poModel.m_Model.AddComponent<Animation>();
			PowerUp poPowerUp = poObject.AddComponent<PowerUp>();
			poPowerUp.m_Type = eType;
			poObject.SetActive(true);
			return poPowerUp;
		}

		private PowerUpSlot poSlot(int nSlot)
		{
			return m_PowerUpsHUD.m_powerUpSlots[nSlot];
		}

		[Fact]
		public void PowerUpTappedOnTheTrackIsUsedFromItsSlotAndTimesOut()
		{
			vBuyUpgrade("UpgradeCoinMultiplier", 1, 2f);
			vStartRun();
			PowerUp poPowerUp = poBuildPowerUp(EPowerUp.CoinMultiplier);
			FrameLoop.Step();

			poPowerUp.vOnFingerPress(new RaycastHit());
			FrameLoop.Step();
			Assert.False(poPowerUp.gameObject.activeSelf);
			Assert.Equal(EPowerUp.CoinMultiplier, PowerUpManager.eGetPowerUpInSlot(0));
			Assert.True(poSlot(0).gameObject.activeSelf);
			Assert.Equal("CoinMultiplier", poSlot(0).GetComponent<UIImageButton>().target.spriteName);
			Assert.False(PowerUpManager.bPowerUpActive(EPowerUp.CoinMultiplier));

			Click(poSlot(0).gameObject);
			Assert.True(PowerUpManager.bPowerUpActive(EPowerUp.CoinMultiplier));
			// Five seconds, and two more from the upgrade.
			Assert.Equal(7f, PowerUpManager.fGetPowerUpTimeRemaining(EPowerUp.CoinMultiplier));
			Assert.False(poSlot(0).GetComponent<BoxCollider>().enabled);
			int nCoins = PersistentData.nCoins;
			SessionData.vAddCoins(5);
			Assert.Equal(nCoins + 10, PersistentData.nCoins);

			// The slot flashes in the last quarter of its time.
			FrameLoop.Run(400);
			Assert.True(PowerUpManager.bPowerUpActive(EPowerUp.CoinMultiplier));
			Assert.True(poSlot(0).m_powerUpFlashColor.enabled);
			Assert.True(FrameLoop.RunUntil(() => !PowerUpManager.bPowerUpActive(EPowerUp.CoinMultiplier), 30));
			FrameLoop.Step();
			Assert.Equal(EPowerUp.None, PowerUpManager.eGetPowerUpInSlot(0));
			Assert.False(poSlot(0).gameObject.activeSelf);
			SessionData.vAddCoins(5);
			Assert.Equal(nCoins + 15, PersistentData.nCoins);
		}

		[Fact]
		public void JitterbeanFromTheHUDSlowsTimeDownEasingBackOverItsRealTime()
		{
			vStartRun();
			HUD.SpawnJitterbeanPowerup();
			FrameLoop.Step();
			UIButton poPickup = System.Array.Find(m_HUD.m_jitterbeanButtons, b => b.gameObject.activeSelf);

			Click(poPickup.gameObject);
			// A second tap on the same pickup takes nothing more.
			Click(poPickup.gameObject);
			Assert.Equal(EPowerUp.Jitterbean, PowerUpManager.eGetPowerUpInSlot(0));
			Assert.Equal(EPowerUp.None, PowerUpManager.eGetPowerUpInSlot(1));

			FrameLoop.Step();
			Click(poSlot(0).gameObject);
			FrameLoop.Step();
			Assert.Equal(m_PowerUps.m_JitterbeanTimeScale, Time.timeScale, 2);
			// Halfway through its four seconds: 0.5 + (1/2)^2.
			FrameLoop.Run(119);
			Assert.Equal(0.75f, Time.timeScale, 2);
			Assert.True(FrameLoop.RunUntil(() => !PowerUpManager.bPowerUpActive(EPowerUp.Jitterbean), 130));
			FrameLoop.Step();
			Assert.Equal(1f, Time.timeScale);
		}

		[Fact]
		public void SunblockKeepsSunbeamsOffAndTheSameKindWaitsInTheOtherSlot()
		{
			vStartRun();
			PowerUpManager.vAddPowerUp(EPowerUp.Sunblock);
			PowerUpManager.vAddPowerUp(EPowerUp.Sunblock);
			// Both slots are full: a third power-up is lost.
			PowerUpManager.vAddPowerUp(EPowerUp.Bat);
			Assert.False(PowerUpManager.bHasPowerUp(EPowerUp.Bat));
			FrameLoop.Step();

			Click(poSlot(0).gameObject);
			Click(poSlot(1).gameObject);
			Assert.Equal(5f, PowerUpManager.fGetPowerUpTimeRemaining(0));
			Assert.Equal(0f, PowerUpManager.fGetPowerUpTimeRemaining(1));
			SDamageInfo poSunbeam = new SDamageInfo { m_eType = EDamage.Burn, m_fDamage = 1f };
			Assert.False(m_Health.bGetHurt(poSunbeam));
			Assert.Equal(MaxHealth, m_Health.fGetHealth());

			Assert.True(FrameLoop.RunUntil(() => PowerUpManager.eGetPowerUpInSlot(0) == EPowerUp.None, 310));
			Assert.Equal(EPowerUp.Sunblock, PowerUpManager.eGetPowerUpInSlot(1));
			Assert.True(m_Health.bGetHurt(poSunbeam));
			Assert.Equal(MaxHealth - 1f, m_Health.fGetHealth());

			// The one that waited can now be used.
			FrameLoop.Step();
			Click(poSlot(1).gameObject);
			Assert.Equal(5f, PowerUpManager.fGetPowerUpTimeRemaining(1));
			Assert.True(PowerUpManager.bPowerUpActive(EPowerUp.Sunblock));
		}
	}
}
