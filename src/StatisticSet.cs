/*
 * A titled panel of StatisticRow lines for one stat category. Initialize clears the rows and hides
 * the row template, SetCategory titles the panel, and AddStatRow adds one row per stat from the
 * template. RefreshStats re-reads every row's stat from StatManager and grows the background once
 * to fit the rows; OnEnable repeats the refresh only after Initialize has run.
 */
using UnityEngine;
using System.Collections.Generic;

public class StatisticSet : CBaseComponent
{
    public StatisticSet()
        : base()
    {
    }

    EStatCategory m_statCategory;

    /// <summary>
    /// Background y-scale added per row beyond the first.
    /// </summary>
    private const int c_statRowScaleFactor = 100;
    private const string c_statCategoryLookupPrefix = "StatCategory";

    // Reference
    public UILabel m_categoryLabel;
    public StatisticRow m_statRowTemplate;
    public UITable m_statTable;
    public UISlicedSprite m_background;

    // References
    private List<StatisticRow> m_statRows = new List<StatisticRow>();

    bool m_initialized;
    /// <summary>
    /// Once set, UpdateBackgroundHeight does nothing, so rows added after the first growth do not
    /// enlarge the background.
    /// </summary>
    bool m_backgroundSpriteScaleInitialized;

    // Use this for initialization
    void Start()
    {
        if (m_statRowTemplate)
        {
            m_statRowTemplate.gameObject.SetActive(false);
        }
    }

	void OnEnable()
	{
		if(m_initialized)
		{
			RefreshStats();
		}
	}

    // Getters
    public bool ContainsStat(Stat stat)
    {
        // Matches on the stat id, so two Stat objects with the same m_Stat count as the same row.
        for (int i = 0; i < m_statRows.Count; i++)
        {
            if (m_statRows[i].GetStat() == stat.m_Stat)
            {
                return true;
            }
        }
        return false;
    }

    // Setters
    public void AddStatRow(Stat stat, bool bUseTotalValue)
    {
        // Vars
        GameObject goStat;

        // Instantiate Template
        if (m_statTable && m_statRowTemplate)
        {
            goStat = NGUITools.AddChild(m_statTable.gameObject, m_statRowTemplate.gameObject);

            if (goStat)
            {
                // Initialize the First StatRow
                StatisticRow theStatRow = goStat.GetComponent<StatisticRow>();
                if (theStatRow)
                {
                    // The total-or-best choice is set before SetStat, which reads it to pick the
                    // value.
                    theStatRow.m_bUseTotalValue = bUseTotalValue;
                    theStatRow.gameObject.SetActive(true);
                    theStatRow.SetStat(stat);
                    m_statRows.Add(theStatRow);
                }
            }
        }
    }
    public void Initialize()
    {
        // Clear Stat References
        m_statRows.Clear();

        // Disable Templates
        if (m_statRowTemplate)
        {
            m_statRowTemplate.gameObject.SetActive(false);
        }

        m_initialized = true;
    }
    public void SetCategory(EStatCategory category)
    {
        m_statCategory = category;
        // The title key is the prefix plus the enum name, for example StatCategoryPersonalBests.
        SetCategoryName(c_statCategoryLookupPrefix + m_statCategory.ToString());

    }
    public EStatCategory eGetCategory()
    {
        return m_statCategory;
    }
    public void SetCategoryName(string categoryName)
    {
        if (m_categoryLabel)
        {
            // With a UILocalize on the label the key is localized; without one the raw key is
            // shown as text.
            UILocalize localizationScript = m_categoryLabel.GetComponent<UILocalize>();
            if ( localizationScript )
            {
                localizationScript.key = categoryName;
                localizationScript.Localize();
            }
            else
            {
                m_categoryLabel.text = categoryName;
            }
        }
    }
    public void RefreshStats()
    {
        for (int i = 0; i < m_statRows.Count; ++i)
        {
            EStat eStat = m_statRows[i].GetStat();
            Stat statInfo = StatManager.poGetStat(eStat);
            m_statRows[i].SetStat(statInfo);
        }

        // Increase background heights for more rows
        UpdateBackgroundHeight(m_statRows.Count);
    }
    private void UpdateBackgroundHeight(int numStatRows)
    {
        if (m_backgroundSpriteScaleInitialized)
        {
            return;
        }

        // Vars
        if (m_background && numStatRows > 0)
        {
            Vector3 newScale = m_background.cachedTransform.localScale;
            // Example: 3 rows add 100 * (3 - 1) = 200 to the y scale; a single row leaves it
            // unchanged, and zero rows skip this and leave the flag unset so a later refresh can
            // still grow it.
            newScale.y += (c_statRowScaleFactor * (numStatRows - 1));
            m_background.cachedTransform.localScale = newScale;
            m_backgroundSpriteScaleInitialized = true;
        }
    }

    // Getters
    public int GetNumStatRows()
    {
        return m_statRows.Count;
    }
}
