using System;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// What both runs (GameplayWorld here, RunWorld in RunnerTests.cs) build the same way: the
	/// Gameplay scene's root, asleep until the run wakes it, with the GameplayAnchor, the Treadmill
	/// that carries the level past it, SessionData and PowerUpManager (each run gives them its own
	/// inspector data and adds the rest of its scene), and the variants of an object's art.
	public abstract class GameplaySceneWorld : World
	{
		protected GameObject m_Root;
		protected GameObject m_Anchor;
		protected Transform m_Treadmill;
		protected SessionData m_Session;
		protected PowerUpManager m_PowerUps;

		protected void BuildGameplayRoot()
		{
			m_Root = new GameObject("Root_Gameplay");
			m_Root.SetActive(false);
			m_Anchor = Child("GameplayAnchor", m_Root);
			Treadmill treadmill = Child("Treadmill", m_Root).AddComponent<Treadmill>();
			treadmill.m_GameplayAnchor = m_Anchor;
			m_Treadmill = treadmill.transform;
			m_Session = Child("SessionData", m_Root).AddComponent<SessionData>();
			m_PowerUps = Child("PowerUpManager", m_Root).AddComponent<PowerUpManager>();
		}

		/// The variants an object's art offers, as the inspector makes them, with no parts to switch.
		protected static Variant[] Variants(params string[] names)
		{
			return Array.ConvertAll(names, name => new Variant { m_Variant = name, m_PartsToDisable = new UnityEngine.Object[0], m_PartsToEnable = new UnityEngine.Object[0] });
		}
	}

	/// A run in the Gameplay scene, built as the scene file would have it, with only the objects the
	/// enemies and the pool work with: SessionData, the Treadmill, the Recycler with its pool of
	/// prefabs, the VFXManager, the PowerUpManager, and LeVamp under the GameplayAnchor; and the
	/// Models scene, with its Limbo. LeVamp's model is art, which is absent: he stands where he is, unloaded,
	/// with the health, collider and position the enemies ask of him. The tests play the input's part
	/// (the ITouchable calls TouchRaycast makes), the physics' part (OnTriggerEnter/Exit sent to an
	/// active trigger object), and SpawnManager's timer, which waits here for the level's chunks that
	/// EnvironmentManager loads from Resources, where there are none: they call SpawnBucket.vSpawn.
	public abstract class GameplayWorld : GameplaySceneWorld
	{
		/// Off the right edge of the screen when the run starts: a pig there waits, idle.
		protected const float Ahead = 10f;

		protected Recycler m_Recycler;
		protected Transform m_Limbo;
		protected Collider m_LeVampCollider;
		private GameObject m_Prefabs;

		/// A placeholder for an object's art: an Animation holding the named clips, which are empty.
		protected static GameObject Art(string name, params string[] clips)
		{
			GameObject art = new GameObject(name);
			art.SetActive(false);
			AddClips(art, 0f, clips);
			return art;
		}

		protected static AnimationClip Clip(GameObject art, string name)
		{
			return art.GetComponent<Animation>().GetClip(name);
		}

		/// The first scene, then the Gameplay scene, asleep until WakeRun. Every stat is in
		/// StatManager's list, as in the game.
		protected void StartRun()
		{
			apoStartGame();
			StatManager.poGetInstance().m_Stats = Array.ConvertAll(
				Array.FindAll((EStat[])Enum.GetValues(typeof(EStat)), e => e < EStat.Count && e != EStat.None),
				e => new Stat { m_Stat = e });
			// The player has switched the tutorials off: every tutorial counts as complete.
			TutorialManager.vSetActiveState(false);
			GameObject models = new GameObject("Root_Models");
			models.AddComponent<RootManager>();
			m_Limbo = Child("Limbo", models).transform;
			m_Prefabs = new GameObject("Prefabs");
			m_Prefabs.SetActive(false);

			BuildGameplayRoot();
			m_PowerUps.m_PowerUpData = new PowerUpManager.PowerUpData[0];
			m_Recycler = Child("Recycler", m_Root).AddComponent<Recycler>();
			m_Recycler.m_SpawnList = new Recycler.SpawnData[0];
			Child("VFXManager", m_Root).AddComponent<VFXManager>().m_ParentToObject = m_Treadmill.gameObject;

			GameObject vamp = Child("LeVamp", m_Anchor);
			vamp.AddComponent<AnimationEventList>();
			vamp.AddComponent<Model>();
			m_LeVampCollider = vamp.AddComponent<CapsuleCollider>();
			LeVamp leVamp = vamp.AddComponent<LeVamp>();
			leVamp.m_SoundDIA.m_AudioSource = vamp.AddComponent<AudioSource>();
			leVamp.m_SoundSFX.m_AudioSource = leVamp.m_SoundDIA.m_AudioSource;
			leVamp.m_GameplayAnchor = m_Anchor;
			leVamp.m_TreadmillObject = m_Treadmill.gameObject;
		}

		/// A prefab the Recycler keeps copies of (a prefab is awake only in its copies).
		protected GameObject Prefab(string name, int nCount)
		{
			GameObject prefab = Child(name, m_Prefabs);
			Array.Resize(ref m_Recycler.m_SpawnList, m_Recycler.m_SpawnList.Length + 1);
			m_Recycler.m_SpawnList[m_Recycler.m_SpawnList.Length - 1] = new Recycler.SpawnData { m_Prefab = prefab, m_Count = nCount };
			return prefab;
		}

		/// The pig prefab: its triggers, its art (with the Hypnosis variant it asks for) and its
		/// sounds. A blood pig gives health, a garlic pig takes it.
		protected GameObject PigPrefab(string name, float fHealthToGive, int nCount = 1)
		{
			GameObject go = Prefab(name, nCount);
			foreach (string trigger in new[] { "Trigger_Flee", "Trigger_PrepareToEat", "Trigger_Eat" })
			{
				Child(trigger, go).AddComponent<TriggerDirect>();
			}
			go.AddComponent<SphereCollider>();
			go.AddComponent<Model>().m_Model = Art(name + "Art");
			go.AddComponent<VariantList>().m_Variants = Variants("Hypnosis");
			Pig pig = go.AddComponent<Pig>();
			pig.m_HealthToGive = fHealthToGive;
			pig.m_Points = 100f;
			pig.m_DownwardSwipeAngleMin = 20f;
			pig.m_SoundDIA.m_AudioSource = go.AddComponent<AudioSource>();
			pig.m_SoundSFX.m_AudioSource = pig.m_SoundDIA.m_AudioSource;
			return go;
		}

		/// A spawn point of the given type at x, as a SpawnManager's child.
		protected SpawnBucket Bucket(GameObject manager, string type, float x)
		{
			GameObject go = Child(type + "Bucket", manager);
			go.transform.position = new Vector3(x, 0f, 0f);
			SpawnBucket bucket = go.AddComponent<SpawnBucket>();
			bucket.m_Type = type;
			return bucket;
		}

		/// Wakes the scene; the Recycler fills its pool, then the menu starts the run
		/// (SessionData.vSetGameReady).
		protected void WakeRun()
		{
			m_Root.SetActive(true);
			Assert.True(FrameLoop.RunUntil(() => Recycler.bReady(), 10));
			FrameLoop.Step();
			SessionData.vSetGameReady(true);
			FrameLoop.Step();
		}

		/// SpawnManager's timer has gone off on this bucket: what it spawned, out of the pool.
		protected T Spawn<T>(SpawnBucket bucket) where T : Component
		{
			int nChildren = m_Treadmill.childCount;
			bucket.vSpawn(m_Treadmill);
			Assert.Equal(nChildren + 1, m_Treadmill.childCount);
			return m_Treadmill.GetChild(nChildren).GetComponent<T>();
		}

		protected static GameObject Trigger(Component owner, string name)
		{
			return owner.transform.FindChild(name).gameObject;
		}

		/// Physics reports a collider entering a trigger, which it does only for an active one.
		protected static void Enter(GameObject trigger, Collider other)
		{
			Assert.True(trigger.activeInHierarchy, trigger.name + " is not active");
			trigger.SendMessage("OnTriggerEnter", other);
		}

		protected static void Exit(GameObject trigger, Collider other)
		{
			Assert.True(trigger.activeInHierarchy, trigger.name + " is not active");
			trigger.SendMessage("OnTriggerExit", other);
		}

		/// A trigger volume of the scene with its listener, which finds the TriggerDirect in Awake.
		protected static GameObject TriggerObject<T>(string name, GameObject parent) where T : Component
		{
			GameObject go = Child(name, parent);
			go.AddComponent<TriggerDirect>();
			go.AddComponent<T>();
			return go;
		}

		/// A swipe leaving the object, as TouchRaycast reports it.
		protected static void Swipe(ITouchable touchable, float x, float y)
		{
			touchable.vOnFingerExit(new Vector2(0.5f, 0.5f), new Vector2(x, y));
		}

		protected static float Session(EStat eStat)
		{
			Stat stat = null;
			return StatManager.fGetStatSession(ref stat, eStat);
		}

		/// Parked in the pool: inactive, under the Recycler.
		protected void AssertPooled(Component component)
		{
			Assert.False(component.gameObject.activeSelf);
			Assert.Same(m_Recycler.transform, component.transform.parent);
		}
	}

	/// J9: the enemies and hazards, each through its own touch and trigger handling and its state
	/// machine, and the rewards they give.
	public class EnemyTests : GameplayWorld
	{
		/// A run with a pig of the kind in the pool and a spawn point for it ahead of LeVamp.
		private Pig StartRunWithPig(string name, float fHealthToGive)
		{
			StartRun();
			PigPrefab(name, fHealthToGive);
			SpawnBucket bucket = Bucket(Child("SpawnManagerForeground", m_Anchor), name, Ahead);
			WakeRun();
			Pig pig = Spawn<Pig>(bucket);
			Assert.True(FrameLoop.RunUntil(() => pig.eGetCurrentState() == EStateMachineState.Idle, 10));
			return pig;
		}

		[Fact]
		public void BloodPigFlickedToLeVampIsEatenAndHealsHim()
		{
			Pig pig = StartRunWithPig("BloodPig", 0.5f);
			float fHealth = LeVamp.poGetHealth().fGetHealth();

			// An upward swipe flicks it towards LeVamp; he runs into it, mouth first.
			Swipe(pig, 0.3f, 1f);
			Assert.Equal(EStateMachineState.Flick, pig.eGetCurrentState());
			Assert.Equal(1f, Session(EStat.BloodPigFlung));
			FrameLoop.Step();
			Enter(Trigger(pig, "Trigger_PrepareToEat"), m_LeVampCollider);
			Enter(Trigger(pig, "Trigger_Eat"), m_LeVampCollider);
			FrameLoop.Step();

			Assert.Equal(fHealth + 0.5f, LeVamp.poGetHealth().fGetHealth());
			Assert.Equal(1f, Session(EStat.BloodPigCaught));
			Assert.Equal(100f, Session(EStat.Score));
			Assert.Equal(0.25f, SessionData.fGetMultiplierStep());
			AssertPooled(pig);
		}

		[Fact]
		public void GarlicPigIsFlickedAwayByASlantedDownwardSwipeAndScoresWhenItLeaves()
		{
			Pig pig = StartRunWithPig("GarlicPig", -1f);
			GameObject right = TriggerObject<RecycleTriggerRight>("RecycleTriggerRight", m_Anchor);

			// Straight down, towards the player, is too steep to flick a pig in the front plane.
			Swipe(pig, 0.1f, -1f);
			Assert.Equal(EStateMachineState.Idle, pig.eGetCurrentState());

			Swipe(pig, 0.6f, -0.6f);
			Assert.Equal(EStateMachineState.Flick, pig.eGetCurrentState());
			Assert.Equal(1f, Session(EStat.GarlicPigFlung));

			// It flies off the right edge of the screen and is taken back: a toss, for its points.
			Enter(right, pig.collider);
			FrameLoop.Step();
			AssertPooled(pig);
			Assert.Equal(100f, Session(EStat.Score));
			Assert.Equal(1f, LeVamp.poGetHealth().fGetHealth());
		}

		[Fact]
		public void GarlicPigLeVampRunsIntoHurtsHim()
		{
			Pig pig = StartRunWithPig("GarlicPig", -1f);
			LeVamp.poGetHealth().vSetHealth(2f);

			// An idle garlic pig is ready to be eaten, unlike an idle blood pig.
			Enter(Trigger(pig, "Trigger_PrepareToEat"), m_LeVampCollider);
			Enter(Trigger(pig, "Trigger_Eat"), m_LeVampCollider);
			FrameLoop.Step();

			Assert.Equal(1f, LeVamp.poGetHealth().fGetHealth());
			Assert.Equal(1f, Session(EStat.InjuredByGarlicPig));
			AssertPooled(pig);
		}

		/// A tree by a stream, part of the level, with the bridge it makes when cut; idle at x.
		private TreeBridge NewTreeBridge(float x)
		{
			GameObject go = new GameObject("TreeBridgeRight");
			go.SetActive(false);
			go.transform.position = new Vector3(x, 0f, 0f);
			Child("Trigger_Escape", go).AddComponent<TriggerDirect>();
			Child("BridgeCollision", go).AddComponent<BoxCollider>();
			go.AddComponent<BoxCollider>();
			go.AddComponent<AnimationEventList>();
			GameObject art = Art("TreeBridgeArt", "TreeFall", "TreeFallInStream");
			go.AddComponent<Model>().m_Model = art;
			TreeBridge bridge = go.AddComponent<TreeBridge>();
			bridge.m_Points = 50f;
			bridge.m_SwipeAngleMax = 30f;
			bridge.m_AnimSuccess = Clip(art, "TreeFall");
			bridge.m_AnimFail = Clip(art, "TreeFallInStream");
			bridge.m_SoundSFX.m_AudioSource = go.AddComponent<AudioSource>();
			go.transform.parent = m_Treadmill;
			go.SetActive(true);
			// Idle, the bridge is down.
			Assert.True(FrameLoop.RunUntil(() => !Trigger(bridge, "BridgeCollision").activeSelf, 10));
			return bridge;
		}

		[Fact]
		public void TreeCutByAHorizontalSwipeBridgesTheStreamAndCrossingItScores()
		{
			StartRun();
			WakeRun();
			TreeBridge bridge = NewTreeBridge(Ahead);
			GameObject bridgeCollision = Trigger(bridge, "BridgeCollision");

			// Along the trunk, too steep to cut it.
			Swipe(bridge, 0.4f, 1f);
			Assert.True(bridge.collider.enabled);

			// The tree falls across the stream: the bridge is up.
			Swipe(bridge, -1f, 0.2f);
			Assert.False(bridge.collider.enabled);
			Assert.True(bridgeCollision.activeSelf);
			Assert.Equal(1f, Session(EStat.TreeCut));

			// LeVamp crosses and leaves the stream behind him unhurt.
			Exit(Trigger(bridge, "Trigger_Escape"), m_LeVampCollider);
			FrameLoop.Step();
			Assert.Equal(50f, Session(EStat.Score));
			Assert.Equal(0.25f, SessionData.fGetMultiplierStep());
		}

		[Fact]
		public void TreeCutAfterLeVampHasPassedFallsInTheStream()
		{
			StartRun();
			WakeRun();
			TreeBridge bridge = NewTreeBridge(-2f);

			// LeVamp is past the tree: cut now, it falls into the stream and bridges nothing.
			Swipe(bridge, 1f, 0f);

			Assert.False(bridge.collider.enabled);
			Assert.Equal(1f, Session(EStat.TreeCut));
			Assert.False(Trigger(bridge, "BridgeCollision").activeSelf);
		}

		[Fact]
		public void PastryPileTappedGivesItsPointsOnce()
		{
			StartRun();
			GameObject go = Child("PastryPile", m_Treadmill.gameObject);
			go.transform.position = new Vector3(Ahead, 0f, 0f);
			Collider touch = go.AddComponent<BoxCollider>();
			GameObject art = Art("PastryPileArt", "Activate", "ActivateIdle");
			go.AddComponent<Model>().m_Model = art;
			PastryPile pile = go.AddComponent<PastryPile>();
			pile.m_Points = 30f;
			pile.m_AnimActivate = Clip(art, "Activate");
			pile.m_AnimActivateIdle = Clip(art, "ActivateIdle");
			WakeRun();
			Animation animation = go.GetComponentInChildren<Animation>();
			// Idle, the pile holds the first frame of its clip.
			Assert.True(FrameLoop.RunUntil(() => animation.IsPlaying("Activate"), 10));
			Assert.True(touch.enabled);

			pile.vOnFingerPress(new RaycastHit());
			FrameLoop.Step();
			Assert.Equal(30f, Session(EStat.Score));
			Assert.False(touch.enabled);

			// The tap played its clip out; another one changes nothing.
			Assert.True(FrameLoop.RunUntil(() => animation.IsPlaying("ActivateIdle"), 10));
			pile.vOnFingerPress(new RaycastHit());
			FrameLoop.Step();
			Assert.Equal(30f, Session(EStat.Score));
		}

		[Fact]
		public void PumpkinStackSmashedByThreeTapsScores()
		{
			StartRun();
			GameObject go = Child("PumpkinHazard", m_Treadmill.gameObject);
			go.transform.position = new Vector3(Ahead, 0f, 0f);
			GameObject[] touch = { Child("TouchA", go), Child("TouchB", go), Child("TouchC", go) };
			go.AddComponent<Rigidbody>();
			go.AddComponent<AnimationEventList>();
			GameObject art = Art("PumpkinHazardArt", "Assemble");
			go.AddComponent<Model>().m_Model = art;
			go.AddComponent<VariantList>().m_Variants = Variants("ThreeLeft", "TwoLeft", "OneLeft", "NoneLeft");
			CliffBoulder pumpkins = go.AddComponent<CliffBoulder>();
			pumpkins.m_Points = 40f;
			pumpkins.m_AnimActivate = Clip(art, "Assemble");
			WakeRun();
			Assert.True(FrameLoop.RunUntil(() => go.rigidbody.detectCollisions && go.GetComponentInChildren<Animation>().IsPlaying("Assemble"), 10));

			pumpkins.vOnFingerPress(new RaycastHit());
			pumpkins.vOnFingerPress(new RaycastHit());
			Assert.False(touch[0].activeSelf);
			Assert.False(touch[1].activeSelf);
			Assert.True(touch[2].activeSelf);
			Assert.Equal(0f, Session(EStat.LeGourdeATroisSmashed));

			pumpkins.vOnFingerPress(new RaycastHit());
			FrameLoop.Step();
			Assert.False(touch[2].activeSelf);
			Assert.False(go.rigidbody.detectCollisions);
			Assert.Equal(1f, Session(EStat.LeGourdeATroisSmashed));
			Assert.Equal(40f, Session(EStat.Score));
			Assert.Equal(0.25f, SessionData.fGetMultiplierStep());
		}

		/// A sunbeam ten high, from the ground up, with its burn and escape triggers.
		private LightShaft NewSunbeam(float x)
		{
			GameObject go = Child("LightShaft", m_Treadmill.gameObject);
			go.SetActive(false);
			go.transform.position = new Vector3(x, 0f, 0f);
			Child("Trigger_Burn", go).AddComponent<TriggerDirect>();
			Child("Trigger_Escape", go).AddComponent<TriggerDirect>();
			go.AddComponent<AudioSource>();
			GameObject art = Art("LightShaftArt", "Shrink");
			go.AddComponent<Model>().m_Model = art;
			LightShaft beam = go.AddComponent<LightShaft>();
			beam.m_Length = 10f;
			beam.m_Damage = 1f;
			beam.m_Points = 20f;
			beam.m_Anim = Clip(art, "Shrink");
			go.SetActive(true);
			return beam;
		}

		[Fact]
		public void SunbeamShadedByAHeldFingerSparesLeVampAndEscapingItScores()
		{
			StartRun();
			WakeRun();
			LightShaft unshaded = NewSunbeam(Ahead);
			LightShaft shaded = NewSunbeam(Ahead + 5f);
			FrameLoop.Step();
			LeVamp.poGetHealth().vSetHealth(2f);

			// Walking through a beam nobody shades burns him, and escaping it gives nothing.
			Enter(Trigger(unshaded, "Trigger_Burn"), m_LeVampCollider);
			Exit(Trigger(unshaded, "Trigger_Escape"), m_LeVampCollider);
			Assert.Equal(1f, LeVamp.poGetHealth().fGetHealth());

			// A finger held near the top of the beam shades all of it below, him included (he is 2
			// high).
			RaycastHit hit = new RaycastHit();
			hit.point = new Vector3(Ahead + 5f, 9f, 0f);
			shaded.vOnFingerPress(hit);
			FrameLoop.Step();
			Enter(Trigger(shaded, "Trigger_Burn"), m_LeVampCollider);
			Exit(Trigger(shaded, "Trigger_Escape"), m_LeVampCollider);
			FrameLoop.Step();

			Assert.Equal(1f, LeVamp.poGetHealth().fGetHealth());
			Assert.Equal(1f, Session(EStat.SunbeamEscaped));
			Assert.Equal(20f, Session(EStat.Score));
		}
	}
}
