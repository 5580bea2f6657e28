/*
 * Keeps one scene-wide list of upgrades behind a static singleton and offers static queries and
 * actions on them for other code. Awake registers the first instance and gives each upgrade its
 * array index; every static method then reads the upgrades through that instance, so calls made
 * before Awake see no upgrades. An upgrade's state comes from its current level number, where the
 * next level is that number plus one. Prices, lock rules, localized text and achievement awards
 * are all derived from the current or next level.
 */
using UnityEngine;


public class UpgradeManager : CBaseComponent
{
    public Upgrade[] m_Upgrades;

    /// <summary>
    /// Static and passed by ref to SocialManager, so whatever it assigns here is shared by every
    /// later call.
    /// </summary>
    static AchievementDefinition m_AchievementTreatYoself;
    static AchievementDefinition m_AchievementVamp4Life;
    static AchievementDefinition m_AchievementFranclyMyDear;

    static UpgradeManager s_poSingleton = null;



    //--- Object -------------------------------------------------------------



    static public UpgradeManager poGetInstance()
    {
        return s_poSingleton;
    }



    //--- MonoBehaviour ----------------------------------------------------

    static public void vInitPersistentData()
    {
        // Reads the singleton directly, so Awake must have run first.
        int     l_nUpgradeCount = s_poSingleton.m_Upgrades.Length;

        // The array is allocated only when none exists; every entry up to the upgrade count is
        // then reset to zero.
        if (PersistentData.m_UpgradeLevelsAcquired == null)
        {
            PersistentData.m_UpgradeLevelsAcquired = new int[l_nUpgradeCount];
        }

        for (int l_nUpgrade = 0; l_nUpgrade < l_nUpgradeCount; l_nUpgrade++)
        {
            PersistentData.m_UpgradeLevelsAcquired[l_nUpgrade] = 0;
        }
    }

    void Awake()
    {
        // A second instance removes only this component, not its GameObject, and the first
        // registered instance stays in use.
        if (s_poSingleton)
        {
            Destroy(this);
        }
        else
        {
            s_poSingleton = this;

            for (int i = m_Upgrades.Length - 1; i >= 0; i--) 
            {
                // Each upgrade learns its position in m_Upgrades, which is the index used by
                // m_UpgradeLevelsAcquired.
                m_Upgrades[i].vSetPersistentIndex(i);
            }
        }
    }



    // --- Upgrade data ---

    static public int nGetUpgrades()
    {
        if (!s_poSingleton)
        {
            return 0;
        }

        return s_poSingleton.m_Upgrades.Length;
    }

    static public Upgrade poGetUpgrade(int nUpgrade)
    {
        if (!s_poSingleton || nUpgrade < 0 || nUpgrade >= s_poSingleton.m_Upgrades.Length)
        {
            return null;
        }

        return s_poSingleton.m_Upgrades[nUpgrade];
    }

    static public Upgrade poGetUpgrade(string szUpgrade)
    {
        if (!s_poSingleton)
        {
            return null;
        }

        // Searches from the end, so if two upgrades share a lookup, the one with the higher index
        // is returned.
        for (int i = s_poSingleton.m_Upgrades.Length - 1; i >= 0; i--) 
        {
            if (s_poSingleton.m_Upgrades[i].m_Lookup == szUpgrade)
            {
                return s_poSingleton.m_Upgrades[i];
            }
        }

        ELREBEXDebug.vLogError("UpgradeManager::poGetUpgrade('" + szUpgrade + "'): unknown upgrade");

        return null;
    }

    static public UpgradeLevel poGetCurrentUpgradeLevel(Upgrade poUpgrade)
    {
        if (poUpgrade == null)
        {
            return null;
        }

        UpgradeLevel l_UpgradeLevel = poUpgrade.poGetLevel(poUpgrade.nGetLevel());

        return l_UpgradeLevel;
    }

    static UpgradeLevel poGetNextUpgradeLevel(Upgrade poUpgrade)
    {
        if (poUpgrade == null)
        {
            return null;
        }

        // Next level is current plus one; e.g. current 0 asks for level 1.
        UpgradeLevel l_UpgradeLevel = poUpgrade.poGetLevel(poUpgrade.nGetLevel() + 1);

        return l_UpgradeLevel;
    }

    static public bool bUpgradeIsUnique(Upgrade poUpgrade)
    {
        // Unique means exactly one level, so acquiring it once also maxes it.
        return poUpgrade != null && poUpgrade.m_Levels.Length == 1;
    }

    static public bool bUniqueUpgradeAvailable(Upgrade poUpgrade)
    {
        return bUpgradeIsUnique(poUpgrade) && poUpgrade.nGetLevel() >= 0;
    }

    static public bool bUpgradeMaxed(Upgrade poUpgrade)
    {
        // With three levels (indexes 0 to 2), an upgrade is maxed once its level reaches 2.
        return poUpgrade != null && poUpgrade.nGetLevel() >= poUpgrade.m_Levels.Length - 1;
    }

    static public bool bUpgradeLocked(Upgrade poUpgrade)
    {
        bool isLocked = false;

        // Only the starting-health upgrade can ever be locked; any other upgrade returns false.
        if (poUpgrade.m_Lookup == "UpgradeStartingHealth")
        {
            float fCurrentStartingHealthLevelValue = 1.0f;
            UpgradeLevel poCurrentStartingHealthLevel = poGetCurrentUpgradeLevel(poUpgrade);
            if (poCurrentStartingHealthLevel != null)
            {
                int nLevelCount = poUpgrade.m_Levels.Length;

                // At its last level it reports unlocked; nGetUpgradeCost returns 0 for it, which
                // still keeps it out of the affordable counts.
                if (poCurrentStartingHealthLevel == poUpgrade.m_Levels[nLevelCount-1])
                {
                    return isLocked;
                }

                fCurrentStartingHealthLevelValue = poCurrentStartingHealthLevel.m_Value;
            }

            // Defaults of 1.0 and 2.0 apply when either upgrade has no current level. Example:
            // starting health at 2.0 and max health at 2.0 gives locked, because starting health
            // may not pass max health until max health is raised.
            float fMaxHealthLevelValue = 2.0f;
            Upgrade poMaxHealthUpgrade = poGetUpgrade("UpgradeMaxHealth");
            if (poMaxHealthUpgrade != null)
            {
                UpgradeLevel poMaxHealthLevel = poGetCurrentUpgradeLevel(poMaxHealthUpgrade);
                if (poMaxHealthLevel != null)
                {
                    fMaxHealthLevelValue = poMaxHealthLevel.m_Value;
                }
            }

            if (fCurrentStartingHealthLevelValue >= fMaxHealthLevelValue)
            {
                isLocked = true;
            }
        }

        return isLocked;
    }

    static public bool bUpgradeAcquired(Upgrade poUpgrade)
    {
        return poUpgrade != null && poUpgrade.nGetLevel() >= 0;
    }

    static public void vAcquireUpgrade(Upgrade poUpgrade)
    {
        if (poUpgrade != null)
        {
            poUpgrade.vAcquire();
            ELREBEXDebug.vLog(poUpgrade.nGetLevel().ToString());

            // Powerups never award achievements.
            if (!poUpgrade.m_IsPowerup)
            {
                SocialManager.vEarnAchievement(ref m_AchievementTreatYoself, EAchievement.TreatYoSelf);
                // Checked after vAcquire, so this uses the level just reached.
                if (poUpgrade.nGetLevel() >= 3)
                {
                    SocialManager.vEarnAchievement(ref m_AchievementVamp4Life, EAchievement.Vamp4Life);
                }
                // Compares the cost of the level just bought against the achievement's goal value.
                if (poUpgrade.poGetLevel(poUpgrade.nGetLevel()).m_Cost > SocialManager.fGetAchievementGoal(ref m_AchievementFranclyMyDear, EAchievement.FranclyMyDear))
                {
                    SocialManager.vEarnAchievement(ref m_AchievementFranclyMyDear, EAchievement.FranclyMyDear);
                }
            }
        }
    }

    static public string szGetUpgradeText(Upgrade poUpgrade)
    {
        if (poUpgrade == null || !Localization.instance)
        {
            return string.Empty;
        }

        string szText = Localization.instance.Get(poUpgrade.m_Lookup);

        return szText;
    }

    static public string szGetUpgradeNameText(Upgrade poUpgrade)
    {
        if (poUpgrade == null || !Localization.instance)
        {
            return string.Empty;
        }

        string szLookup = poUpgrade.m_Lookup;
        // E.g. "UpgradeMaxHealth" becomes the key "UpgradeMaxHealthName".
        szLookup += "Name";
        string szText = Localization.instance.Get(szLookup);

        return szText;
    }

    static public string szGetNextUpgradeLevelText(Upgrade poUpgrade)
    {
        if (!Localization.instance)
        {
            return string.Empty;
        }

        string szText = string.Empty;

        UpgradeLevel poNextLevel = poGetNextUpgradeLevel(poUpgrade);
        if (poNextLevel == null)
        {
            szText = Localization.instance.Get(poUpgrade.m_MaxDescriptionLookup);
        }
        else
        {
            szText = Localization.instance.Get(poNextLevel.m_Lookup);

            // The next level's index plus one gives a 1-based number: current level 0, next index
            // 1, shown as "2".
            szText = szText.Replace("<L>", (poUpgrade.nGetLevel() + 2).ToString());

            float fValue = poNextLevel.m_Value;
            
            // Truncates toward zero: a value of 0.25 shows "0" for <I> and "25%" for <P>.
            string szInteger = ((int)fValue).ToString();
            szText = szText.Replace("<I>", szInteger);

            string szPercent = ((int)(fValue*100.0f)).ToString() + "%";
            szText = szText.Replace("<P>", szPercent);
        }

        return szText;
    }

    static public int nGetUpgradeCost(Upgrade poUpgrade)
    {
        UpgradeLevel poNextLevel = poGetNextUpgradeLevel(poUpgrade);
        if (poNextLevel == null)
        {
            // Zero marks "nothing left to buy"; nGetAffordableUpgrades relies on this through its
            // l_Cost > 0 test.
            return 0;
        }

        return poNextLevel.m_Cost;
    }

    static public int nGetTotalAffordableUpgrades()
    {
        // Powerups and non-powerups are counted in separate passes, so together they cover each
        // non-IAP upgrade once.
        int nAffordableUpgrades = nGetAffordableUpgrades(true)
                                + nGetAffordableUpgrades(false);
        return nAffordableUpgrades;
    }

    static public int nGetAffordableUpgrades(bool powerups)
    {
        int nAffordableUpgrades = 0;

        if(s_poSingleton)
        {
            for (int nUpgrade = 0; nUpgrade < s_poSingleton.m_Upgrades.Length; nUpgrade++)
            {
                Upgrade l_Upgrade = poGetUpgrade(nUpgrade);
                int l_Cost = nGetUpgradeCost (l_Upgrade);
                bool l_Locked = bUpgradeLocked(l_Upgrade);

                // An upgrade counts only if it is in the requested category, is not IAP, still has
                // a next level, is within the player's coins and is not locked. Example: 100 coins
                // and a cost of 120 excludes it.
                if (l_Upgrade != null && 
                    l_Upgrade.m_IsPowerup == powerups && 
                    !l_Upgrade.m_IsIAP && 
                    l_Cost > 0 && 
                    PersistentData.nCoins >= l_Cost &&
                    !l_Locked)
                {
                    nAffordableUpgrades++;
                }
            }
        }

        return nAffordableUpgrades;
    }

    static public float fGetUpgradeValue(Upgrade poUpgrade)
    {
        if (poUpgrade == null)
        {
            ELREBEXDebug.vLogError("UpgradeManager::fGetUpgradeValue: upgrade null");
            return 0.0f;
        }

        UpgradeLevel poUpgradeLevel = poGetCurrentUpgradeLevel(poUpgrade);
        if (poUpgradeLevel == null)
        {
            // Returns zero rather than a value when the upgrade has no current level.
            return 0.0f;
        }

        return poUpgradeLevel.m_Value;
    }
}
