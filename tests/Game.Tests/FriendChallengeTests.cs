using System;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// Friend challenges over Facebook: a player issues one to a friend (ChallengeIssue,
	/// ChallengeFriendsList), the friend finds it in the main menu's challenge list, accepts or
	/// declines it (ChallengeDetails), plays it in a slot that runs for a day (ChallengeListItem),
	/// and takes its reward once it is complete (ChallengeComplete).
	public class FriendChallengeTests : World
	{
		private const string AliceID = "1001";
		private const string BobID = "1002";
		private const string ReachDistance = "MissionReachNDistance";
		private const string CollectFrancs = "MissionCollectNFrancs";

		/// The Startup scene's missions and challenges in the inspector: mission 1 and challenge 1
		/// are CollectFrancs, and two challenges can run at once.
		private static void FillMissionsAndChallenges(Transform persistent)
		{
			MissionManager missions = Manager<MissionManager>(persistent);
			UISprite distanceIcon = Add<UISprite>("IconDistance", missions.gameObject);
			distanceIcon.spriteName = "IconDistance";
			UISprite francsIcon = Add<UISprite>("IconFrancs", missions.gameObject);
			francsIcon.spriteName = "IconFrancs";
			missions.m_Missions = new Mission[]
			{
				new Mission { m_Lookup = ReachDistance, m_Goal = 500f, m_Icon = distanceIcon },
				new Mission { m_Lookup = CollectFrancs, m_Goal = 10f, m_Icon = francsIcon },
			};
			ChallengeManager challenges = Manager<ChallengeManager>(persistent);
			challenges.m_MaxActiveChallenges = 2;
			challenges.m_Challenges = new Challenge[]
			{
				new Challenge { m_Lookup = ReachDistance, m_Goal = 500f, m_Reward = 100, m_Icon = distanceIcon },
				new Challenge { m_Lookup = CollectFrancs, m_Goal = 10f, m_Reward = 250, m_Icon = francsIcon },
			};
		}

		/// The ChallengeIssue scene: a row per challenge, made from the template row.
		private static ChallengeIssue OpenChallengeIssue()
		{
			GameObject root = SceneRoot("ChallengeIssue");
			ChallengeIssue issue = Add<ChallengeIssue>("ChallengeIssue", root);
			issue.m_table = Add<UITable>("Table", issue.gameObject);
			issue.m_issueButton = Child("IssueButton", issue.gameObject);
			ChallengeIssueItem row = Add<ChallengeIssueItem>("ChallengeIssueItem", issue.gameObject);
			row.m_icon = Add<UISprite>("Icon", row.gameObject);
			row.m_description = Add<UILabel>("Description", row.gameObject);
			row.m_challengeIssue = issue;
			issue.m_itemPrefab = row.gameObject;
			root.SetActive(true);
			FrameLoop.Step();
			return issue;
		}

		/// The ChallengeFriendsList scene: a row per friend who may be challenged.
		private static ChallengeFriendsList OpenChallengeFriendsList()
		{
			GameObject root = SceneRoot("ChallengeFriendsList");
			ChallengeFriendsList list = Add<ChallengeFriendsList>("ChallengeFriendsList", root);
			list.m_table = Add<UITable>("Table", list.gameObject);
			list.m_sendButton = Child("SendButton", list.gameObject);
			list.m_messageLabel = Add<UILabel>("Message", list.gameObject);
			list.m_messageLabel.gameObject.AddComponent<UILocalize>();
			list.m_issueAChallengeLabel = Add<UILabel>("IssueAChallengeLabel", list.gameObject);
			list.m_issueAChallengeLabel.text = "I challenge you!";
			list.m_loadingOverlay = Child("LoadingOverlay", list.gameObject);
			list.m_loadingOverlay.SetActive(false);
			ChallengeFriendsListItem row = Add<ChallengeFriendsListItem>("ChallengeFriendsListItem", list.gameObject);
			row.m_nameLabel = Add<UILabel>("Name", row.gameObject);
			row.m_challengeFriendsList = list;
			list.m_itemPrefab = row.gameObject;
			root.SetActive(true);
			FrameLoop.Step();
			return list;
		}

		/// The ChallengeDetails scene, which shows the challenge picked in the list.
		private static ChallengeDetails OpenChallengeDetails()
		{
			GameObject root = SceneRoot("ChallengeDetails");
			ChallengeDetails details = Add<ChallengeDetails>("ChallengeDetails", root);
			details.m_icon = Add<UISprite>("Icon", details.gameObject);
			details.m_descriptionLabel = Add<UILabel>("Description", details.gameObject);
			details.m_senderNameLabel = Add<UILabel>("SenderName", details.gameObject);
			details.m_loadingOverlay = Child("LoadingOverlay", details.gameObject);
			details.m_loadingOverlay.SetActive(false);
			root.SetActive(true);
			FrameLoop.Step();
			return details;
		}

		/// The ChallengeComplete scene: a panel per completed challenge, made from the template
		/// panel, which has its show and hide animations.
		private static ChallengeComplete OpenChallengeComplete()
		{
			GameObject root = SceneRoot("ChallengeComplete");
			GameObject go = Child("ChallengeComplete", root);
			go.SetActive(false);
			ChallengeComplete screen = go.AddComponent<ChallengeComplete>();
			screen.m_panelParent = Child("Panels", go);
			ChallengeCompletePanel panel = Add<ChallengeCompletePanel>("ChallengeCompletePanel", go);
			panel.m_icon = Add<UISprite>("Icon", panel.gameObject);
			panel.m_descriptionLabel = Add<UILabel>("Description", panel.gameObject);
			panel.m_challengerNameLabel = Add<UILabel>("ChallengerName", panel.gameObject);
			panel.m_rewardAmountLabel = Add<UILabel>("RewardAmount", panel.gameObject);
			panel.m_challengeComplete = screen;
			AddClips(panel.gameObject, 0.5f, "ChallengeCompletePanelShow", "ChallengeCompletePanelHide");
			screen.m_panelPrefab = panel.gameObject;
			go.SetActive(true);
			root.SetActive(true);
			FrameLoop.Step();
			return screen;
		}

		/// The rows of the main menu's new challenges.
		private static NewChallengeItem[] NewChallengeRows(MainMenuScreen menu)
		{
			return menu.m_challengeList.m_table.GetComponentsInChildren<NewChallengeItem>();
		}

		/// The player switches the menu's challenge list from the ones in progress to the new ones.
		private static NewChallengeItem[] ShowNewChallenges(MainMenuScreen menu)
		{
			menu.SendMessage("ToggleChallengeListType");
			return NewChallengeRows(menu);
		}

		/// Bob opens a new challenge and presses a button of ChallengeDetails; the screen closes
		/// once Facebook has answered.
		private static void AnswerChallenge(NewChallengeItem item, string button)
		{
			item.SendMessage("OnEntryClick");
			ChallengeDetails details = OpenChallengeDetails();
			details.SendMessage(button);
			Assert.True(FrameLoop.RunUntil(() => details == null, 20));
		}

		/// A friend of Bob's, on their own device, sends him a challenge.
		private static void ChallengeBobFrom(string friend, string challengeID)
		{
			FB.vTestLogIn("id-" + friend, friend);
			FB.vTestAddFriend(BobID, "Bob");
			FB.AppRequest("I challenge you!", OGActionType.Send, "APP", new[] { BobID }, challengeID);
		}

		[Fact]
		public void ChallengeSentToAFriendReachesThemAndAcceptingItStartsIt()
		{
			// Alice is logged in when the game starts, and FacebookManager fetches her friends.
			FB.vTestLogIn(AliceID, "Alice");
			FB.vTestAddFriend(BobID, "Bob");
			apoStartGame(FillMissionsAndChallenges);
			MainMenuScreen menu = FacebookLoginTests.OpenMainMenu();
			Assert.True(FrameLoop.RunUntil(() => FacebookManager.GetUserID() == AliceID, 20));

			// She picks the francs challenge, ticks Bob in the friends list and sends.
			ChallengeIssue issue = OpenChallengeIssue();
			ChallengeIssueItem[] rows = issue.m_table.GetComponentsInChildren<ChallengeIssueItem>();
			Assert.Equal(2, rows.Length);
			Assert.Equal(CollectFrancs, rows[1].m_description.text);
			rows[1].SendMessage("OnActivate", true);
			issue.SendMessage("OnIssueButton");
			ChallengeFriendsList friendsList = OpenChallengeFriendsList();
			ChallengeFriendsListItem bobRow = Assert.Single(friendsList.m_table.GetComponentsInChildren<ChallengeFriendsListItem>());
			bobRow.SendMessage("OnActivate", true);
			Assert.True(friendsList.m_sendButton.activeSelf);
			friendsList.SendMessage("OnSendButton");
			Assert.True(FrameLoop.RunUntil(() => friendsList == null, 20));

			// Bob can't be challenged again for a day, though he can be gifted, and he gets a push.
			Assert.True(FrameLoop.RunUntil(() => FacebookManager.GetChallengeFriendIDList().Length == 0, 5));
			Assert.Equal(new[] { BobID }, FacebookManager.GetFriendIDList());
			Assert.True(FrameLoop.RunUntil(() =>
			{
				Thread.Sleep(5);
				return m_PushServer.PostedForms.Any(f => f.path == PushServer.c_strSendPath);
			}, 1000));
			PushServer.PostedForm push = m_PushServer.PostedForms.Single(f => f.path == PushServer.c_strSendPath);
			Assert.Equal(BobID, push.fields["facebookID"]);
			Assert.Equal("Alice", push.fields["senderName"]);

			// Bob, on this device, opens the menu, which fetches his requests, and finds it among
			// his new challenges.
			FB.vTestLogIn(BobID, "Bob");
			menu.SendMessage("EnableSubMenu");
			Assert.True(FrameLoop.RunUntil(() => FacebookManager.GetChallengeIDList().Length > 0, 20));
			NewChallengeItem item = Assert.Single(ShowNewChallenges(menu));
			Assert.Equal("Alice", item.m_senderNameLabel.text);
			Assert.Equal(CollectFrancs, item.m_descriptionLabel.text);

			// He accepts it: the request is deleted, and the challenge runs in his first slot,
			// which the menu shows in progress.
			AnswerChallenge(item, "OnAcceptButton");
			Challenge accepted = ChallengeManager.poGetActiveChallenges(0);
			Assert.Equal(CollectFrancs, accepted.m_Lookup);
			Assert.Equal("Alice", accepted.szGetChallengerName());
			Assert.True(PersistentData.m_ChallengeActive[1]);
			Assert.True(menu.m_challengeList.m_inProgressChallenges[0].gameObject.activeSelf);
			Assert.Equal(-1400f, menu.m_newChallengePanel.localPosition.x);
			FacebookManager.FetchChallenges();
			FrameLoop.Run(2);
			Assert.Empty(FacebookManager.GetChallengeIDList());
		}

		[Fact]
		public void DeclinedChallengeLeavesTheListAndOneAlreadyRunningIsNotTakenTwice()
		{
			// Bob's session is remembered when the game starts; three friends, on their own
			// devices, all challenge him to collect francs.
			FB.vTestLogIn(BobID, "Bob");
			apoStartGame(FillMissionsAndChallenges);
			foreach (string friend in new[] { "Alice", "Carol", "Dave" })
			{
				ChallengeBobFrom(friend, "challenge_1");
			}
			FB.vTestLogIn(BobID, "Bob");
			MainMenuScreen menu = FacebookLoginTests.OpenMainMenu();
			menu.SendMessage("EnableSubMenu");
			Assert.True(FrameLoop.RunUntil(() => FacebookManager.GetChallengeIDList().Length == 3, 20));

			// Declining Alice's deletes her request, and the list no longer shows it.
			AnswerChallenge(ShowNewChallenges(menu)[0], "OnDeclineButton");
			Assert.Equal(new[] { "Carol", "Dave" }, FacebookManager.GetChallengeSenderNameList());
			Assert.Equal(new[] { "Carol", "Dave" }, NewChallengeRows(menu).Select(row => row.senderName));
			Assert.Equal(0, ChallengeManager.nGetActiveChallenges());

			// He accepts Carol's; Dave's is the same challenge, so accepting it too leaves his
			// request listed.
			AnswerChallenge(NewChallengeRows(menu)[0], "OnAcceptButton");
			NewChallengeItem daves = Assert.Single(ShowNewChallenges(menu));
			AnswerChallenge(daves, "OnAcceptButton");
			Assert.Equal(1, ChallengeManager.nGetActiveChallenges());
			Assert.Equal("Carol", ChallengeManager.poGetActiveChallenges(0).szGetChallengerName());
			Assert.Equal(new[] { "Dave" }, FacebookManager.GetChallengeSenderNameList());
			Assert.Same(daves, Assert.Single(NewChallengeRows(menu)));
		}

		[Fact]
		public void AcceptedChallengesKeepTheirSlotsAndEndTimesAfterARelaunch()
		{
			// Alice challenges Bob to collect francs, then Carol to run a distance, on their own
			// devices; he accepts both, in that order.
			FB.vTestLogIn(BobID, "Bob");
			apoStartGame(FillMissionsAndChallenges);
			ChallengeBobFrom("Alice", "challenge_1");
			ChallengeBobFrom("Carol", "challenge_0");
			FB.vTestLogIn(BobID, "Bob");
			MainMenuScreen menu = FacebookLoginTests.OpenMainMenu();
			menu.SendMessage("EnableSubMenu");
			Assert.True(FrameLoop.RunUntil(() => FacebookManager.GetChallengeIDList().Length == 2, 20));
			AnswerChallenge(ShowNewChallenges(menu)[0], "OnAcceptButton");
			AnswerChallenge(ShowNewChallenges(menu)[0], "OnAcceptButton");
			Assert.Equal(CollectFrancs, ChallengeManager.poGetActiveChallenges(0).m_Lookup);
			Assert.Equal(ReachDistance, ChallengeManager.poGetActiveChallenges(1).m_Lookup);

			// Slot 0 ends in 20 hours, slot 1 in 2; the game quits and starts again.
			PlayerPrefs.SetString("challengeSlot0_TimeRemaining", DateTime.Now.AddHours(20).ToString());
			PlayerPrefs.SetString("challengeSlot1_TimeRemaining", DateTime.Now.AddHours(2).ToString());
			PersistentData.vSave();
			PlayerPrefs.Save();
			vRestart();
			apoStartGame(FillMissionsAndChallenges);
			menu = FacebookLoginTests.OpenMainMenu();
			menu.SendMessage("EnableSubMenu");
			FrameLoop.Run(2);

			ChallengeListItem[] slots = menu.m_challengeList.m_inProgressChallenges;
			Assert.Equal(CollectFrancs, ChallengeManager.poGetActiveChallenges(0).m_Lookup);
			Assert.StartsWith("[ends in 0d:19h:59m:", slots[0].m_TimeRemainingText.text);
			Assert.Equal(ReachDistance, ChallengeManager.poGetActiveChallenges(1).m_Lookup);
			Assert.StartsWith("[ends in 0d:01h:59m:", slots[1].m_TimeRemainingText.text);
		}

		[Fact]
		public void ChallengeSlotIsFreedOnceItsDayIsOver()
		{
			FB.vTestLogIn(BobID, "Bob");
			apoStartGame(FillMissionsAndChallenges);

			// Two challenges were accepted: slot 0's day is over, slot 1 has five hours left.
			Assert.Equal(0, ChallengeManager.nActivateChallenge(ReachDistance));
			Assert.Equal(1, ChallengeManager.nActivateChallenge(CollectFrancs));
			PlayerPrefs.SetString("challengeSlot0_TimeRemaining", DateTime.Now.AddSeconds(-5).ToString());
			PlayerPrefs.SetString("challengeSlot1_TimeRemaining", DateTime.Now.AddHours(5).ToString());

			// The player opens the menu's lists.
			MainMenuScreen menu = FacebookLoginTests.OpenMainMenu();
			menu.SendMessage("EnableSubMenu");
			FrameLoop.Run(2);

			ChallengeListItem[] slots = menu.m_challengeList.m_inProgressChallenges;
			Assert.Null(ChallengeManager.poGetActiveChallenges(0));
			Assert.False(PersistentData.m_ChallengeActive[0]);
			Assert.False(slots[0].gameObject.activeSelf);
			Assert.Equal(CollectFrancs, ChallengeManager.poGetActiveChallenges(1).m_Lookup);
			Assert.True(slots[1].gameObject.activeSelf);
			Assert.StartsWith("[ends in 0d:04h:59m:", slots[1].m_TimeRemainingText.text);
		}

		[Fact]
		public void CompletedChallengePaysItsRewardOnceAndFreesItsSlot()
		{
			FB.vTestLogIn(BobID, "Bob");
			apoStartGame(FillMissionsAndChallenges);

			// Bob's first challenge is over and its slot is free; the second, Alice's, is
			// completed in a run.
			Assert.Equal(0, ChallengeManager.nActivateChallenge(ReachDistance));
			Assert.Equal(1, ChallengeManager.nActivateChallenge(CollectFrancs));
			ChallengeManager.poGetActiveChallenges(1).vSetChallengerName("Alice");
			ChallengeManager.vDeactivateMission(0);
			Challenge cached = null;
			ChallengeManager.vAdjustProgress(ref cached, CollectFrancs, 10f);
			int coins = PersistentData.nCoins;

			ChallengeComplete screen = OpenChallengeComplete();
			ChallengeCompletePanel panel = Assert.Single(screen.m_panelParent.GetComponentsInChildren<ChallengeCompletePanel>());
			Assert.Equal("Alice", panel.m_challengerNameLabel.text);
			Assert.Equal("250", panel.m_rewardAmountLabel.text);
			Assert.Equal("IconFrancs", panel.transform.Find("Icon").GetComponent<UISprite>().spriteName);

			// Taking the reward twice pays it once and frees the challenge's slot.
			panel.SendMessage("OnAcceptButton");
			panel.SendMessage("OnAcceptButton");
			Assert.Equal(coins + 250, PersistentData.nCoins);
			Assert.Equal(0, ChallengeManager.nGetActiveChallenges());
			Assert.False(PersistentData.m_ChallengeActive[1]);

			// Once its panel has hidden, the screen closes on the AAR.
			Assert.True(FrameLoop.RunUntil(() => screen == null, 300));
			Assert.True(SceneManager.isSceneLoading("AAR"));
		}
	}
}
