using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// Charms and curses in a run: picked in the HUD's picker at the start of a run
	/// (HUD.ActivateCharmCurse) or tapped on the track (Charm), and their effects on the runner.
	public class CharmsInRunTests : RunWorld
	{
		private CharmCurseItem poPickerItem(ECharmCurse eItem)
		{
			return m_HUD.CharmCurseItems[System.Array.IndexOf(PickerItems, eItem)];
		}

		/// Presses the picker's item as NGUI does: OnClick on the item's button.
		private void vPick(ECharmCurse eItem)
		{
			Click(poPickerItem(eItem).gameObject);
		}

		/// Runs until the picker, set to stay open for the first 3 m, has closed: a few seconds
		/// after the runner has passed them.
		private void vRunUntilThePickerCloses()
		{
			m_HUD.CharmCurseMenuMaxDistance = 3f;
			Assert.True(FrameLoop.RunUntil(() => Treadmill.poGetInstance().fGetTotalDistance() > 3f, 120));
			FrameLoop.Run(190);
		}

		/// A charm of the track as the spawner places it.
		private static Charm poBuildCharm(ECharmCurse eItem)
		{
			GameObject poObject = new GameObject(eItem.ToString());
			poObject.SetActive(false);
			poObject.transform.parent = Treadmill.poGetTransform();
			Charm poCharm = poObject.AddComponent<Charm>();
			poCharm.m_Charm = eItem;
			poObject.SetActive(true);
			return poCharm;
		}

		private static float fSpeed()
		{
			return LeVamp.poGetInstance().fGetWalkSpeed();
		}

		[Fact]
		public void CharmPickedAtTheStartOfARunIsSpentShownAndItsArmourTakesTheHits()
		{
			CharmCurseManager.vIncrementItem(ECharmCurse.ArmoredHeart);
			CharmCurseManager.vIncrementItem(ECharmCurse.BaconExplosion);
			vStartRun();

			// The picker offers what is owned.
			Assert.True(poPickerItem(ECharmCurse.ArmoredHeart).gameObject.activeSelf);
			Assert.True(poPickerItem(ECharmCurse.BaconExplosion).gameObject.activeSelf);
			Assert.False(poPickerItem(ECharmCurse.LivreFree).gameObject.activeSelf);

			vPick(ECharmCurse.ArmoredHeart);
			Assert.True(CharmCurseManager.bItemEnabled(ECharmCurse.ArmoredHeart));
			Assert.Equal(0, CharmCurseManager.nGetCount(ECharmCurse.ArmoredHeart));
			Assert.False(poPickerItem(ECharmCurse.ArmoredHeart).collider.enabled);
			Assert.Equal(MaxHealth, m_Health.fGetArmor());
			FrameLoop.Step();
			Assert.True(m_HUD.ActiveCharms[System.Array.IndexOf(PickerItems, ECharmCurse.ArmoredHeart)].gameObject.activeSelf);

			// The armour takes a hit in the heart's place.
			Assert.True(m_Health.bGetHurt(poPumpkinHit(1f)));
			Assert.Equal(MaxHealth, m_Health.fGetHealth());
			Assert.Equal(MaxHealth - 1f, m_Health.fGetArmor());
			FrameLoop.Step();
			Assert.Equal((MaxHealth - 1f) / MaxHealth, m_HealthBar.m_armorSlider.sliderValue, 3);

			vRunUntilThePickerCloses();
			Assert.Equal(AnimationOrTween.Direction.Reverse, m_HUD.CharmCurseTween.direction);
		}

		[Fact]
		public void LivreFreeRunsTheFirstThousandMetresAtDoubleSpeedUntouchable()
		{
			CharmCurseManager.vIncrementItem(ECharmCurse.LivreFree);
			vStartRun();
			vPick(ECharmCurse.LivreFree);
			// It is spent and starts only when the picker closes.
			Assert.Equal(1, CharmCurseManager.nGetCount(ECharmCurse.LivreFree));
			Assert.Equal(WalkSpeedEasy, fSpeed(), 1);

			vRunUntilThePickerCloses();
			Assert.Equal(0, CharmCurseManager.nGetCount(ECharmCurse.LivreFree));
			Assert.Equal(2f * WalkSpeedHard, fSpeed());
			Assert.False(m_Health.bGetHurt(poPumpkinHit(1f)));
			Assert.Equal(MaxHealth, m_Health.fGetHealth());

			// The HUD flashes as the end comes near.
			Assert.True(FrameLoop.RunUntil(() => m_HUD.LivreFreeFlash.enabled, 4000));
			Assert.InRange(Treadmill.poGetInstance().fGetTotalDistance(), 795f, 805f);

			Assert.True(FrameLoop.RunUntil(() => !CharmCurseManager.bItemEnabled(ECharmCurse.LivreFree), 1000));
			Assert.True(Treadmill.poGetInstance().fGetTotalDistance() > 1000f);
			Assert.False(m_Health.m_GodMode);
			FrameLoop.Step();
			Assert.Equal(WalkSpeedEasy, fSpeed(), 1);
			// A short shield is left as it ends.
			Assert.False(m_Health.bGetHurt(poPumpkinHit(1f)));
			FrameLoop.Run(130);
			Assert.True(m_Health.bGetHurt(poPumpkinHit(1f)));
		}

		[Fact]
		public void CursesPickedRaiseTheMultipliersStartAndCap()
		{
			CharmCurseManager.vIncrementItem(ECharmCurse.HolyWater);
			CharmCurseManager.vIncrementItem(ECharmCurse.BaconExplosion);
			vStartRun();
			vPick(ECharmCurse.HolyWater);
			vPick(ECharmCurse.BaconExplosion);
			// Holy water leaves a single heart.
			Assert.Equal(1f, m_Health.fGetHealth());
			Assert.Equal(1f, m_Health.fGetHealthMax());

			vRunUntilThePickerCloses();
			Assert.Equal(2f, SessionData.fGetStandardMultiplier());
			for (int i = 0; i < 12; ++i)
			{
				SessionData.vIncreaseMultiplier();
			}
			Assert.Equal(4f, SessionData.fGetStandardMultiplier());
		}

		[Fact]
		public void CharmTappedOnTheTrackIsSwitchedOnAndTinyBladderRushesTheFedRunner()
		{
			CharmCurseManager.vIncrementItem(ECharmCurse.TinyBladder);
			vStartRun();
			Charm poOwned = poBuildCharm(ECharmCurse.TinyBladder);
			Charm poNotOwned = poBuildCharm(ECharmCurse.ArmoredHeart);
			FrameLoop.Run(2);
			Assert.True(poOwned.gameObject.activeSelf);
			Assert.False(poNotOwned.gameObject.activeSelf);

			poOwned.vOnFingerPress(new RaycastHit());
			Assert.True(CharmCurseManager.bItemEnabled(ECharmCurse.TinyBladder));
			Assert.Equal(0, CharmCurseManager.nGetCount(ECharmCurse.TinyBladder));
			Assert.False(poOwned.gameObject.activeSelf);

			// A blood pig, as it hands itself over when eaten.
			GameObject poPigObject = new GameObject("BloodPig");
			poPigObject.SetActive(false);
			Assert.True(m_Vamp.bEatMe(poPigObject.AddComponent<Pig>(), 1f));
			FrameLoop.Run(120);
			Assert.Equal(WalkSpeedEasy * 1.1f, fSpeed(), 2);
			Assert.Equal(m_Vamp.m_TinyBladderOffsetX * Screen.width / Screen.height, LeVamp.poGetTransform().localPosition.x, 1);
			FrameLoop.Run(120);
			Assert.Equal(WalkSpeedEasy, fSpeed(), 2);
		}
	}
}
