/*
 * Keeps one Facebook session manager for the game: it runs login and a chained fetch of friends,
 * gift requests, challenge requests and user info, then caches the results in parallel string
 * lists that screens read through static getters. The chain runs in a fixed order. The friends
 * callback starts the gift fetch, its callback starts the challenge fetch, and that callback
 * fetches user info, which then refreshes the main menu and hides its loading overlay. Gifts and
 * challenges come from the same app-request endpoint and are told apart by whether their data
 * field contains "challenge_". Sending, challenging and deleting go through FB calls whose
 * callbacks update the cached lists, the PlayerPrefs cooldown keys and the screen involved. While
 * m_bIsFetchingComplete is false, a coroutine checks connectivity every two seconds, and
 * SetCheckConnectionStatus(true) from a callback is what lets it stop.
 */
using System;
using System.Net;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Facebook.MiniJSON;
using Facebook;

/// <summary>
/// Every static member reaches its state through s_poSingleton, so none of them may run before
/// Awake has assigned it.
/// </summary>
public class FacebookManager : CBaseComponent
{
	/// <summary>
	/// Set by the first Awake. Later instances destroy their component and leave this pointing at
	/// the first.
	/// </summary>
	static FacebookManager s_poSingleton = null;
	
	string m_userID;
	string m_userName;
	
	/// <summary>
	/// Friends whose gift cooldown is absent or has passed. A name is appended only when the friend
	/// entry carries a name field.
	/// </summary>
	List<string> m_friendIDList = new List<string>();
	List<string> m_friendNameList = new List<string>();
	List<string> m_challengeFriendIDList = new List<string>();
	List<string> m_challengeFriendNameList = new List<string>();
	/// <summary>
	/// Gift request ids, data codes and senders, filled by FetchGiftsBaseCallback and read by index
	/// through the getters. DeleteGiftCallback removes the matching index from each.
	/// </summary>
	List<string> m_giftIDList = new List<string>();
	List<string> m_giftTypeList = new List<string>();
	List<string> m_senderIDList = new List<string>();
	List<string> m_senderNameList = new List<string>();
	/// <summary>
	/// Challenge counterparts of the gift lists. m_challengeDataList holds the piece of the data
	/// code after the first underscore.
	/// </summary>
	List<string> m_challengeIDList = new List<string>();
	List<string> m_challengeDataList = new List<string>();
	List<string> m_challengeSenderIDList = new List<string>();
	List<string> m_challengeSenderNameList = new List<string>();
	
	bool m_bInitialized = false;
	/// <summary>
	/// Stops overlapping FetchGifts or FetchChallenges requests. Each flag is cleared only in
	/// FetchGiftsCallback or FetchChallengesCallback.
	/// </summary>
	bool m_areGiftsFetching = false;
	bool m_areChallegesFetching = false;
	/// <summary>
	/// False while a login, fetch or request is outstanding. CheckConnectionWhileFetching keeps
	/// counting failures until it becomes true.
	/// </summary>
	bool m_bIsFetchingComplete = false;
	
	/// <summary>
	/// Holds the request id between a delete call and its callback, because the callback does not
	/// receive it. It is set to null once handled, so a callback with nothing pending does nothing.
	/// </summary>
	string m_giftUniqueIDToDelete;
	string m_challengeUniqueIDToDelete;
	
	/// <summary>
	/// Chosen by SetGiftType and sent with the next SendGift, the code as the request's object id
	/// and the type name as its data.
	/// </summary>
	string m_giftCode;
	GiftType m_giftType;
	/// <summary>
	/// Appended after "challenge_" in the data of the next IssueChallenges request.
	/// </summary>
	string m_challengeID;
	NewChallengeItem m_newChallengeItem;
	
	MainMenuScreen m_mainMenuScreen;
		
	protected string status = "Ready";
	protected string lastResponse = string.Empty;
	/// <summary>
	/// Consecutive failed checks in CheckConnectionWhileFetching. It is reset on a passing check or
	/// on reaching 4.
	/// </summary>
	int m_internetCheckCount = 0;
	
	// Host HasInternet looks up as its connection test; set it (e.g. "localhost") on a closed network.
	public static string m_szConnectionTestHost = "www.google.com";
	
	public static FacebookManager poGetInstance ()
	{
		return s_poSingleton;
	}
	
	void Awake() 
	{
		// A duplicate destroys only this component, not its GameObject, and skips FB.Init, so Init
		// runs once for the singleton.
		if (s_poSingleton)
		{
			Destroy(this);
			return;
		}
		s_poSingleton = this;
		
		CallFBInit();
	}
	
	void CallFBInit()
	{
		FB.Init(OnInitComplete, OnHideUnity);
	}
	
    void OnInitComplete()
	{
        // Starts the chain only for a session already logged in when init completes.
        // m_bInitialized is set whether or not the chain ran, so a repeated init callback cannot
        // start it again.
        if (FB.IsLoggedIn && HasInternet()
			&& !m_bInitialized)
		{
			InitFetchingSequence();
		}
		
		m_bInitialized = true;
    }
	
    void OnHideUnity(bool isGameShown)
	{
    }
	
	/** Logging In **/
	public static void CallFBLogin()
	{
		// Cached here so LoginCallback and the later callbacks can hide this menu's overlay and
		// refresh its notifiers.
		s_poSingleton.m_mainMenuScreen = GameObject.Find("MainMenuScreen")
											.GetComponent<MainMenuScreen>();
		if (s_poSingleton.m_mainMenuScreen)
		{
			s_poSingleton.m_mainMenuScreen.ShowLoadingOverlay(true);
			CoroutineCheckConnectionWhileFetching(s_poSingleton.m_mainMenuScreen.m_loadingOverlay);
		}
		
		// The coroutine started above makes its first check two seconds later, so clearing the
		// flag after starting it still takes effect.
		SetCheckConnectionStatus(false);
		FB.Login("email, user_friends", LoginCallback);
	}
	
	static void LoginCallback(FBResult result)
	{
		// A login that returns with no error but is still not logged in is handled the same as an
		// error.
		if (result.Error != null || !FB.IsLoggedIn)
		{
			if (s_poSingleton.m_mainMenuScreen)
				s_poSingleton.m_mainMenuScreen.ShowLoadingOverlay(false);
			
			// stop checking connection 
			SetCheckConnectionStatus(true);
		}
        else if (FB.IsLoggedIn)
        {
			DebugLogs.Log("FB Login Successful");
			
			InitFetchingSequence();
		}
    }
	/** End of Logging In **/
	
	static void InitFetchingSequence()
	{
		DebugLogs.Log("InitFetchingSequence");
		
		// Only the first link is called here. Each OnInit callback starts the next one: friends,
		// gifts, challenges, then user info.
		FetchFriendsOnInit();
	}
	
	static void FetchFriendsOnInit()
	{
        FB.API("/me/friends?fields=id,name", HttpMethod.GET, s_poSingleton.FetchFriendsOnInitCallback);
	}
	
	void FetchGiftsOnInit()
	{
        // Same endpoint as the challenge fetch. The two base callbacks split the results by data
        // code.
        FB.API("/me/apprequests?fields=id,from,message,data", HttpMethod.GET, s_poSingleton.FetchGiftsOnInitCallback);
	}
	
	public static void FetchChallengesOnInit()
	{
        FB.API("/me/apprequests?fields=id,from,message,data", HttpMethod.GET, s_poSingleton.FetchChallengesOnInitCallback);
	}
	
	public static void FetchUserInfo()
	{
        FB.API("/me?fields=id,name", HttpMethod.GET, s_poSingleton.FetchUserInfoCallback);
	}
	
	public static void FetchFriends()
	{
        FB.API("/me/friends?fields=id,name", HttpMethod.GET, s_poSingleton.FetchFriendsCallback);
	}
	
	public static void FetchGifts()
	{
		// A call made while a request is in flight returns without sending anything.
		if (s_poSingleton.m_areGiftsFetching) return;
		
        FB.API("/me/apprequests?fields=id,from,message,data", HttpMethod.GET, s_poSingleton.FetchGiftsCallback);
		s_poSingleton.m_areGiftsFetching = true;
	}
	
	public static void FetchChallenges()
	{
		if (s_poSingleton.m_areChallegesFetching) return;
		
        FB.API("/me/apprequests?fields=id,from,message,data", HttpMethod.GET, s_poSingleton.FetchChallengesCallback);
		s_poSingleton.m_areChallegesFetching = true;
	}
	
	void FetchFriendsCallback(FBResult result) 
	{
		// An error sends the same request again through this callback, with no delay or limit.
		if (result.Error != null)
		{
			// try again
			FB.API("/me/friends?fields=id,name", HttpMethod.GET, FetchFriendsCallback);
			return;
		}
	
		// Taken once, so every cooldown in this response is compared with the same moment.
		DateTime dt = System.DateTime.Now;
		
		// All four lists are rebuilt from scratch on each successful response.
		m_friendIDList.Clear();
		m_friendNameList.Clear();
		m_challengeFriendIDList.Clear();
		m_challengeFriendNameList.Clear();
		
		Dictionary<string, object> data = Json.Deserialize(result.Text) as Dictionary<string, object>;
		object obj = null;

		if (data.TryGetValue("data", out obj))
		{
			var userArray = obj as List<object>;
			
			foreach (Dictionary<string, object> user in userArray)
			{
				object userID;
				if (user.TryGetValue("id", out userID))
				{
					object userName;
									
					// A friend with no gift cooldown key is eligible at once.
					if (!PlayerPrefs.HasKey(userID.ToString() + "_sendGiftDateTime"))
					{
						m_friendIDList.Add(userID.ToString());
						
						if (user.TryGetValue("name", out userName))
						{
							m_friendNameList.Add(userName.ToString());
						}
					}
					else
					{
						// the friend is listed again once the stored date has passed
						
						string theDate = PlayerPrefs.GetString(userID.ToString() + "_sendGiftDateTime");
						
						// Compare returns zero or less when the stored time is at or before now.
						// For example, a gift sent at 10:00 stores 10:00 the next day, so the
						// friend reappears from then on. The string is written and parsed in the
						// current culture's format.
						int intDateComparison = DateTime.Compare(DateTime.Parse(theDate), dt);
						if (intDateComparison <= 0)
						{
							m_friendIDList.Add(userID.ToString());
							
							if (user.TryGetValue("name", out userName))
							{
								m_friendNameList.Add(userName.ToString());
							}
							
						}
					}
					
					// Challenge eligibility uses its own key, so a friend can be in one list and
					// not the other.
					if (!PlayerPrefs.HasKey(userID.ToString() + "_issueChallengeDateTime"))
					{
						m_challengeFriendIDList.Add(userID.ToString());
						
						if (user.TryGetValue("name", out userName))
						{
							m_challengeFriendNameList.Add(userName.ToString());
						}
					}
					else
					{
						// the friend is listed again once the stored date has passed
						
						string theDate = PlayerPrefs.GetString(userID.ToString() + "_issueChallengeDateTime");
						
						int intDateComparison = DateTime.Compare(DateTime.Parse(theDate), dt);
						if (intDateComparison <= 0)
						{
							m_challengeFriendIDList.Add(userID.ToString());
							
							if (user.TryGetValue("name", out userName))
							{
								m_challengeFriendNameList.Add(userName.ToString());
							}
						}
					}
				}
			}
		}
	}
	
	void FetchUserInfoCallback(FBResult result) 
	{
		if (result.Error != null)
		{
			// try again
			FB.API("/me?fields=id,name", HttpMethod.GET, FetchUserInfoCallback);
			return;
		}
		
		object id = null;
		object name = null;
		
		Dictionary<string, object> data = Json.Deserialize(result.Text) as Dictionary<string, object>;

		// A missing field leaves the previous value. GetUserID and GetUserFullName return NO_ID
		// and NO_NAME while these are null.
		if (data.TryGetValue("id", out id))
		{
			m_userID = id.ToString();
		}
		
		if (data.TryGetValue("name", out name))
		{
			m_userName = name.ToString();
		}
		
		// Runs after the id and name are read above, so the registration uses the fetched values
		// rather than the fallbacks.
		PushNotificationManager.poGetInstance().addToDatabase(GetUserID(), GetUserFullName());
		
		// A gifting screen already in the scene is initialised again so it reads the newly cached
		// lists.
		GameObject giftingScreen = GameObject.Find("GiftingScreen");
		if (giftingScreen)
		{
			GiftingScreen gs_comp = giftingScreen.GetComponent<GiftingScreen>();
			gs_comp.Init();
		}
		
		// Only CallFBLogin and the challenge deletions set m_mainMenuScreen, so for a session
		// restored at start this block is skipped unless a deletion has looked the menu up.
		if (m_mainMenuScreen)
		{
			m_mainMenuScreen.UpdateChallengesNotifier();
			m_mainMenuScreen.UpdateGiftingNotifier();
			
			m_mainMenuScreen.ShowLoadingOverlay(false);
			
			// end checking connection 
			SetCheckConnectionStatus(true);
		}
	}
	
	void FetchGiftsBaseCallback(FBResult result) 
	{
		// A retry goes through FetchGiftsCallback, not the startup callback, so the retried
		// response updates the gifting notifier and clears m_areGiftsFetching instead of
		// continuing the startup chain.
		if (result.Error != null)
		{
			// try again
			FB.API("/me/apprequests?fields=id,from,message,data", HttpMethod.GET, FetchGiftsCallback);
			return;
		}
		
		m_giftIDList.Clear();
		m_giftTypeList.Clear();
		m_senderIDList.Clear();
		m_senderNameList.Clear();
		
		Dictionary<string, object> data = Json.Deserialize(result.Text) as Dictionary<string, object>;
		object obj = null;
		
		if (data.TryGetValue("data", out obj))
		{
			var giftInfoArray = obj as List<object>;
			
			foreach (Dictionary<string, object> giftInfo in giftInfoArray)
			{
				object dataCode;
				if (giftInfo.TryGetValue("data", out dataCode))
				{
					// Challenge requests share this endpoint and are skipped before their id or
					// sender is recorded.
					if (dataCode.ToString().Contains("challenge_")) continue;
					
					// if challenge -> continue
					m_giftTypeList.Add(dataCode.ToString());
				}
				
				object giftID;
				if (giftInfo.TryGetValue("id", out giftID))
				{
					m_giftIDList.Add(giftID.ToString());
				}
				
				// The empty branch only fills senderUserData. It stays null when the request has
				// no from field, and the null checks below then skip the sender.
				object senderUserData;
				if (giftInfo.TryGetValue("from", out senderUserData))
				{
				}
				
				Dictionary<string, object>  senderUserInfo = senderUserData as Dictionary<string, object>;
				object senderID;
				if (senderUserInfo != null && senderUserInfo.TryGetValue("id", out senderID))
				{
					m_senderIDList.Add(senderID.ToString());
				}
				
				object senderName;
				if (senderUserInfo != null && senderUserInfo.TryGetValue("name", out senderName))
				{
					m_senderNameList.Add(senderName.ToString());
				}
			}
		}
	}
	
	void FetchChallengesBaseCallback(FBResult result) 
	{
		// As with gifts, a retry goes through FetchChallengesCallback and leaves the startup
		// chain.
		if (result.Error != null)
		{
			// try again
			FB.API("/me/apprequests?fields=id,from,message,data", HttpMethod.GET, FetchChallengesCallback);
			return;
		}
		
		m_challengeIDList.Clear();
		m_challengeDataList.Clear();
		m_challengeSenderIDList.Clear();
		m_challengeSenderNameList.Clear();
		
		Dictionary<string, object> data = Json.Deserialize(result.Text) as Dictionary<string, object>;
		object obj = null;
		
		if (data.TryGetValue("data", out obj))
		{
			var giftInfoArray = obj as List<object>;
			
			foreach (Dictionary<string, object> giftInfo in giftInfoArray)
			{
				object dataCode;
				if (giftInfo.TryGetValue("data", out dataCode))
				{
					if (!dataCode.ToString().Contains("challenge_")) continue;
					
					// if not challenge -> continue
					
					string[] arrCodes = dataCode.ToString().Split('_');
					// Splitting on '_' turns "challenge_42" into "challenge" and "42", and "42" is
					// kept. Only the second piece is stored, so text after a further underscore is
					// dropped.
					m_challengeDataList.Add(arrCodes[1]);
				}
				
				object challengeID;
				if (giftInfo.TryGetValue("id", out challengeID))
				{
					m_challengeIDList.Add(challengeID.ToString());
				}
				
				object senderUserData;
				if (giftInfo.TryGetValue("from", out senderUserData))
				{
				}
				
				Dictionary<string, object>  senderUserInfo = senderUserData as Dictionary<string, object>;
				object senderID;
				if (senderUserInfo != null && senderUserInfo.TryGetValue("id", out senderID))
				{
					m_challengeSenderIDList.Add(senderID.ToString());
				}
				
				object senderName;
				if (senderUserInfo != null && senderUserInfo.TryGetValue("name", out senderName))
				{
					m_challengeSenderNameList.Add(senderName.ToString());
				}
			}
		}
	}
	
	void FetchFriendsOnInitCallback(FBResult result) 
	{
		// On an error FetchFriendsCallback only schedules its own retry and returns, yet the gift
		// fetch below still starts. The retried friends response then arrives through
		// FetchFriendsCallback, outside the chain.
		FetchFriendsCallback(result);
		
		FetchGiftsOnInit();
	}
	
	void FetchGiftsOnInitCallback(FBResult result) 
	{
		FetchGiftsBaseCallback(result);
		
		FetchChallengesOnInit();
	}
	
	void FetchChallengesOnInitCallback(FBResult result) 
	{
		FetchChallengesBaseCallback(result);
		
		// User info comes last because its callback updates the notifiers from the gift and
		// challenge lists filled in the earlier steps.
		FetchUserInfo();
	}
	
	void FetchGiftsCallback(FBResult result) 
	{
		FetchGiftsBaseCallback(result);
		
		if (m_mainMenuScreen)
			m_mainMenuScreen.UpdateGiftingNotifier();
		
		// Cleared after the base callback even when it only scheduled a retry, so another
		// FetchGifts may then start.
		s_poSingleton.m_areGiftsFetching = false;
	}
	
	void FetchChallengesCallback(FBResult result) 
	{
		FetchChallengesBaseCallback(result);
		
		if (m_mainMenuScreen)
			m_mainMenuScreen.UpdateChallengesNotifier();
		
		s_poSingleton.m_areChallegesFetching = false;
	}
	
	public static void SetGiftType(GiftType p_giftType, string p_giftCode)
	{
		// SendGift reads both fields, so this must be called first.
		s_poSingleton.m_giftType = p_giftType;
		s_poSingleton.m_giftCode = p_giftCode;
	}
	
	/** Send Gift **/
	public static void SendGift(string[] p_selectedFriends, string p_requestTitle)
	{
		DateTime dt = System.DateTime.Now;
		
		foreach (string p_friendID in p_selectedFriends)
		{
			// Stores a cooldown one day ahead; a send at 18:30 stores 18:30 tomorrow.
			// FetchFriendsCallback parses it to leave this friend out of the gift list until then.
			PlayerPrefs.SetString(p_friendID + "_sendGiftDateTime", dt.AddDays(1.0f).ToString());
			
			PushNotificationManager.poGetInstance().sendPushNotif(p_friendID, FacebookManager.GetUserFullName(), true);
		}
		
		// FetchGiftsBaseCallback reads the GiftType name back from the request data into
		// m_giftTypeList.
		FB.AppRequest(p_requestTitle, OGActionType.Send, s_poSingleton.m_giftCode, 
					p_selectedFriends, s_poSingleton.m_giftType.ToString(), p_requestTitle, s_poSingleton.SendGiftCallback);
	}
	
	void SendGiftCallback(FBResult result) 
	{
        // A failed send changes nothing here. The overlay then stays up until the connection
        // coroutine hides it after four failed checks.
        if (result.Error == null)
		{
			// HAS TO BE FETCHED FIRST, 
			// BECAUSE FETCHING INFO CONTAINS THE NOTIFICATION CHECKER IN MAINMENU
			FetchFriends();
			
			GiftingFriendsList fl_comp = GameObject.Find("GiftingFriendsList").GetComponent<GiftingFriendsList>();
			fl_comp.ExitScreen();
			
			fl_comp.ShowLoadingOverlay(false);
			
			// end checking connection 
			SetCheckConnectionStatus(true);
        }
    }
	/** End of Send Gift **/
	
	public static void SetChallengeID(string p_id)
	{
		s_poSingleton.m_challengeID = p_id;
	}
	
	/** Issue Challenge **/
	public static void IssueChallenges(string[] p_selectedFriends, string p_requestTitle)
	{
		string strAppID = "YOUR_FACEBOOK_APP_ID"; // app id
		
		DateTime dt = System.DateTime.Now;
		
		foreach (string p_friendID in p_selectedFriends)
		{
			// Same one-day cooldown as gifts, under the challenge key that FetchFriendsCallback
			// checks for m_challengeFriendIDList.
			PlayerPrefs.SetString(p_friendID + "_issueChallengeDateTime", dt.AddDays(1.0f).ToString());
			
			PushNotificationManager.poGetInstance().sendPushNotif(p_friendID, FacebookManager.GetUserFullName(), false);
		}
		
		// The data "challenge_" plus the id from SetChallengeID is the marker that
		// FetchChallengesBaseCallback filters on and splits.
		FB.AppRequest(p_requestTitle, OGActionType.Send, strAppID, 
					p_selectedFriends, "challenge_" + s_poSingleton.m_challengeID, p_requestTitle, s_poSingleton.IssueChallengeCallback);
	}
	
	void IssueChallengeCallback(FBResult result) 
	{
        if (result.Error == null)
		{
			// Rebuilds the friend lists so the friends just challenged drop out of the challenge
			// list until their cooldown passes.
			FetchFriends();
			
			SetCheckConnectionStatus(true);
			
			ChallengeFriendsList cfl_comp = GameObject.Find("ChallengeFriendsList").GetComponent<ChallengeFriendsList>();
			
			if (cfl_comp != null)
			{
				cfl_comp.ShowLoadingOverlay(false);
				cfl_comp.ExitScreen();
			}
        }
    }
	/** End of Issue Challenge **/
	
	/** Delete Gift **/
	public static void DeleteGift(string p_uniqueID)
	{
		s_poSingleton.m_giftUniqueIDToDelete = p_uniqueID;
			
        // The request id itself is the Graph path that is deleted.
        FB.API(p_uniqueID, HttpMethod.DELETE, s_poSingleton.DeleteGiftCallback);
	}
	
	void DeleteGiftCallback(FBResult result) 
	{
		// A null pending id means no deletion is outstanding, so a callback without one is
		// ignored.
		if (result.Error == null && m_giftUniqueIDToDelete != null)
	    {
			for (int i=0; i<m_giftIDList.Count; i++)
			{
				// The same index is removed from each gift list because screens read them in
				// parallel. The sender id list is length-checked before its removal.
				if (m_giftUniqueIDToDelete == m_giftIDList[i])
				{
					m_giftIDList.RemoveAt(i);
					m_giftTypeList.RemoveAt(i);
					if (i < m_senderIDList.Count)
						m_senderIDList.RemoveAt(i);
					m_senderNameList.RemoveAt(i);
					
					// delete from playerprefs -> so that the new notif will not appear next credit
					PlayerPrefs.DeleteKey(m_giftUniqueIDToDelete + "_IsNew");
					
					GiftingInbox gi_comp = GameObject.Find("GiftingInbox").GetComponent<GiftingInbox>();
					if (gi_comp)
					{
						gi_comp.DeleteItem(m_giftUniqueIDToDelete);
						gi_comp.ShowLoadingOverlay(false);
					}
					
					// end checking connection 
					SetCheckConnectionStatus(true);
					
					// Cleared before leaving the loop at the first match.
					m_giftUniqueIDToDelete = null;
					
					break;
				}
			}
		}
	}
	/** End of Delete Gift **/
	
	/** Delete Challenge on Accept **/
	public static void DeleteChallengeOnAccept(string p_uniqueID)
	{
		s_poSingleton.m_challengeUniqueIDToDelete = p_uniqueID;
		
        // Its callback refreshes the menu's in-progress challenges instead of the new-challenge
        // list used on decline.
        FB.API(p_uniqueID, HttpMethod.DELETE, s_poSingleton.DeleteChallengeOnAcceptCallback);
	}
	
	void DeleteChallengeOnAcceptCallback(FBResult result) 
	{
		if (result.Error == null && m_challengeUniqueIDToDelete != null)
	    {
			// This loop does not break, but once the pending id is null no later entry compares
			// equal, so at most one entry is removed.
			for (int i=0; i<m_challengeIDList.Count; i++)
			{
				if (m_challengeUniqueIDToDelete == m_challengeIDList[i])
				{
					m_challengeIDList.RemoveAt(i);
					m_challengeDataList.RemoveAt(i);
					m_challengeSenderIDList.RemoveAt(i);
					m_challengeSenderNameList.RemoveAt(i);
					
					ChallengeDetails ca_comp = GameObject.Find("ChallengeDetails").GetComponent<ChallengeDetails>();
					if (ca_comp)
					{
						ca_comp.ShowLoadingOverlay(false);
						ca_comp.ExitScreen();
					}
					
					// Only CallFBLogin sets the menu; a session restored at start finds it here.
					if (!m_mainMenuScreen)
						m_mainMenuScreen = GameObject.Find("MainMenuScreen").GetComponent<MainMenuScreen>();
					m_mainMenuScreen.ForceShowInProgressChallenges();
					
					// end checking connection 
					SetCheckConnectionStatus(true);
					
					m_challengeUniqueIDToDelete = null;
				}
			}
		}
	}
	
	public static void DeleteChallengeOnDecline(string p_uniqueID)
	{
		// Shares m_challengeUniqueIDToDelete with the accept path, so only the most recent pending
		// challenge deletion is matched.
		s_poSingleton.m_challengeUniqueIDToDelete = p_uniqueID;
		
        FB.API(p_uniqueID, HttpMethod.DELETE, s_poSingleton.DeleteChallengeOnDeclineCallback);
	}
	
	void DeleteChallengeOnDeclineCallback(FBResult result) 
	{
		if (result.Error == null && m_challengeUniqueIDToDelete != null)
	    {
			for (int i=0; i<m_challengeIDList.Count; i++)
			{
				if (m_challengeUniqueIDToDelete == m_challengeIDList[i])
				{
					m_challengeIDList.RemoveAt(i);
					m_challengeDataList.RemoveAt(i);
					m_challengeSenderIDList.RemoveAt(i);
					m_challengeSenderNameList.RemoveAt(i);
					
					ChallengeDetails ca_comp = GameObject.Find("ChallengeDetails").GetComponent<ChallengeDetails>();
					if (ca_comp)
					{
						ca_comp.ShowLoadingOverlay(false);
						ca_comp.ExitScreen();
					}
					
					// end checking connection 
					SetCheckConnectionStatus(true);
					
					// to refresh challenge ids
					if (!m_mainMenuScreen)
						m_mainMenuScreen = GameObject.Find("MainMenuScreen").GetComponent<MainMenuScreen>();
					m_mainMenuScreen.m_challengeList.InitNewChallenges();
					
					m_challengeUniqueIDToDelete = null;
				}
			}
		}
	}
	/** End of Delete Challenge **/
	
	public static string[] GetChallengeFriendIDList()
	{
		// Each getter returns a new array from ToArray, so callers get a snapshot of the list at
		// that moment.
		string[] arrIDs = s_poSingleton.m_challengeFriendIDList.ToArray();
		return arrIDs;
	}
	
	public static string[] GetChallengeFriendNameList()
	{
		string[] arrNames = s_poSingleton.m_challengeFriendNameList.ToArray();
		return arrNames;
	}
	
	public static string[] GetFriendIDList()
	{
		string[] arrIDs = s_poSingleton.m_friendIDList.ToArray();
		return arrIDs;
	}
	
	public static string[] GetFriendNameList()
	{
		string[] arrNames = s_poSingleton.m_friendNameList.ToArray();
		return arrNames;
	}
	
	public static string[] GetGiftIDList()
	{
		string[] arrIDs = s_poSingleton.m_giftIDList.ToArray();
		return arrIDs;
	}
	
	public static string[] GetGiftTypeList()
	{
		string[] arrTypes = s_poSingleton.m_giftTypeList.ToArray();
		return arrTypes;
	}
	
	public static string[] GetSenderIDList()
	{
		string[] arrSenderIDs = s_poSingleton.m_senderIDList.ToArray();
		return arrSenderIDs;
	}
	
	public static string[] GetSenderNameList()
	{
		string[] arrSenderNames = s_poSingleton.m_senderNameList.ToArray();
		return arrSenderNames;
	}
	
	public static string[] GetChallengeIDList()
	{
		string[] arrIDs = s_poSingleton.m_challengeIDList.ToArray();
		return arrIDs;
	}
	
	public static string[] GetChallengeDataList()
	{
		string[] arrData = s_poSingleton.m_challengeDataList.ToArray();
		return arrData;
	}
	
	public static string[] GetChallengeSenderIDList()
	{
		string[] arrSenderIDs = s_poSingleton.m_challengeSenderIDList.ToArray();
		return arrSenderIDs;
	}
	
	public static string[] GetChallengeSenderNameList()
	{
		string[] arrSenderNames = s_poSingleton.m_challengeSenderNameList.ToArray();
		return arrSenderNames;
	}
	
	public static string GetUserID()
	{
		// NO_ID until FetchUserInfoCallback has stored an id.
		if (s_poSingleton.m_userID != null)
			return s_poSingleton.m_userID;
		return "NO_ID";
	}
	
	public static string GetUserFullName()
	{
		if (s_poSingleton.m_userName != null)
			return s_poSingleton.m_userName;
		return "NO_NAME";
	}
	
	public static void SetNewChallengeItem(NewChallengeItem p_newChallengeItem)
	{
		s_poSingleton.m_newChallengeItem = p_newChallengeItem;
	}
	
	public static NewChallengeItem GetNewChallengeItem()
	{
		return s_poSingleton.m_newChallengeItem;
	}
	
	/** CHECK CONNECTION -> used for error detection for fetching facebook objects **/
	public static bool HasInternet()
	{
		try
		{
			// A synchronous DNS lookup that blocks the calling thread. Any exception from it
			// counts as no connection.
			System.Net.Dns.GetHostEntry(m_szConnectionTestHost);
			return true;
		}
		catch
		{
			return false;
		}
	}
	
	public static void SetCheckConnectionStatus(bool p_bIsFetchingComplete)
	{
		// True lets CheckConnectionWhileFetching stop. False keeps it counting failed checks.
		s_poSingleton.m_bIsFetchingComplete = p_bIsFetchingComplete;
	}
	
	public static bool IsLoggedIn()
	{
		return FB.IsLoggedIn;
	}
	
	public static void CoroutineCheckConnectionWhileFetching(GameObject p_overlay)
	{
		// Runs on the singleton component rather than on the screen that asked for it.
		s_poSingleton.StartCoroutine(s_poSingleton.CheckConnectionWhileFetching(p_overlay));
	}
	
	IEnumerator CheckConnectionWhileFetching(GameObject p_overlay)
	{
		yield return new WaitForSeconds(2.0f); // check after 2 secs
		
		// A check fails when the lookup fails or the operation is still incomplete. If it never
		// completes, checks run at about 2, 4, 6 and 8 seconds, and the fourth one hides the
		// overlay.
		if (!HasInternet() || !m_bIsFetchingComplete)
		{
			// The count is a field, so chains started by separate calls share it and can reach 4
			// sooner.
			m_internetCheckCount ++;
			if (m_internetCheckCount < 4)
				StartCoroutine(CheckConnectionWhileFetching(p_overlay));
		}
		else // else no loop continues
		{
			// A passing check resets the count and schedules no further check.
			m_internetCheckCount = 0;
		}
			
		// Reaching 4 hides the overlay and resets the count, and no further check is scheduled,
		// so the chain ends there.
		if (m_internetCheckCount >= 4)
		{
			m_internetCheckCount = 0;
			// The overlay is hidden here without calling the screen's ShowLoadingOverlay, and the
			// flag is set back to false.
			p_overlay.SetActive(false);
			SetCheckConnectionStatus(false);
		}
	}
	/** END OF CHECK CONNECTION **/
}
