/*
 * Lists received gifts as InboxItem rows in a table. Every time the object is enabled it destroys
 * the previous rows and rebuilds them from FacebookManager's gift id, type and sender lists,
 * marking a gift as new only on the first rebuild that sees it. DeleteItem removes one row and its
 * stored flag, and the empty label follows the row count after every rebuild or deletion.
 */
using UnityEngine;
using System.Collections.Generic;

public class GiftingInbox : CBaseComponent
{
    public GiftingInbox()
        : base()
    {
    }

    public UITable m_table;
    public GameObject m_itemPrefab;
    public UILabel m_emptyLabel;
    public GameObject m_loadingOverlay;

    private GameObject m_lastSelectedItem;
    private List<InboxItem> m_itemList = new List<InboxItem>();

    // Use this for initialization
    private void Start()
    {
        m_itemPrefab.SetActive(false);
    }

    private void OnEnable()
    {
        Init();
    }

    private void Init()
    {
        // Rebuilt on each enable; the table's existing item objects are cleared first.
        foreach (InboxItem oldItem in m_itemList)
        {
            if (oldItem != null)
            {
                // Detaching first matters because Destroy only takes effect at the end of the
                // frame; without it the table would still count the old row when the new rows
                // reposition it.
                oldItem.gameObject.transform.parent = null;
                Destroy(oldItem.gameObject);
            }
        }
        m_itemList = new List<InboxItem>();

        // Rows
        string[] lstGiftId = FacebookManager.GetGiftIDList();
        string[] lstGiftType = FacebookManager.GetGiftTypeList();
        string[] lstSenderName = FacebookManager.GetSenderNameList();

        // The three lists are read by the same index, and each type string must name a GiftType
        // value or Enum.Parse throws.
        for (int row = 0; row < lstGiftId.Length; row++)
        {
            GiftType giftType = (GiftType)System.Enum.Parse(typeof(GiftType), lstGiftType[row]);
            CreateItem(lstGiftId[row], giftType, lstSenderName[row]);
        }

        CheckIfEmpty();
    }

    private void CreateItem(string p_giftId, GiftType p_giftType, string p_giftSenderName)
    {
        GameObject goItem = NGUITools.AddChild(m_table.gameObject, m_itemPrefab);

        if (goItem != null)
        {
            InboxItem scriptItem = goItem.GetComponent<InboxItem>();
            if (scriptItem != null)
            {
                // The PlayerPrefs key <id>_IsNew is absent or 1 for an unseen gift and is written
                // as 0 right away, so the gift shows as new once. Example: gift g1 with no key is
                // new and gets g1_IsNew = 0; the next enable reads 0 and shows it as old.
                bool isNew =
                    (!PlayerPrefs.HasKey(p_giftId + "_IsNew") || PlayerPrefs.GetInt(p_giftId + "_IsNew") == 1) ?
                    true : false;

                if (isNew)
                {
                    PlayerPrefs.SetInt(p_giftId + "_IsNew", 0);
                }

                scriptItem.SetDetails(p_giftId, p_giftType, p_giftSenderName, isNew);
                m_itemList.Add(scriptItem);
            }
            goItem.SetActive(true);
        }
        m_table.Reposition();
    }

    public void DeleteItem(string p_itemId)
    {
        InboxItem itemToBeDeleted = new InboxItem();
        foreach (InboxItem item in m_itemList)
        {
            if (item.GiftId == p_itemId)
            {
                itemToBeDeleted = item;
                break;
            }
        }

        m_itemList.Remove(itemToBeDeleted);
        // Unparented before Reposition so the table lays out the remaining rows without the one
        // awaiting Destroy; the key is deleted so a gift with the same id would count as new
        // again.
        itemToBeDeleted.gameObject.transform.parent = null;

        m_table.Reposition();

        PlayerPrefs.DeleteKey(itemToBeDeleted.GiftId + "_IsNew");
        Destroy(itemToBeDeleted.gameObject);

        CheckIfEmpty();
    }

    private void CheckIfEmpty()
    {
        // Set label active if inbox is empty
        m_emptyLabel.gameObject.SetActive((m_itemList.Count <= 0));
    }

    public void OnExitButton()
    {
        AudioManager.vFadeInLoopingMusicCue(AudioManager.LoopingMusicCue.FrontEnd, 1.0f);
        MainMenuScreen.AutoOpenGiftingScreen();
        SceneManager.LoadScene(SceneManager.Scene.Frontend);

        if (SceneManager.isSceneLoaded(SceneManager.Scene.GiftingInbox))
        {
            SceneManager.UnloadScene(SceneManager.Scene.GiftingInbox);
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
            OnExitButton();
        }
    }
}
