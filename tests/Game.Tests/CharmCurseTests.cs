/*
 * Tests drive CharmCurseManager through its static calls. Owned counts rise with purchases and
 * stop at a cap, and switching an item on spends one of it and turns off its opposite. The counts
 * are also read back from PersistentData, so the manager keeps that array in step.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// Charms and curses: counts bought, their cap, and opposites switched in a run.
	public class CharmCurseTests : World
	{
		public CharmCurseTests()
		{
			// xUnit builds a new class instance for each fact, so each test first gets the manager
			// on its own PersistentObjects object.
			new GameObject("PersistentObjects").AddComponent<CharmCurseManager>();
		}

		[Fact]
		public void BoughtItemsCountUpToTheirCap()
		{
			// GeneralStore buys a single with quantity 1 and a five-pack with quantity 5.
			CharmCurseManager.vIncrementItem(ECharmCurse.Truffle, 1);
			CharmCurseManager.vIncrementItem(ECharmCurse.Truffle, 1);
			Assert.Equal(2, CharmCurseManager.nGetCount(ECharmCurse.Truffle));
			Assert.Equal(2, PersistentData.m_CharmCurseCount[(int)ECharmCurse.Truffle]);
			Assert.False(CharmCurseManager.bItemMaxed(ECharmCurse.Truffle));

			for (int i = 0; i < 25; ++i)
			{
				CharmCurseManager.vIncrementItem(ECharmCurse.Truffle, 5);
			}
			// 2 plus 25 five-packs would be 127, but the count stops at 99 and reads as maxed.
			Assert.Equal(99, CharmCurseManager.nGetCount(ECharmCurse.Truffle));
			Assert.True(CharmCurseManager.bItemMaxed(ECharmCurse.Truffle));
			Assert.Equal(0, CharmCurseManager.nGetCount(ECharmCurse.BaconExplosion));
		}

		[Fact]
		public void EnablingAnItemDisablesItsOpposite()
		{
			// With none owned, switching an item on fails.
			Assert.False(CharmCurseManager.bEnableItem(ECharmCurse.Truffle));

			CharmCurseManager.vIncrementItem(ECharmCurse.Truffle);
			CharmCurseManager.vIncrementItem(ECharmCurse.BaconExplosion);
			CharmCurseManager.vIncrementItem(ECharmCurse.ArmoredHeart);

			Assert.True(CharmCurseManager.bEnableItem(ECharmCurse.Truffle));
			Assert.True(CharmCurseManager.bEnableItem(ECharmCurse.ArmoredHeart));
			Assert.True(CharmCurseManager.bEnableItem(ECharmCurse.BaconExplosion));

			// Switching on BaconExplosion turned Truffle off again, while ArmoredHeart stays on.
			Assert.False(CharmCurseManager.bItemEnabled(ECharmCurse.Truffle));
			Assert.True(CharmCurseManager.bItemEnabled(ECharmCurse.BaconExplosion));
			Assert.True(CharmCurseManager.bItemEnabled(ECharmCurse.ArmoredHeart));
			Assert.Equal(2, CharmCurseManager.nGetEnabledCharmCount());
			// each item switched on was spent once
			Assert.Equal(0, CharmCurseManager.nGetCount(ECharmCurse.Truffle));
			Assert.Equal(0, CharmCurseManager.nGetCount(ECharmCurse.BaconExplosion));

			// Resetting the level switches the enabled items off.
			CharmCurseManager.vResetLevel();
			Assert.False(CharmCurseManager.bItemEnabled(ECharmCurse.BaconExplosion));
			Assert.False(CharmCurseManager.bItemEnabled(ECharmCurse.ArmoredHeart));
		}
	}
}
