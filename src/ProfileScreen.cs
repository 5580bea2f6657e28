/*
 * Builds the profile screen inside one UITable. Start creates a StatisticSet per category from a
 * template, fills them with every stat flagged for the profile, destroys sets left empty and
 * orders the table. Each enable replaces the rank indicator with the prefab for the current rank
 * and, after Start has run, refreshes the remaining sets. Table order is forced by renaming items
 * with rising numbers and letting the sorted table order them, and the delete flow disables the
 * delete button while its prompt is open.
 */
using UnityEngine;
using System.Collections.Generic;
/// <summary>
/// ProfileScreen is a wrapper script for all the components / prefabs
/// That are in the profile screen.
/// </summary>
public class ProfileScreen : CBaseComponent
{

    public ProfileScreen()
        : base()
    {
    }

    /// <summary>
    /// Set at the end of Start; OnEnable runs before Start on the first activation, so this flag
    /// keeps that first enable from refreshing sets that do not exist yet.
    /// </summary>
    private bool m_bInitialized;

    public UITable m_mainTable;
    public StatisticSet m_statSetTemplate;
    public GameObject m_rankIndicatorPlaceholder;
    private RankIndicator m_rankIndicator;
    public RankIndicator[] m_rankIndicatorPrefabs;

    public GameObject m_deleteProfileButton;
    public GameObject m_listBottomPadding;

    /// <summary>
    /// One slot per category, indexed by (int)EStatCategory; a slot becomes null when its set is
    /// destroyed for having no rows.
    /// </summary>
    private StatisticSet[] m_statSets = new StatisticSet[(int)EStatCategory.Num];

    /// <summary>
    /// Next name given by ResortTableItemToEnd; it only increases, so each reordering call names
    /// items after all earlier ones.
    /// </summary>
    private int m_startingIndex = 10;

    public Animation m_ghostAnimation;


    public AudioClip m_SoundConfirmationInvoke;
    public AudioClip m_SoundConfirmationDismiss;

    private bool m_testing = false;

    // Use this for initialization
    private void Start()
    {
        // Disable templates
        if (m_statSetTemplate)
        {
            m_statSetTemplate.gameObject.SetActive(false);
        }


        // Force resort now items have been added.
        if (m_mainTable != null)
        {
            m_mainTable.sorted = true;
        }

        // Initialize
        
        InitializeStatistics();
        m_bInitialized = true;
    }

    private void OnEnable()
    {
        InitializeRankIndicator();
        AudioManager.vPlayLoopingMusicCue(AudioManager.LoopingMusicCue.AAR);

        if (m_bInitialized)
        {
            RefreshStatisticSets();
        }
	}
	
	private void InitializeRankIndicator()
	{
        if(m_rankIndicator != null)
        {
            var tr = m_rankIndicator.transform;

            // The old indicator is taken out of the table's child list before destruction so a
            // layout in the same frame does not include it.
            if(m_mainTable != null
            && m_mainTable.children.Contains(tr))
            {
                m_mainTable.children.Remove(tr);
                m_mainTable.children.TrimExcess();
            }

            m_rankIndicator.gameObject.SetActive(false);
            NGUITools.Destroy(m_rankIndicator.gameObject);
            m_rankIndicator = null;
        }

        if(null != m_rankIndicatorPlaceholder)
        {
            m_rankIndicatorPlaceholder.SetActive(false);
            NGUITools.Destroy(m_rankIndicatorPlaceholder);
        }

        // The rank picks the prefab by index; a rank at or above the prefab count leaves the
        // screen without an indicator. Example: rank 2 with five prefabs uses
        // m_rankIndicatorPrefabs[2].
        int rankInt = RankManager.nGetModdedRank();

        if(rankInt < m_rankIndicatorPrefabs.Length)
        {
            var prefab = m_rankIndicatorPrefabs[rankInt];

            if(prefab != null
            && m_mainTable != null)
            {
                GameObject goRankObj = NGUITools.AddChild(m_mainTable.gameObject, prefab.gameObject);
				
				if (goRankObj != null)
                {
					// Copies the prefab's scale onto the instance so it keeps the size the prefab
					// was built with after AddChild.
					goRankObj.transform.localScale = prefab.gameObject.transform.localScale;
					m_rankIndicator = goRankObj.GetComponent<RankIndicator>();

                    if(m_rankIndicator != null)
                    {
                        m_rankIndicator.UpdateAllRankInfo();
                        RepositionMainTable();
                    }
                }
			}
        }
	}

    private void InitializeStatistics()
    {
        // Initialize Components
        InitializeStatisticSets();
        // Populate Stats
        Stat testStat = null;
        for (EStat iStat = EStat.Score; (int)iStat < (int)EStat.Num; iStat++)
        {
            testStat = StatManager.poGetStat(iStat);
            if (testStat != null)
            {
                if (m_testing)
                {
                    // Random.Range with ints excludes the upper bound, so this picks any category
                    // and a true or false profile flag.
                    testStat.m_Category = (EStatCategory)Random.Range(0, (int)EStatCategory.Num);
                    testStat.m_Profile = Random.Range(0, 2) > 0 ? true : false;
                }

                if (testStat.m_Profile == true && !m_statSets[(int)testStat.m_Category].ContainsStat(testStat))
                {

                    // Personal-best categories show each stat's best value; every other category
                    // shows its total.
                    bool incTotalValue = true;
                    EStatCategory cat = m_statSets[(int)testStat.m_Category].eGetCategory();
                    switch (cat)
                    {
                        case EStatCategory.PersonalBests:
                            incTotalValue = false;
                            break;
                    }
                    m_statSets[(int)testStat.m_Category].AddStatRow(testStat, incTotalValue);
                }
            }
        }
        // Refresh
        RefreshStatisticSets();
		RepositionMainTable();
	}

    private void InitializeStatisticSets()
    {
        for (EStatCategory iCategory = EStatCategory.PersonalBests; (int)iCategory < (int)EStatCategory.Num; iCategory++)
        {
            // Only empty slots get a set, so repeated calls keep existing sets and their rows.
            if (m_statSets[(int)iCategory] == null && m_mainTable && m_statSetTemplate)
            {
                // Instantiate StatSet
				GameObject goStatSet = NGUITools.AddChild(m_mainTable.gameObject, m_statSetTemplate.gameObject);
				
				if (goStatSet != null)
                {
                    StatisticSet theStatSet = goStatSet.GetComponent<StatisticSet>();
                    if (theStatSet != null)
                    {
                        theStatSet.gameObject.SetActive(true);
                        m_statSets[(int)iCategory] = theStatSet;

                        m_statSets[(int)iCategory].Initialize();
                        m_statSets[(int)iCategory].SetCategory(iCategory);
                    }
                }
            }
        }
        // Disable and Destroy Templates
        if (m_statSetTemplate.gameObject)
        {
            if (m_mainTable != null)
            {
                // The template is also dropped from the table's child list so the next layout
                // skips it.
                m_mainTable.children.Remove(m_statSetTemplate.transform);
            }
            NGUITools.Destroy(m_statSetTemplate.gameObject);
        }
    }

    private void RefreshStatisticSets()
    {
        for (int i = 0; i < m_statSets.Length; i++)
        {
            if (m_statSets[i] != null)
            {
                // A set with no rows is destroyed and its slot cleared for good, since sets are
                // only created in Start.
                if (m_statSets[i].GetNumStatRows() == 0)
                {
                    m_statSets[i].gameObject.SetActive(false);
                    NGUITools.Destroy(m_statSets[i].gameObject);
                    m_statSets[i] = null;
                }
                else
                {
                    m_statSets[i].RefreshStats();
                }
            }
        }
    }

    /// <summary>
    /// Order matters: data is cleared first so the rank indicator and stat values rebuild from it,
    /// and the save comes last so the cleared state is written.
    /// </summary>
    void DeleteProfileSelected()
    {
        // instantly delete profile as soon as button is pressed
        PersistentData.vDelete();
        InitializeRankIndicator();
        RefreshStatisticSets();
        DismissConfirmation();

		PersistentData.vSave();
	}
	
	void PromptProfileDeleteConfirmation(GameObject sender)
	{
        AudioManager.vPlayUISound(m_SoundConfirmationInvoke, 0.9f);
        // Falls back to the sender as the delete button when none is assigned, then disables its
        // collider until DismissConfirmation turns it back on.
        if (m_deleteProfileButton == null)
		{
            m_deleteProfileButton = sender;
        }
        if (m_deleteProfileButton.collider != null)
        {
            m_deleteProfileButton.collider.enabled = false;
        }
	}

    void DismissConfirmation()
    {
        AudioManager.vPlayUISound(m_SoundConfirmationDismiss, 0.75f);
        if (m_deleteProfileButton != null)
        {
            if (m_deleteProfileButton.collider != null)
            {
                m_deleteProfileButton.collider.enabled = true;
            }
        }
	}
	
	void ExitButtonPressed()
	{
        MainMenuScreen.AutoOpenLeCryptMenu();
		SceneManager.LoadScene(SceneManager.Scene.Frontend);
		SceneManager.UnloadScene(SceneManager.Scene.ProfileScreenWithClipping);
	}
	
	void ResortTableItemToEnd(Transform item)
	{
        if (m_mainTable != null)
        {
            int nIndex = m_mainTable.children.IndexOf(item);
            if (nIndex != -1)
            {
                m_mainTable.children.RemoveAt(nIndex);
            }
            // Example: with table children [A, B, C], moving A gives [B, C, A] and names A with
            // the next counter value, such as 10 on the first call.
            m_mainTable.children.Insert(m_mainTable.children.Count, item);
            m_mainTable.children.TrimExcess();
            item.gameObject.name = (m_startingIndex++).ToString(); // allow sorting by weight
        }
    }

    void RepositionMainTable()
    {
        if (m_mainTable != null)
        {
            // Fixed order: rank indicator, stat sets in category order, delete button, bottom
            // padding, so their new names rise in that order before Reposition lays the table out.
            if (m_rankIndicator != null)
            {
                ResortTableItemToEnd(m_rankIndicator.transform);
            }
            for (int i = 0; i < m_statSets.Length; i++)
            {
                if (m_statSets[i] != null)
                {
                    ResortTableItemToEnd(m_statSets[i].transform);
                }
            }

            if (m_deleteProfileButton != null)
            {
                ResortTableItemToEnd(m_deleteProfileButton.transform);
            }
            if (m_listBottomPadding != null)
            {
                ResortTableItemToEnd(m_listBottomPadding.transform);
            }
            m_mainTable.Reposition();
        }
    }
}
