using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// Friend challenges: progress through ChallengeManager as gameplay reports it, and a challenge
	/// accepted on the ChallengeDetails screen.
	public class ChallengeTests : World
	{
		private const string CollectFrancs = "MissionCollectNFrancs";

		private static T Add<T>(string name) where T : Component
		{
			return new GameObject(name).AddComponent<T>();
		}

		/// The Startup scene's ChallengeManager: its challenges are filled in before Awake, as the
		/// inspector would. The second one, persistent, is at index 1 of the PersistentData arrays.
		private static ChallengeManager CreateChallengeManager()
		{
			GameObject go = new GameObject("ChallengeManager");
			go.SetActive(false);
			ChallengeManager manager = go.AddComponent<ChallengeManager>();
			manager.m_MaxActiveChallenges = 2;
			manager.m_Challenges = new Challenge[]
			{
				new Challenge { m_Lookup = "MissionReachNDistance", m_Goal = 500f },
				new Challenge { m_Lookup = CollectFrancs, m_Goal = 10f, m_Persistent = true },
			};
			go.SetActive(true);
			return manager;
		}

		[Fact]
		public void ChallengeReachingItsGoalIsCompleteAndItsProgressIsKeptInPersistentData()
		{
			ChallengeManager manager = CreateChallengeManager();
			ChallengeManager.vInitPersistentData();
			manager.vLoad();
			Assert.Equal(0, ChallengeManager.nActivateChallenge(CollectFrancs));

			// As SessionData reports collected francs:
			Challenge cached = null;
			ChallengeManager.vAdjustProgress(ref cached, CollectFrancs, 4);
			Assert.Equal(4f, PersistentData.m_ChallengeProgress[1]);
			Assert.False(ChallengeManager.bComplete(0));

			// A new start: PersistentData keeps the arrays and a new manager binds the active
			// challenge to its slot again, progress included.
			FrameLoop.Reset();
			manager = CreateChallengeManager();
			manager.vLoad();
			Assert.Equal(1, ChallengeManager.nGetActiveChallenges());

			cached = null;
			ChallengeManager.vAdjustProgress(ref cached, CollectFrancs, 6);
			Assert.Same(ChallengeManager.poGetActiveChallenges(0), cached);
			Assert.True(ChallengeManager.bComplete(0));
			Assert.True(PersistentData.m_ChallengeActive[1]);
			Assert.Equal(10f, PersistentData.m_ChallengeProgress[1]);
		}

		[Fact]
		public void ChallengeAcceptedInChallengeDetailsBecomesActive()
		{
			// The ID a friend sends is a mission index: mission 1 is CollectFrancs.
			UISprite icon = Add<UISprite>("Icon");
			icon.spriteName = "IconFrancs";
			GameObject missionObject = new GameObject("MissionManager");
			missionObject.SetActive(false);
			MissionManager missions = missionObject.AddComponent<MissionManager>();
			missions.m_Missions = new Mission[]
			{
				new Mission { m_Lookup = "MissionReachNDistance", m_Icon = icon },
				new Mission { m_Lookup = CollectFrancs, m_Icon = icon },
			};
			missionObject.SetActive(true);

			ChallengeManager manager = CreateChallengeManager();
			ChallengeManager.vInitPersistentData();
			manager.vLoad();
			Add<FacebookManager>("FacebookManager");

			// The challenge list's entry for a friend's request, as ChallengeMenuManager makes it
			// and hands it over before loading the ChallengeDetails scene.
			NewChallengeItem item = Add<NewChallengeItem>("NewChallengeItem");
			item.m_icon = Add<UISprite>("ItemIcon");
			item.m_descriptionLabel = Add<UILabel>("ItemDescription");
			item.m_senderNameLabel = Add<UILabel>("ItemSenderName");
			item.Init("request_1", "1", "Friend");
			FacebookManager.SetNewChallengeItem(item);

			GameObject detailsObject = new GameObject("ChallengeDetails");
			detailsObject.SetActive(false);
			ChallengeDetails details = detailsObject.AddComponent<ChallengeDetails>();
			details.m_icon = Add<UISprite>("Icon");
			details.m_descriptionLabel = Add<UILabel>("Description");
			details.m_senderNameLabel = Add<UILabel>("SenderName");
			details.m_loadingOverlay = new GameObject("LoadingOverlay");
			detailsObject.SetActive(true);
			Assert.Equal("Friend", details.m_senderNameLabel.text);
			Assert.Equal("IconFrancs", details.m_icon.spriteName);

			details.OnAcceptButton();

			Challenge accepted = ChallengeManager.poGetActiveChallenges(0);
			Assert.Equal(1, ChallengeManager.nGetActiveChallenges());
			Assert.Equal(CollectFrancs, accepted.m_Lookup);
			Assert.True(PersistentData.m_ChallengeActive[1]);
			Assert.Equal("Friend", accepted.szGetChallengerName());
			Assert.True(PlayerPrefs.HasKey("challengeSlot0_TimeRemaining"));
		}
	}
}
