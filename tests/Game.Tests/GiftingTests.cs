using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// Facebook gifts: sent from GiftingFriendsList through FacebookManager, received in the
	/// friend's GiftingInbox and accepted there.
	public class GiftingTests : World
	{
		private const string AliceID = "1001";
		private const string BobID = "1002";

		private readonly PushServer m_Server = new PushServer();
		private readonly string m_szConnectionTestHost = FacebookManager.m_szConnectionTestHost;

		public GiftingTests()
		{
			// Online: FacebookManager and PushNotificationManager test the connection, and the push
			// manager posts to the push server's stand-in.
			m_Server.Start();
			FacebookManager.m_szConnectionTestHost = "localhost";
		}

		public override void Dispose()
		{
			m_Server.Stop();
			FacebookManager.m_szConnectionTestHost = m_szConnectionTestHost;
			base.Dispose();
		}

		private static T Add<T>(GameObject parent, string name) where T : Component
		{
			GameObject go = new GameObject(name);
			go.transform.parent = parent.transform;
			return go.AddComponent<T>();
		}

		/// The GiftingFriendsList scene: a row per friend, made from the template row.
		private static GiftingFriendsList OpenFriendsList()
		{
			GameObject go = new GameObject("GiftingFriendsList");
			go.SetActive(false);
			GiftingFriendsList list = go.AddComponent<GiftingFriendsList>();
			list.m_itemTable = Add<UITable>(go, "Table");
			list.m_sendButton = new GameObject("SendButton");
			list.m_sendButton.transform.parent = go.transform;
			list.m_messageLabel = Add<UILabel>(go, "Message");
			list.m_sendGiftLabel = Add<UILabel>(go, "SendGiftLabel");
			list.m_sendGiftLabel.text = "A gift for you";
			list.m_loadingOverlay = new GameObject("LoadingOverlay");
			list.m_loadingOverlay.transform.parent = go.transform;
			list.m_loadingOverlay.SetActive(false);
			FriendsListItem row = Add<FriendsListItem>(go, "FriendsListItem");
			row.m_nameLabel = Add<UILabel>(row.gameObject, "Name");
			row.m_giftingFriendsList = list;
			list.m_ListItemPrefab = row.gameObject;
			go.SetActive(true);
			FrameLoop.Step();
			return list;
		}

		/// The GiftingInbox scene: a row per gift fetched, made from the template row.
		private static GiftingInbox OpenInbox()
		{
			GameObject go = new GameObject("GiftingInbox");
			go.SetActive(false);
			GiftingInbox inbox = go.AddComponent<GiftingInbox>();
			inbox.m_table = Add<UITable>(go, "Table");
			inbox.m_emptyLabel = Add<UILabel>(go, "EmptyLabel");
			inbox.m_loadingOverlay = new GameObject("LoadingOverlay");
			inbox.m_loadingOverlay.transform.parent = go.transform;
			inbox.m_loadingOverlay.SetActive(false);
			InboxItem row = Add<InboxItem>(go, "InboxItem");
			row.m_icon = Add<UISprite>(row.gameObject, "Icon");
			row.m_newLabel = Add<UILabel>(row.gameObject, "New");
			row.m_messageLabel = Add<UILabel>(row.gameObject, "Message");
			row.m_senderLabel = Add<UILabel>(row.gameObject, "Sender");
			row.m_giftingInbox = inbox;
			inbox.m_itemPrefab = row.gameObject;
			go.SetActive(true);
			FrameLoop.Step();
			return inbox;
		}

		[Fact]
		public void GiftSentToAFriendIsInTheirInboxAndAcceptingItGrantsIt()
		{
			// Alice is logged in when the game starts, and FacebookManager fetches her friends.
			FB.vTestLogIn(AliceID, "Alice");
			FB.vTestAddFriend(BobID, "Bob");
			apoStartGame(m_Server);
			Assert.True(FrameLoop.RunUntil(() => FacebookManager.GetUserID() == AliceID, 20));
			Assert.Equal(new[] { BobID }, FacebookManager.GetFriendIDList());

			// She picks a life in GiftingScreen, ticks Bob in the friends list and sends.
			FacebookManager.SetGiftType(GiftType.Life, "LIFE_GIFT_OBJECT_ID");
			GiftingFriendsList friendsList = OpenFriendsList();
			FriendsListItem bobRow = friendsList.m_itemTable.GetComponentInChildren<FriendsListItem>();
			Assert.Equal(BobID, bobRow.friendId);
			bobRow.SendMessage("OnActivate", true);
			Assert.True(friendsList.m_sendButton.activeSelf);
			friendsList.SendMessage("OnSendButton");
			Assert.True(FrameLoop.RunUntil(() => !friendsList.m_loadingOverlay.activeSelf, 20));

			// Bob, on this device, opens his inbox after the gifts are fetched.
			FB.vTestLogIn(BobID, "Bob");
			FacebookManager.FetchGifts();
			Assert.True(FrameLoop.RunUntil(() => FacebookManager.GetGiftIDList().Length > 0, 20));
			GiftingInbox inbox = OpenInbox();
			InboxItem gift = Assert.Single(inbox.m_table.GetComponentsInChildren<InboxItem>());
			Assert.Equal("Alice", gift.m_senderLabel.text);
			Assert.Equal("You've received Life!", gift.m_messageLabel.text);

			// Accepting it grants a Rejuvenation and removes the gift.
			gift.SendMessage("AcceptGift");
			Assert.Equal(1, CharmCurseManager.nGetCount(ECharmCurse.Rejuvenation));
			Assert.True(FrameLoop.RunUntil(() => inbox.m_emptyLabel.gameObject.activeSelf, 20));
			Assert.Empty(FacebookManager.GetGiftIDList());
		}
	}
}
