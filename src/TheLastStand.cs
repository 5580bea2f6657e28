/*
 * Drives several menu and HUD widgets: a popup that queues completed challenges and shows them one
 * at a time, list items that count down to a challenge's end, a menu manager that fills challenge
 * slots and switches controls by login and network state, coin labels, full-screen colour fades
 * and an affordable-item badge. ChallengeMenuManager pushes data from ChallengeManager,
 * FacebookManager and PlayerPrefs into ChallengeListItem instances. When an item's challenge
 * expires, the item calls the manager's Init to rebuild the list. FadeController instances
 * register in FadeManager's static name table when enabled, and FadeManager later reactivates them
 * by name to fade in or out.
 */
using System.Collections.Generic;
using UnityEngine;

public class ChallengeCompletePopup : IgnoreTimeScale
{
	/// <summary>
	/// Clip played through AudioManager each time the popup is shown.
	/// </summary>
	public AudioHelper.AudioClipContainer m_SoundAchievement;

#region Members
	/// <summary>
	/// Seconds the popup stays up before hiding. It is counted down with real-time deltas from the
	/// base class rather than scaled frame time.
	/// </summary>
	public float m_displayTime = 1;
	private float m_displayTimer;
	
	private TweenPosition m_tweenPos;

	/// <summary>
	/// Challenges waiting for display. The head is the one on screen, and it is removed only when
	/// its popup starts to hide.
	/// </summary>
	private Queue<Challenge> m_completedChallengeQueue = new Queue<Challenge>();

	public ChallengeListItem m_missionDetails;
	public bool m_Show = false;
#endregion
	
#region CBaseComponent
	// Use this for initialization
	private void Start()
	{
		// The tween is disabled so it does not run on load. ShowPopup and HidePopup later play it
		// forwards and backwards.
		m_tweenPos = GetComponentInChildren<TweenPosition>();
		
		if( m_tweenPos )
		{
			m_tweenPos.enabled = false;
		}
		
		if (m_missionDetails)
		{ 
			// The reused list item has its button switched off so the popup cannot be clicked like
			// a menu entry. It stays hidden until a challenge is shown.
			if (m_missionDetails.GetComponent<UIButton>()) {	m_missionDetails.GetComponent<UIButton>().enabled = false; }
			m_missionDetails.gameObject.SetActive(false);
		}
	}

	// Update is called once per frame
	private void Update()
	{
		// In the editor, ticking m_Show replays the popup once with whatever details are already
		// set, then clears the flag.
		if( Application.isEditor && m_Show == true )
		{
			ShowPopup();
			m_Show = false;
		}
		// The timer is positive only while a popup is showing. When it crosses zero, HidePopup
		// runs once, because it resets the timer to zero.
		if( m_displayTimer > 0 )
		{
			m_displayTimer -= UpdateRealTimeDelta();
			
			if( m_displayTimer <= 0 )
			{
				HidePopup();
			}
		}
	}
#endregion // CBaseComponent
	
	public void NotifyCompletedChallenge(Challenge completedChallenge)
	{
		if(completedChallenge != null)
		{
			m_completedChallengeQueue.Enqueue(completedChallenge);
			
			// A challenge is shown now only if it lands at the head of an empty queue; later ones
			// wait for HidePopupFinished. For example, notifying A then B shows A, and B appears
			// after A's hide tween finishes.
			if(m_completedChallengeQueue.Peek() == completedChallenge)
			{
				SetCompletedChallengeDetails(completedChallenge);
			}
		}
	}

	private void SetCompletedChallengeDetails(Challenge completedChallenge)
	{
		// Fills the item's icon, text and checked state from the challenge, then shows it. With no
		// m_missionDetails nothing is shown and the queue is left as it is.
		if(completedChallenge != null && m_missionDetails != null)
		{
			if(completedChallenge.m_Icon)
			{
				m_missionDetails.vSetIcon(completedChallenge.m_Icon.spriteName);
			}
			m_missionDetails.vSetText(completedChallenge.szGetText());
			m_missionDetails.vSetStatus(true);
			ShowPopup();
		}
	}

	// Display popup
	private void ShowPopup()
	{
		m_missionDetails.gameObject.SetActive(true);
		m_tweenPos.Play(true);
		// Clearing the receiver stops the end of the forward tween from calling HidePopupFinished,
		// which would advance the queue early.
		m_tweenPos.eventReceiver = null;
		m_tweenPos.callWhenFinished = string.Empty;
		AudioManager.vPlayUISound(m_SoundAchievement.getAudioClip(), 0.7f, 1f);
		// Restarting the timer here means that showing again during a display extends it to the
		// full m_displayTime.
		m_displayTimer = m_displayTime;
	}

	// Timer expired, hide the popup
	private void HidePopup()
	{
		m_tweenPos.Play(false);
		// When the reverse tween ends, it calls HidePopupFinished by name on this object, so the
		// next queued challenge appears only after the slide-out completes.
		m_tweenPos.eventReceiver = gameObject;
		m_tweenPos.callWhenFinished = "HidePopupFinished";
		m_displayTimer = 0.0f;
		
		if(m_completedChallengeQueue.Count > 0) 
		{
			// Dequeues the challenge just displayed. The Count check keeps an editor replay with
			// an empty queue from throwing.
			m_completedChallengeQueue.Dequeue();
		}
		
	}

	// Final call to make sure the popup is de activated
	private void HidePopupFinished()
	{
		// Shows the next queued challenge, which restarts the show tween and timer, or hides the
		// item when the queue is empty.
		if(m_completedChallengeQueue.Count > 0)
		{
			SetCompletedChallengeDetails(m_completedChallengeQueue.Peek());
		}
		else
		{
			m_missionDetails.gameObject.SetActive(false);
		}
	}
}


public class ChallengeListItem : CBaseComponent 
{
#region Variables
	/// <summary>
	/// Found on this object in Awake; vSetStatus writes the completed state to it.
	/// </summary>
	private UICheckbox m_Status;
	public UISprite m_Icon;
	public UILabel m_Text;
	public UILabel m_TimeRemainingText;
	
	/// <summary>
	/// Rebuilt through Init when this item's challenge expires, so the list reflects the freed
	/// slot.
	/// </summary>
	public ChallengeMenuManager m_challengeMenuManager;
	
	private int m_numPointsActive;

	/// <summary>
	/// Slot index passed to ChallengeManager.vDeactivateMission on expiry, set by the menu manager.
	/// </summary>
	private int m_activeChallengeSlot;
	
	/// <summary>
	/// Gates the countdown in RemainingTime. vSetStoredTime sets it, and it is cleared after expiry
	/// so deactivation happens once.
	/// </summary>
	private bool m_bStoreTimeInitialized = false;
	private System.DateTime m_now;
	private System.DateTime m_storedTime;
	private System.TimeSpan m_timeSpan;
	
	private string m_time;
#endregion // Variables

#region Main Methods
	private void Awake()
	{
		// Unassigned references fall back to the first matching component on this object or its
		// children. The status checkbox is looked up only on this object.
		if (m_Icon == null)
		{
			m_Icon = GetComponentInChildren<UISprite>();
		}
		
		if (m_Text == null)
		{
			m_Text = GetComponentInChildren<UILabel>();
		}
		
		if (m_Status == null)
		{
			m_Status = GetComponent<UICheckbox>();
		}
	}
	
	private void Update()
	{
		RemainingTime();
	}
	
	private void RemainingTime()
	{
		if(!m_bStoreTimeInitialized)
		{ 
			return;
		}
		
		m_now = System.DateTime.Now;
		// The stored time is treated as an end moment: remaining = stored - now. For example, 1
		// day, 2 hours, 3 minutes and 4 seconds ahead gives "[ends in 1d:02h:03m:04s]".
		m_timeSpan = m_storedTime - m_now;
		m_time = string.Format("{0:00}h:{1:00}m:{2:00}s", m_timeSpan.Hours, m_timeSpan.Minutes, m_timeSpan.Seconds);
		
		vSetTimeRemainingText("[ends in " + m_timeSpan.Days.ToString() + "d:" + m_time + "]");

		// Once the end has passed, the span's components are zero or negative. Seconds below zero
		// is the quick test, and Compare confirms the stored time is earlier than now before the
		// slot is deactivated.
		if(m_timeSpan.Seconds < 0)
		{
			int i = System.DateTime.Compare(m_storedTime, m_now);
			
			if(i < 0)
			{
				ChallengeManager.vDeactivateMission(m_activeChallengeSlot);
				if(m_challengeMenuManager)
				{
					// Init re-runs slot setup, which hides this item if ChallengeManager no longer
					// reports a challenge in the slot.
					m_challengeMenuManager.Init();
				}
				// Clearing the flag stops the countdown text and repeated deactivation until
				// vSetStoredTime is called again.
				m_bStoreTimeInitialized = false;
			}
		}
	}
#endregion // Main Methods

#region Getters/Setters Methods
	// Store the time that the challenge was issued
	public void vSetStoredTime(string szStoredTime)
	{
		System.DateTime parsedValue;
		// A string TryParse rejects, including an empty one, leaves m_storedTime unchanged while
		// the countdown is still switched on. On a fresh item that value is DateTime's default,
		// which lies in the past, so the slot expires on the next Update.
		if (System.DateTime.TryParse(szStoredTime, out parsedValue))
		{
			m_storedTime = parsedValue;
		}
		
		m_bStoreTimeInitialized = true;
	}
	
	public void vSetIcon(string szSpriteName)
	{
		if ( m_Icon )
		{
			m_Icon.spriteName = szSpriteName;
		}
	}
	
	public void vSetText(string szText)
	{
		if ( m_Text )
		{
			m_Text.text = szText;
		}
	}
	
	public void vSetTimeRemainingText(string szText)
	{
		if ( m_TimeRemainingText )
		{
			m_TimeRemainingText.text = szText;
		}
	}

	public void vSetStatus( bool bComplete )
	{
		if ( m_Status )
		{
			m_Status.isChecked = bComplete;
		}
	}
	
	public void vSetActiveChallengeSlot(int nSlot)
	{
		m_activeChallengeSlot = nSlot;
	}
#endregion // Getters/Setters Methods
	
#region Others
	public int GetCurrentPointValue()
	{
		return m_numPointsActive;
	}

#endregion // Others
}


public class ChallengeMenuManager : CBaseComponent
{
	private enum eMode { Frontend, Pause, AAR };

#region Members
	public MainMenuScreen m_mainmenu;

	/// <summary>
	/// One item per challenge slot. Array index i is the slot index passed to ChallengeManager and
	/// used in the PlayerPrefs key.
	/// </summary>
	public ChallengeListItem[] m_inProgressChallenges;
	public UITable m_table;
	public GameObject m_itemPrefab;
	public UILabel m_available;
	public GameObject m_logInButton;
	public GameObject m_toNewButton;
	public GameObject m_toInProgressButton;
	public GameObject m_issueChallengeButton;

	public GameObject m_newChallengesNotifier;
	public UILabel m_pauseAvailable;
	public UILabel m_inProgressLabel;
	public UILabel m_newMessage;

#endregion // Members
	
#region Fields
	private bool m_initialized;
	
	/// <summary>
	/// Clones of m_itemPrefab placed in m_table by CreateNewChallengeItem; InitNewChallenges
	/// destroys and rebuilds them.
	/// </summary>
	private List<GameObject> m_toNewChallenges = new List<GameObject>();

	private bool m_introAnimationComplete;
	
	/// <summary>
	/// Number of slots shown by the last InitializeInProgressChallenges. CheckFBStatus reads it to
	/// choose between hiding the labels and showing the "No active challenge" text.
	/// </summary>
	private int m_inProgressChallengesCount;
	
#endregion // Fields

#region CBaseComponent
	void Start()
	{
		if ( m_itemPrefab != null && m_table != null )
		{
			// The prefab is the clone template and is hidden so it is not laid out as a row.
			// Clones of an inactive object start inactive, which is why CreateNewChallengeItem
			// activates each one.
			m_itemPrefab.SetActive(false);
			m_table.Reposition();
		}
	}
	
	private void OnEnable()
	{
		// Makes Update run Init again after every enable, so the list is refreshed each time the
		// menu opens.
		m_initialized = false;
	}
	
	void Update ()
	{
		// Init waits until ChallengeManager reports its active challenges are ready, then runs
		// once per enable.
		if (!m_initialized && ChallengeManager.bActiveChallengesInitialized())
		{
			Init();
			m_initialized = true;
		}
	}
#endregion // CBaseComponent
	
	private void SetIntroAnimationComplete()
	{
		if (!m_introAnimationComplete)
		{
			m_introAnimationComplete = true;
		}
	}
	
	public void Init()
	{
		// Order matters: slot setup counts the visible slots, and CheckFBStatus uses that count.
		// CheckFBStatus may then hide the slots again when the player is offline or logged out.
		InitializeInProgressChallenges();
		
		UpdateNewChallengesNotifier();
		
		CheckFBStatus();
	}
	
	private void InitializeInProgressChallenges()
	{
		m_inProgressChallengesCount = 0;
		for(int i = 0; i < m_inProgressChallenges.Length; i++)
		{
			// A slot is shown only if it has an active challenge and the player is logged in.
			// Every other slot is hidden, and only shown slots are counted.
			if(ChallengeManager.poGetActiveChallenges(i) != null && FacebookManager.IsLoggedIn())
			{
				m_inProgressChallenges[i].gameObject.SetActive(true);
				UISprite Icon = ChallengeManager.poGetIcon(i);
				
				if(Icon)
				{
					m_inProgressChallenges[i].vSetIcon(Icon.spriteName);
				}
				
				string szText = ChallengeManager.szGetText(i);
				m_inProgressChallenges[i].vSetText(szText);
				bool bComplete = ChallengeManager.bComplete(i);
				m_inProgressChallenges[i].vSetStatus(bComplete);
				
				// Each slot's end time comes from its own key, for example
				// "challengeSlot0_TimeRemaining" for slot 0. A missing key returns an empty
				// string.
				string szStoredTime = PlayerPrefs.GetString("challengeSlot" + i + "_TimeRemaining");
				m_inProgressChallenges[i].vSetStoredTime(szStoredTime);
				m_inProgressChallenges[i].vSetActiveChallengeSlot(i);
				m_inProgressChallengesCount++;
			}
			else
			{
				m_inProgressChallenges[i].gameObject.SetActive(false);
			}
		}		
	}
	
	private void ShowActiveChallenges(bool p_show)
	{
		// Unlike slot setup, this does not check login and may show any slot holding a challenge.
		// CheckFBStatus passes true only when logged in with internet.
		for(int i = 0; i < m_inProgressChallenges.Length; i++)
		{
			if(ChallengeManager.poGetActiveChallenges(i) != null)
			{
				m_inProgressChallenges[i].gameObject.SetActive(p_show);
			}
		}
	}
	
	private void ShowNewChallenges(bool p_show)
	{
		for(int i = 0; i < m_toNewChallenges.Count; i++)
		{
			if(m_toNewChallenges[i] != null)
			{
				m_toNewChallenges[i].gameObject.SetActive(p_show);
			}
		}
	}
	
	private void UpdateNewChallengesNotifier()
	{
		if(m_newChallengesNotifier == null) { return; }
		
		// A challenge counts as new when its "_IsNew_ChallengesList" key is absent or holds 1; for
		// ID X the key is "X_IsNew_ChallengesList". The notifier shows if at least one challenge
		// counts.
		int numCount = 0;
		string[] challengeIDList = FacebookManager.GetChallengeIDList();
		
		for(int i=0; i < challengeIDList.Length; i++)
		{
			if(!PlayerPrefs.HasKey(challengeIDList[i] + "_IsNew_ChallengesList")
			|| PlayerPrefs.GetInt(challengeIDList[i] + "_IsNew_ChallengesList") == 1)
			{
				numCount++;
			}
		}
		
		m_newChallengesNotifier.SetActive(numCount > 0);
	}
	
	public void InitNewChallenges()
	{
		for(int i=0; i < m_toNewChallenges.Count; i++)
		{
			// Detaching before Destroy takes the row out of the table at once, because Destroy
			// takes effect only at the end of the frame and Reposition would otherwise still lay
			// the row out.
			if(m_toNewChallenges[i] != null)
			{
				m_toNewChallenges[i].transform.parent = null;
				m_table.Reposition();
				Destroy(m_toNewChallenges[i]);
			}
		}
		m_toNewChallenges.Clear();

		string[] challengeIDList = FacebookManager.GetChallengeIDList();
		string[] challengeDataList = FacebookManager.GetChallengeDataList();
		string[] challengeSenderNameList = FacebookManager.GetChallengeSenderNameList();
		// The three lists are parallel, with entry i of each describing one challenge. If their
		// lengths differ, no rows are made and the empty message is shown.
		if(challengeIDList.Length == challengeDataList.Length && challengeIDList.Length == challengeSenderNameList.Length)
		{
			for(int i=0; i < challengeIDList.Length; i++)
			{
				CreateNewChallengeItem(challengeIDList[i], challengeDataList[i], challengeSenderNameList[i]);
			}
		}

		if(m_toNewChallenges.Count <= 0)
		{
			DebugLogs.Log("count : " + m_toNewChallenges.Count);
			if(m_newMessage)
			{
				// The localize key is set and applied explicitly so the label text changes
				// immediately.
				m_newMessage.GetComponent<UILocalize>().key = "Friends haven't issue a challenge";
				m_newMessage.GetComponent<UILocalize>().Localize();	
				m_newMessage.gameObject.SetActive(true);
			}
		}
		else
		{
			if(m_newMessage) { m_newMessage.gameObject.SetActive(false); }
		}
		
		m_logInButton.SetActive(false);
	}

	private void CreateNewChallengeItem(string p_uniqueID, string p_challengeID, string p_senderName)
	{
		// AddChild clones the prefab under the table. The list keeps the clone so the next
		// InitNewChallenges can remove it.
		GameObject lObject = NGUITools.AddChild(m_table.gameObject, m_itemPrefab);
		if(lObject)
		{
			m_toNewChallenges.Add(lObject);
			
			NewChallengeItem lButtonClass = lObject.GetComponent<NewChallengeItem>();
			
			if ( lButtonClass )
			{
				lButtonClass.Init(p_uniqueID, p_challengeID, p_senderName);
			}
			lObject.SetActive(true);
		}
		// Reposition runs even when no clone was made, keeping the layout matched to the table's
		// current children.
		m_table.Reposition();
	}

	public void OnEntryClick(NewChallengeItem p_newChallengeItem)
	{
		AudioManager.vFadeInLoopingMusicCue(AudioManager.LoopingMusicCue.AAR, 1f);
		// The clicked item is handed to FacebookManager before the Frontend scene is disabled and
		// ChallengeDetails is loaded.
		FacebookManager.SetNewChallengeItem(p_newChallengeItem);
		SceneManager.DisableScene("Frontend");
		SceneManager.LoadScene("ChallengeDetails");
	}
	
	public void CheckFBStatus()
	{
		// Three states are handled. Logged in with internet shows slots and navigation buttons.
		// Online but logged out shows the log-in prompt and button. Anything else, including
		// logged in without internet, shows the no-connection text. In the last two states,
		// m_pauseAvailable gets new text but its visibility is left as it was.
		if(FacebookManager.IsLoggedIn() && FacebookManager.HasInternet())
		{
			if(m_inProgressChallengesCount > 0)
			{
				if (m_inProgressLabel) { m_inProgressLabel.gameObject.SetActive(false); }
				if (m_pauseAvailable) { m_pauseAvailable.gameObject.SetActive(false); }
			}
			else
			{
				if (m_inProgressLabel) { m_inProgressLabel.gameObject.SetActive(true); }
				if (m_pauseAvailable)
				{
					m_pauseAvailable.GetComponent<UILocalize>().key = "No active challenge";
					m_pauseAvailable.GetComponent<UILocalize>().Localize();
					m_pauseAvailable.gameObject.SetActive(true);
				}
			}
			
			if (m_available)
			{ 
				m_available.gameObject.SetActive(false);
			}
			if (m_logInButton) { m_logInButton.gameObject.SetActive(false); }
			if (m_toNewButton) { m_toNewButton.gameObject.SetActive(true); }
			if (m_toInProgressButton) { m_toInProgressButton.gameObject.SetActive(true); }
			if (m_issueChallengeButton) { m_issueChallengeButton.gameObject.SetActive(true); }
			ShowActiveChallenges(true);
			ShowNewChallenges(true);
			
		}
		else if(!FacebookManager.IsLoggedIn() && FacebookManager.HasInternet())
		{
			if (m_inProgressLabel) { m_inProgressLabel.gameObject.SetActive(false); }
			if (m_pauseAvailable)
			{ 
				m_pauseAvailable.GetComponent<UILocalize>().key = "You must log in to Facebook to use this feature";
				m_pauseAvailable.GetComponent<UILocalize>().Localize();
			}
			if (m_available)
			{ 
				m_available.GetComponent<UILocalize>().key = "You must log in to Facebook to use this feature";
				m_available.GetComponent<UILocalize>().Localize();
				m_available.gameObject.SetActive(true);
			}
			if (m_logInButton) { m_logInButton.gameObject.SetActive(true); }
			if (m_toNewButton) { m_toNewButton.gameObject.SetActive(false); }
			if (m_toInProgressButton) { m_toInProgressButton.gameObject.SetActive(false); }
			if (m_issueChallengeButton) { m_issueChallengeButton.gameObject.SetActive(false); }
			ShowActiveChallenges(false);
			ShowNewChallenges(false);
		}
		else
		{
			if (m_inProgressLabel) { m_inProgressLabel.gameObject.SetActive(false); }
			if (m_pauseAvailable)
			{ 
				m_pauseAvailable.GetComponent<UILocalize>().key = "No internet connection";
				m_pauseAvailable.GetComponent<UILocalize>().Localize();
			}
			if (m_available)
			{
				m_available.GetComponent<UILocalize>().key = "No internet connection";
				m_available.GetComponent<UILocalize>().Localize();
				m_available.gameObject.SetActive(true);
			}
			if (m_logInButton) { m_logInButton.gameObject.SetActive(false); }
			if (m_toNewButton) { m_toNewButton.gameObject.SetActive(false); }
			if (m_toInProgressButton) { m_toInProgressButton.gameObject.SetActive(false); }
			if (m_issueChallengeButton) { m_issueChallengeButton.gameObject.SetActive(false); }
			ShowActiveChallenges(false);
			ShowNewChallenges(false);
		}
	}
	
	private void OnLoginButton()
	{
		FacebookManager.CallFBLogin();
		m_mainmenu.ToggleChallengeListVisibility();
	}
}

[RequireComponent(typeof(UILabel))]
public class Coins : CBaseComponent
{
	public enum eCoinsUseMode
	{
		AAR,
		HUD,
		Store,
		MissionCompleteTotalCoins,
		MissionCompleteBonusCoins
	};

#region Members
	/// <summary>
	/// AAR shows saved coins once on enable, and HUD and MissionCompleteTotalCoins refresh every
	/// frame. Store animates purchases, and MissionCompleteBonusCoins changes only through
	/// SetMissionRewardValue.
	/// </summary>
	public eCoinsUseMode m_usageMode = eCoinsUseMode.AAR;
	public UILabel m_storeCoinsPurchasedLabel;
	public AudioClip m_SoundCoinLoop;
#endregion
	
#region Fields
	private UILabel m_text;
	private float m_CounterTimer;
	
	/// <summary>
	/// A float, so the animated count can grow by fractions of a coin per frame; the label shows
	/// its floor.
	/// </summary>
	private float m_currentStoreCoinCount;
	/// <summary>
	/// Last coin total the store label has accounted for. A saved total above it is treated as a
	/// purchase.
	/// </summary>
	private int m_previousStoreCoinCount;
	
	private int m_purchasedAmount;

	private const float c_coinsPurchasedCounterDuration = 2.0f;
	private bool m_initialized = false;
#endregion
	
#region CBaseComponent
	// Use this for initialization
	private void Start()
	{
		if ( m_text == null )
		{
			m_text = GetComponent<UILabel>();
		}
	}
	
	private void Awake()
	{
		// Fetched in Awake because OnEnable, which runs before Start, already writes to the label.
		m_text = GetComponent<UILabel>();
	}
	
	void OnEnable()
	{
		if ( m_usageMode == eCoinsUseMode.AAR )
		{
			int val = PersistentData.nCoins;
			m_text.text = val.ToString();
		}
		else if ( m_usageMode == eCoinsUseMode.Store )
		{
			if ( PersistentData.isLoaded )
			{
				m_currentStoreCoinCount = PersistentData.nCoins;
			}
			
			if ( m_storeCoinsPurchasedLabel != null )
			{
				// The purchase label starts invisible; DisplayCoinsPurchase replays its tweens to
				// show "+N".
				m_storeCoinsPurchasedLabel.alpha = 0;
			}
		}
	}
	
	private void OnDisable()
	{
		// Stops the coin-count loop sound if the object is disabled mid-animation.
		AudioManager.vStopLoopingUISound();
	}
	
	// Update is called once per frame
	void Update()
	{
		if ( m_usageMode == eCoinsUseMode.HUD )
		{
			int val = SessionData.nGetCoins();
			m_text.text = val.ToString();
		}
		else if ( m_usageMode == eCoinsUseMode.Store )
		{
			// Nothing is shown until saved data has loaded. The first loaded frame sets the
			// baseline, so existing coins are not counted as a purchase.
			if ( PersistentData.isLoaded == false )
			{
				return;
			}
			
			if ( m_initialized == false )
			{
				m_currentStoreCoinCount = PersistentData.nCoins;
				m_previousStoreCoinCount = Mathf.FloorToInt(m_currentStoreCoinCount);
				m_initialized = true;
			}
			
			if ( m_initialized == true )
			{
				int persistVal = PersistentData.nCoins;
				if ( persistVal > m_previousStoreCoinCount )
				{
					// Example: with a baseline of 100 and a saved total of 150, "+50" is shown and
					// the baseline moves to 150. A 2 second count-up then starts with its loop
					// sound.
					m_purchasedAmount = persistVal - m_previousStoreCoinCount;
					DisplayCoinsPurchase( m_purchasedAmount );
					
					m_previousStoreCoinCount = persistVal;
					m_CounterTimer = c_coinsPurchasedCounterDuration;
					AudioManager.vPlayCoinIncrementLoop(m_SoundCoinLoop);
					
				}
				
				if ( m_CounterTimer > 0 )
				{
					// The count rises by m_purchasedAmount every 2 seconds, scaled by frame time.
					// For 50 coins at 60 frames a second, that is about 0.42 coins a frame, and
					// the Min stops it passing the saved total.
					float value = Time.deltaTime * (m_purchasedAmount / c_coinsPurchasedCounterDuration);
					m_currentStoreCoinCount += Mathf.Min(value, persistVal - m_currentStoreCoinCount);
					m_text.text = Mathf.FloorToInt(m_currentStoreCoinCount).ToString();
					
					m_CounterTimer -= Time.deltaTime;
					if ( m_CounterTimer <= 0 )
					{
						m_CounterTimer = 0;
						AudioManager.vStopLoopingUISound();
					}
				}
				else if ( m_text.text != persistVal.ToString() )
				{
					// Outside an animation, any other difference, such as a drop after spending,
					// is written straight to the label and the float count.
					m_text.text = persistVal.ToString();
					m_currentStoreCoinCount = persistVal;
				}
			}
		}
		else if ( m_usageMode == eCoinsUseMode.MissionCompleteTotalCoins )
		{
			int persistVal = PersistentData.nCoins;
			m_text.text = persistVal.ToString();
		}
	}
#endregion // CBaseComponent
	
#region Others
	public void SetMissionRewardValue(int reward) 
	{
		if ( m_usageMode == eCoinsUseMode.MissionCompleteBonusCoins )
		{
			// Shows the reward with a plus sign, so 25 becomes "+25". Other modes ignore the call.
			m_text.text = "+" + reward.ToString();
		}
	}
	
	private void DisableStoreCoinsPurchasedTween(UITweener tween)
	{
		tween.enabled = false;
	}
	
	private void DisplayCoinsPurchase(int numCoinsPurchased)
	{
		if ( m_storeCoinsPurchasedLabel != null )
		{
			string tempString = "+" + numCoinsPurchased.ToString();
			m_storeCoinsPurchasedLabel.text = tempString;
			UITweener[] tweens = m_storeCoinsPurchasedLabel.GetComponents<UITweener>();
			foreach( UITweener tween in tweens )
			{
				// Each tween on the label is rewound and enabled so the "+N" effect replays from
				// its start on every purchase.
				tween.Reset();
				tween.enabled = true;
			}
		}
	}
#endregion // Others
}

public class FadeController : CBaseComponent 
{
	/// <summary>
	/// The lerp factor moves only between LowerThreshold and UpperThreshold, so only that part of
	/// the fadeInColor-to-fadeOutColor range is used.
	/// </summary>
	public float UpperThreshold = 0.11f;
	public float LowerThreshold = 0.001f;
	/// <summary>
	/// Added to the lerp factor each frame without time scaling. Going from 0.001 to 0.11 in steps
	/// of 0.0005 takes about 218 frames.
	/// </summary>
	public float Delta = 0.0005f;
	public Color fadeInColor = new Color(0,0,0,0);
	public Color fadeOutColor = new Color (0,0,0,16);
	float fCurrentLerp;
	float fCurrentDelta;
	bool bPingPong;
	
	bool bFading;
	
	Material m_Material;
	
	void Awake()
	{
		// Renderer.material gives this renderer its own material instance, so colour changes do
		// not reach other objects that share the material.
		m_Material = _gameobject.renderer.material;
	}
	
	void OnEnable()
	{
		// Registration runs on every enable. The first registration of a name deactivates the
		// object, so the fade stays hidden until FadeManager turns it on.
		FadeManager.vAddFade(gameObject);
		fCurrentLerp = LowerThreshold;
		fCurrentDelta = Delta;
		bFading = true;
		// Each enable restarts a fade-in from LowerThreshold; FadeOff can override this right
		// after.
		m_Material.color = Color.Lerp(fadeInColor, fadeOutColor, fCurrentLerp);
	}
	
	public void Update()
	{
		if(bFading)
		{
			fCurrentLerp += fCurrentDelta;
			if(fCurrentLerp > UpperThreshold)
			{
				if(bPingPong)
				{
					fCurrentLerp -= (fCurrentLerp - UpperThreshold); 
					fCurrentDelta = -fCurrentDelta;
				}
				else
				{
					// Reaching the top clamps the factor and stops updating, while the object
					// stays active.
					fCurrentLerp = UpperThreshold;
					bFading = false;
				}
			}
			else if(fCurrentLerp < LowerThreshold)
			{
				if(bPingPong)
				{
					fCurrentLerp -= (fCurrentLerp - LowerThreshold);
					fCurrentDelta = -fCurrentDelta;
				}
				else
				{
					// Dropping below the bottom clamps the factor, stops, and deactivates the
					// object, which ends a fade-out.
					fCurrentLerp = LowerThreshold;
					bFading = false;
					gameObject.SetActive(false);
				}
			}
			m_Material.color = Color.Lerp(fadeInColor, fadeOutColor, fCurrentLerp);
		}
	}
	
	public void FadeOff()
	{
		fCurrentLerp = UpperThreshold;
		// Starts a fade-out from the top. It is called right after SetActive(true), so it
		// overrides the fade-in that OnEnable just set up.
		fCurrentDelta = -Delta;
		bFading = true;
	}
	
	public void FadeOn()
	{
		fCurrentLerp = LowerThreshold;
		// Leaves bFading as OnEnable set it. FadeManager activates the object just before calling
		// this, which already starts the fade-in.
		fCurrentDelta = Delta;
	}
}

public class FadeManager : CBaseComponent 
{
	/// <summary>
	/// Static, so registrations outlive any single instance. Entries are keyed by GameObject name,
	/// so fades need distinct names.
	/// </summary>
	static Dictionary<string, GameObject> m_FadeTypes = new Dictionary<string, GameObject>();
	
	// Use this for initialization
	void Start () 
	{
	
	}
	
	public static void vAddFade(GameObject fadeObject)
	{
		// A name already registered is ignored, and that object is neither stored nor deactivated.
		if (m_FadeTypes.ContainsKey(fadeObject.name))
		{
		}
		else
		{
			m_FadeTypes.Add(fadeObject.name, fadeObject);
			fadeObject.SetActive(false);
		}
	}
	
	public static void vStartFadeOn(string fadeName)
	{
		// Unknown names and objects without a FadeController are ignored.
		if (m_FadeTypes.ContainsKey(fadeName))
		{
			GameObject obj = m_FadeTypes[fadeName];
			FadeController fc = (FadeController)obj.GetComponent("FadeController");
			if (fc)
			{
				// Activating runs FadeController.OnEnable, which resets the fade before FadeOn
				// sets its direction.
				obj.SetActive(true);
				fc.FadeOn();
			}
		}
	}
	
	public static void vStartFadeOff(string fadeName)
	{
		if (m_FadeTypes.ContainsKey(fadeName))
		{
			GameObject obj = m_FadeTypes[fadeName];
			FadeController fc = (FadeController)obj.GetComponent("FadeController");
			if (fc)
			{
				// OnEnable's fade-in reset is overridden by FadeOff here, so the fade runs from
				// the top down and deactivates at the bottom.
				obj.SetActive(true);
				fc.FadeOff();
			}
		}
	}
}

public class LeCryptCounter : CBaseComponent
{
	public enum eLeCryptCounterMode
	{
		Upgrade,
		Powerup,
		CharmCurse,
		Clothing,
		All
	}

#region Members
	public eLeCryptCounterMode m_mode;
	
	public UILabel m_label;
#endregion // Members
	
#region CBaseComponent
	void OnEnable()
	{
		// OnEnable runs before Start, so an unassigned label is looked up here.
		if (m_label == null)
		{
			m_label = GetComponentInChildren<UILabel>();
		}
		UpdateCounter();
	}
#endregion // CBaseComponent
	
	/// <summary>
	/// Counts what the player can afford in the selected mode. All adds total upgrades, clothing
	/// and charms together.
	/// </summary>
	public void UpdateCounter()
	{
		int counter = 0;
		switch(m_mode)
		{
		case eLeCryptCounterMode.Upgrade:
			counter = UpgradeManager.nGetAffordableUpgrades(false);
			break;
		case eLeCryptCounterMode.Powerup:
			counter = UpgradeManager.nGetAffordableUpgrades(true);
			break;
		case eLeCryptCounterMode.Clothing:
			counter = ClothingManager.nGetAffordableClothes();
			break;
		case eLeCryptCounterMode.CharmCurse:
			counter = CharmCurseManager.nGetAffordableCharms();
			break;
		case eLeCryptCounterMode.All:
			counter = UpgradeManager.nGetTotalAffordableUpgrades()
				+ ClothingManager.nGetAffordableClothes()
				+ CharmCurseManager.nGetAffordableCharms();
			break;
		default:
			break;
		}
		// Capped at two digits, so 120 affordable items shows "99".
		if(counter > 99) {
			counter = 99;
		}
		// _gameobject is hidden when nothing is affordable. The label is still written, so it is
		// current when shown again.
		_gameobject.SetActive(counter > 0);
		m_label.text = counter.ToString();
	}
}
