/*
 * Builds the friends leaderboard shown on the after-action screen. A coroutine waits until
 * SocialManager reports friends loaded, then shows either the add-friends button or the friends
 * list. When there are friends, it asks SocialManager to load the scores and puts a temporary
 * loading cell in the table. Update then waits for the scores and a short minimum delay, merges in
 * the local player's current score, and builds rank, name and score cells sized to fit the table
 * width. OnDisable destroys every cell and resets the flags, so each enable rebuilds the table
 * from scratch.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

public class AARLeaderboard : CBaseComponent 
{
	public GameObject m_AddFriendsButton = null;
	public GameObject m_FriendsList = null;
	public GameObject m_EntryPrefab;
	public int m_leaderboardTableWidth = 750;
	
	ILeaderboard m_oLeaderboard = Social.CreateLeaderboard();
	private UITable m_oTable;
	private GameObject m_LoadingScoresEntry = null;
	/// <summary>
	/// Seconds still to wait before the table is built; set to 0.5 when the load is requested and
	/// counted down in Update, so the loading cell stays up for at least that long.
	/// </summary>
	private float m_minDelayBeforeShowingLeaderboard = 0;
	/// <summary>
	/// Every table cell created in Update is recorded here so that OnDisable can destroy it; the
	/// loading cell is tracked separately in m_LoadingScoresEntry.
	/// </summary>
	private ArrayList m_alEntries;
	private bool m_bHasFriends;
	private bool m_bInitialized;
	/// <summary>
	/// True from the moment a friends leaderboard load is requested until OnDisable; Update builds
	/// the table only while this is true and m_bInitialized is false.
	/// </summary>
	private bool m_bWaitingForScores = false;
	public AARScreen m_AARScreen;

	void OnEnable()
	{
		// A load is already pending, so starting the coroutine again would request the scores
		// twice and add a second loading cell.
		if(m_bWaitingForScores)
			return;

		ELREBEXDebug.vLog("################# Doing OnEnable in AARLeaderboard #######################");
		if(m_alEntries == null)
		{
			m_alEntries = new ArrayList();
		}
		
		m_bInitialized = false;
		StartCoroutine("vWaitForSocial");
	}
	
	IEnumerator vWaitForSocial()
	{
		yield return true; // Wait a frame to let social settle
		
		// SocialManager.friendsLoaded is polled once per frame, so the coroutine can wait for any
		// number of frames if it never turns true.
		while(!SocialManager.friendsLoaded)
		{
			yield return true;
		}
		int nNumFriends = Social.localUser.friends.Length;		
		
		m_bHasFriends = nNumFriends > 0;		
		
		// The two objects are mutually exclusive: with zero friends only the add-friends button
		// shows, otherwise only the list.
		m_AddFriendsButton.SetActive(!m_bHasFriends);
		m_FriendsList.SetActive(m_bHasFriends);
		
		if(m_bHasFriends)
		{
			// A new leaderboard object is made on each pass: friends-only scope, all-time, ranks 1
			// to 5.
			m_oLeaderboard = Social.CreateLeaderboard();
			m_oLeaderboard.id = "ELREBEX_LeVamp_1";
			m_oLeaderboard.userScope = UserScope.FriendsOnly;
			m_oLeaderboard.range = new Range(1,5);
			m_oLeaderboard.timeScope = TimeScope.AllTime;
			
			ELREBEXDebug.vLog ( "Requesting SocialManager.LoadLeaderboard(" + m_oLeaderboard.id + ")");			
			
			SocialManager.LoadLeaderboard(m_oLeaderboard);
			m_bWaitingForScores = true;

			// Update subtracts frame time from this value, so the table appears at the later of
			// load completion and 0.5 seconds after the request.
			m_minDelayBeforeShowingLeaderboard = 0.5f;
			
			m_oTable = m_FriendsList.GetComponent<UITable>();
			
			// The placeholder cell goes into the same UITable as the real cells; Update later
			// reuses its label for text measurement and then hides it.
			m_LoadingScoresEntry = NGUITools.AddChild(m_oTable.gameObject, m_EntryPrefab);
			
			UILabel oLabel = m_LoadingScoresEntry.GetComponentInChildren<UILabel>();
			string loadingText;
			// Falls back to a fixed English string when no Localization instance exists yet.
			if (Localization.instance)
				loadingText = Localization.instance.Get("AAR_LoadingScores");
			else
				loadingText = "Loading...";
			
			oLabel.text = loadingText;
		}
		else
		{
			m_bInitialized = true; // just mark as initialized so we don't do this again
			// With no friends, m_bWaitingForScores stays false, so Update's guard never passes and
			// no table is built on this enable.
			m_bWaitingForScores = false;
		}
	}
		
	void Update()
	{
		// The table is built at most once per enable, because m_bInitialized is set to true at the
		// end of the build.
		if(!m_bInitialized && m_bWaitingForScores)
		{
			m_minDelayBeforeShowingLeaderboard -= Time.deltaTime;
			if( SocialManager.LeaderboardLoaded() && m_minDelayBeforeShowingLeaderboard < 0)
			{
				ELREBEXDebug.vLog("################# Doing Update in AARLeaderboard #######################");
				
				Stat stat = null;
				// The same Stat reference is passed by ref to both queries; it receives the score
				// stat and is reused for the second call.
				int nCurrentScore = (int)StatManager.fGetStatSession(ref stat, EStat.Score);
				int nBestScore = (int)StatManager.fGetStatBest(ref stat, EStat.Score);		
				
				ELREBEXDebug.vLog("Score current = " + nCurrentScore + "    best = " + nBestScore); 
				
				// Do id to name mapping from friends list availible in AAR screen
				Dictionary<string, string> dctIdToNameMapping = new Dictionary<string, string>();
				
				string   idActiveUser = Social.localUser.id;
				
				// Maps user ids to display names so that scores can be labelled. Dictionary.Add
				// throws on a repeated key, so each friend id must be unique and differ from the
				// local user's id.
				foreach(var user in Social.localUser.friends)
				{
					string nameFriend = user.userName;
					dctIdToNameMapping.Add(user.id, nameFriend);
				}
				
				// The local player is labelled with a localized string rather than their user
				// name.
				dctIdToNameMapping.Add(idActiveUser, Localization.instance.Get("AAR_Leaderboard_LocalPlayer"));  
			
				ScoreInfo infoActiveUser;
				// The local player's entry comes from three sources, in order: the loaded scores,
				// then SocialManager.GetLeaderboardInfo, then a new entry holding the stored best
				// score. Whichever is used is cached in m_LoadedScores.
				if(SocialManager.m_LoadedScores.ContainsKey(idActiveUser))
				{
					infoActiveUser = SocialManager.m_LoadedScores[idActiveUser];
				}
				else // if (not found in LB)
				{				
					infoActiveUser = SocialManager.GetLeaderboardInfo(idActiveUser);
					if(infoActiveUser != null)
					{
						SocialManager.m_LoadedScores.Add(infoActiveUser.userID, infoActiveUser);
					}
					else
					{
						infoActiveUser = new ScoreInfo();
						infoActiveUser.userID = idActiveUser;
						infoActiveUser.value = nBestScore;
						SocialManager.m_LoadedScores.Add(infoActiveUser.userID, infoActiveUser);
					}
				}

				// Example: a stored value of 1200 and a session score of 1500 raise the entry to
				// 1500 and show the new-high-score text; with a session score of 900 the value
				// stays at 1200 and the grounded text is shown.
				if(nCurrentScore>infoActiveUser.value)
				{
					infoActiveUser.value = nCurrentScore;
					m_AARScreen.m_underScoreLabel.key = m_AARScreen.m_newHighScoreText;
					m_AARScreen.m_underScoreLabel.Localize();
				}
				else
				{
					m_AARScreen.m_underScoreLabel.key = m_AARScreen.m_groundedText;
					m_AARScreen.m_underScoreLabel.Localize();
				}
				
				// Writes the possibly raised entry back into the shared cache under the local
				// player's id.
				SocialManager.m_LoadedScores[idActiveUser] = infoActiveUser;	
				
				//Take into lineWidth and padding				
				int myScoreLine = 0; // longest to number line
				int othersScoreLine = 0; // longest score line
				int leaderboardTableWidth = m_leaderboardTableWidth;
				int buttonWidth;
				int shortenNumLinelbTable; // save those pixels
				ArrayList lbScoreList = new ArrayList();
				
				foreach( KeyValuePair<string, ScoreInfo> pair in SocialManager.m_LoadedScores)
				{			
					lbScoreList.Add(pair.Value);
				}
				// All cached scores, friends and local player alike, are copied into one list and
				// ordered with ScoreInfo's comparer before trimming.
				lbScoreList.Sort(ScoreInfo.sortScoreDescending());
				
				int maxNumEntries = 5; 
				if(lbScoreList.Count > maxNumEntries)
				{
					// Walks from the end and removes entries other than the local player until
					// five remain. Example: with 7 entries and the local player last, index 6 is
					// kept, indexes 5 and 4 are removed, and the loop stops at 5 entries. The
					// local player therefore stays even with the lowest score.
					for(int i = lbScoreList.Count-1; (lbScoreList.Count > maxNumEntries) && (i >= 0); i--)
					{
						ScoreInfo score = (ScoreInfo)lbScoreList[i];
						if(score.userID != idActiveUser)
						{
							Debug.Log ( "player being removed: " + score.userID);
							lbScoreList.RemoveAt(i);
						}
					}						
				}		
				
				// The loading cell's label serves as a measuring tool; each width is printed size
				// times the label's local x scale, floored to whole pixels.
				UILabel label = m_LoadingScoresEntry.GetComponentInChildren<UILabel>();
				label.text = Localization.instance.Get("elipsis");
				
				// The width of the ellipsis text is measured first. Later it is reserved beside a
				// truncated name.
				Vector2 printBoundary = label.font.CalculatePrintedSize(label.text, true, UIFont.SymbolStyle.Uncolored);
				Vector3 localScale = label.cachedTransform.localScale;
				int lineWidth = 0;
				
				//button size
				buttonWidth = Mathf.FloorToInt( printBoundary.x * localScale.x);	
				
				//Find longest cell
				foreach(ScoreInfo score in lbScoreList)
				{
					// Finds the widest score text and the widest rank text across the kept
					// entries; a rank of 0 or below is measured as the localized unranked text.
					label.text = score.value.ToString();  
					
					printBoundary = label.font.CalculatePrintedSize(label.text, true, UIFont.SymbolStyle.Uncolored);
					localScale = label.cachedTransform.localScale;
					lineWidth = Mathf.FloorToInt( printBoundary.x * localScale.x);
					
					if(othersScoreLine < lineWidth)
					{
						othersScoreLine = lineWidth;
					}
					
					if(score.rank > 0)
						label.text = score.rank.ToString();
					else
						label.text = Localization.instance.Get("AAR_unranked");					
					
					printBoundary = label.font.CalculatePrintedSize(label.text, true, UIFont.SymbolStyle.Uncolored);
					localScale = label.cachedTransform.localScale;
					lineWidth = Mathf.FloorToInt( printBoundary.x * localScale.x);
					
					if(myScoreLine < lineWidth)
					{
						myScoreLine = lineWidth;
					}					
				}				
				
				// The loading cell is hidden rather than destroyed here; OnDisable destroys it.
				m_LoadingScoresEntry.SetActive(false);
				// The name column gets whatever width the other columns and padding leave.
				// Example: with a table width of 750, a score column of 120, a rank column of 40
				// and padding.x of 10, the name column is 750 - (120 + 40 + 40) = 550.
				shortenNumLinelbTable = Mathf.FloorToInt(m_oTable.padding.x) * 4; // there are 4 columns
				shortenNumLinelbTable = leaderboardTableWidth - (othersScoreLine + myScoreLine + shortenNumLinelbTable);
				
				//Apply to all leaderboard tables
				foreach(ScoreInfo score in lbScoreList)
				{
					ELREBEXDebug.vLog("Processing " + score.userID);
					
					// Scores whose id is neither a friend nor the local player have no name, so no
					// row is created for them.
					if( !dctIdToNameMapping.ContainsKey(score.userID))
					{
						ELREBEXDebug.vLog("Unknown user " + score.userID);
						continue;
					}				
					
					string name = dctIdToNameMapping[score.userID];		
					
					ELREBEXDebug.vLog(score.value);

					int tmpWidth;		
					string tmpString;
					
					// Each row adds three cells to the table, in the order rank, name, score.
					GameObject entry = NGUITools.AddChild(m_oTable.gameObject, m_EntryPrefab);
					UILabel tmpLabel = entry.GetComponentInChildren<UILabel>();					
					
					//ranking col
					if(score.rank > 0)
						tmpLabel.text = score.rank.ToString();
					else
						tmpLabel.text = Localization.instance.Get("AAR_unranked");
	
					// Every rank cell gets the width of the widest rank text, so the column lines
					// up.
					tmpLabel.lineWidth = myScoreLine;
					
					m_alEntries.Add(entry);
					
					ELREBEXDebug.vLog("Adding " + name);

					//name
					entry = NGUITools.AddChild(m_oTable.gameObject, m_EntryPrefab);
					tmpLabel = entry.GetComponentInChildren<UILabel>();
					tmpLabel.text = name;
											
					printBoundary = tmpLabel.font.CalculatePrintedSize(tmpLabel.text, true, UIFont.SymbolStyle.Uncolored);
					localScale = tmpLabel.cachedTransform.localScale;
					tmpWidth = Mathf.FloorToInt( printBoundary.x * localScale.x);					
					
					if(tmpWidth > shortenNumLinelbTable)
					{					
						// Trims one character at a time until the name, the ellipsis and one
						// padding fit in the column. Example: with a column of 550, an ellipsis of
						// 30 and padding of 10, trimming stops once the name is at most 510 wide,
						// and then the ellipsis is appended.
						while(shortenNumLinelbTable < tmpWidth + buttonWidth + m_oTable.padding.x)// button + three dots
						{							
							tmpLabel.text = tmpLabel.text.Remove(tmpLabel.text.Length-1);

							printBoundary = tmpLabel.font.CalculatePrintedSize(tmpLabel.text, true, UIFont.SymbolStyle.Uncolored);
							localScale = tmpLabel.cachedTransform.localScale;
							tmpWidth = Mathf.FloorToInt( printBoundary.x * localScale.x);	
						}
						
						tmpLabel.text += Localization.instance.Get("elipsis");						
						tmpLabel.lineWidth = shortenNumLinelbTable;						
					}
					else
					{
						// Names that fit still get the full column width, so every name cell is
						// the same width.
						tmpLabel.lineWidth = shortenNumLinelbTable;
					}

					m_alEntries.Add(entry);
					
					ELREBEXDebug.vLog("Adding " + name);				

					//score col
					entry = NGUITools.AddChild(m_oTable.gameObject, m_EntryPrefab);
					tmpLabel = entry.GetComponentInChildren<UILabel>();

					if(score != null)
					{
						ELREBEXDebug.vLog("   Score " + score.value);
						tmpLabel.text = score.value.ToString();
						tmpLabel.lineWidth = othersScoreLine;
					}
					else
					{
						ELREBEXDebug.vLog("   No Score found");
						tmpLabel.text = "N/A";
						tmpLabel.lineWidth = othersScoreLine;
					}
					
	
					m_alEntries.Add(entry);
				}
            

				// Called once, after all rows are added, so the table lays out the new cells
				// together.
				m_oTable.Reposition();
				
				m_bInitialized = true;
			}
		}
	}
	
	void OnDisable()
	{
		// Destroys every cell built in Update and then the loading cell. Clearing the flags lets
		// the next OnEnable start the coroutine and rebuild.
		foreach(GameObject entryEach in m_alEntries)
		{
			Destroy(entryEach);
		}
		
		m_alEntries.Clear();
		
		if(m_LoadingScoresEntry != null) 
			Destroy(m_LoadingScoresEntry);
		m_LoadingScoresEntry = null;
		
		m_bInitialized = false;
		m_bWaitingForScores = false;
		m_bHasFriends = false;
	}	
}
