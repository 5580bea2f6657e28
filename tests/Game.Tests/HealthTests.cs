/*
 * Each test starts a run, hurts the runner through m_Health and checks health, the health bar,
 * stats and state. A lethal hit freezes time and sets the pause flag; the test then builds the
 * RejuvDialog scene and steps one frame so the dialog shows its offer. Which handler the confirm
 * button gets (vConfirmIAP, vConfirmUse or vConfirmBuy) follows from potions held and coins, and
 * clicking it revives the runner, spends coins or ends in death. All timing is counted in
 * FrameLoop frames.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// The runner's health (LeVampHealth, HealthBar) and death, and the rejuvenate dialog
	/// (RejuvDialog) that a lethal hit opens.
	public class HealthTests : RunWorld
	{
		/// The RejuvDialog scene, as the load that fOpen asks for brings it: its root, and the dialog
		/// with its buttons (UIButtonMessage, wired by the dialog), labels, timer, intro tweens and
		/// loading overlay. It wakes as a scene load wakes it.
		private static RejuvDialog poLoadRejuvDialogScene()
		{
			GameObject poRoot = SceneRoot("RejuvDialog");
			GameObject poObject = Child("RejuvDialog", poRoot);
			RejuvDialog poDialog = poObject.AddComponent<RejuvDialog>();
			poDialog.loadingOverlay = Child("LoadingOverlay", poObject);
			poDialog.loadingOverlay.SetActive(false);
			poDialog.ConfirmButton = Button("Confirm", poObject, null, null).GetComponent<UIButtonMessage>();
			poDialog.CancelButton = Button("Cancel", poObject, null, null).GetComponent<UIButtonMessage>();
			poDialog.ConfirmButtonCoinSprite = Child("Coin", poDialog.ConfirmButton.gameObject).AddComponent<UISprite>();
			poDialog.ConfirmLabel = Add<UILabel>("ConfirmLabel", poDialog.ConfirmButton.gameObject);
			poDialog.ConfirmLabel.font = Child("Font", poObject).AddComponent<UIFont>();
			poDialog.PromptLabel = Add<UILabel>("Prompt", poObject);
			poDialog.PotionCountLabel = Add<UILabel>("PotionCount", poObject);
			poDialog.PotionNeedLabel = Add<UILabel>("PotionNeed", poObject);
			poDialog.CoinCountLabel = Add<UILabel>("CoinCount", poObject);
			poDialog.TimerSlider = Child("Timer", poObject).AddComponent<UISlider>();
			poDialog.TimerAudio = poDialog.TimerSlider.gameObject.AddComponent<AudioSource>();
			// MainTweeners must already have at least three slots, since nothing here creates the
			// array.
			string[] aszTweens = { "Ghost", "Window", "Background" };
			for (int i = 0; i < aszTweens.Length; ++i)
			{
				GameObject poTweened = Child(aszTweens[i], poObject);
				poTweened.AddComponent<UISprite>();
				poDialog.MainTweeners[i] = poTweened.AddComponent<TweenAlpha>();
				poDialog.MainTweeners[i].enabled = false;
			}
			poRoot.SetActive(true);
			return poDialog;
		}

		/// The runner falls into a stream with its last hearts: the game freezes and asks for the
		/// dialog, which is then loaded and shows its offer on its first frame.
		private RejuvDialog poDieAndOpenDialog()
		{
			// Damage equal to the health left makes the hit lethal, and a lethal hit reports
			// false.
			Assert.False(m_Health.bGetHurt(new SDamageInfo { m_eType = EDamage.Water, m_fDamage = m_Health.fGetHealth() }));
			Assert.Equal(0f, Time.timeScale);
			Assert.True(SessionData.bGetPauseMenuActive());
			RejuvDialog poDialog = poLoadRejuvDialogScene();
			// The dialog's first frame hides the HUD.
			FrameLoop.Step();
			Assert.False(m_HUD.gameObject.activeSelf);
			return poDialog;
		}

		/// <summary>
		/// fGetStatTotal takes a Stat by reference; it is passed null and whatever it sets is
		/// dropped, so only the total is used.
		/// </summary>
		private static float fStatTotal(EStat eStat)
		{
			Stat poStat = null;
			return StatManager.fGetStatTotal(ref poStat, eStat);
		}

		[Fact]
		public void RunnerLeftToDieAtZeroHealthIsDeadOnceTheOfferRunsOut()
		{
			vStartRun();
			// A survivable hit reports true, costs one heart and counts once in
			// InjuredByLeGourdeATrois.
			Assert.True(m_Health.bGetHurt(poPumpkinHit(1f)));
			Assert.Equal(MaxHealth - 1f, m_Health.fGetHealth());
			Assert.Equal(1f, fStatTotal(EStat.InjuredByLeGourdeATrois));
			FrameLoop.Step();
			// The bar updates on the next frame and is compared to three decimals.
			Assert.Equal(m_Health.fGetHealthPercent(), m_HealthBar.m_healthSlider.sliderValue, 3);

			// The hit leaves him invincible for two seconds.
			Assert.False(m_Health.bGetHurt(poPumpkinHit(1f)));
			Assert.Equal(MaxHealth - 1f, m_Health.fGetHealth());
			// 125 frames let the shield from the first hit run out, so the water hit lands.
			FrameLoop.Run(125);

			RejuvDialog poDialog = poDieAndOpenDialog();
			// With no potions and no coins, confirm is wired to buying a coin pack.
			Assert.Equal("vConfirmIAP", poDialog.ConfirmButton.functionName);

			// The offer waits ten seconds of real time, the game frozen meanwhile.
			FrameLoop.Run(540);
			Assert.NotEqual(EStateMachineState.Dead, eState());
			Assert.True(FrameLoop.RunUntil(() => eState() == EStateMachineState.Dead, 90));
			Assert.Equal(0f, m_Health.fGetHealth());
			Assert.Equal(1f, Time.timeScale);
			Assert.False(SessionData.bGetPauseMenuActive());
			Assert.True(m_HUD.gameObject.activeSelf);
			// The death counts as DeathByStream both in the stats and in the EndCondition of a
			// logged analytics event.
			Assert.Equal(1f, fStatTotal(EStat.DeathByStream));
			Assert.Contains(FlurryAgent.Instance.loggedEvents, e => e.parameters.ContainsKey("EndCondition") && e.parameters["EndCondition"] == "DeathByStream");
		}

		[Fact]
		public void UpgradesSetTheHealthARunStartsWithAndTheBarShowsIt()
		{
			vBuyUpgrade("UpgradeMaxHealth", 2, 4f, 5f);
			vBuyUpgrade("UpgradeStartingHealth", 1, 4f);
			vStartRun();
			FrameLoop.Step();

			Assert.Equal(4f, m_Health.fGetHealth());
			Assert.Equal(5f, m_Health.fGetHealthMax());
			// Four of five hearts gives 4 / 5 = 0.8.
			Assert.Equal(0.8f, m_HealthBar.m_healthSlider.sliderValue, 3);
			// A hash mark between each two hearts.
			Assert.Equal(new[] { 1f, 1f, 1f, 1f, 0f }, System.Array.ConvertAll(m_HealthBar.m_healthHashMarks, m => m.alpha));
		}

		[Fact]
		public void PotionRevivesTheRunnerAtFullHealthShieldedForTwoSeconds()
		{
			// One potion held against one needed, so confirm is wired to vConfirmUse.
			CharmCurseManager.vIncrementItem(ECharmCurse.Rejuvenation);
			vStartRun();
			RejuvDialog poDialog = poDieAndOpenDialog();
			Assert.Equal("1", poDialog.PotionCountLabel.text);
			Assert.Equal("1", poDialog.PotionNeedLabel.text);
			Assert.Equal("vConfirmUse", poDialog.ConfirmButton.functionName);

			Click(poDialog.ConfirmButton.gameObject);

			Assert.Equal(0, CharmCurseManager.nGetCount(ECharmCurse.Rejuvenation));
			Assert.Equal(MaxHealth, m_Health.fGetHealth());
			Assert.Equal(1f, Time.timeScale);
			Assert.False(SessionData.bGetPauseMenuActive());
			Assert.True(m_HUD.gameObject.activeSelf);
			Assert.NotEqual(EStateMachineState.Dead, eState());

			// Nothing hurts for two seconds; a sunbeam still burns, harmlessly.
			FrameLoop.Run(60);
			Assert.False(m_Health.bGetHurt(poPumpkinHit(1f)));
			// A burn still reports true and sets the Burn state, but health is unchanged, as the
			// check after 110 frames shows.
			Assert.True(m_Health.bGetHurt(new SDamageInfo { m_eType = EDamage.Burn, m_fDamage = 1f }));
			Assert.Equal(EStateMachineState.Burn, eState());
			FrameLoop.Run(50);
			Assert.False(m_Health.bGetHurt(poPumpkinHit(1f)));
			Assert.Equal(MaxHealth, m_Health.fGetHealth());
			// After 130 frames the shield is gone; at 110 it still held, so it ends between the
			// two.
			FrameLoop.Run(20);
			Assert.True(m_Health.bGetHurt(poPumpkinHit(1f)));
			Assert.Equal(MaxHealth - 1f, m_Health.fGetHealth());
			// The dialog's scene goes once its outro has played.
			Assert.True(FrameLoop.RunUntil(() => poDialog == null, 10));
		}

		[Fact]
		public void MissingPotionsAreBoughtWithCoinsAndEachReviveDoublesTheCost()
		{
			// 2200 coins pay for both revives: 725 and then 1450, leaving 25.
			PersistentData.vAdjustCoins(2200);
			vStartRun();

			RejuvDialog poDialog = poDieAndOpenDialog();
			Assert.Equal("vConfirmBuy", poDialog.ConfirmButton.functionName);
			Assert.Equal("RejuvMenuBuy 725", poDialog.ConfirmLabel.text);
			Click(poDialog.ConfirmButton.gameObject);
			Assert.Equal(2200 - 725, PersistentData.nCoins);
			Assert.Equal(MaxHealth, m_Health.fGetHealth());

			// The first dialog must be gone before the second death opens a new one.
			Assert.True(FrameLoop.RunUntil(() => poDialog == null, 150));
			poDialog = poDieAndOpenDialog();
			// The second revive needs two potions, so the price doubles from 725 to 1450.
			Assert.Equal("2", poDialog.PotionNeedLabel.text);
			Assert.Equal("RejuvMenuBuy 1450", poDialog.ConfirmLabel.text);
			Click(poDialog.ConfirmButton.gameObject);
			Assert.Equal(2200 - 725 - 1450, PersistentData.nCoins);
			Assert.Equal(MaxHealth, m_Health.fGetHealth());
		}

		[Fact]
		public void CoinPackBoughtInTheDialogIsAnsweredUnpaidAndTheRunnerDies()
		{
			vStartRun();
			RejuvDialog poDialog = poDieAndOpenDialog();

			// With no coins, confirm starts a pack purchase, and the loading overlay shows while
			// it is pending.
			Click(poDialog.ConfirmButton.gameObject);
			Assert.True(poDialog.loadingOverlay.activeSelf);
			Assert.True(FrameLoop.RunUntil(() => eState() == EStateMachineState.Dead, 10));
			// The purchase is not set to succeed, so no coins arrive, the overlay goes and the
			// offer runs out into death.
			Assert.Equal(0, PersistentData.nCoins);
			Assert.False(poDialog.loadingOverlay.activeSelf);
		}

		[Fact]
		public void CoinPackPaidForInTheDialogTurnsItsOfferIntoABuy()
		{
			vStartRun();
			RejuvDialog poDialog = poDieAndOpenDialog();
			// The pack pays 5000 coins, which is enough, so the dialog rewires confirm to
			// vConfirmBuy and the runner stays alive.
			GoogleIAB.vTestMakeNextPurchaseSucceed();

			Click(poDialog.ConfirmButton.gameObject);
			Assert.True(FrameLoop.RunUntil(() => poDialog.ConfirmButton.functionName == "vConfirmBuy", 10));
			Assert.Equal(5000, PersistentData.nCoins);
			Assert.Equal("5000", poDialog.CoinCountLabel.text);
			Assert.False(poDialog.loadingOverlay.activeSelf);
			Assert.NotEqual(EStateMachineState.Dead, eState());
		}
	}
}
