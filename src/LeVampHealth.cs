/*
 * Extends Health with the player's rules for damage, healing, armor, temporary invulnerability and
 * death. bGetHurt filters a hit through bCanBeHurtBy, sends it to the base class by damage type,
 * records stats, missions and achievements, then either starts an invulnerability period or runs
 * the death flow. The death flow pauses the game and may open a rejuvenation dialog whose result
 * decides between reviving and dying. vAdjustHealth applies loss one unit at a time so armor can
 * absorb units before health is lost. Invulnerability is held by two flags, m_GodMode and
 * m_Invincible, that coroutines set and clear while making the character blink.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Both invulnerability flags also make bAlive report true, so a character at zero health still
/// counts as alive while either flag is set.
/// </summary>
public class LeVampHealth : Health
{
	/// <summary>
	/// While true, bGetHurt rejects every damage type and vAdjustHealth ignores negative amounts;
	/// vReset clears it and vDemiGod sets it for a fixed time.
	/// </summary>
	public bool m_GodMode;

	/// <summary>
	/// Length in seconds of each vInvincible period, measured by WaitForSeconds and so paused while
	/// Time.timeScale is zero.
	/// </summary>
	public float m_InvincibleTime = 2.0f;
	/// <summary>
	/// Seconds the character stays visible between one-frame hidden flashes, counted in real time
	/// by vInvincibleBlink.
	/// </summary>
	public float m_InvincibleBlinkTime = 0.1f;

	/// <summary>
	/// Upgrade handles are static and fetched on first use, so every instance shares one lookup.
	/// </summary>
	private static Upgrade m_UpgradeStartingHealth;
	private static Upgrade m_UpgradeMaxHealth = null;

	/// <summary>
	/// Stat handles are passed by ref on each StatManager call and are static, so every instance
	/// shares them; the Injured group counts hits, Death counts the fatal cause and Distracted
	/// counts hazards still on the track when the player dies.
	/// </summary>
	private static Stat m_StatDeathBySpudzy;
	private static Stat m_StatDeathByLeWurst;
	private static Stat m_StatDeathByClovis;
	private static Stat m_StatDeathByGarlicPig;
	private static Stat m_StatDeathBySunbeam;
	private static Stat m_StatDeathByStream;
	private static Stat m_StatDeathByLeGourdeATrois;
	private static Stat m_StatDeathBySuperSpudzy;
	private static Stat m_StatDeathBySuperLeWurst;
	private static Stat m_StatDeathBySuperClovis;
	private static Stat m_StatDeathBySuperClovisSpudzy;
	private static Stat m_StatInjuredBySpudzy;
	private static Stat m_StatInjuredByLeWurst;
	private static Stat m_StatInjuredByClovis;
	private static Stat m_StatInjuredByGarlicPig;
	private static Stat m_StatInjuredBySunbeam;
	private static Stat m_StatInjuredByStream;
	private static Stat m_StatInjuredByLeGourdeATrois;
	private static Stat m_StatInjuredBySuperSpudzy;
	private static Stat m_StatInjuredBySuperLeWurst;
	private static Stat m_StatInjuredBySuperClovis;
	private static Stat m_StatInjuredBySuperClovisSpudzy;
	private static Stat m_StatDistractedBySpudzy;
	private static Stat m_StatDistractedByLeWurst;
	private static Stat m_StatDistractedByClovis;
	private static Stat m_StatDistractedByGarlicPig;
	private static Stat m_StatDistractedBySunbeam;
	private static Stat m_StatDistractedByStream;
	private static Stat m_StatDistractedByLeGourdeATrois;
	private static Stat m_StatDistractedBySuperSpudzy;
	private static Stat m_StatDistractedBySuperLeWurst;
	private static Stat m_StatDistractedBySuperClovis;
	private static Stat m_StatDistractedBySuperClovisSpudzy;

	private static Mission m_MissionGetCaughtFlying;
	private static Mission m_MissionGetCaughtJitterbean;
	private static Mission m_MissionNDistanceNoHazard;
	private static Mission m_MissionNDistanceGetSpudzy;

	private static Challenge m_ChallengeGetCaughtFlying;
	private static Challenge m_ChallengeGetCaughtJitterbean;
	private static Challenge m_ChallengeNDistanceNoHazard;
	private static Challenge m_ChallengeNDistanceGetSpudzy;

	private static AchievementDefinition m_AchievementThisSpudzForYou;
	private static AchievementDefinition m_AchievementPumpkinPiledriver;

	/// <summary>
	/// Set only for the duration of vInvincible; unlike m_GodMode it lets Burn and Water hits
	/// through with zero damage.
	/// </summary>
	private bool m_Invincible;

	/// <summary>
	/// Whole units of absorption consumed one per damage step in vAdjustHealth, bounded above by
	/// m_HealthMax in vGiveArmor, vReset and vForceHolyWater.
	/// </summary>
	private float m_Armor;

	public override bool bAlive()
	{
		if (m_Invincible || m_GodMode)
			return true;

		return base.bAlive();
	}

	public float fGetStartingHealth()
	{
		// Looked up lazily because the upgrade is fetched by name rather than assigned.
		if (m_UpgradeStartingHealth == null)
			m_UpgradeStartingHealth = UpgradeManager.poGetUpgrade("UpgradeStartingHealth");

		// The MaxCharm item overrides any upgrade and pins the value to 1.
		if (CharmCurseManager.bItemEnabled(ECharmCurse.MaxCharm))
			return 1;

		float value = UpgradeManager.fGetUpgradeValue(m_UpgradeStartingHealth);
		// An upgrade value of 0 falls back to 1, and the inspector value wins if larger; with
		// m_HealthInitial 3 and value 0 the result is max(3, 1) = 3.
		return Mathf.Max(m_HealthInitial, value == 0 ? 1 : value);
	}

	public float fGetMaxHealth()
	{
		if (m_UpgradeMaxHealth == null)
			m_UpgradeMaxHealth = UpgradeManager.poGetUpgrade("UpgradeMaxHealth");

		if (CharmCurseManager.bItemEnabled(ECharmCurse.MaxCharm))
			return 1;

		float value = UpgradeManager.fGetUpgradeValue(m_UpgradeMaxHealth);
		// Same rule as starting health but the fallback is 2; value 5 with m_HealthMax 3 gives 5.
		return Mathf.Max(m_HealthMax, value == 0 ? 2 : value);
	}

	public float fGetArmor()
	{
		return m_Armor;
	}

	public float fGetArmorPercent()
	{
		// Guards against division by zero; armor 2 with max 4 gives 0.5.
		return m_HealthMax > 0 ? m_Armor / m_HealthMax : 0;
	}

	protected override void vReset()
	{
		// Base reset runs first so the values assigned below replace whatever it set.
		base.vReset();

		m_HealthMax = fGetMaxHealth();
		m_Health = fGetStartingHealth();
		m_GodMode = false;
		m_Invincible = false;
		// Armor setup: with ArmoredHeart enabled armor fills to max; otherwise an activation is
		// attempted, and if bActivateItem returns true m_Armor keeps its previous value.
		LeVamp.DoesLivreFree = false;

		// Setup Armored Heart.
		if (CharmCurseManager.bItemEnabled(ECharmCurse.ArmoredHeart))
			m_Armor = m_HealthMax;
		else if (!CharmCurseManager.poGetInstance().bActivateItem(ECharmCurse.ArmoredHeart))
			m_Armor = 0;
	}

	/// <summary>
	/// Returns whether a hit may proceed; a null attacker counts as hurtable.
	/// </summary>
	public bool bCanBeHurtBy(Component poAttackerComponent)
	{
		// Ignore damage when we are dead/dying.
		if (!bAlive())
			return false;
		
		// Ignore hurt attempts that don't specify the cause.
		if (!poAttackerComponent)
			return true;

		// Ignore certain kinds of Spudzy damage.
		if (poAttackerComponent.GetType() == typeof(Spudzy) && ((LeVamp.poGetInstance().eGetMotionState() == ELeVampMotionState.Glide) || PowerUpManager.bPowerUpActive(EPowerUp.Bat)))
			return false;

		// The Spudzy test compares exact runtime types, so subclasses of Spudzy are not exempted.
		return true;
	}
	
	/// <summary>
	/// Returns false when the hit is rejected or when death is deferred to the rejuvenation dialog,
	/// and true when the hit landed or death happened immediately.
	/// </summary>
	public override bool bGetHurt(SDamageInfo oDamageInfo)
	{
		// God mode blocks every kind of damage here; invincibility is handled per kind below.
		if (!bCanBeHurtBy(oDamageInfo.m_poAttackerComponent) || m_GodMode)
			return false;

		// Remember if we were alive at the start of this event.
		bool alivePre = bAlive();

		// Hurt handling.
		switch (oDamageInfo.m_eType)
		{
		// Default and GarlicPig hits share one path: blocked by invincibility, then stats chosen
		// by the attacker's exact type and, for LeWurst and Spudzy, by the attacker's object name.
		case EDamage.Default:
		case EDamage.GarlicPig:
			if (m_Invincible || !base.bGetHurt(oDamageInfo))
				return false;

			// Stats/achievements...
			if (oDamageInfo.m_poAttackerComponent.GetType() == typeof(Clovis))
			{
				if ((oDamageInfo.m_poAttackerComponent as Clovis).bIsSuperClovis())
					StatManager.vAdjustStat(ref m_StatInjuredBySuperClovis, EStat.InjuredBySuperClovis, 1);
				else
					StatManager.vAdjustStat(ref m_StatInjuredByClovis, EStat.InjuredByClovis, 1);
			}
			else if (oDamageInfo.m_poAttackerComponent.GetType() == typeof(Pig))
			{
				Pig pig = oDamageInfo.m_poAttackerComponent as Pig;
				// Blood pigs go through this path but are not counted in any stat.
				if (!pig.bIsBloodPig())
					StatManager.vAdjustStat(ref m_StatInjuredByGarlicPig, EStat.InjuredByGarlicPig, 1);
			}
			else if (oDamageInfo.m_poAttackerComponent.GetType() == typeof(LeWurst))
			{
				if (oDamageInfo.m_poAttackerComponent.name == "LeWurstSuper")
					StatManager.vAdjustStat(ref m_StatInjuredBySuperLeWurst, EStat.InjuredBySuperLeWurst, 1);
				else
					StatManager.vAdjustStat(ref m_StatInjuredByLeWurst, EStat.InjuredByLeWurst, 1);
			}
			else if (oDamageInfo.m_poAttackerComponent.GetType() == typeof(Spudzy))
			{
				if (oDamageInfo.m_poAttackerComponent.name == "SpudzySuper")
					StatManager.vAdjustStat(ref m_StatInjuredBySuperSpudzy, EStat.InjuredBySuperSpudzy, 1);
				else if ((oDamageInfo.m_poAttackerComponent as Spudzy).bIsSuperClovisSpudzy())
					StatManager.vAdjustStat(ref m_StatInjuredBySuperClovisSpudzy, EStat.InjuredBySuperClovisSpudzy, 1);
				else
				{
					// An ordinary Spudzy hit locks the no-Spudzy distance mission and challenge,
					// then adds its count to the two super variants to test the ThisSpudzForYou
					// goal.
					MissionManager.vLockProgress(ref m_MissionNDistanceGetSpudzy, "MissionNDistanceGetSpudzy", true);
					ChallengeManager.vLockProgress(ref m_ChallengeNDistanceGetSpudzy, "MissionNDistanceGetSpudzy", true);

					StatManager.vAdjustStat(ref m_StatInjuredBySpudzy, EStat.InjuredBySpudzy, 1);
					float spudzyTotal = StatManager.fGetStatTotal(ref m_StatInjuredBySpudzy, EStat.InjuredBySpudzy)
						+ StatManager.fGetStatTotal(ref m_StatInjuredBySuperSpudzy, EStat.InjuredBySuperSpudzy)
						+ StatManager.fGetStatTotal(ref m_StatInjuredBySuperClovisSpudzy, EStat.InjuredBySuperClovisSpudzy);
					// With goal 10 and totals 7, 2 and 1 the sum of 10 earns the achievement.
					if (spudzyTotal >= SocialManager.fGetAchievementGoal(ref m_AchievementThisSpudzForYou, EAchievement.ThisSpudzForYou))
						SocialManager.vEarnAchievement(m_AchievementThisSpudzForYou);
				}
			}

			// Nom...
			LeVamp.poGetInstance().bProcessEvent(EStateMachineEvent.Hurt);
			break;
		case EDamage.Burn:
			// Invincibility zeroes burn damage instead of returning, so the Burn state event below
			// still fires without costing health.
			if (m_Invincible)
				oDamageInfo.m_fDamage = 0;

			// If we have Sunblock, dissipate pretending we are in a shadow.
			if (PowerUpManager.bPowerUpActive(EPowerUp.Sunblock))
			{
				// With Sunblock the hit is replaced by starting the burn on the light shaft and no
				// health is touched.
				LeVamp.poGetInstance().vStartBurn(oDamageInfo.m_poAttackerComponent as LightShaft);
				return false;
			}

			// Apply light shaft damage.
			if (!base.bGetHurt(oDamageInfo))
				return false;

			// Stats/achievements...
			if (oDamageInfo.m_fDamage > 0) 
				StatManager.vAdjustStat(ref m_StatInjuredBySunbeam, EStat.InjuredBySunbeam, 1);

			// Maybe burn.
			LeVamp.poGetInstance().bProcessEvent(EStateMachineEvent.Burn);
			break;
		case EDamage.Water:
			// Water follows the same zero-damage rule as Burn, so the Drown event still fires
			// while invincible.
			if (m_Invincible)
				oDamageInfo.m_fDamage = 0;

			// Apply water damage.
			if (!base.bGetHurt(oDamageInfo))
				return false;

			// Stats/achievements...
			if (oDamageInfo.m_fDamage > 0) 
				StatManager.vAdjustStat(ref m_StatInjuredByStream, EStat.InjuredByStream, 1);

			// Maybe drown.
			LeVamp.poGetInstance().bProcessEvent(EStateMachineEvent.Drown);
			break;
		case EDamage.Trip:
			// Trip hits are fully blocked by invincibility, like Default.
			if (m_Invincible || !base.bGetHurt(oDamageInfo))
				return false;

			// Stats/achievements...
			StatManager.vAdjustStat(ref m_StatInjuredByLeGourdeATrois, EStat.InjuredByLeGourdeATrois, 1);
			if (StatManager.fGetStatTotal(ref m_StatInjuredByLeGourdeATrois, EStat.InjuredByLeGourdeATrois) >= SocialManager.fGetAchievementGoal(ref m_AchievementPumpkinPiledriver, EAchievement.PumpkinPiledriver))
				SocialManager.vEarnAchievement(m_AchievementPumpkinPiledriver);

			// LET'S GO TRIPPING!
			LeVamp.poGetInstance().bProcessEvent(EStateMachineEvent.Trip);
			break;
		default:
			if (m_Invincible || !base.bGetHurt(oDamageInfo))
				return false;

			break;
		}

		// Unlock missions/challenges based on general damage info.
		switch (oDamageInfo.m_eType)
		{
		case EDamage.Burn:
		case EDamage.Water:
		case EDamage.Trip:
			// Any hazard hit before the mission's goal distance permanently locks the no-hazard
			// mission and its challenge for this run.
			if (Treadmill.poGetInstance().fGetTotalDistance() < MissionManager.fGetGoal(ref m_MissionNDistanceNoHazard, "MissionNDistanceNoHazard"))
			{
				MissionManager.vLockProgress(ref m_MissionNDistanceNoHazard, "MissionNDistanceNoHazard", true);
				ChallengeManager.vLockProgress(ref m_ChallengeNDistanceNoHazard, "MissionNDistanceNoHazard", true);
			}
			break;
		}

		// If we lost some health (i.e. not just slowed down) give visual/tactile feedback.
		if (oDamageInfo.m_fDamage > 0 && !PowerUpManager.bPowerUpActive(EPowerUp.Jitterbean))
		{
			// The pulse plays only when damage was real and no Jitterbean is active.
			Vector3 offset = Camera.main.transform.localPosition;
			if (offset.z == 0)	// Don't set while alternate camera positions are active. (Let that system manage these states.)
				Camera.main.animation.Play("DamagePulse");
		}

		// Death management.
		if (bAlive())
		{
			// Replenish Livre Free  
			CharmCurseManager.poGetInstance().bActivateItem(ECharmCurse.LivreFree);

			// Started by name, unlike the calls inside the revive callback; a zero-damage Burn or
			// Water hit grants no invulnerability.
			if (oDamageInfo.m_fDamage > 0)
				StartCoroutine("vInvincible");
		}
		else if (alivePre)
		{
			// Stay alive momentarily so weapon off-screen does not kick us.
			StartCoroutine(vDemiGod(0.5f));

			// If the rejuv dialog is already open, do nothing.
			if (RejuvDialog.Instance != null)
				return false;

			// Pause the game.
			SessionData.vSetPauseMenuActive(true);
			// WaitForSeconds in vDemiGod follows scaled time, so its 0.5 second timer does not
			// advance until the game resumes.
			Time.timeScale = 0.0f;

			// The default action is that of having died...
			Callback tastyCallbackDeath = () =>
			{
				// What should we do if we just die...
				HUD.poGetInstance().m_pauseMenu.UnPauseGame();
				// Resumes time before setting health to 0 so the Die event is processed with the
				// clock running.
				Time.timeScale = 1.0f;
				m_Health = 0;
				LeVamp.poGetInstance().bProcessEvent(EStateMachineEvent.Die);

				// Stop input listeners if the player died.
				LeVamp.vEnableControls(false);

				// If we were in a flying state when we died, set mission complete.
				if (LeVamp.bInBatVariant())
				{
					MissionManager.vSetComplete(ref m_MissionGetCaughtFlying, "MissionGetCaughtFlying");
					ChallengeManager.vSetComplete(ref m_ChallengeGetCaughtFlying, "MissionGetCaughtFlying");
				}

				// If we died while still jittering, set mission complete.
				if(PowerUpManager.bPowerUpActive(EPowerUp.Jitterbean))
				{
					MissionManager.vSetComplete(ref m_MissionGetCaughtJitterbean, "MissionGetCaughtJitterbean");
					ChallengeManager.vSetComplete(ref m_ChallengeGetCaughtJitterbean, "MissionGetCaughtJitterbean");
				}

				// Process the type of death.
				switch (oDamageInfo.m_eType)
				{
				case EDamage.Burn:
					StatManager.vAdjustStat(ref m_StatDeathBySunbeam, EStat.DeathBySunbeam, 1);
					LeVamp.vFlurrySession(EStat.DeathBySunbeam.ToString());
					break;
				case EDamage.Trip:
					StatManager.vAdjustStat(ref m_StatDeathByLeGourdeATrois, EStat.DeathByLeGourdeATrois, 1);
					LeVamp.vFlurrySession(EStat.DeathByLeGourdeATrois.ToString());
					break;
				case EDamage.Water:
					StatManager.vAdjustStat(ref m_StatDeathByStream, EStat.DeathByStream, 1);
					LeVamp.vFlurrySession(EStat.DeathByStream.ToString());
					break;
				default:
					if (oDamageInfo.m_poAttackerComponent.GetType() == typeof(Clovis))
					{
						if ((oDamageInfo.m_poAttackerComponent as Clovis).bIsSuperClovis())
						{
							StatManager.vAdjustStat(ref m_StatDeathBySuperClovis, EStat.DeathBySuperClovis, 1);
							LeVamp.vFlurrySession(EStat.DeathBySuperClovis.ToString());
						}
						else
						{
							StatManager.vAdjustStat(ref m_StatDeathByClovis, EStat.DeathByClovis, 1);
							LeVamp.vFlurrySession(EStat.DeathByClovis.ToString());
						}
					}
					else if (oDamageInfo.m_poAttackerComponent.GetType() == typeof(Pig))
					{
						Pig pig = oDamageInfo.m_poAttackerComponent as Pig;

						if (!pig.bIsBloodPig())
						{
							StatManager.vAdjustStat(ref m_StatDeathByGarlicPig, EStat.DeathByGarlicPig, 1);
							LeVamp.vFlurrySession(EStat.DeathByGarlicPig.ToString());
						}
					}
					else if (oDamageInfo.m_poAttackerComponent.GetType() == typeof(LeWurst))
					{
						if (oDamageInfo.m_poAttackerComponent.name == "LeWurstSuper")
						{
							StatManager.vAdjustStat(ref m_StatDeathBySuperLeWurst, EStat.DeathBySuperLeWurst, 1);
							LeVamp.vFlurrySession(EStat.DeathBySuperLeWurst.ToString());
						}
						else
						{	
							StatManager.vAdjustStat(ref m_StatDeathByLeWurst, EStat.DeathByLeWurst, 1);
							LeVamp.vFlurrySession(EStat.DeathByLeWurst.ToString());
						}
					}
					else if (oDamageInfo.m_poAttackerComponent.GetType() == typeof(Spudzy))
					{
						if (oDamageInfo.m_poAttackerComponent.name == "SpudzySuper")
						{
							StatManager.vAdjustStat(ref m_StatDeathBySuperSpudzy, EStat.DeathBySuperSpudzy, 1);
							LeVamp.vFlurrySession(EStat.DeathBySuperSpudzy.ToString());
						}
						else if ((oDamageInfo.m_poAttackerComponent as Spudzy).bIsSuperClovisSpudzy())
						{
							StatManager.vAdjustStat(ref m_StatDeathBySuperClovisSpudzy, EStat.DeathBySuperClovisSpudzy, 1);
							LeVamp.vFlurrySession(EStat.DeathBySuperClovisSpudzy.ToString());
						}
						else
						{	
							StatManager.vAdjustStat(ref m_StatDeathBySpudzy, EStat.DeathBySpudzy, 1);
							LeVamp.vFlurrySession(EStat.DeathBySpudzy.ToString());
						}
					}
					break;
				}

				// Log distraction stats for everything else that's on the track.
				Transform attacker = oDamageInfo.m_poAttackerComponent ? oDamageInfo.m_poAttackerComponent.transform : null;
				// Each treadmill child other than the attacker is matched by exact object name and
				// counted once; children with unlisted names are ignored.
				var treadmill = Treadmill.poGetTransform();
				if (treadmill)
				{
					// Walks children from the last index down to 0.
					for (int i = treadmill.childCount; i-- > 0; )
					{
						var t = treadmill.GetChild(i);
						if (t == attacker)
							continue;
						
						// A child named Spudzy without a Spudzy component is counted as a plain
						// Spudzy.
						if (t.name == "Spudzy")
						{
							Spudzy spudzy = t.GetComponent<Spudzy>();
							if (spudzy && spudzy.bIsSuperClovisSpudzy())
								StatManager.vAdjustStat(ref m_StatDistractedBySuperClovisSpudzy, EStat.DistractedBySuperClovisSpudzy, 1);
							else
								StatManager.vAdjustStat(ref m_StatDistractedBySpudzy, EStat.DistractedBySpudzy, 1);
						}
						else if (t.name == "LeWurst")
							StatManager.vAdjustStat(ref m_StatDistractedByLeWurst, EStat.DistractedByLeWurst, 1);
						else if (t.name == "Clovis")
						{
							Clovis clovis = t.GetComponent<Clovis>();
							if (clovis && clovis.bIsSuperClovis())
								StatManager.vAdjustStat(ref m_StatDistractedBySuperClovis, EStat.DistractedBySuperClovis, 1);
							else
								StatManager.vAdjustStat(ref m_StatDistractedByClovis, EStat.DistractedByClovis, 1);
						}
						else if (t.name == "GarlicPig")
							StatManager.vAdjustStat(ref m_StatDistractedByGarlicPig, EStat.DistractedByGarlicPig, 1);
						else if (t.name == "LightShaft")
							StatManager.vAdjustStat(ref m_StatDistractedBySunbeam, EStat.DistractedBySunbeam, 1);
						else if (t.name == "TreeBridge")
							StatManager.vAdjustStat(ref m_StatDistractedByStream, EStat.DistractedByStream, 1);
						else if (t.name == "PumpkinHazard")
							StatManager.vAdjustStat(ref m_StatDistractedByLeGourdeATrois, EStat.DistractedByLeGourdeATrois, 1);
						else if (t.name == "SpudzySuper")
							StatManager.vAdjustStat(ref m_StatDistractedBySuperSpudzy, EStat.DistractedBySuperSpudzy, 1);
						else if (t.name == "LeWurstSuper")
							StatManager.vAdjustStat(ref m_StatDistractedBySuperLeWurst, EStat.DistractedBySuperLeWurst, 1);
					}
				}
			};

			// If we have a free rejuv, give New Life instead...
			Callback tastyCallbackLife = () =>
			{
				// Double the cost.
				SessionData.RejuvenationPotionCost *= 2;

				// Return us to life, mon!
				vSetHealth(fGetMaxHealth());
				// Invincibility lasts m_InvincibleTime while god mode covers the first 2 seconds,
				// so a hit arriving right after the revive cannot kill again.
				StartCoroutine(vInvincible());
				StartCoroutine(vDemiGod(2.0f));
				
				// Resume game.
				HUD.poGetInstance().m_pauseMenu.ResumeGame();
			};

			// Wait to handle the shop result.
			Callback<bool> shopCallback = p_fSuccess =>
			{
				// Collect the result.
				if (p_fSuccess)
					tastyCallbackLife();
				else
					tastyCallbackDeath();
			};

			// Opening the rejuv dialog stops here.
			if (RejuvDialog.fOpen(shopCallback))
				return false;

			// Otherwise invoke the death callback now.
			tastyCallbackDeath();
			// No dialog could open, so death is applied at once.
			return true;
		}

		return true;
	}

	public void vTriggerInvincible()
	{
		StartCoroutine(vInvincible());
	}

	/// <summary>
	/// Sets god mode for the given seconds and blinks meanwhile; stopping the blink by name also
	/// stops any blink started by vInvincible, so renderers are re-enabled at the end.
	/// </summary>
	private IEnumerator vDemiGod(float p_rTime)
	{
		m_GodMode = true;

		StartCoroutine("vInvincibleBlink");

		yield return new WaitForSeconds(p_rTime);

		StopCoroutine("vInvincibleBlink");

		m_GodMode = false;
		
		LeVamp.vEnableRenderers(true);
	}

	private IEnumerator vInvincible()
	{
		// Damage ends here but the character stays alive, whereas vDemiGod blocks damage entirely.
		m_Invincible = true;

		// Started by string name so that StopCoroutine with the same name can end it.
		StartCoroutine("vInvincibleBlink");
		
		yield return new WaitForSeconds(m_InvincibleTime);
		
		StopCoroutine("vInvincibleBlink");

		m_Invincible = false;
		
		LeVamp.vEnableRenderers(true);
	}

	/// <summary>
	/// Loops until stopped from outside, alternating one hidden frame with about
	/// m_InvincibleBlinkTime of visibility; at 60 fps and 0.1 seconds that is roughly six visible
	/// frames per blink.
	/// </summary>
	private IEnumerator vInvincibleBlink()
	{
		while (true)
		{
			// Ignore this iteration if we're paused.
			while (Time.deltaTime <= 0)
				yield return true;

			// Make invisible for one frame.
			LeVamp.vEnableRenderers(false);
			yield return true;

			// Make visible.
			LeVamp.vEnableRenderers(true);
			float fTimer = m_InvincibleBlinkTime;
			while (fTimer > 0)
			{
				// The next update should NOT be the first frame in the non-invincible state.
				fTimer -= SessionData.fGetRealDeltaTime();
				yield return true;
			}
		}
	}

	public override void vAdjustHealth(float fValue)
	{
		// Only loss is blocked while invulnerable; healing still applies.
		if ((m_GodMode || m_Invincible) && fValue < 0)
			return;

		// A zero adjustment reaches the base only when below max, and positive amounts also
		// trigger the heart grow animation.
		if (fValue == 0 && m_Health < m_HealthMax)
			base.vAdjustHealth(fValue);
		else if (fValue > 0) 
		{
			if (HealthBar.poGetInstance())
				HealthBar.poGetInstance().StartHeartScaleUpTween();

			base.vAdjustHealth(fValue);
		}

		// Loss is applied in unit steps: each step takes one armor if armor is at least current
		// health, else one health, and each step resets the score multiplier. With health 3, armor
		// 3 and fValue -2, the first step leaves armor 2 and the second removes one health. A
		// fractional amount such as -0.5 still runs one full step.
		while (fValue < 0 && m_Health > 0)
		{
			if (m_Armor >= m_Health)
				m_Armor --;
			else 
			{
				if (HealthBar.poGetInstance())
					HealthBar.poGetInstance().StartHeartScaleDownTween();

				base.vAdjustHealth(-1f);
			}

			fValue ++;
			SessionData.vResetMulti();
		}
	}

	public void vForceHolyWater()
	{
		// Forces all health values to 1 and clamps armor to the new max, then redraws the health
		// bar.
		m_HealthMax = 1;
		m_HealthInitial = 1;
		m_Health = 1;
		m_HealthMaxInitial = 1;
		m_Armor = Mathf.Min(m_Armor, m_HealthMax);
		HealthBar.vForceHealthRefresh();
	}

	public void vGiveArmor()
	{
		// Armor fills to the current maximum health, not to the maximum from the upgrade.
		m_Armor = m_HealthMax;
	}
}
