/*
 * Keeps the unlock flags for hats, clothes colours and skin colours in PersistentData arrays and,
 * on the older save path, mirrors them to PlayerPrefs. vLoad and vSave do that copying, and index
 * 0 of each list is always treated as unlocked. The other static methods set and read flags by
 * enum index, build localization keys and count affordable items, while the component itself only
 * serves as a singleton.
 */
using UnityEngine;

public class ClothingManager : CBaseComponent {
	
	/// <summary>
	/// Set by the first instance to run Awake and null until then.
	/// </summary>
	private static ClothingManager s_poSingleton = null;
	
	public static ClothingManager poGetInstance()
	{
		return s_poSingleton;
	}
	
	public static void vLoad()
	{
		// Only the legacy path touches PlayerPrefs; when UseNew is set, the arrays are left as
		// they are.
		if (SaveLoadProcess.UseNew == false)
		{
			// Covers hat indexes 0 to 9 and clothes and skin indexes 0 to 19, so the arrays must
			// hold at least that many entries or this throws.
			for (int i = 0; i < 10; ++i)
			{
				if (i == 0)
				{
					PersistentData.m_HatsUnlocked[i] = true;
				}
				else
				{
					// Keys are the prefix plus the index, such as "HAT3", and a missing key reads
					// as 0, which means locked.
					PersistentData.m_HatsUnlocked[i] = (PlayerPrefs.GetInt("HAT" + i, 0) == 0 ? false : true);
				}
			}
			
			for (int i = 0; i < 20; ++i)
			{
				if (i == 0)
				{
					PersistentData.m_ClothesUnlocked[i] = true;
				}
				else
				{
					PersistentData.m_ClothesUnlocked[i] = (PlayerPrefs.GetInt("CTH" + i, 0) == 0 ? false : true);
				}
			}
			
			for (int i = 0; i < 20; ++i)
			{
				if (i == 0)
				{
					PersistentData.m_SkinsUnlocked[i] = true;
				}
				else
				{
					PersistentData.m_SkinsUnlocked[i] = (PlayerPrefs.GetInt("SKN" + i, 0) == 0 ? false : true);
				}
			}
		}
	}
	
	public static void vSave()
	{
		
		if (SaveLoadProcess.UseNew == false)
		{
			for (int i = 0; i < 10; ++i)
			{
				if (i == 0)
				{
					// Index 0 is saved as 1 whatever the array holds, matching vLoad forcing it to
					// true.
					PlayerPrefs.SetInt("HAT" + i, 1);
				}
				else
				{
					PlayerPrefs.SetInt("HAT" + i, PersistentData.m_HatsUnlocked[i] ? 1 : 0);
				}
			}
			
			for (int i = 0; i < 20; ++i)
			{
				if (i == 0)
				{
					PlayerPrefs.SetInt("CTH" + i, 1);
				}
				else
				{
					PlayerPrefs.SetInt("CTH" + i, PersistentData.m_ClothesUnlocked[i] ? 1 : 0);
				}
			}
			
			for (int i = 0; i < 20; ++i)
			{
				if (i == 0)
				{
					PlayerPrefs.SetInt("SKN" + i, 1);
				}
				else
				{
					PlayerPrefs.SetInt("SKN" + i, PersistentData.m_SkinsUnlocked[i] ? 1 : 0);
				}
			}
		}
	}
	
	public static void vInitPersistentData()
	{
		PersistentData.m_HatsUnlocked[0] = true;
		PersistentData.m_ClothesUnlocked[0] = true;
		PersistentData.m_SkinsUnlocked[0] = true;
	}
	
	public static void vUnlock(EHatType p_eHat)
	{
		// Enum values are used directly as array indices, so each enum's values must stay within
		// its array's length.
		PersistentData.m_HatsUnlocked[(int)p_eHat] = true;
	}
	
	public static void vUnlock(EClothesColor p_eClothes)
	{
		PersistentData.m_ClothesUnlocked[(int)p_eClothes] = true;	
	}
	
	public static void vUnlock(ESkinColor p_eSkin)
	{
		PersistentData.m_SkinsUnlocked[(int)p_eSkin] = true;	
	}
	
	public static bool fIsUnlocked(EHatType p_eHat)
	{
		return PersistentData.m_HatsUnlocked[(int)p_eHat];
	}
	
	public static bool fIsUnlocked(EClothesColor p_eClothes)
	{
		return PersistentData.m_ClothesUnlocked[(int)p_eClothes];
	}
	
	public static bool fIsUnlocked(ESkinColor p_eSkin)
	{
		return PersistentData.m_SkinsUnlocked[(int)p_eSkin];	
	}
	
	public static string strGetName(EHatType p_eHat)
	{
		// Builds the key from a fixed prefix and the enum value's name.
		return Localization.instance.Get("Hat_Name_" + p_eHat.ToString());
	}
	
	public static string strGetName(EClothesColor p_eClothes)
	{
		return Localization.instance.Get("Clothes_Name_" + p_eClothes.ToString());
	}
	
	public static string strGetName(ESkinColor p_eSkin)
	{
		return Localization.instance.Get("Skin_Name_" + p_eSkin.ToString());
	}
	
	public static string strGetDesc(EHatType p_eHat)
	{
		return Localization.instance.Get("Hat_Desc_" + p_eHat.ToString());
	}
	
	public static string strGetDesc(EClothesColor p_eClothes)
	{
		return Localization.instance.Get("Clothes_Desc_" + p_eClothes.ToString());
	}
	
	public static string strGetDesc(ESkinColor p_eSkin)
	{
		return Localization.instance.Get("Skin_Desc_" + p_eSkin.ToString());
	}
	
	public static int nGetAffordableClothes()
	{
		int count = 0;
		
		// Counts every still-locked item whose price is at most the coin total. The loops run over
		// the price arrays, so their lengths decide which enum values are checked.
		for (int i = 0; i < GeneralStore.m_ClothesColorPrices.Length; ++i)
		{
			if (fIsUnlocked((EClothesColor)i) == false &&
				PersistentData.nCoins >= GeneralStore.m_ClothesColorPrices[i])
			{
				++count;
			}
		}
		
		for (int i = 0; i < GeneralStore.m_SkinColorPrices.Length; ++i)
		{
			// Black is left out, as the store does not list it.
			if ((ESkinColor)i != ESkinColor.Black && fIsUnlocked((ESkinColor)i) == false &&
				PersistentData.nCoins >= GeneralStore.m_SkinColorPrices[i])
			{
				++count;
			}
		}
		
		for (int i = 0; i < GeneralStore.m_HatPrices.Length; ++i)
		{
			if (fIsUnlocked((EHatType)i) == false &&
				PersistentData.nCoins >= GeneralStore.m_HatPrices[i])
			{
				++count;
			}
		}
		
		return count;
	}
	
	private void Awake()
	{
		// A second instance destroys only this component, leaving its GameObject and the first
		// singleton in place.
		if ( s_poSingleton )
		{
			Destroy(this);
			return;
		}
		
		s_poSingleton = this;
	}
}
