using System;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// A run: the first scene as the start builds it, with tutorials switched off as the profile's
	/// toggle does (nothing waits on a tutorial), and the objects of the Models and Gameplay scenes
	/// that a run goes through, built as the scene files would hold them. There is no ground here
	/// (physics hits nothing), so once the runner starts it leaves the ground and glides.
	public abstract class RunWorld : GameplaySceneWorld
	{
		protected const float WalkSpeedEasy = 4f;
		protected const float WalkSpeedHard = 8f;
		protected const float PointsPerMeter = 10f;
		protected const float MaxHealth = 3f;
		protected const float MinHealthOffsetX = -1f;
		protected const float MaxHealthOffsetX = 1f;

		protected LeVamp m_Vamp;
		protected LeVampHealth m_Health;
		protected HUD m_HUD;
		protected PowerUpsHUDManager m_PowerUpsHUD;
		protected HealthBar m_HealthBar;
		protected UILabel m_ScoreLabel;
		protected UILabel m_CoinsLabel;
		protected UILabel m_MultiplierLabel;

		/// The charms and curses the HUD's picker offers, in its order (the potion is not picked).
		protected static readonly ECharmCurse[] PickerItems =
		{
			ECharmCurse.ArmoredHeart, ECharmCurse.LivreFree, ECharmCurse.Truffle,
			ECharmCurse.HolyWater, ECharmCurse.TinyBladder, ECharmCurse.BaconExplosion,
		};

		protected RunWorld()
		{
			apoStartGame();
			PersistentData.bTutorialsAreEnabled = false;
			TutorialManager.vSetActiveState(false);

			// The inspector's list has every stat; the cameras hold the animations the run plays.
			StatManager.poGetInstance().m_Stats = Array.ConvertAll(
				Array.FindAll((EStat[])Enum.GetValues(typeof(EStat)), e => (int)e < PersistentData.m_StatsBest.Length),
				e => new Stat { m_Stat = e });
			AddClips(Camera.main.gameObject, 1f, "DamagePulse", "GameOverZoom", "ResetCamera", "JitterbeanOn");
		}

		/// An upgrade of UpgradeManager's list, bought up to nLevels of the levels given.
		protected static void vBuyUpgrade(string szLookup, int nLevels, params float[] afValues)
		{
			UpgradeManager poManager = UpgradeManager.poGetInstance();
			Upgrade poUpgrade = new Upgrade { m_Lookup = szLookup, m_Levels = Array.ConvertAll(afValues, f => new UpgradeLevel { m_Value = f }) };
			int nIndex = poManager.m_Upgrades.Length;
			Array.Resize(ref poManager.m_Upgrades, nIndex + 1);
			poManager.m_Upgrades[nIndex] = poUpgrade;
			poUpgrade.vSetPersistentIndex(nIndex);
			Array.Resize(ref PersistentData.m_UpgradeLevelsAcquired, nIndex + 1);
			PersistentData.m_UpgradeLevelsAcquired[nIndex] = nLevels;
		}

		/// The Models scene: the runner's model, with an animation holding a blank clip for each of
		/// the runner's clips.
		protected static GameObject poBuildModels()
		{
			GameObject poRoot = new GameObject("Root_Models");
			GameObject poModel = Child("LeVampModel", Child("LeVamp", poRoot));
			AddClips(poModel, 0.5f, Array.ConvertAll(Array.FindAll(typeof(LeVamp).GetFields(), field => field.FieldType == typeof(AnimationClip)), field => field.Name));
			return poRoot;
		}

		/// The Gameplay scene, asleep: the treadmill, the session, the power-up manager, the effects
		/// (none to play), the environment manager (no segments to stream), the runner on its
		/// gameplay anchor, and the HUD.
		protected GameObject poBuildGameplay()
		{
			BuildGameplayRoot();

			m_Session.m_PointsPerMeter = PointsPerMeter;
			m_Session.m_MoveTreadmill = true;

			m_PowerUps.m_PowerUpData = new[]
			{
				new PowerUpManager.PowerUpData { m_Type = EPowerUp.Bat, m_Time = 5f },
				new PowerUpManager.PowerUpData { m_Type = EPowerUp.Sunblock, m_Time = 5f },
				new PowerUpManager.PowerUpData { m_Type = EPowerUp.Jitterbean, m_Time = 4f, m_UseRealTime = true },
				new PowerUpManager.PowerUpData { m_Type = EPowerUp.CoinMultiplier, m_Time = 5f },
				new PowerUpManager.PowerUpData { m_Type = EPowerUp.Hypnosis, m_Time = 5f },
			};
			m_PowerUps.m_CoinMultiplierValue = 2;
			m_PowerUps.m_JitterbeanTimeScale = 0.5f;
			m_PowerUps.m_WaitTimeBeforeTutorial = 100f;

			Child("VFXManager", m_Root).AddComponent<VFXManager>();
			EnvironmentManager poEnvironment = Child("EnvironmentManager", m_Root).AddComponent<EnvironmentManager>();
			poEnvironment.m_StartupScenes = new string[0];
			poEnvironment.m_Scenes = new string[0];
			poEnvironment.m_DesiredWidth = 0f;

			// The runner faces along the track (+x).
			GameObject poVamp = Child("LeVamp", m_Anchor);
			poVamp.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
			m_Vamp = poVamp.AddComponent<LeVamp>();
			poVamp.AddComponent<AnimationEventList>();
			poVamp.AddComponent<Model>().m_ModelInHierarchy = "/Root_Models/LeVamp";
			VariantList poVariants = poVamp.AddComponent<VariantList>();
			poVariants.m_Variants = Variants("Normal", "Bat");
			ColorVariantList poColors = poVamp.AddComponent<ColorVariantList>();
			poColors.m_SkinVariants = new[] { new ColorVariant { m_Variant = "Normal" } };
			poColors.m_ClothesVariants = new[] { new ColorVariant { m_Variant = "Normal" } };
			foreach (FieldInfo field in typeof(LeVamp).GetFields())
			{
				if (field.FieldType == typeof(AnimationClip))
				{
					field.SetValue(m_Vamp, new AnimationClip { name = field.Name, length = 0.5f });
				}
			}
			m_Vamp.m_WalkSpeedEasy = WalkSpeedEasy;
			m_Vamp.m_WalkSpeedHard = WalkSpeedHard;
			m_Vamp.m_DefaultGravity = -20f;
			m_Vamp.m_MinHealthOffsetX = MinHealthOffsetX;
			m_Vamp.m_MaxHealthOffsetX = MaxHealthOffsetX;
			m_Vamp.m_HealthMovementLerpRate = 5f;
			m_Vamp.m_TinyBladderOffsetX = 2f;
			m_Vamp.m_TinyBladderTime = 3f;
			m_Vamp.m_CliffJumperSpeedY = 6f;
			m_Vamp.m_TreadmillObject = m_Treadmill.gameObject;
			m_Vamp.m_SessionData = m_Session;
			m_Vamp.m_GameplayAnchor = m_Anchor;
			m_Vamp.m_SoundDIA.m_AudioSource = Child("DIA", poVamp).AddComponent<AudioSource>();
			m_Vamp.m_SoundSFX.m_AudioSource = Child("SFX", poVamp).AddComponent<AudioSource>();
			m_Health = poVamp.GetComponent<LeVampHealth>();
			m_Health.m_HealthMaxInitial = MaxHealth;
			m_Health.m_HealthInitial = MaxHealth;

			vBuildHUD(m_Root.transform);
			return m_Root;
		}

		/// The run's HUD: the pause button and the (hidden) pause menu, the Jitterbean pickups, the
		/// power-up slots, the health bar, the charm and curse picker with its row of active
		/// charms, the Livre Free flash, and the score, coins and multiplier.
		private void vBuildHUD(Transform poParent)
		{
			GameObject poHUD = Child("HUD", poParent.gameObject);
			poHUD.AddComponent<AudioSource>();
			m_HUD = poHUD.AddComponent<HUD>();
			m_HUD.m_pauseButton = Child("PauseButton", poHUD);
			GameObject poPauseMenu = Child("PauseMenu", poHUD);
			poPauseMenu.SetActive(false);
			m_HUD.m_pauseMenu = poPauseMenu.AddComponent<PauseMenu>();
			m_HUD.m_pauseMenu.m_HUD = m_HUD;
			m_HUD.m_jitterbeanButtons = new UIButton[3];
			for (int i = 0; i < m_HUD.m_jitterbeanButtons.Length; ++i)
			{
				GameObject poButton = Button("JitterbeanButton" + i, poHUD, poHUD, "JitterbeanButtonClicked");
				m_HUD.m_jitterbeanButtons[i] = poButton.AddComponent<UIButton>();
			}
			m_HUD.TimerAudio = Child("CharmTimer", poHUD).AddComponent<AudioSource>();
			GameObject poFlash = Child("LivreFreeFlash", poHUD);
			poFlash.AddComponent<UISprite>();
			m_HUD.LivreFreeFlash = poFlash.AddComponent<TweenAlpha>();
			m_HUD.LivreFreeFlash.enabled = false;

			GameObject poPicker = Child("CharmCurseMenu", poHUD);
			poPicker.AddComponent<UISprite>();
			m_HUD.CharmCurseTween = poPicker.AddComponent<TweenAlpha>();
			m_HUD.CharmCurseGrid = Child("Grid", poPicker).AddComponent<UIGrid>();
			m_HUD.ActiveCharmsGrid = Child("ActiveCharms", poHUD).AddComponent<UIGrid>();
			for (int i = 0; i < PickerItems.Length; ++i)
			{
				GameObject poItem = Button(PickerItems[i].ToString(), m_HUD.CharmCurseGrid.gameObject, poHUD, "ActivateCharmCurse");
				CharmCurseItem poCharm = poItem.AddComponent<CharmCurseItem>();
				poCharm.CharmCurseType = PickerItems[i];
				poCharm.Icon = Child("Icon", poItem).AddComponent<UISprite>();
				poCharm.IconTween = poCharm.Icon.gameObject.AddComponent<TweenScale>();
				poCharm.VFX = Child("VFX", poItem).AddComponent<UISprite>();
				m_HUD.CharmCurseItems[i] = poCharm;

				GameObject poActive = Child(PickerItems[i].ToString(), m_HUD.ActiveCharmsGrid.gameObject);
				poActive.SetActive(false);
				m_HUD.ActiveCharms[i] = poActive.AddComponent<TweenScale>();
			}

			// The slot prefab is older than PowerUpSlot's RequireComponent: its timer slider is a
			// child, which GetComponentInChildren finds, so the slider that AddComponent brings
			// along is not part of it.
			GameObject poPowerUps = Child("PowerUps", poHUD);
			m_PowerUpsHUD = poPowerUps.AddComponent<PowerUpsHUDManager>();
			m_PowerUpsHUD.m_backingSprite = Child("Backing", poPowerUps).AddComponent<UISprite>();
			m_PowerUpsHUD.m_powerUpSprites = new UISprite[(int)EPowerUp.Count];
			for (int i = 0; i < m_PowerUpsHUD.m_powerUpSprites.Length; ++i)
			{
				m_PowerUpsHUD.m_powerUpSprites[i] = Child(((EPowerUp)i).ToString(), poPowerUps).AddComponent<UISprite>();
				m_PowerUpsHUD.m_powerUpSprites[i].spriteName = ((EPowerUp)i).ToString();
			}
			m_PowerUpsHUD.m_powerUpSlots = new PowerUpSlot[PowerUpManager.nGetPowerUpSlots()];
			for (int i = 0; i < m_PowerUpsHUD.m_powerUpSlots.Length; ++i)
			{
				GameObject poSlot = Child("PowerUpSlot" + i, poPowerUps);
				Child("Icon", poSlot).AddComponent<UISprite>();
				poSlot.AddComponent<Animation>();
				m_PowerUpsHUD.m_powerUpSlots[i] = poSlot.AddComponent<PowerUpSlot>();
				UnityEngine.Object.DestroyImmediate(poSlot.GetComponent<UISlider>());
				UISlider poTimer = Child("Timer", poSlot).AddComponent<UISlider>();
				poTimer.foreground = Child("Foreground", poTimer.gameObject).transform;
				poTimer.foreground.gameObject.AddComponent<UIFilledSprite>();
				TweenColor poSlotFlash = poTimer.foreground.gameObject.AddComponent<TweenColor>();
				poSlotFlash.style = UITweener.Style.PingPong;
				poSlotFlash.enabled = false;
			}

			m_HealthBar = poBuildHealthBar(poHUD.transform);

			GameObject poScore = Child("Score", poHUD);
			poScore.AddComponent<Score>().m_usageMode = Score.eScoreUseMode.HUD;
			m_ScoreLabel = poScore.GetComponent<UILabel>();
			GameObject poCoins = Child("Coins", poHUD);
			poCoins.AddComponent<Coins>().m_usageMode = Coins.eCoinsUseMode.HUD;
			m_CoinsLabel = poCoins.GetComponent<UILabel>();
			vBuildMultiplier(poHUD.transform);
		}

		/// The multiplier's label, with its slider of combo pips and the rank-up effect.
		private void vBuildMultiplier(Transform poParent)
		{
			GameObject poObject = Child("Multiplier", poParent.gameObject);
			poObject.AddComponent<TweenAlpha>().enabled = false;
			ComboMultiplierNotification poMultiplier = poObject.AddComponent<ComboMultiplierNotification>();
			poMultiplier.m_bonusColors = new[] { Color.white, Color.green, Color.blue, Color.red };
			poMultiplier.m_comboBackgroundColors = new[] { Color.black, Color.white, Color.green, Color.blue, Color.red };
			poMultiplier.m_ComboPointGraphic = Child("Pips", poObject).AddComponent<UISlider>();
			poMultiplier.m_SliderBackground = Child("Background", poObject).transform;
			poMultiplier.m_SliderBackground.gameObject.AddComponent<UISprite>();
			poMultiplier.m_SliderForeground = Child("Foreground", poObject).transform;
			poMultiplier.m_SliderForeground.gameObject.AddComponent<UIFilledSprite>();
			poMultiplier.m_rankUpVFX = Child("RankUp", poObject).AddComponent<UISprite>();
			m_MultiplierLabel = poObject.GetComponent<UILabel>();
		}

		/// The health bar: a health slider (fill and thumb), an armour slider over it, a heart and
		/// an armour sprite, and five hash marks.
		private static HealthBar poBuildHealthBar(Transform poParent)
		{
			GameObject poBar = Child("HealthBar", poParent.gameObject);
			HealthBar poHealthBar = poBar.AddComponent<HealthBar>();
			poHealthBar.m_healthSlider = poSlider("Health", poBar.transform);
			poHealthBar.m_healthSlider.foreground.gameObject.AddComponent<TweenColor>().enabled = false;
			poHealthBar.m_healthSlider.thumb = Child("Thumb", poHealthBar.m_healthSlider.gameObject).transform;
			poHealthBar.m_healthSlider.thumb.gameObject.AddComponent<UISprite>();
			poHealthBar.m_armorSlider = poSlider("Armor", poBar.transform);
			poHealthBar.m_heartSprite = Child("Heart", poBar).AddComponent<UISprite>();
			poHealthBar.m_armorSprite = Child("ArmorHeart", poBar).AddComponent<UISprite>();
			poHealthBar.m_healthHashMarks = new UISprite[5];
			for (int i = 0; i < poHealthBar.m_healthHashMarks.Length; ++i)
			{
				poHealthBar.m_healthHashMarks[i] = Child("HashMark" + i, poBar).AddComponent<UISprite>();
			}
			poHealthBar.m_totalHeartAnimationTime = 0.5f;
			return poHealthBar;
		}

		private static UISlider poSlider(string szName, Transform poParent)
		{
			UISlider poSlider = Child(szName, poParent.gameObject).AddComponent<UISlider>();
			poSlider.foreground = Child("Fill", poSlider.gameObject).transform;
			poSlider.foreground.gameObject.AddComponent<UISprite>();
			poSlider.fullSize = new Vector2(100f, 10f);
			return poSlider;
		}

		/// The scenes of a run loaded and woken, and the run started as the main menu's start
		/// button does (the game set ready); frames run until the runner is running.
		protected void vStartRun()
		{
			poBuildModels();
			poBuildGameplay().SetActive(true);
			FrameLoop.Step();
			SessionData.vSetGameReady(true);
			Assert.True(FrameLoop.RunUntil(() => m_Vamp.fGetWalkSpeed() > 0f, 30));
		}

		/// A pumpkin's hit, as CliffBoulder deals it.
		protected static SDamageInfo poPumpkinHit(float fDamage)
		{
			return new SDamageInfo { m_eType = EDamage.Trip, m_fDamage = fDamage };
		}

		protected static EStateMachineState eState()
		{
			return LeVamp.eGetCurrentState();
		}
	}

	/// The runner (LeVamp with its state machine and motor) and the run's coins, score and
	/// multiplier (SessionData, Coin, Score).
	public class RunnerTests : RunWorld
	{
		/// A coin of the track as the coin spawner places it, out of the runner's plane (so only a
		/// tap collects it), with its model and animation.
		private static Coin poBuildCoin(int nValue, float fPoints)
		{
			GameObject poObject = new GameObject("Coin");
			poObject.SetActive(false);
			poObject.transform.parent = Treadmill.poGetTransform();
			poObject.transform.position = new Vector3(10f, 0f, 20f);
			// The coin's state machine is internal to the game.
			poObject.AddComponent(typeof(Coin).Assembly.GetType("CoinStateMachine"));
			poObject.AddComponent<SphereCollider>();
			poObject.AddComponent<SnapToGround>();
			GameObject poModel = Child("CoinModel", poObject);
			Animation poAnimation = poModel.AddComponent<Animation>();
			Model poModelHolder = poObject.AddComponent<Model>();
			poModelHolder.m_Instantiate = false;
			poModelHolder.m_Model = poModel;
			Coin poCoin = poObject.AddComponent<Coin>();
			poCoin.m_AnimIdle = new AnimationClip { name = "CoinIdle", length = 1f };
			poCoin.m_AnimCollect = new AnimationClip { name = "CoinCollect", length = 0.25f };
			poAnimation.AddClip(poCoin.m_AnimIdle, poCoin.m_AnimIdle.name);
			poAnimation.AddClip(poCoin.m_AnimCollect, poCoin.m_AnimCollect.name);
			poCoin.m_Value = nValue;
			poCoin.m_Points = fPoints;
			poObject.SetActive(true);
			return poCoin;
		}

		private static float fScore()
		{
			Stat poScore = null;
			return StatManager.fGetStatSession(ref poScore, EStat.Score);
		}

		private static float fDistance()
		{
			return Treadmill.poGetInstance().fGetTotalDistance();
		}

		[Fact]
		public void RunnerStartsOnceItsModelAndTheGameAreReadyAndSpeedsUpWithDifficulty()
		{
			GameObject poGameplay = poBuildGameplay();
			m_Session.m_DifficultyRate = 0.1f;
			poGameplay.SetActive(true);
			FrameLoop.Run(5);

			// Without its model the runner waits, health on as it woke.
			Assert.Equal(EStateMachineState.None, eState());
			Assert.True(m_Health.enabled);

			poBuildModels();
			FrameLoop.Run(5);
			// The model is in place: health stays off until the game is ready.
			Assert.Equal(EStateMachineState.None, eState());
			Assert.False(m_Health.enabled);
			Assert.Equal(0f, m_Vamp.fGetWalkSpeed());

			SessionData.vSetGameReady(true);
			FrameLoop.Run(2);
			Assert.True(m_Health.enabled);
			Assert.NotEqual(EStateMachineState.None, eState());
			Assert.Equal(WalkSpeedEasy, m_Vamp.fGetWalkSpeed(), 1);

			// Difficulty climbs 0.1 a second; the speed goes from easy towards hard with it.
			FrameLoop.Run(300);
			float fDifficulty = SessionData.fGetBaseDifficulty();
			Assert.InRange(fDifficulty, 0.4f, 0.6f);
			Assert.Equal(Mathf.Lerp(WalkSpeedEasy, WalkSpeedHard, fDifficulty), m_Vamp.fGetWalkSpeed(), 3);
		}

		[Fact]
		public void RunnerOffTheGroundGlidesInBatFormKickedUpByTheCliffJumper()
		{
			vBuyUpgrade("UpgradeCliffJumper", 1, 1f);
			vStartRun();

			Assert.True(FrameLoop.RunUntil(() => eState() == EStateMachineState.Glide, 10));
			Assert.Equal(ELeVampMotionState.Glide, m_Vamp.eGetMotionState());
			FrameLoop.Step();
			Assert.True(LeVamp.bInBatVariant());
			Assert.True(LeVamp.poGetTransform().position.y > 0.1f);
		}

		[Fact]
		public void RunnerFallsBackAsItLosesHealth()
		{
			vStartRun();
			float fAspect = (float)Screen.width / Screen.height;

			// At full health the runner moves up to the front offset.
			FrameLoop.Run(180);
			Assert.Equal(MaxHealthOffsetX * fAspect, LeVamp.poGetTransform().localPosition.x, 2);

			Assert.True(m_Health.bGetHurt(poPumpkinHit(2f)));
			Assert.Equal(1f, m_Health.fGetHealth());
			FrameLoop.Run(180);
			Assert.Equal(Mathf.Lerp(MinHealthOffsetX, MaxHealthOffsetX, 1f / MaxHealth) * fAspect, LeVamp.poGetTransform().localPosition.x, 2);
		}

		[Fact]
		public void TappedCoinIsBankedAndScoredOnTopOfTheDistance()
		{
			vStartRun();
			FrameLoop.Run(60);
			Coin poCoin = poBuildCoin(5, 100f);
			Assert.True(FrameLoop.RunUntil(() => poCoin.eGetCurrentState() == EStateMachineState.Idle, 10));
			int nBanked = PersistentData.nCoins;

			poCoin.vOnFingerPress(new RaycastHit());
			FrameLoop.Step();

			Assert.Equal(EStateMachineState.Collect, poCoin.eGetCurrentState());
			Assert.Equal(nBanked + 5, PersistentData.nCoins);
			Assert.Equal("5", m_CoinsLabel.text);
			Assert.True(fDistance() > 1f);
			Assert.Equal(fDistance() * PointsPerMeter + 100f, fScore(), 2);
			Assert.Equal(((int)fScore()).ToString(), m_ScoreLabel.text);
			// The coin goes once its collect animation is over.
			Assert.True(FrameLoop.RunUntil(() => !poCoin.gameObject.activeSelf, 60));
		}

		[Fact]
		public void MultiplierClimbsAQuarterAtATimeUpToItsUpgradeScalesPointsAndALostHeartResetsIt()
		{
			vBuyUpgrade("UpgradeMaxComboMultiplier", 2, 2f, 3f);
			vStartRun();
			Assert.Equal(1f, SessionData.fGetStandardMultiplier());

			for (int i = 0; i < 3; ++i)
			{
				SessionData.vIncreaseMultiplier();
			}
			Assert.Equal(1f, SessionData.fGetStandardMultiplier());
			SessionData.vIncreaseMultiplier();
			Assert.Equal(2f, SessionData.fGetStandardMultiplier());
			for (int i = 0; i < 12; ++i)
			{
				SessionData.vIncreaseMultiplier();
			}
			Assert.Equal(3f, SessionData.fGetStandardMultiplier());

			// Points are scored at the multiplier they are earned at.
			SessionData.vEntitySetScore(100f, Vector3.zero);
			FrameLoop.Step();
			Assert.Equal(fDistance() * PointsPerMeter + 300f, fScore(), 2);
			Assert.Equal("*3", m_MultiplierLabel.text);

			m_Health.bGetHurt(poPumpkinHit(1f));
			Assert.Equal(1f, SessionData.fGetStandardMultiplier());
			FrameLoop.Step();
			Assert.Equal(string.Empty, m_MultiplierLabel.text);
		}
	}
}
