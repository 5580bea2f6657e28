/*
 * Builds the friend picker for sending gifts. Start hides the row template and fills the table
 * with one FriendsListItem per friend returned by FacebookManager, or shows a localized message
 * when there are none. Rows report checkbox changes through CheckEntry, which keeps the list of
 * checked ids and shows the Send button only while that list is non-empty. Sending passes those
 * ids and the gift label text to FacebookManager behind a loading overlay, and exiting by button
 * or Escape returns to the front end.
 */
using UnityEngine;
using System.Collections.Generic;

public class GiftingFriendsList : CBaseComponent
{
    public GiftingFriendsList()
        : base()
    {
    }

    public UITable m_itemTable;
    public GameObject m_ListItemPrefab;
    public GameObject m_sendButton;
    public UILabel m_messageLabel;
    public UILabel m_sendGiftLabel;
    public GameObject m_loadingOverlay;
    private Dictionary<string, string> m_friendsDict = new Dictionary<string, string>();
    /// <summary>
    /// Ids of checked friends, kept without duplicates by CheckEntry; this is what OnSendButton
    /// sends.
    /// </summary>
    private List<string> m_checkedFriends = new List<string>();
    // Use this for initialization
    private void Start()
    {
        // Disable templates
        m_ListItemPrefab.SetActive(false);
        m_itemTable.Reposition();
        
        Init();
    }

    private void Init()
    {
        string[] lstFriendsId = FacebookManager.GetFriendIDList();
        string[] lstFriendsName = FacebookManager.GetFriendNameList();

        // The two lists are read by the same index, so the name list must be at least as long as
        // the id list; a repeated id makes Dictionary.Add throw.
        if (lstFriendsId.Length > 0)
        {
            // show item list
            m_itemTable.gameObject.SetActive(true);

            // setup dictionary
            Dictionary<string, string> friendsDictionary = new Dictionary<string, string>();
            for (int i = 0; i < lstFriendsId.Length; i++)
            {
                friendsDictionary.Add(lstFriendsId[i], lstFriendsName[i]);
            }
            SetFriendsDict(friendsDictionary);
            m_messageLabel.gameObject.SetActive(false);
        }
        else
        {
            // hide item list and show label
            m_itemTable.gameObject.SetActive(false);
            m_messageLabel.GetComponent<UILocalize>().key = "No available friends to send a gift";
            m_messageLabel.GetComponent<UILocalize>().Localize();
            m_messageLabel.gameObject.SetActive(true);
        }
        // Send starts hidden in both branches; only CheckEntry shows it once a friend is checked.
        m_sendButton.SetActive(false);
    }

    public void SetFriendsDict(Dictionary<string, string> p_dict)
    {
        m_friendsDict = p_dict;

        foreach (KeyValuePair<string, string> pair in m_friendsDict)
        {
            CreateListItem(pair.Key, pair.Value);
        }
    }

    private void CreateListItem(string p_id, string p_name)
    {
        // Each row is a copy of the hidden template, so it must be activated explicitly below.
        GameObject goFriendItem = NGUITools.AddChild(m_itemTable.gameObject, m_ListItemPrefab);

        if (goFriendItem != null)
        {
            FriendsListItem scriptItem = goFriendItem.GetComponent<FriendsListItem>();
            if (scriptItem != null)
            {
                scriptItem.friendId = p_id;
                scriptItem.SetName(p_name);
            }
            goFriendItem.SetActive(true);
        }
        m_itemTable.Reposition();
    }

    private void OnSendButton()
    {
        string[] lstFriendsId = m_checkedFriends.ToArray();

        ShowLoadingOverlay(true);

        // stop checking connection
        FacebookManager.SetCheckConnectionStatus(false);
        FacebookManager.SendGift(lstFriendsId, m_sendGiftLabel.text);

        // Start Coroutine
        FacebookManager.CoroutineCheckConnectionWhileFetching(m_loadingOverlay);
    }

    /// <summary>
    /// Example: checking A then B gives [A, B] and shows Send; unchecking both empties the list and
    /// hides it again. Repeated reports of the same state change nothing.
    /// </summary>
    public void CheckEntry(FriendsListItem p_item)
    {
        if (p_item.isChecked)
        {
            if (!m_checkedFriends.Contains(p_item.friendId))
            {
                m_checkedFriends.Add(p_item.friendId);
            }
        }
        else
        {
            if (m_checkedFriends.Contains(p_item.friendId))
            {
                m_checkedFriends.Remove(p_item.friendId);
            }
        }

        m_sendButton.SetActive(m_checkedFriends.Count > 0);
    }

    private void OnExitButton()
    {
        ExitScreen();
    }

    /// <summary>
    /// AutoOpenGiftingScreen is called before the front end loads, and the unload is guarded so
    /// exiting when this scene is not loaded leaves it alone.
    /// </summary>
    public void ExitScreen()
    {
        AudioManager.vFadeInLoopingMusicCue(AudioManager.LoopingMusicCue.FrontEnd, 1.0f);
        MainMenuScreen.AutoOpenGiftingScreen();
        SceneManager.LoadScene(SceneManager.Scene.Frontend);

        if (SceneManager.isSceneLoaded(SceneManager.Scene.GiftingFriendsList))
        {
            SceneManager.UnloadScene(SceneManager.Scene.GiftingFriendsList);
        }
        CameraManager.Instance().SetActiveCamera("Menu Camera");
    }
    public void ShowLoadingOverlay(bool p_show = true)
    {
        if (m_loadingOverlay)
        {
            m_loadingOverlay.SetActive(p_show);
        }
    }

    private void Update()
    {
        // handle 'back' button being pressed
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            ExitScreen();
        }
    }
}
