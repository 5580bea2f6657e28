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

		/// The GiftingFriendsList scene: a row per friend, made from the template row.
		private static GiftingFriendsList OpenFriendsList()
		{
			GameObject go = new GameObject("GiftingFriendsList");
			go.SetActive(false);
			GiftingFriendsList list = go.AddComponent<GiftingFriendsList>();
			list.m_itemTable = Add<UITable>("Table", go);
			list.m_sendButton = new GameObject("SendButton");
			list.m_sendButton.transform.parent = go.transform;
			list.m_messageLabel = Add<UILabel>("Message", go);
			list.m_sendGiftLabel = Add<UILabel>("SendGiftLabel", go);
			list.m_sendGiftLabel.text = "A gift for you";
			list.m_loadingOverlay = new GameObject("LoadingOverlay");
			list.m_loadingOverlay.transform.parent = go.transform;
			list.m_loadingOverlay.SetActive(false);
			FriendsListItem row = Add<FriendsListItem>("FriendsListItem", go);
			row.m_nameLabel = Add<UILabel>("Name", row.gameObject);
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
			inbox.m_table = Add<UITable>("Table", go);
			inbox.m_emptyLabel = Add<UILabel>("EmptyLabel", go);
			inbox.m_loadingOverlay = new GameObject("LoadingOverlay");
			inbox.m_loadingOverlay.transform.parent = go.transform;
			inbox.m_loadingOverlay.SetActive(false);
			InboxItem row = Add<InboxItem>("InboxItem", go);
			row.m_icon = Add<UISprite>("Icon", row.gameObject);
			row.m_newLabel = Add<UILabel>("New", row.gameObject);
			row.m_messageLabel = Add<UILabel>("Message", row.gameObject);
			row.m_senderLabel = Add<UILabel>("Sender", row.gameObject);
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
			apoStartGame();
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
