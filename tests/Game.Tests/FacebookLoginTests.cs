using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// Facebook login and fetch: FacebookManager logs in from the main menu, fetches friends,
	/// requests and the user, registers for push and updates the menu's notifiers; a connection
	/// check drops the loading overlay when a fetch does not finish.
	public class FacebookLoginTests : World
	{
		private const string AliceID = "1001";
		private const string BobID = "1002";

		/// A component on an object that stays asleep, as the lists MainMenuScreen closes in Awake.
		private static T Asleep<T>(GameObject parent, string name) where T : Component
		{
			GameObject go = new GameObject(name);
			go.SetActive(false);
			go.transform.parent = parent.transform;
			return go.AddComponent<T>();
		}

		/// The Frontend scene's MainMenuScreen with the parts the Facebook paths touch: its loading
		/// overlay, the challenge and gift notifiers, and the challenge list (ChallengeMenuManager
		/// with its animations, two in-progress rows, and the template row of a new challenge). The
		/// other lists stay closed. The scene's root is not registered, so the menu stays up while
		/// the challenge screens come and go.
		internal static MainMenuScreen OpenMainMenu()
		{
			GameObject go = new GameObject("MainMenuScreen");
			go.SetActive(false);
			MainMenuScreen menu = go.AddComponent<MainMenuScreen>();
			GameObject uiCamera = Child("UICamera", go);
			uiCamera.AddComponent<Camera>();
			menu.m_UiCamera = uiCamera.AddComponent<UICamera>();
			menu.m_subMenusListContainer = Child("SubMenusListContainer", go).transform;
			GameObject showSubMenus = Child("ShowSubMenusButton", go);
			showSubMenus.AddComponent<BoxCollider>();
			showSubMenus.AddComponent<TweenPosition>();
			menu.m_showSubMenusButton = showSubMenus.transform;
			menu.m_missionList = Asleep<MissionMenuManager>(go, "MissionList");
			menu.m_creditsScreen = Asleep<CreditsScreen>(go, "CreditsScreen");
			menu.m_NewLabel = Add<UILabel>("NewLabel", go);
			menu.m_MusicCheckbox = Add<UICheckbox>("MusicCheckbox", go);
			menu.m_SoundCheckbox = Add<UICheckbox>("SoundCheckbox", go);
			menu.m_missionsButton = Child("MissionsButton", go);
			menu.m_challengesNotifier = Child("ChallengesNotifier", go);
			menu.m_giftingNotifier = Child("GiftingNotifier", go);
			menu.m_loadingOverlay = Child("LoadingOverlay", go);
			menu.m_loadingOverlay.SetActive(false);

			ChallengeMenuManager list = Add<ChallengeMenuManager>("ChallengeList", go);
			list.m_mainmenu = menu;
			AddClips(list.gameObject, 0.5f, "ChallengeInProgressShow", "ChallengeInProgressHide", "ChallengeNewShow", "ChallengeNewHide");
			menu.m_inProgressChallengePanel = Child("InProgress", list.gameObject).transform;
			menu.m_newChallengePanel = Child("New", list.gameObject).transform;
			list.m_inProgressChallenges = new ChallengeListItem[2];
			for (int i = 0; i < list.m_inProgressChallenges.Length; ++i)
			{
				ChallengeListItem row = Add<ChallengeListItem>("Slot" + i, menu.m_inProgressChallengePanel.gameObject);
				row.m_Text = Add<UILabel>("Text", row.gameObject);
				row.m_TimeRemainingText = Add<UILabel>("TimeRemaining", row.gameObject);
				row.m_challengeMenuManager = list;
				list.m_inProgressChallenges[i] = row;
			}
			list.m_table = Add<UITable>("Table", menu.m_newChallengePanel.gameObject);
			NewChallengeItem item = Add<NewChallengeItem>("NewChallengeItem", menu.m_newChallengePanel.gameObject);
			item.m_icon = Add<UISprite>("Icon", item.gameObject);
			item.m_descriptionLabel = Add<UILabel>("Description", item.gameObject);
			item.m_senderNameLabel = Add<UILabel>("SenderName", item.gameObject);
			item.m_challengeMenuManager = list;
			list.m_itemPrefab = item.gameObject;
			list.m_logInButton = Child("LogInButton", list.gameObject);
			list.m_newChallengesNotifier = Child("NewChallengesNotifier", list.gameObject);
			menu.m_challengeList = list;

			go.SetActive(true);
			FrameLoop.Step();
			return menu;
		}

		[Fact]
		public void LoginFetchesFriendsRequestsAndUserThenRegistersForPushAndShowsTheNotifiers()
		{
			// Alice starts the game logged out; meanwhile Bob sends her a gift and a challenge.
			apoStartGame();
			MainMenuScreen menu = OpenMainMenu();
			FB.vTestLogIn(BobID, "Bob");
			FB.vTestAddFriend(AliceID, "Alice");
			FB.AppRequest("A gift", OGActionType.Send, "LIFE", new[] { AliceID }, "Life");
			FB.AppRequest("A challenge", OGActionType.Send, "APP", new[] { AliceID }, "challenge_1");
			FB.vTestLogOut();

			// She logs in from the main menu.
			Assert.False(menu.m_challengesNotifier.activeSelf);
			FB.vTestLogIn(AliceID, "Alice");
			FacebookManager.CallFBLogin();
			Assert.True(menu.m_loadingOverlay.activeSelf);

			// The chain ends with the user's details, which drop the overlay.
			Assert.True(FrameLoop.RunUntil(() => !menu.m_loadingOverlay.activeSelf, 30));
			Assert.Equal(AliceID, FacebookManager.GetUserID());
			Assert.Equal("Alice", FacebookManager.GetUserFullName());
			Assert.Equal(new[] { BobID }, FacebookManager.GetFriendIDList());
			Assert.Equal(new[] { BobID }, FacebookManager.GetChallengeFriendIDList());

			// Gifts and challenges come from the same requests, each kept in its own list.
			Assert.Equal(new[] { "Life" }, FacebookManager.GetGiftTypeList());
			Assert.Equal(new[] { "Bob" }, FacebookManager.GetSenderNameList());
			Assert.Equal(new[] { "1" }, FacebookManager.GetChallengeDataList());
			Assert.Equal(new[] { "Bob" }, FacebookManager.GetChallengeSenderNameList());
			Assert.True(menu.m_challengesNotifier.activeSelf);
			Assert.True(menu.m_giftingNotifier.activeSelf);

			// The device is registered for push under Alice's account.
			Assert.True(FrameLoop.RunUntil(() =>
			{
				Thread.Sleep(5);
				return m_PushServer.PostedForms.Any(f => f.path == PushServer.c_strRegisterPath && f.fields["facebookID"] == AliceID);
			}, 1000));
			Assert.Equal("Alice", m_PushServer.PostedForms.Last(f => f.fields["facebookID"] == AliceID).fields["username"]);
		}

		[Fact]
		public void LoginWithoutAFacebookAccountDropsTheOverlayAndFetchesNothing()
		{
			apoStartGame();
			MainMenuScreen menu = OpenMainMenu();

			FacebookManager.CallFBLogin();
			Assert.True(menu.m_loadingOverlay.activeSelf);

			// The failed login drops the overlay at once, long before the connection check would.
			Assert.True(FrameLoop.RunUntil(() => !menu.m_loadingOverlay.activeSelf, 10));
			Assert.False(FacebookManager.IsLoggedIn());
			Assert.Equal("NO_ID", FacebookManager.GetUserID());
			Assert.Empty(FacebookManager.GetFriendIDList());
		}

		[Fact]
		public void OfflineNothingIsFetchedAndAWaitingOverlayDropsAfterFourMissedChecks()
		{
			// Alice's session is remembered, but the connection test finds no network.
			FacebookManager.m_szConnectionTestHost = "no-network.invalid";
			FB.vTestLogIn(AliceID, "Alice");
			FB.vTestAddFriend(BobID, "Bob");
			apoStartGame();
			FrameLoop.Run(30);
			Assert.Equal("NO_ID", FacebookManager.GetUserID());
			Assert.Empty(FacebookManager.GetFriendIDList());

			// A screen waiting on Facebook shows its overlay and starts the check, as the friends
			// list does when it sends: a check every 2 s, and the fourth miss drops the overlay.
			GameObject overlay = new GameObject("LoadingOverlay");
			FacebookManager.CoroutineCheckConnectionWhileFetching(overlay);
			FacebookManager.SetCheckConnectionStatus(false);
			float start = Time.time;
			Assert.True(FrameLoop.RunUntil(() => !overlay.activeSelf, 900));
			Assert.InRange(Time.time - start, 7.9f, 8.1f);
		}
	}
}
