/*
 * Builds a purchasable bundle from a pack id string: coins, charm and curse counts, hats, clothes,
 * skins, or ad removal. vUse grants the contents into PersistentData. fShouldWarn reports whether
 * any item is already maxed or unlocked. fShouldDisable reports whether every item already is and
 * whether ad removal is already applied. An unknown id leaves the pack empty, and ToString then
 * returns a placeholder name.
 */
using System.Collections.Generic;
using UnityEngine;

public class ContentPack {
    private int m_nCoins = 0;
    private string m_strName = string.Empty;
    /// <summary>
    /// Maps each charm or curse to the amount the pack adds to its count.
    /// </summary>
    private Dictionary<ECharmCurse, int> m_dictCharmCurse = new Dictionary<ECharmCurse, int>();
    private List<EHatType> m_lstHats = new List<EHatType>();
    private List<EClothesColor> m_lstClothes = new List<EClothesColor>();
    private List<ESkinColor> m_lstSkin = new List<ESkinColor>();
    private UISprite m_Sprite;
    private bool m_isAdRemoval = false;

    /// <summary>
    /// The pack id chooses the contents. An id with no case here leaves every collection empty and
    /// the name blank.
    /// </summary>
    public ContentPack(string p_strPack) {
        switch(p_strPack)
        {
            case "Starter":
                m_strName = "Le Starter Pack";
                m_nCoins = 15000;
                m_dictCharmCurse.Add(ECharmCurse.ArmoredHeart, 3);
                m_lstHats.Add(EHatType.Beret);
                m_lstClothes.Add(EClothesColor.Orange);
                m_lstSkin.Add(ESkinColor.Beige);
                break;

            case "Charm":
                m_strName = "Le Charm Pack";
                // The first four ECharmCurse values get 4 each. The Curse pack covers values 4 to
                // 6 with 3 each, and Sampler covers all seven values with 2 each.
                for(int i = 0; i < 4; i++)
                    m_dictCharmCurse.Add((ECharmCurse)i, 4);
                break;

            case "Curse":
                m_strName = "Le Curse Pack";
                for(int i = 4; i < 7; i++)
                    m_dictCharmCurse.Add((ECharmCurse)i, 3);
                break;

            case "Sampler":
                m_strName = "Le Sampler Pack";
                for(int i = 0; i < 7; i++)
                    m_dictCharmCurse.Add((ECharmCurse)i, 2);
                break;

            case "Blue":
                m_strName = "Le Bleu Pack";
                m_lstHats.Add(EHatType.WitchHat);
                m_lstClothes.Add(EClothesColor.Turquoise);
                m_lstClothes.Add(EClothesColor.LightBlue);
                m_lstSkin.Add(ESkinColor.Turquoise);
                m_lstSkin.Add(ESkinColor.LightBlue);
                break;

            case "Red":
                m_strName = "Le Rouge Pack";
                m_lstHats.Add(EHatType.Discotheque);
                m_lstClothes.Add(EClothesColor.BloodRed);
                m_lstClothes.Add(EClothesColor.DarkRed);
                m_lstSkin.Add(ESkinColor.BloodRed);
                m_lstSkin.Add(ESkinColor.DarkRed);
                break;

            case "AllHats":
                m_strName = "Le Hat Pack";
                // Adds hat values 1 through 9 and leaves value 0 out.
                for(int i = 1; i < 10; i++)
                {
                    if(i == 0 || i == -1 || i == 10)
                        continue;

                    m_lstHats.Add((EHatType)i);
                }
                break;

            case "AllClothes":
                m_strName = "Le Clothing Pack";
                // This pack also adds hats 1 through 9. The loops below add clothes and skins 1
                // through 19.
                for(int i = 1; i < 10; i++)
                {
                    if(i == 0 || i == -1 || i == 10)
                        continue;

                    m_lstHats.Add((EHatType)i);
                }
                for(int i = 1; i < 20; i++)
                {
                    if(i == 0 || i == -1 || i == 20)
                        continue;

                    m_lstClothes.Add((EClothesColor)i);
                }

                for(int i = 1; i < 20; i++)
                {
                    if(i == 0 || i == -1 || i == 20)
                        continue;

                    m_lstSkin.Add((ESkinColor)i);
                }
                break;

            case "AdRemoval":
                m_strName = "Ad Removal";
                m_isAdRemoval = true;
                break;
        }
    }

    /// <summary>
    /// Grants the pack's contents. Coins are added only when the amount is nonzero.
    /// </summary>
    public void vUse()
    {
        if(m_nCoins != 0)
        {
            PersistentData.vAdjustCoins(m_nCoins);
        }
        
        if(m_dictCharmCurse != null)
        {
            foreach(var pair in m_dictCharmCurse)
            {
                // The count is indexed by the enum's integer value and is not capped here. The 99
                // limit appears only in fShouldWarn and fShouldDisable.
                PersistentData.m_CharmCurseCount[(int)pair.Key] += pair.Value;
            }
        }
        
        if(m_lstHats != null)
        {
            foreach(var eHat in m_lstHats)
            {
                PersistentData.m_HatsUnlocked[(int)eHat] = true;
            }
        }

        if(m_lstClothes != null)
        {
            foreach(var eClothes in m_lstClothes)
            {
                PersistentData.m_ClothesUnlocked[(int)eClothes] = true;
            }
        }

        if(m_lstSkin != null)
        {
            foreach(var eSkin in m_lstSkin)
            {
                PersistentData.m_SkinsUnlocked[(int)eSkin] = true;
            }
        }

        // Sets the ad removal flag and also destroys the banner.
        if(m_isAdRemoval)
        {
            PersistentData.bHasRemovedAds = true;
            AdsManager.destroyBanner();
        }
    }

    /// <summary>
    /// Used by the UI. The constructor never sets it.
    /// </summary>
    public UISprite Icon {
        get { return m_Sprite; }
        set { m_Sprite = value; }
    }

    public override string ToString()
    {
        if(string.IsNullOrEmpty(m_strName))
            return "[Undefined Content Pack]";

        return m_strName;
    }

    /// <summary>
    /// Returns true on the first item found at 99 or more, or already unlocked. Example: a Sampler
    /// pack with one charm at 99 warns. Coins and ad removal are not checked.
    /// </summary>
    public bool fShouldWarn()
    {
        if(m_dictCharmCurse != null)
        {
            foreach(var pair in m_dictCharmCurse)
            {
                if(PersistentData.m_CharmCurseCount[(int)pair.Key] >= 99)
                {
                    Debug.Log("<<<< Should Warn because " + pair.Key + " is maxed.");
                    return true;
                }
            }
        }
        
        if(m_lstHats != null)
        {
            foreach(var eHat in m_lstHats)
            {
                if(PersistentData.m_HatsUnlocked[(int)eHat] == true)
                {
                    Debug.Log("<<<< Should Warn because " + eHat + " is unlocked.");
                    return true;
                }
            }
        }
        
        if(m_lstClothes != null)
        {
            foreach(var eClothes in m_lstClothes)
            {
                if(PersistentData.m_ClothesUnlocked[(int)eClothes] == true)
                {
                    Debug.Log("<<<< Should Warn because " + eClothes + " is unlocked.");
                    return true;
                }
            }
        }

        if(m_lstSkin != null)
        {
            foreach(var eSkin in m_lstSkin)
            {
                if(PersistentData.m_SkinsUnlocked[(int)eSkin] == true)
                {
                    Debug.Log("<<<< Should Warn because " + eSkin + " is unlocked.");
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Returns false on the first item not yet maxed or unlocked. An empty pack passes every check
    /// and returns true. Example: a Blue pack with its hat and both clothes unlocked but one skin
    /// still locked returns false.
    /// </summary>
    public bool fShouldDisable()
    {
        if(m_dictCharmCurse != null)
        {
            foreach(var pair in m_dictCharmCurse)
            {
                if(PersistentData.m_CharmCurseCount[(int)pair.Key] < 99)
                {
                    Debug.Log("<<<< Shouldn't Disable because " + pair.Key + " is not maxed.");
                    return false;
                }
            }
        }
        
        if(m_lstHats != null)
        {
            foreach(var eHat in m_lstHats)
            {
                if(PersistentData.m_HatsUnlocked[(int)eHat] == false)
                {
                    Debug.Log("<<<< Shouldn't Disable because " + eHat + " is not unlocked.");
                    return false;
                }
            }
        }
        
        if(m_lstClothes != null)
        {
            foreach(var eClothes in m_lstClothes)
            {
                if(PersistentData.m_ClothesUnlocked[(int)eClothes] == false)
                {
                    Debug.Log("<<<< Shouldn't Disable because " + eClothes + " is not unlocked.");
                    return false;
                }
            }
        }

        if(m_lstSkin != null)
        {
            foreach(var eSkin in m_lstSkin)
            {
                if(PersistentData.m_SkinsUnlocked[(int)eSkin] == false)
                {
                    Debug.Log("<<<< Shouldn't Disable because " + eSkin + " is not unlocked.");
                    return false;
                }
            }
        }

        // Ad removal counts toward disabling only after ads have actually been removed.
        if(m_isAdRemoval && !PersistentData.bHasRemovedAds)
        {
            Debug.Log("<<<< Shouldn't Disable because ads are still enabled.");
            return false;
        }

        return true;
    }
}
