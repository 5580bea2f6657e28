using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Owns the charm and curse counts in PersistentData.m_CharmCurseCount and which items are on in
/// the current run. An item is spent (its count drops by one) the first time it is activated in a
/// run; Rejuvenation is the exception, since RejuvDialog spends its potions itself.
/// </summary>
public class CharmCurseManager : CBaseComponent
{
	/// <summary>
	/// The highest count of one item, the same 99 that ContentPack treats as maxed.
	/// </summary>
	private const int c_nMaxCount = 99;

	private static CharmCurseManager s_poSingleton = null;

	/// <summary>
	/// Localization key suffixes, indexed by enum value. The enum gives value 4 more than one name,
	/// so ToString() cannot be trusted to build the keys the way ClothingManager does.
	/// </summary>
	private static string[] m_aszItemKeys = { "ArmoredHeart", "Rejuvenation", "LivreFree", "Truffle", "HolyWater", "TinyBladder", "BaconExplosion" };

	// per-run state, cleared by vResetLevel:
	private static bool[] m_ItemEnabled = new bool[(int)ECharmCurse.Count];
	private static bool[] m_ItemActivated = new bool[(int)ECharmCurse.Count];


	public static CharmCurseManager poGetInstance()
	{
		return s_poSingleton;
	}

	public static void vInitPersistentData()
	{
		if (PersistentData.m_CharmCurseCount == null || PersistentData.m_CharmCurseCount.Length != (int)ECharmCurse.Count)
		{
			PersistentData.m_CharmCurseCount = new int[(int)ECharmCurse.Count];
		}
		for (int i = 0; i < (int)ECharmCurse.Count; ++i)
		{
			PersistentData.m_CharmCurseCount[i] = 0;
		}
	}

	public static void vLoad()
	{
		// The counts are indexed by enum value: a file holding another number of items keeps the
		// counts that fit, and the others start at zero.
		int[] anCount = PersistentData.m_CharmCurseCount;
		if (anCount == null || anCount.Length != (int)ECharmCurse.Count)
		{
			vInitPersistentData();
			if (anCount != null)
			{
				System.Array.Copy(anCount, PersistentData.m_CharmCurseCount, Mathf.Min(anCount.Length, (int)ECharmCurse.Count));
			}
		}
		vResetLevel();
	}

	public static void vDelete()
	{
		vInitPersistentData();
		vResetLevel();
	}

	/// <summary>
	/// Turns every item off for a new run. Counts already spent stay spent.
	/// </summary>
	public static void vResetLevel()
	{
		for (int i = 0; i < (int)ECharmCurse.Count; ++i)
		{
			m_ItemEnabled[i] = false;
			m_ItemActivated[i] = false;
		}
	}

	public static bool bItemEnabled(ECharmCurse eItem)
	{
		if (!bValidItem(eItem))
		{
			return false;
		}
		return m_ItemEnabled[(int)eItem];
	}

	/// <summary>
	/// Turning an item on needs one in stock (or one already spent in this run), turns its
	/// opposite off and activates it at once, except LivreFree, which the HUD activates when its
	/// picker closes. Returns whether the item is now on.
	/// </summary>
	public static bool bEnableItem(ECharmCurse eItem, bool bEnable = true)
	{
		if (!bValidItem(eItem))
		{
			return false;
		}
		int nItem = (int)eItem;
		if (!bEnable)
		{
			m_ItemEnabled[nItem] = false;
			return false;
		}
		if (m_ItemEnabled[nItem])
		{
			return true;
		}
		if (!m_ItemActivated[nItem] && nGetCount(eItem) <= 0)
		{
			return false;
		}

		bEnableItem(eGetOpposite(eItem), false);
		m_ItemEnabled[nItem] = true;

		if (eItem != ECharmCurse.LivreFree && s_poSingleton)
		{
			s_poSingleton.bActivateItem(eItem);
		}
		return true;
	}

	/// <summary>
	/// Applies the effect of an item that is on, and spends one the first time in a run. Items
	/// without an effect here (Truffle, TinyBladder, BaconExplosion) are read through bItemEnabled
	/// by the code they change. Returns false when the item is off.
	/// </summary>
	public bool bActivateItem(ECharmCurse eItem)
	{
		if (!bItemEnabled(eItem))
		{
			return false;
		}

		LeVampHealth poHealth = LeVamp.poGetHealth();
		switch (eItem)
		{
		case ECharmCurse.ArmoredHeart:
			if (poHealth)
			{
				poHealth.vGiveArmor();
			}
			break;
		case ECharmCurse.HolyWater:
			if (poHealth)
			{
				poHealth.vForceHolyWater();
			}
			break;
		case ECharmCurse.LivreFree:
			LeVamp.DoesLivreFree = true;
			break;
		case ECharmCurse.Rejuvenation:
			// the potions are spent by RejuvDialog
			return true;
		}

		if (!m_ItemActivated[(int)eItem])
		{
			m_ItemActivated[(int)eItem] = true;
			vDecrementItem(eItem, 1);
		}
		return true;
	}

	public static bool bItemMaxed(ECharmCurse eItem)
	{
		return nGetCount(eItem) >= c_nMaxCount;
	}

	public static bool bIsCharm(ECharmCurse eItem)
	{
		// Charms come before the split and curses from it on.
		return (int)eItem < (int)ECharmCurse.MaxCharm;
	}

	public static int nGetCount(ECharmCurse eItem)
	{
		if (!bValidItem(eItem))
		{
			return 0;
		}
		return PersistentData.m_CharmCurseCount[(int)eItem];
	}

	public static void vIncrementItem(ECharmCurse eItem, int n = 1)
	{
		if (!bValidItem(eItem))
		{
			return;
		}
		PersistentData.m_CharmCurseCount[(int)eItem] = Mathf.Min(nGetCount(eItem) + n, c_nMaxCount);
	}

	/// <summary>
	/// Never goes below zero: RejuvDialog may take more potions than are owned and pays the rest in
	/// coins.
	/// </summary>
	public static void vDecrementItem(ECharmCurse eItem, int n)
	{
		if (!bValidItem(eItem))
		{
			return;
		}
		PersistentData.m_CharmCurseCount[(int)eItem] = Mathf.Max(nGetCount(eItem) - n, 0);
	}

	public static string strGetName(ECharmCurse eItem)
	{
		return Localization.instance.Get("CharmCurse_Name_" + m_aszItemKeys[(int)eItem]);
	}

	public static string strGetDesc(ECharmCurse eItem)
	{
		return Localization.instance.Get("CharmCurse_Desc_" + m_aszItemKeys[(int)eItem]);
	}

	/// <summary>
	/// Each curse that is on adds 1 to the bonus. SessionData adds the bonus to the multiplier's
	/// cap, and starts the multiplier at the bonus but at least at 1, so no curse or one start at 1.
	/// </summary>
	public static float rGetScoreBonus()
	{
		float rBonus = 0.0f;
		for (int i = 0; i < (int)ECharmCurse.Count; ++i)
		{
			if (m_ItemEnabled[i] && !bIsCharm((ECharmCurse)i))
			{
				rBonus += 1.0f;
			}
		}
		return rBonus;
	}

	/// <summary>
	/// Counts every item that is on, curses included, since the HUD shows one icon for each.
	/// </summary>
	public static int nGetEnabledCharmCount()
	{
		int nCount = 0;
		for (int i = 0; i < (int)ECharmCurse.Count; ++i)
		{
			if (m_ItemEnabled[i])
			{
				++nCount;
			}
		}
		return nCount;
	}

	/// <summary>
	/// Counts the items not yet maxed whose single price the current coins cover, like
	/// ClothingManager.nGetAffordableClothes; the five-packs are the same items and are not counted
	/// again.
	/// </summary>
	public static int nGetAffordableCharms()
	{
		int nCount = 0;
		for (int i = 0; i < (int)ECharmCurse.Count; ++i)
		{
			if (!bItemMaxed((ECharmCurse)i) && PersistentData.nCoins >= GeneralStore.m_CharmCursePrices[i])
			{
				++nCount;
			}
		}
		return nCount;
	}

	/// <summary>
	/// The items owned, with their counts; items with none are left out.
	/// </summary>
	public static Dictionary<ECharmCurse, int> dictGetCharmCurseCount()
	{
		Dictionary<ECharmCurse, int> dictCount = new Dictionary<ECharmCurse, int>();
		for (int i = 0; i < (int)ECharmCurse.Count; ++i)
		{
			if (PersistentData.m_CharmCurseCount[i] > 0)
			{
				dictCount.Add((ECharmCurse)i, PersistentData.m_CharmCurseCount[i]);
			}
		}
		return dictCount;
	}

	/// <summary>
	/// Each curse undoes a charm: HolyWater's single heart against ArmoredHeart, TinyBladder's rush
	/// against LivreFree's free run, BaconExplosion's bursting blood pigs against Truffle's perfect
	/// flicks of them. Rejuvenation has none.
	/// </summary>
	private static ECharmCurse eGetOpposite(ECharmCurse eItem)
	{
		switch (eItem)
		{
		case ECharmCurse.ArmoredHeart:		return ECharmCurse.HolyWater;
		case ECharmCurse.HolyWater:			return ECharmCurse.ArmoredHeart;
		case ECharmCurse.LivreFree:			return ECharmCurse.TinyBladder;
		case ECharmCurse.TinyBladder:		return ECharmCurse.LivreFree;
		case ECharmCurse.Truffle:			return ECharmCurse.BaconExplosion;
		case ECharmCurse.BaconExplosion:	return ECharmCurse.Truffle;
		default:							return ECharmCurse.Nil;
		}
	}

	private static bool bValidItem(ECharmCurse eItem)
	{
		return eItem > ECharmCurse.Nil && eItem < ECharmCurse.Count;
	}

	private void Awake()
	{
		// A second instance removes only this component, and the first one stays as the singleton.
		if (s_poSingleton)
		{
			Destroy(this);
			return;
		}

		s_poSingleton = this;
	}
}
