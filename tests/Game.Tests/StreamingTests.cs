using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// J8: what is spawned comes out of the Recycler's pool at a spawn point ahead and goes back
	/// into it when it leaves, with its model parked in Limbo meanwhile. (SpawnManager's timer,
	/// EnvironmentManager's streaming and the Treadmill's distance wait for the level's chunks,
	/// which are not here: see GameplayWorld.)
	public class StreamingTests : GameplayWorld
	{
		/// On screen when the run starts: a pig spawned there runs off at once.
		private const float OnScreen = 3f;

		[Fact]
		public void PigSpawnedAheadComesOutOfThePoolAndGoesBackWhenItFallsBehind()
		{
			StartRun();
			PigPrefab("GarlicPig", -1f);
			SpawnBucket bucket = Bucket(Child("SpawnManagerForeground", m_Anchor), "GarlicPig", Ahead);
			GameObject left = TriggerObject<RecycleTriggerLeft>("RecycleTriggerLeft", m_Anchor);
			WakeRun();
			// The Recycler made the pig from its prefab and parked it, its art in Limbo.
			Pig pooled = m_Recycler.GetComponentInChildren<Pig>(true);
			AssertPooled(pooled);
			Transform art = m_Limbo.Find("GarlicPigArt");
			Assert.NotNull(art);

			// Spawned ahead of LeVamp, on the treadmill, with its art back; the bucket is emptier.
			Pig pig = Spawn<Pig>(bucket);
			Assert.Same(pooled, pig);
			Assert.Equal(Ahead, pig.transform.position.x);
			Assert.Same(pig.transform, art.parent);
			Assert.True(bucket.fGetValue() < 1f);
			Assert.True(FrameLoop.RunUntil(() => pig.eGetCurrentState() == EStateMachineState.Idle, 10));

			// Left behind, it is taken back, and the next spawn hands it out again.
			Enter(left, pig.collider);
			AssertPooled(pig);
			Assert.Same(m_Limbo, art.parent);
			Assert.Same(pig, Spawn<Pig>(bucket));
		}

		[Fact]
		public void RightEdgeTakesBackAPigThatRunsAwayButNotOneThatWaits()
		{
			StartRun();
			PigPrefab("BloodPig", 1f, 2);
			GameObject manager = Child("SpawnManagerForeground", m_Anchor);
			SpawnBucket ahead = Bucket(manager, "BloodPig", Ahead);
			SpawnBucket onScreen = Bucket(manager, "BloodPig", OnScreen);
			GameObject right = TriggerObject<RecycleTriggerRight>("RecycleTriggerRight", m_Anchor);
			WakeRun();
			Pig waiting = Spawn<Pig>(ahead);
			Pig running = Spawn<Pig>(onScreen);
			FrameLoop.Step();
			Assert.Equal(EStateMachineState.Idle, waiting.eGetCurrentState());
			Assert.Equal(EStateMachineState.Flee, running.eGetCurrentState());

			Enter(right, waiting.collider);
			Enter(right, running.collider);

			Assert.True(waiting.gameObject.activeSelf);
			AssertPooled(running);
		}

		[Fact]
		public void PigSpawnedIntoANoSpawnZoneGoesBackAndItsBucketIsRefilled()
		{
			StartRun();
			PigPrefab("BloodPig", 1f, 2);
			GameObject manager = Child("SpawnManagerForeground", m_Anchor);
			SpawnBucket ahead = Bucket(manager, "BloodPig", Ahead);
			SpawnBucket onScreen = Bucket(manager, "BloodPig", OnScreen);
			manager.AddComponent<SpawnManager>().m_ParentToObject = m_Treadmill.gameObject;
			// A zone of the level where nothing may spawn (a cottage's).
			GameObject zone = TriggerObject<BatsRecycleNewObjects>("NoSpawnZone", m_Treadmill.gameObject);
			WakeRun();

			// Spawned into it, the pig goes back, and the spawn does not count against its bucket.
			Pig pig = Spawn<Pig>(ahead);
			Assert.True(ahead.fGetValue() < 1f);
			Enter(zone, pig.collider);
			AssertPooled(pig);
			Assert.Equal(1f, ahead.fGetValue());

			// A pig that has already run off is in play: it stays.
			Pig running = Spawn<Pig>(onScreen);
			FrameLoop.Step();
			Assert.Equal(EStateMachineState.Flee, running.eGetCurrentState());
			Enter(zone, running.collider);
			Assert.True(running.gameObject.activeSelf);
		}

		[Fact]
		public void PropShowsTheVariantItsBucketsPickAndHidesTheOthers()
		{
			StartRun();
			GameObject prop = Child("Prop", m_Treadmill.gameObject);
			prop.SetActive(false);
			Bucket empty = Child("PropEmpty", prop).AddComponent<Bucket>();
			empty.m_StartValue = 0f;
			empty.m_FillRateEasy = 0f;
			Bucket full = Child("PropFull", prop).AddComponent<Bucket>();
			prop.AddComponent<ObjectRandomizer>().m_GameObjects = new[] { empty.gameObject, full.gameObject };
			prop.SetActive(true);
			WakeRun();

			// Once the run and the Models scene are there, an empty bucket is never picked.
			Assert.True(FrameLoop.RunUntil(() => !empty.gameObject.activeSelf, 10));
			Assert.True(full.gameObject.activeSelf);
			Assert.True(full.fGetValue() < 1f);
		}
	}
}
