using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// Missions (MissionManager, Mission) dealt by rank (RankManager), completed by gameplay's
	/// keys and announced by MissionCompletePopup, then the MissionCompleteScreen ceremony that
	/// turns them into rank points and deals new ones.
	public class MissionTests : World
	{
		private const string CollectFrancs = "MissionCollectNFrancs";
		private const string ReachDistance = "MissionReachNDistance";
		private const string DrainWursts = "MissionDrainNWursts";
		private const string TapPastries = "MissionTapNPastries";

		public MissionTests()
		{
			// Missions are dealt at random: the same deal on every run.
			UnityEngine.Random.InitState(17);
		}

		/// A mission row: its checkbox (the mission done), icon, text and three point icons.
		private static MissionListItem AddListItem(GameObject parent, string name)
		{
			MissionListItem item = Add<MissionListItem>(name, parent);
			item.GetComponent<UICheckbox>().checkSprite = Add<UISprite>("Check", item.gameObject);
			item.m_Icon = Add<UISprite>("Icon", item.gameObject);
			item.m_Text = Add<UILabel>("Text", item.gameObject);
			item.m_PointIcons = new[] { Add<UISprite>("Point1", item.gameObject), Add<UISprite>("Point2", item.gameObject), Add<UISprite>("Point3", item.gameObject) };
			return item;
		}

		private static Mission NewMission(GameObject icons, string lookup, float goal, int reward, bool persistent = false)
		{
			UISprite icon = Add<UISprite>(lookup + "Icon", icons);
			icon.spriteName = lookup + "Icon";
			return new Mission { m_Lookup = lookup, m_Goal = goal, m_Reward = reward, m_Persistent = persistent, m_Icon = icon };
		}

		/// The Startup scene with two mission slots, two missions worth a point and two worth
		/// two, and two ranks: the first deals two one-point missions and needs 2 points, the
		/// second deals three two-point missions. The popup's mission row slides in with its tween.
		private void StartGame()
		{
			apoStartGame(delegate(Transform persistent)
			{
				MissionManager missions = Manager<MissionManager>(persistent);
				missions.m_MaxActiveMissions = 2;
				missions.m_Missions = new Mission[]
				{
					NewMission(missions.gameObject, CollectFrancs, 10, 1),
					NewMission(missions.gameObject, ReachDistance, 500, 1, true),
					NewMission(missions.gameObject, DrainWursts, 3, 2),
					NewMission(missions.gameObject, TapPastries, 5, 2),
				};
				Manager<RankManager>(persistent).m_Ranks = new RankManager.Rank[]
				{
					new RankManager.Rank { m_Lookup = "RankFledgling", m_MissionValues = new[] { 1, 1 }, m_Reward = 300 },
					new RankManager.Rank { m_Lookup = "RankCount", m_MissionValues = new[] { 2, 2, 2 }, m_Reward = 600 },
				};
				MissionCompletePopup popup = Manager<MissionCompletePopup>(persistent);
				popup.m_missionDetails = AddListItem(popup.gameObject, "MissionDetails");
				popup.m_missionTweenPos = popup.m_missionDetails.gameObject.AddComponent<TweenPosition>();
				popup.m_missionTweenPos.duration = 0.25f;
				popup.m_missionTweenPos.enabled = false;
			});
		}

		private static string[] ActiveLookups()
		{
			return Enumerable.Range(0, 2).Select(i => MissionManager.poGetActiveMission(i)).Where(m => m != null).Select(m => m.m_Lookup).OrderBy(l => l).ToArray();
		}

		private static Mission Adjust(string lookup, float value)
		{
			Mission cached = null;
			MissionManager.vAdjustProgress(ref cached, lookup, value);
			return cached;
		}

		[Fact]
		public void MissionsDealtByRankAreCompletedByGameplayAndAnnounced()
		{
			StartGame();
			// A while passes with nothing to announce.
			FrameLoop.Run(120);

			// The first rank deals two one-point missions, one to each slot.
			Assert.Equal(1, MissionManager.nGetReward(0));
			Assert.Equal(1, MissionManager.nGetReward(1));
			Assert.Equal(new[] { ReachDistance, CollectFrancs }.OrderBy(l => l), ActiveLookups());
			Assert.Equal(new[] { 2, 0 }, PersistentData.m_RankManagerRankValueIndex);
			Assert.Equal(2, FlurryAgent.Instance.loggedEvents.Count(e => e.name == "MissionActivated"));

			// Gameplay reports francs by the mission's key.
			Mission francs = Adjust(CollectFrancs, 4);
			Assert.Equal(4f, francs.fGetProgress());
			Assert.False(francs.bComplete());
			MissionCompletePopup popup = MissionManager.poGetInstance().m_missionCompletePopup;
			Assert.False(popup.m_missionDetails.gameObject.activeSelf);

			Adjust(CollectFrancs, 7);
			Assert.True(francs.bComplete());
			Assert.Equal(10f, PersistentData.m_MissionProgress[0]);
			int slot = MissionManager.poGetActiveMission(0) == francs ? 0 : 1;
			Assert.True(MissionManager.bComplete(slot));

			// The popup slides the mission in, checked, with its icon and its one point.
			MissionListItem details = popup.m_missionDetails;
			Assert.True(details.gameObject.activeSelf);
			Assert.True(details.GetComponent<UICheckbox>().isChecked);
			Assert.Equal(CollectFrancs + "Icon", details.m_Icon.spriteName);
			Assert.Equal(CollectFrancs, details.m_Text.text);
			Assert.Equal(1, details.GetCurrentPointValue());
			FrameLoop.Run(30);
			Assert.True(details.gameObject.activeSelf);

			// After its display time and the slide out, the popup is gone.
			Assert.True(FrameLoop.RunUntil(() => !details.gameObject.activeSelf, 120));
		}

		[Fact]
		public void MissionListShowsTheMissionOfEachSlot()
		{
			StartGame();
			Adjust(CollectFrancs, 10);

			// The missions list of the main menu, filled once the missions are dealt.
			GameObject go = new GameObject("MissionList");
			go.SetActive(false);
			MissionMenuManager list = go.AddComponent<MissionMenuManager>();
			list.m_activeMissions = new[] { AddListItem(go, "Mission1"), AddListItem(go, "Mission2") };
			go.SetActive(true);
			FrameLoop.Step();

			for (int slot = 0; slot < 2; ++slot)
			{
				string lookup = MissionManager.poGetActiveMission(slot).m_Lookup;
				MissionListItem row = list.m_activeMissions[slot];
				Assert.Equal(lookup, row.m_Text.text);
				Assert.Equal(lookup + "Icon", row.m_Icon.spriteName);
				Assert.Equal(lookup == CollectFrancs, row.GetComponent<UICheckbox>().isChecked);
				Assert.Equal(1, row.GetCurrentPointValue());
			}
		}

		[Fact]
		public void MissionsCompletedTogetherAreAnnouncedOneAfterTheOther()
		{
			StartGame();
			MissionListItem details = MissionManager.poGetInstance().m_missionCompletePopup.m_missionDetails;

			Adjust(CollectFrancs, 10);
			Adjust(ReachDistance, 500);
			Assert.Equal(CollectFrancs, details.m_Text.text);

			Assert.True(FrameLoop.RunUntil(() => details.m_Text.text == ReachDistance, 120));
			Assert.True(details.gameObject.activeSelf);
			Assert.True(FrameLoop.RunUntil(() => !details.gameObject.activeSelf, 120));
		}

		[Fact]
		public void ProgressCountsOnlyForActiveUnlockedMissionsAndRunMissionsStartEachRunAgain()
		{
			StartGame();

			// Not dealt yet: gameplay's reports are ignored.
			Assert.Equal(0f, Adjust(DrainWursts, 1).fGetProgress());

			// Locked, as when the player is hit, until unlocked.
			Mission francs = null;
			MissionManager.vLockProgress(ref francs, CollectFrancs, true);
			MissionManager.vAdjustProgress(ref francs, CollectFrancs, 3);
			Assert.Equal(0f, francs.fGetProgress());
			MissionManager.vLockProgress(ref francs, CollectFrancs, false);
			MissionManager.vAdjustProgress(ref francs, CollectFrancs, 3);
			MissionManager.vAdjustProgress(ref francs, CollectFrancs, -5);
			Assert.Equal(0f, francs.fGetProgress());
			MissionManager.vSetProgress(ref francs, CollectFrancs, 6);
			Assert.Equal(6f, francs.fGetProgress());

			Mission distance = Adjust(ReachDistance, 120);

			// A new run: only the persistent mission keeps its progress.
			MissionManager.vResetSessionMissions();
			Assert.Equal(0f, francs.fGetProgress());
			Assert.Equal(120f, distance.fGetProgress());

			// Once complete, a mission takes no more progress, even to be set back.
			MissionManager.vSetComplete(ref francs, CollectFrancs);
			MissionManager.vSetProgress(ref francs, CollectFrancs, 0);
			Assert.True(francs.bComplete());
		}

		[Fact]
		public void ActiveMissionsAndPersistentProgressAreKeptAcrossARestart()
		{
			StartGame();
			Adjust(CollectFrancs, 4);
			Adjust(ReachDistance, 120);
			PersistentData.vSave();

			vRestart();
			StartGame();

			// The same missions are active (bound to the slots in the inspector's order), nothing
			// more is dealt, and the run mission starts again.
			Assert.Equal(new[] { ReachDistance, CollectFrancs }.OrderBy(l => l), ActiveLookups());
			Assert.Equal(new[] { 2, 0 }, PersistentData.m_RankManagerRankValueIndex);
			Assert.Equal(0f, MissionManager.poGetMission(CollectFrancs).fGetProgress());
			Assert.Equal(120f, MissionManager.poGetMission(ReachDistance).fGetProgress());
		}

		[Fact]
		public void RankPointsCarryOverFromRankToRankAndTheRanksComeRoundAgain()
		{
			StartGame();

			RankManager.vAddPoints(-4);
			Assert.Equal(0, RankManager.nGetPoints());

			// 2 points leave the first rank, 6 the second: 9 points go through both, 1 left over.
			RankManager.vAddPoints(9);
			Assert.Equal(2, RankManager.nGetRank());
			Assert.Equal(0, RankManager.nGetModdedRank());
			Assert.Equal(1, RankManager.nGetPoints());
			Assert.Equal("RankFledgling", RankManager.szGetRank());
			Assert.Equal(300, RankManager.nGetRewardForCurrentRank());
			Assert.Equal(new[] { "1", "2" }, FlurryAgent.Instance.loggedEvents.Where(e => e.name == "RankIncreased").Select(e => e.parameters["Rank"]));

			// The first rank was left: it deals its missions again from the start.
			Assert.Equal(0, PersistentData.m_RankManagerRankValueIndex[0]);
			Assert.Equal(1, RankManager.nGetNextMissionValue());
		}

		/// The events each clip of the ceremony sends as it plays, in order.
		private static readonly Dictionary<string, string[]> ClipEvents = new Dictionary<string, string[]>
		{
			{ "CeremonyIntro", new[] { "Ceremony_IntroFinished", "Ceremony_AwardPoints" } },
			{ "Point1AwardAnimation", new[] { "Ceremony_PointMovementFinished" } },
			{ "UpdateCompletedMission", new[] { "Ceremony_CompletedMissionUpdated", "Ceremony_AwardPoints" } },
			{ "UpdateRank", new[] { "Ceremony_UpdateRank", "Ceremony_RankUpdateFinished" } },
			{ "UpdateRank_4x3", new[] { "Ceremony_UpdateRank", "Ceremony_RankUpdateFinished" } },
			{ "ShowActiveMissionsList", new[] { "Ceremony_StartActiveMissionsUpdates" } },
			{ "UpdateActiveMission1", new[] { "Ceremony_UpdateActiveMission", "Ceremony_ActiveMissionUpdated" } },
			{ "UpdateActiveMission2", new[] { "Ceremony_UpdateActiveMission", "Ceremony_ActiveMissionUpdated" } },
			{ "CeremonyOutro", new[] { "Ceremony_OutroFinished" } },
		};

		private class Ceremony
		{
			public MissionCompleteScreen m_Screen;
			public MissionMenuManager m_ActiveMissionList;
			public TweenAlpha m_Trail;
			public GameObject m_Continue;
			public GameObject m_AAR;
		}

		/// A scene the ceremony hands over to, loaded beforehand and waiting, disabled.
		private static GameObject AddWaitingScene(string name)
		{
			GameObject root = new GameObject("Root_" + name);
			root.AddComponent<RootManager>();
			root.SetActive(false);
			return root;
		}

		/// The MissionCompleteScreen scene, loaded after the run with the AAR and ChallengeComplete
		/// scenes behind it: the screen with its clips and UI camera, the completed mission rows,
		/// the rank badge placeholder and one badge prefab per rank, the splashes, the coin reward
		/// counter and its loop sound, the trail whose tween follows each point, the continue
		/// button and the list of active missions.
		private static Ceremony OpenMissionCompleteScreen()
		{
			Ceremony ceremony = new Ceremony();
			ceremony.m_AAR = AddWaitingScene("AAR");
			AddWaitingScene("ChallengeComplete");

			GameObject root = SceneRoot("MissionCompleteScreen");
			Add<UICamera>("UI Camera", root);
			MissionCompleteScreen screen = Add<MissionCompleteScreen>("MissionCompleteScreen", root);
			GameObject go = screen.gameObject;
			Animation animation = AddClips(go, 1f, ClipEvents.Keys.ToArray());
			animation.clip = animation.GetClip("CeremonyIntro");

			screen.m_currentMissionListItem = AddListItem(go, "CurrentMission");
			screen.m_nextMissionListItem = AddListItem(go, "NextMission");
			GameObject rank = Child("Rank", go);
			screen.m_currentRankIndicatorPlaceholder = Child("RankIndicator", rank);
			GameObject prefabs = new GameObject("Prefabs");
			prefabs.SetActive(false);
			screen.m_rankIndicatorPrefabs = new RankIndicator[2];
			for (int i = 0; i < 2; ++i)
			{
				RankIndicator badge = Add<RankIndicator>("Rank" + i, prefabs);
				badge.m_rankValue = i;
				badge.m_rankName = Add<UILabel>("Name", badge.gameObject);
				badge.m_pointMarkers = new[] { Add<UISprite>("Point1", badge.gameObject), Add<UISprite>("Point2", badge.gameObject), Add<UISprite>("Point3", badge.gameObject) };
				screen.m_rankIndicatorPrefabs[i] = badge;
			}
			screen.m_splashVFXContainers = new[] { Add<UISprite>("Splash1", go).transform, Add<UISprite>("Splash2", go).transform };
			GameObject reward = Child("RewardCounter", go);
			screen.m_missionRewardCounter = Add<Coins>("Coins", reward);
			screen.m_missionRewardCounter.m_usageMode = Coins.eCoinsUseMode.MissionCompleteBonusCoins;
			screen.m_SoundCounterLoop = go.AddComponent<AudioSource>();
			ceremony.m_Trail = Add<TweenAlpha>("Trail", go);
			ceremony.m_Trail.gameObject.AddComponent<UISprite>();
			ceremony.m_Trail.enabled = false;

			screen.m_continueButton = Button("ContinueButton", go, go, "Continue").AddComponent<UIButton>();
			ceremony.m_Continue = screen.m_continueButton.gameObject;

			ceremony.m_ActiveMissionList = Add<MissionMenuManager>("ActiveMissions", go);
			ceremony.m_ActiveMissionList.m_activeMissions = new[] { AddListItem(ceremony.m_ActiveMissionList.gameObject, "Mission1"), AddListItem(ceremony.m_ActiveMissionList.gameObject, "Mission2") };
			screen.m_activeMissionList = ceremony.m_ActiveMissionList;

			ceremony.m_Screen = screen;
			root.SetActive(true);
			FrameLoop.Step();
			return ceremony;
		}

		/// The clip the screen plays reaches its events.
		private static void Play(Ceremony ceremony, string clip)
		{
			Assert.True(clip == "CeremonyIntro" || ceremony.m_Screen.animation.IsPlaying(clip), clip + " is not playing");
			foreach (string function in ClipEvents[clip])
			{
				ceremony.m_Screen.SendMessage(function);
			}
		}

		/// The point flies to the rank badge, then its trail fades.
		private static void AwardPoint(Ceremony ceremony)
		{
			Play(ceremony, "Point1AwardAnimation");
			ceremony.m_Screen.SendMessage("ResetTrailAlphaTween", ceremony.m_Trail);
		}

		private static void PressContinue(Ceremony ceremony)
		{
			Assert.True(ceremony.m_Continue.activeSelf);
			Click(ceremony.m_Continue);
		}

		[Fact]
		public void CeremonyTurnsCompletedMissionsIntoRankPointsPaysTheRankUpAndDealsNewMissions()
		{
			StartGame();
			PersistentData.vAdjustCoins(1000);
			Adjust(CollectFrancs, 10);
			Adjust(ReachDistance, 500);
			Ceremony ceremony = OpenMissionCompleteScreen();
			RankIndicator badge = ceremony.m_Screen.GetComponentInChildren<RankIndicator>();
			Assert.Equal(0, badge.m_rankValue);
			Assert.False(ceremony.m_Continue.activeSelf);

			// The first mission's point goes to the rank.
			Play(ceremony, "CeremonyIntro");
			AwardPoint(ceremony);
			Assert.Equal(1, RankManager.nGetPoints());
			Assert.Equal(0, ceremony.m_Screen.m_currentMissionListItem.GetCurrentPointValue());

			// The second mission's point completes the rank: its 300 coins count up.
			PressContinue(ceremony);
			Play(ceremony, "UpdateCompletedMission");
			Play(ceremony, "Point1AwardAnimation");
			Assert.Equal(1, RankManager.nGetRank());
			Assert.Equal(0, RankManager.nGetPoints());
			Assert.True(ceremony.m_Screen.m_missionRewardCounter.transform.parent.gameObject.activeSelf);
			Assert.Equal("+300", ceremony.m_Screen.m_missionRewardCounter.GetComponent<UILabel>().text);
			Assert.True(FrameLoop.RunUntil(() => !ceremony.m_Screen.m_missionRewardCounter.gameObject.activeInHierarchy, 200));
			Assert.Equal(1300, PersistentData.nCoins);

			// The new rank's badge, shown by the rank clip made for this 4:3 screen.
			Play(ceremony, "UpdateRank_4x3");
			FrameLoop.Step();
			badge = ceremony.m_Screen.GetComponentInChildren<RankIndicator>();
			Assert.Equal(1, badge.m_rankValue);

			// Each completed mission makes way for one of the new rank's two-point missions.
			PressContinue(ceremony);
			Play(ceremony, "ShowActiveMissionsList");
			Play(ceremony, "UpdateActiveMission1");
			Play(ceremony, "UpdateActiveMission2");
			Assert.Equal(new[] { DrainWursts, TapPastries }, ActiveLookups());
			Assert.Equal(DrainWursts + "Icon", ceremony.m_ActiveMissionList.m_activeMissions.Select(m => m.m_Icon.spriteName).OrderBy(n => n).First());
			Assert.False(MissionManager.poGetMission(CollectFrancs).bAvailable());
			Assert.Equal(2, FlurryAgent.Instance.loggedEvents.Count(e => e.name == "MissionCompleted"));

			// Then on to the after-action screen.
			PressContinue(ceremony);
			Play(ceremony, "CeremonyOutro");
			FrameLoop.Step();
			Assert.True(ceremony.m_AAR.activeSelf);
			Assert.False(SceneManager.isSceneLoaded("MissionCompleteScreen"));
		}
	}
}
