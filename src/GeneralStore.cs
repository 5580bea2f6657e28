/*
 * Runs a Unity/NGUI shop screen that shows one of five catalogues (clothing, charms, power-ups,
 * upgrades or the real-money bank) as a table of StoreListItem rows. On enable it reads the chosen
 * catalogue from LeCryptMenuScreen. A coroutine waits for PersistentData to load, then sets the
 * title and builds the rows through vAddStoreListItem. Each row's list index is what PurchaseItem
 * and EquipItem later decode to find the price, the unlockable or the store product, so the build
 * order and the decode must stay in step. Bank failures and restores reload the whole scene as the
 * bank, carrying state through static fields on LeCryptMenuScreen.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class GeneralStore : CBaseComponent
{	
	/// <summary>
	/// None (-1) marks no choice; OnEnable maps it, and any other value below Clothes, to Bank.
	/// </summary>
	public enum eStoreType
	{
		None = -1,
		Clothes=0,
		Charms=1,
		PowerUps=2,
		Upgrades=3,
		Bank=4
	}
	
	/// <summary>
	/// Static, so every store instance shares it; OnEnable overwrites it from
	/// LeCryptMenuScreen.selectedStore, and every switch in this class reads it.
	/// </summary>
	private static eStoreType m_storeType = eStoreType.None;
	
	public UILabel					m_titleLabel;
	public UITable					m_itemTable;
	public GameObject				m_ListItemPrefab;
	public GameObject				m_CoinsButton;
	public GameObject				m_restorePurchasesButton;

	/// <summary>
	/// Rows in build order. A row's position here equals its list index, except in the upgrade and
	/// power-up lists, where the list index is the UpgradeManager index instead.
	/// </summary>
	private List<StoreListItem>		m_listItems = new List<StoreListItem>();
	/// <summary>
	/// Toggled by OnItemClicked: a first click sets it, and clicking the same object again clears
	/// it.
	/// </summary>
	private GameObject				m_lastSelectedItem;
	/// <summary>
	/// Instance copy of LeCryptMenuScreen.m_PreviousPurchaseFailed taken in OnEnable. When true,
	/// the bank shows only the not-available row, and InitializeBankList clears it afterwards.
	/// </summary>
	private bool					m_PreviousPurchaseFailed;
	
	/// <summary>
	/// Price tables are indexed by enum ordinal. PurchaseItem charges from the same tables that
	/// InitializeClothingList and InitializeCharmsList display, so each table needs at least as
	/// many entries as the rows that read it.
	/// </summary>
	public static int[]				m_PowerUpPrices = { 0, 2100, 2200, 2300, 2400, 2500 };
	public static int[]				m_HatPrices = { 0, 1125, 1125, 1125, 4050, 4050, 4050, 9500, 9500, 12150 };
	public static int[]				m_ClothesColorPrices = { 0, 1800, 450, 450, 450, 450, 720, 720, 1800, 720, 1800, 1125, 1125, 1125, 720, 1125, 1125, 1800, 720, 225 };
	public static int[]				m_SkinColorPrices = { 0, 1350, 400, 400, 400, 400, 675, 675, 1350, 675, 1350, 950, 950, 950, 675, 950, 950, 1350, 675, 180 };
	/// <summary>
	/// The first seven entries price single charms or curses and the last seven price the x5 packs,
	/// matching rows 0-6 and 7-13 built by InitializeCharmsList.
	/// </summary>
	public static int[]				m_CharmCursePrices = { 725, 725, 725, 725, 825, 1125, 1125, 3400, 3400, 3400, 3400, 3920, 5340, 5340 };
	
	public BoxCollider dragAreaCollider;
	public BoxCollider exitButtonCollider;
	
	public Transform table;
	
	public GameObject loadingOverlay;
	
	public GameObject ExitButton;

	/// <summary>
	/// Icon arrays run parallel to the price tables by ordinal; m_CharmCurseIcons is indexed by
	/// charm only, so a single row and its x5 row share one icon.
	/// </summary>
	public UISprite[] m_PowerUpIcons;
	public UISprite[] m_HatIcons;
	public UISprite[] m_ClothesColorIcons;
	public UISprite[] m_SkinColorIcons;
	public UISprite[] m_CharmCurseIcons;

	/// <summary>
	/// InitializeBankList searches these for the entry whose size equals a coin pack's size.
	/// </summary>
	public CoinPackIconDef[] m_CoinPackIcons;

	/// <summary>
	/// Runs on every activation. It re-reads the store type, moves the failure flag from the static
	/// into this instance and clears the static so the flag affects one load only, then builds the
	/// list asynchronously through vInitialize.
	/// </summary>
	void OnEnable ()
	{
		m_storeType = LeCryptMenuScreen.selectedStore;
		if ( m_storeType < eStoreType.Clothes )
			m_storeType = eStoreType.Bank;
		
		//temp so not clickable before loading done
		if ( m_CoinsButton )
		{
			// The coins button stays unclickable until vInitialize has built the list.
			m_CoinsButton.collider.enabled = false;
		}
		
		if ( m_storeType == eStoreType.Bank )
		{	
			// Only the bank listens for billing failures. OnDisable removes the handler for every
			// store type, which does nothing when the handler was never attached.
			GoogleIABManager.purchaseFailedEvent += purchaseFailed;
		}
		
		if ( m_restorePurchasesButton )
		{
			m_restorePurchasesButton.SetActive(false);
		}
		
		m_PreviousPurchaseFailed = LeCryptMenuScreen.m_PreviousPurchaseFailed;
		LeCryptMenuScreen.m_PreviousPurchaseFailed = false;

		StartCoroutine( vInitialize() );
	}
	
	void FreeCoins()
	{
		PersistentData.vAdjustCoins( 1234 );
	}
	
	/// <summary>
	/// Detaches the failure handler and destroys all rows, so the next OnEnable rebuilds the list
	/// from scratch.
	/// </summary>
	void OnDisable ()
	{
		GoogleIABManager.purchaseFailedEvent -= purchaseFailed;
		
		CleanupListItems();
	}
	
	/// <summary>
	/// Sets the static failure flag and reloads the scene as the bank. The new instance's OnEnable
	/// copies the flag, so the reloaded bank shows only the not-available row.
	/// </summary>
	void purchaseFailed( string error)
	{
		Debug.Log( "General Store purchase failed with error: " + error );
		
		if ( m_storeType == eStoreType.Bank )
		{
			LeCryptMenuScreen.m_PreviousPurchaseFailed = true;
			OpenLeBankMenu();
		}
		
	}
	
	/// <summary>
	/// Started by OnEnable. Yielding a plain value waits one frame, so the loop polls
	/// PersistentData.isLoaded each frame before any saved unlocks, coins or upgrades are read.
	/// Only after the list exists is the coins button enabled again and, if a bank reload asked for
	/// it, the fade from black played and its flag cleared.
	/// </summary>
	IEnumerator vInitialize()
	{
		while( !PersistentData.isLoaded )
			yield return true;
		
		//set up titles and descriptions etc.
		InitializeStoreTitle();
		
		//initialize the list items
		InitializeListItems();
		
		if ( m_CoinsButton )
			m_CoinsButton.collider.enabled = true;
		
		if ( LeCryptMenuScreen.openStoreWithFade == true )
		{
			FullscreenFade.FadeFromBlack(string.Empty, null);
			LeCryptMenuScreen.openStoreWithFade = false;
		}
	}
	
	/// <summary>
	/// Builds a localization key from the store type; for example, Charms gives "StoreTitleCharms".
	/// An unexpected type uses the key "Undefined".
	/// </summary>
	private void InitializeStoreTitle()
	{	
		string localizedTitleString = "StoreTitle";
		
		switch ( m_storeType )
		{
		case eStoreType.Clothes:
			localizedTitleString += "Clothes";
			break;
		case eStoreType.Charms:
			localizedTitleString += "Charms";
			break;
		case eStoreType.PowerUps:
			localizedTitleString += "PowerUps";
			break;
		case eStoreType.Upgrades:
			localizedTitleString += "Upgrades";
			break;
		case eStoreType.Bank:
			localizedTitleString += "Bank";
			break;
		default:
			localizedTitleString = "Undefined";
			break;
		}
		if ( m_titleLabel )
			m_titleLabel.text = Localization.instance.Get(localizedTitleString);
		
	}
	
	/// <summary>
	/// Dispatches to the builder for the current type, hides the template object once all copies
	/// exist, and lays out the table.
	/// </summary>
	private void InitializeListItems()
	{
		switch ( m_storeType )
		{
		case eStoreType.Clothes:
			InitializeClothingList();
			break;
		case eStoreType.Charms:
			InitializeCharmsList();
			break;
		case eStoreType.PowerUps:
			InitializePowerUpsList();
			break;
		case eStoreType.Upgrades:
			InitializeUpgradeList();
			break;
		case eStoreType.Bank:
			InitializeBankList();
			break;
		default:
			break;
		}//end switch
	
		m_ListItemPrefab.SetActive( false );
		m_itemTable.Reposition();
		
		// Gives any row whose m_store is still null a reference back to this store.
		for ( int i = 0; i < m_listItems.Count; i++ )
		{
			if ( m_listItems[i].m_store == null )
			{
				m_listItems[i].m_store = this;
			}
		}
	}
	
	/// <summary>
	/// Lays out rows as all hats, then all clothes colours, then skin colours without Black.
	/// PurchaseItem, EquipItem and the vReset helpers decode a row index by subtracting these group
	/// sizes in the same order. The PlayerPrefs flag is written every time this list is built.
	/// </summary>
	private void InitializeClothingList()
	{
		PlayerPrefs.SetInt("NewLeCryptClothes", 1);
		
		int itemCounter = 0;
		for ( int i = 0; i < (int)EHatType._Size; i++ )
		{
			EHatType eHatType = (EHatType)i;
			
			vAddStoreListItem( itemCounter );
			
			// The row index doubles as the list index that PurchaseItem and EquipItem decode.
			m_listItems[itemCounter].SetListIndex( itemCounter );
			m_listItems[itemCounter].SetLocked(false);
			m_listItems[itemCounter].SetPurchased(ClothingManager.fIsUnlocked(eHatType));
			m_listItems[itemCounter].SetName(ClothingManager.strGetName(eHatType));
			m_listItems[itemCounter].SetDescription(ClothingManager.strGetDesc(eHatType));
			m_listItems[itemCounter].SetPrice(m_HatPrices[i]);
			m_listItems[itemCounter].SetIcon(m_HatIcons[i]);
			
			itemCounter++;
		}
		
		
		for ( int i = 0; i < (int)EClothesColor._Size; i++ )
		{
			EClothesColor eClothesColor = (EClothesColor)i;
			
			vAddStoreListItem( itemCounter );
			
			m_listItems[itemCounter].SetListIndex( itemCounter );
			m_listItems[itemCounter].SetLocked(false);
			m_listItems[itemCounter].SetPurchased(ClothingManager.fIsUnlocked(eClothesColor));
			m_listItems[itemCounter].SetName(ClothingManager.strGetName(eClothesColor));
			m_listItems[itemCounter].SetDescription(ClothingManager.strGetDesc(eClothesColor));
			m_listItems[itemCounter].SetPrice(m_ClothesColorPrices[i]);
			m_listItems[itemCounter].SetIcon(m_ClothesColorIcons[i]);
			
			itemCounter++;
		}
		
		for ( int i = 0; i < (int)ESkinColor._Size; i++ )
		{
			//skip black option (don't need this one)
			ESkinColor eSkinColor = (ESkinColor)i;
			// A skipped colour creates no row, so itemCounter rather than i gives the row
			// position, while prices and icons are still looked up by the ordinal i.
			if ( eSkinColor == ESkinColor.Black )
				continue;
			
			vAddStoreListItem( itemCounter );
			
			m_listItems[itemCounter].SetListIndex( itemCounter );
			m_listItems[itemCounter].SetLocked(false);
			m_listItems[itemCounter].SetPurchased(ClothingManager.fIsUnlocked(eSkinColor));
			m_listItems[itemCounter].SetName(ClothingManager.strGetName(eSkinColor));
			m_listItems[itemCounter].SetDescription(ClothingManager.strGetDesc(eSkinColor));
			m_listItems[itemCounter].SetPrice(m_SkinColorPrices[i]);
			m_listItems[itemCounter].SetIcon(m_SkinColorIcons[i]);
			
			itemCounter++;
		}
		
		// These run after all rows exist because they index into m_listItems. With no argument,
		// each one reads the equipped variant from PlayerPrefs.
		vResetEquippableHats();
		vResetEquippableClothes();
		vResetEquippableSkins();
	}
	
	/// <summary>
	/// Builds a fixed 14 rows. Indices 0-6 are single purchases of charm ordinals 0-6. Indices 7-13
	/// repeat the same seven with " x5" appended, showing the same count and maxed state, and
	/// priced from the second half of m_CharmCursePrices.
	/// </summary>
	private void InitializeCharmsList()
	{
		PlayerPrefs.SetInt("NewLeCryptCharms", 1);
		
		int i;
		for ( i = 0; i < 7; i++ )
		{
			ECharmCurse eCharm = (ECharmCurse)i;
			
			vAddStoreListItem( i );
			
			m_listItems[i].SetListIndex( i );
			m_listItems[i].SetPurchased(CharmCurseManager.bItemMaxed(eCharm));
			m_listItems[i].SetName(CharmCurseManager.strGetName(eCharm));
			m_listItems[i].SetDescription(CharmCurseManager.strGetDesc(eCharm));
			m_listItems[i].SetCount(CharmCurseManager.nGetCount(eCharm));
			m_listItems[i].SetPrice(m_CharmCursePrices[i]);
			m_listItems[i].SetIcon(m_CharmCurseIcons[i]);
		}
		
		for ( i = 0; i < 7; i++ )
		{
			// Offset by 7 so the x5 row for charm i sits at i+7, which PurchaseItem relies on when
			// it subtracts 7.
			int itemCounter = i+7;
			ECharmCurse eCharm = (ECharmCurse)i;
			
			vAddStoreListItem( itemCounter );
			
			m_listItems[itemCounter].SetListIndex( itemCounter );
			m_listItems[itemCounter].SetPurchased(CharmCurseManager.bItemMaxed(eCharm));
			m_listItems[itemCounter].SetName(CharmCurseManager.strGetName(eCharm)+" x5");
			m_listItems[itemCounter].SetDescription(CharmCurseManager.strGetDesc(eCharm));
			m_listItems[itemCounter].SetCount(CharmCurseManager.nGetCount(eCharm));
			m_listItems[itemCounter].SetPrice(m_CharmCursePrices[itemCounter]);
			m_listItems[itemCounter].SetIcon(m_CharmCurseIcons[i]);
		}
	}
	
	/// <summary>
	/// Mirrors BatsStoreKitEventListener.Products: row i is product i and its object is named by
	/// the SKU, so PurchaseItem uses the row's list index directly as the product index. If
	/// products are null or empty, or the last purchase failed, a single text-only row says IAP is
	/// unavailable.
	/// </summary>
	private void InitializeBankList()
	{
		//create as many store items as there are store products
		//take values from bats store kit event listener
		if ( 
				(BatsStoreKitEventListener.Products != null) && 
				(BatsStoreKitEventListener.Products.Count > 0) &&
			 (!m_PreviousPurchaseFailed)
		)
		{	
			int itemCount = BatsStoreKitEventListener.Products.Count;
			
			for ( int i = 0; i < itemCount; i++ )
			{
				vAddStoreListItem( i );
				
				m_listItems[i].SetListIndex(i);
				m_listItems[i].SetName(BatsStoreKitEventListener.Products[i].Name);
				m_listItems[i].SetObjectName(BatsStoreKitEventListener.Products[i].SKU);
				m_listItems[i].SetDescription(BatsStoreKitEventListener.Products[i].Desc);
				string price = BatsStoreKitEventListener.Products[i].Price;
				string euros = Localization.instance.Get("UnitsEuroMoney");
				// The first character is compared by its code. On a match it is replaced by the
				// localized UnitsEuroMoney text and the rest of the price is kept, so "€0.99"
				// shows that text followed by "0.99".
				if ( price[0] == 8364 )
				{	//its a euro sign
					price = euros + price.Substring(1, price.Length-1);
				}
				m_listItems[i].SetPrice(price);
				
				//check against id values to see what type of thing this is
				int coinPackSize = BatsStoreKitEventListener.GetCoinPackSize( BatsStoreKitEventListener.Products[i].SKU );
				string iapUpgradeName = BatsStoreKitEventListener.GetIAPUpgradeName( BatsStoreKitEventListener.Products[i].SKU );

				ContentPack iapContentPack = BatsStoreKitEventListener.GetIAPContentPack( BatsStoreKitEventListener.Products[i].SKU );
				
				//coin packs
				if ( coinPackSize != 0 )
				{
					// Matches only on exact equality with m_UsedWhenSizeAtOrBelow and takes the
					// first hit, so a size with no equal entry leaves the row without an icon.
					// Coin-pack rows are always shown as not purchased.
					foreach ( CoinPackIconDef def in m_CoinPackIcons )
					{
						if ( coinPackSize == def.m_UsedWhenSizeAtOrBelow )
						{
							m_listItems[i].SetIcon( def.m_CoinPackIcon );
							break;
						}	
					}
					
					m_listItems[i].SetPurchased( false );
				}	
				else if ( iapUpgradeName != string.Empty )
				{
					// Registers this row with the listener under the product's SKU.
					BatsStoreKitEventListener.SetIAPStoreItem( BatsStoreKitEventListener.Products[i].SKU, m_listItems[i] );
					
					Upgrade upgrade = UpgradeManager.poGetUpgrade(iapUpgradeName);
					
					if ( upgrade != null )
					{
						int cost = UpgradeManager.nGetUpgradeCost(upgrade);
						
						//list item isn't for sale
						if ( cost <= 0 )
						{
							//set the state in the list item
							if ( upgrade.m_Levels.Length > 1 )
							{
								m_listItems[i].SetMaxed(true);
							}
							else
							{
								m_listItems[i].SetPurchased(true);
							}
						}
						//list item for sale
						else
						{
							m_listItems[i].SetMaxed(false);
							m_listItems[i].SetPurchased(false);
						}					
						
						UISprite  icon = upgrade.m_Icon;
						m_listItems[i].SetIcon( icon );
						
					
					}
				}
				else if ( iapContentPack != null )
				{
					m_listItems[i].SetIcon(iapContentPack.Icon);
					
					// fShouldDisable is checked first, so a pack for which both checks hold shows
					// as purchased with no warning.
					if ( iapContentPack.fShouldDisable() )
					{
						//set item as bought and dull out the icon
						m_listItems[i].SetPurchased( true );
						m_listItems[i].SetWarning( false );
					}
					else if ( iapContentPack.fShouldWarn() )
					{
						//turn the icon red and prevent the item being bought
						m_listItems[i].SetPurchased( false );
						m_listItems[i].SetWarning( true );	
					}
					else
					{
						//just leave it as normal - allow purchasing
						m_listItems[i].SetPurchased( false );
						m_listItems[i].SetWarning( false );
					}
				}
			}
		}
		else //products not available
		{	
			// The fallback row always uses index 0, and padding that index gives the object name
			// "00 IAPNotAvailable".
			int itemCount = 0;
			vAddStoreListItem( 0 );
			
			m_listItems[itemCount].SetListIndex(itemCount);
			m_listItems[itemCount].SetName(Localization.instance.Get("IAPNotAvailable"));
			m_listItems[itemCount].SetObjectName(string.Format("{0} IAPNotAvailable", itemCount.ToString().PadLeft(2, '0' )));
			m_listItems[itemCount].SetDescription(Localization.instance.Get("IAPNotAvailableDescription"));
			m_listItems[itemCount].SetPrice(string.Empty);
			m_listItems[itemCount].SetTextOnly(true);
			m_listItems[itemCount].SetPurchased(false);
			m_listItems[itemCount].SetActivated(true);
		}
		
		// Clears the instance copy so a failure suppresses the product list for this one build
		// only.
		m_PreviousPurchaseFailed = false;
	}
	
	/// <summary>
	/// Lists every upgrade that is neither a power-up nor an IAP upgrade. Each row's list index is
	/// the UpgradeManager index i, not the row position, so PurchaseItem and the lock refresh can
	/// fetch the upgrade back with poGetUpgrade.
	/// </summary>
	private void InitializeUpgradeList()
	{
		int numberOfUpgrades = UpgradeManager.nGetUpgrades();
		int itemCounter = 0;
		
		for ( int i = 0; i < numberOfUpgrades; i++ )
		{		
			Upgrade upgrade = UpgradeManager.poGetUpgrade(i);
			
			//restrict to non powerups
			if ( upgrade.m_IsPowerup || upgrade.m_IsIAP )
				continue;
			
			vAddStoreListItem( itemCounter );
			
			m_listItems[itemCounter].SetListIndex( i );
			
			bool itemLocked = UpgradeManager.bUpgradeLocked(upgrade);
			
			m_listItems[itemCounter].SetLocked( itemLocked );
			
			string nameString = UpgradeManager.szGetUpgradeNameText(upgrade);
			
			m_listItems[itemCounter].SetName(nameString );
			
			string descString = UpgradeManager.szGetNextUpgradeLevelText(upgrade);
			m_listItems[itemCounter].SetDescription( descString );
						
			int cost = UpgradeManager.nGetUpgradeCost(upgrade);
			m_listItems[itemCounter].SetPrice( cost );
			// A single-level upgrade with no cost left shows as purchased. Otherwise the row is
			// maxed exactly when the cost is zero or less, as for a three-level upgrade at its
			// last level.
			if ( ( cost <= 0 ) && ( upgrade.m_Levels.Length == 1 ) )
			{
				//set the state in the list item
				m_listItems[itemCounter].SetPurchased(true);
			}
			else
			{
				m_listItems[itemCounter].SetMaxed(( cost <= 0 ) );
			}
			
			UISprite  icon = upgrade.m_Icon;
			m_listItems[itemCounter].SetIcon( icon );
			
			itemCounter++;
		}
	}
	
	/// <summary>
	/// Works like the upgrade list but keeps only power-ups. It sets no locked or purchased state;
	/// a row is marked maxed when its cost is zero or less.
	/// </summary>
	private void InitializePowerUpsList()
	{
		int numberOfUpgrades = UpgradeManager.nGetUpgrades();
		int itemCounter = 0;
		
		for ( int i = 0; i < numberOfUpgrades; i++ )
		{	
			Upgrade upgrade = UpgradeManager.poGetUpgrade(i);
			
			//filter to powerups only
			if ( !upgrade.m_IsPowerup )
				continue;
			
			vAddStoreListItem( itemCounter );
		
			m_listItems[itemCounter].SetListIndex( i );
			
			string nameString = UpgradeManager.szGetUpgradeNameText(upgrade);
			string descString = UpgradeManager.szGetNextUpgradeLevelText(upgrade);
			
			m_listItems[itemCounter].SetName(nameString );
			m_listItems[itemCounter].SetDescription( descString );
						
			int cost = UpgradeManager.nGetUpgradeCost(upgrade);
			m_listItems[itemCounter].SetPrice( cost );
			m_listItems[itemCounter].SetMaxed(( cost <= 0 ) );
			
			UISprite  icon = upgrade.m_Icon;
			m_listItems[itemCounter].SetIcon( icon );
			
			itemCounter++;
		}
	}
	
	/// <summary>
	/// Deactivates each row, then destroys it immediately so none remain under the table when the
	/// next enable rebuilds the list. Null or already destroyed entries are skipped, and the list
	/// is then emptied and shrunk.
	/// </summary>
	private void CleanupListItems()
	{
		for ( int i = 0; i < m_listItems.Count; i++ )
		{
			StoreListItem item = m_listItems[i];
			if (item) {
				item.OnActivate(false);
				NGUITools.DestroyImmediate( item.gameObject );
			}
		}
		
		m_listItems.Clear();
		m_listItems.TrimExcess();
	}
	
	/// <summary>
	/// Turns every input path on or off together: buy buttons, drag area, exit collider and each
	/// table child's BoxCollider. The loading overlay is shown exactly while input is off.
	/// </summary>
	private void toggleListItemsActivate(bool p_active)
	{
		for ( int i = 0; i < m_listItems.Count; i++ )
		{
			StoreListItem item = m_listItems[i];
			if (item)
				item.toggleBuyButton(p_active);
		}
		
		if (dragAreaCollider)
			dragAreaCollider.enabled = p_active;
		
		if (exitButtonCollider)
			exitButtonCollider.enabled = p_active;
		
		if (table)
		{
			for (int i = 0; i < table.childCount; i++)
			{
				BoxCollider collider = table.GetChild(i).GetComponent<BoxCollider>();
				if (collider)
					collider.enabled = p_active;
			}
		}
		
		if (loadingOverlay)
			loadingOverlay.SetActive(!p_active);
	}
	
	/// <summary>
	/// Public entry that turns all store input back on.
	/// </summary>
	public void enableListItemsBuy()
	{
		toggleListItemsActivate(true);
	}
	
	/// <summary>
	/// Sets the shared type, but OnEnable replaces it with LeCryptMenuScreen.selectedStore, so the
	/// value lasts only until the next enable.
	/// </summary>
	public static void OpenStore(eStoreType type)
	{
		m_storeType = type;
	}
	
	void OnSelectionChange (string selection)
	{
		
	}	
	
	void SetAllItemsPurchasedState (bool state)
	{
		for ( int i = 0; i < m_listItems.Count; i++ )
		{
			StoreListItem item = m_listItems[i];
			
			item.SetPurchased( state );
		}
	}
	
	/// <summary>
	/// go is the buy button, and its parent carries the StoreListItem. Coins are deducted here
	/// using the price tables or UpgradeManager costs. The save at the end runs on every path
	/// except the two error returns in the clothing branch.
	/// </summary>
	void PurchaseItem ( GameObject go )
	{
		StoreListItem item = go.transform.parent.GetComponent<StoreListItem>();
		
		if ( item != null )
		{
			//clothing, powerups, upgrades require object name/index for lookup
			if ( item.GetShouldSendToBank() )
			{
				OpenLeBankMenu();
			}
			else
			{
				switch (m_storeType)
				{
				// Decodes the row by group: with H hats and C clothes colours, index H+2 becomes
				// clothes colour 2 and index H+C+1 becomes skin ordinal 1.
				case eStoreType.Clothes:
					//chk list index and do something
					int listIndex = item.GetListIndex();
					
					//its a hat
					if ( listIndex < (int)EHatType._Size )
					{
						item.SetPurchased(true);
						item.SetEquippable(true);
						
						//need to take the coins off
						PersistentData.vAdjustCoins( -m_HatPrices[listIndex] );
						
						EHatType eHat = (EHatType)listIndex;
						ClothingManager.vUnlock(eHat);
						
						Debug.Log ("Unlocking " + eHat.ToString());
					}
					else //its a clothes colour
					{
						//subtract for the hats
						listIndex -= (int)EHatType._Size;
						
						//its a clothes colour
						if ( listIndex < (int)EClothesColor._Size )
						{
							item.SetPurchased(true);
							item.SetEquippable(true);
							
							//need to take the coins off
							PersistentData.vAdjustCoins( -m_ClothesColorPrices[listIndex] );
							
							EClothesColor eClothesColor = (EClothesColor)listIndex;
							ClothingManager.vUnlock(eClothesColor);
							
							Debug.Log ("Unlocking " + eClothesColor.ToString());
							
						}
						else //its a skin colour
						{
							//subtract for the clothescolor
							listIndex -= (int)EClothesColor._Size;
						
							//its a skin colour
							if ( listIndex < (int)ESkinColor._Size )
							{	
								item.SetPurchased(true);
								item.SetEquippable(true);
								
								//need to take the coins off
								PersistentData.vAdjustCoins( -m_SkinColorPrices[listIndex] );
								
								ESkinColor eSkinColor = (ESkinColor)listIndex;
								ClothingManager.vUnlock(eSkinColor);
								
								Debug.Log ("Unlocking " + eSkinColor.ToString());
							}
							else
							{
								Debug.LogError("Attempting to unlock item with #"+item.GetListIndex());
								return;
							}
						}	
					}
					
						
				
					break;
				
				case eStoreType.Charms:
					listIndex = item.GetListIndex();
					
					int quantity = 1;
					
					// Rows 7-13 are the x5 packs. For example, row 9 gives quantity 5 and charm 2,
					// while the price uses the undecoded row: m_CharmCursePrices[9] = 3400.
					if ( listIndex >= 7 ) //it's a multiple
					{
						quantity = 5;
						listIndex -= 7;
					}
					
					if ( listIndex < 7 )
					{
						
						ECharmCurse eCharm = (ECharmCurse)listIndex;
						
						//take the coins off
						PersistentData.vAdjustCoins( -m_CharmCursePrices[item.GetListIndex()] );
						
						//increment in character save data - how many does the player have...
						CharmCurseManager.vIncrementItem((ECharmCurse)listIndex,quantity);
						
						Stat stat = null;
						if ( CharmCurseManager.bIsCharm((ECharmCurse)listIndex) )
						{
							// The purchase stat grows by the quantity bought and is split by
							// whether the item is a charm or a curse.
							StatManager.vAdjustStat( ref stat, EStat.PurchasedCharm, quantity );
						}
						else
						{
							StatManager.vAdjustStat( ref stat, EStat.PurchasedCurse, quantity );
						}
						
						// Refreshes both the single and the x5 row of the same charm, since both
						// show one shared count and maxed state.
						m_listItems[listIndex].SetCount(CharmCurseManager.nGetCount(eCharm));
						
						m_listItems[listIndex+7].SetCount(CharmCurseManager.nGetCount(eCharm));
						
						m_listItems[listIndex].SetPurchased(CharmCurseManager.bItemMaxed((ECharmCurse)listIndex));
						m_listItems[listIndex+7].SetPurchased(CharmCurseManager.bItemMaxed((ECharmCurse)listIndex));
						
					}		
					break;
					
				case eStoreType.PowerUps:
				case eStoreType.Upgrades:
					
					// Here the list index is the UpgradeManager index stored when the list was
					// built.
					listIndex = item.GetListIndex();
					
					Upgrade upgrade = UpgradeManager.poGetUpgrade(listIndex);
			
					// Cost is read before acquiring, to charge for the current level, and read
					// again afterwards to show the next level's price.
					int cost = UpgradeManager.nGetUpgradeCost(upgrade);
					
					PersistentData.vAdjustCoins( -cost );
					
					UpgradeManager.vAcquireUpgrade(upgrade);
					
					//update the next level description
					cost = UpgradeManager.nGetUpgradeCost(upgrade);
					
					item.SetPrice(cost);
					
					string nextLevelString = UpgradeManager.szGetNextUpgradeLevelText(upgrade);
					
					item.SetDescription( nextLevelString );
					
					if ( upgrade.m_Levels.Length == 1 ) //last level
					{
						item.SetPurchased(true);
					}
					else
					{
						item.SetMaxed((cost <= 0));
					}
					
					//refresh the locked items lock icon
					for ( int i = 0; i < m_listItems.Count; i++ )
					{		
						// Buying one upgrade can change whether others are locked, so every row's
						// lock state is re-queried from its own upgrade.
						Upgrade lockedCandidate = UpgradeManager.poGetUpgrade(m_listItems[i].GetListIndex());
						
						m_listItems[i].SetLocked( UpgradeManager.bUpgradeLocked(lockedCandidate) );
					}
					
					// Logs the upgrade's lookup name joined to its new level number.
					FlurryAgent.Instance.logEvent("Purchased", new Dictionary<string, string> { { "Item", upgrade.m_Lookup + (upgrade.nGetLevel()).ToString() } });
			
					break;
					
				// The bank row index is the product index. The callback captures it and, on
				// success, marks the row purchased and reloads the bank only for upgrade SKUs;
				// other products get no store-side change here.
				case eStoreType.Bank:
					
					//nPurchased represents the element number containing the purchased item
					int nPurchased = item.GetListIndex();
					
					//totally ignore if there are no products available
					if ( BatsStoreKitEventListener.Products.Count > 0 )
					{	
						Callback<bool> purchaseCallback = delegate(bool t_fSuccess) {
							// after we've purchased something, the upgrade will belong in the player's inventory
							// if so, mark the upgrade item as purchased within the store
							if (t_fSuccess == true)
							{
								if (!string.IsNullOrEmpty(BatsStoreKitEventListener.GetIAPUpgradeName(BatsStoreKitEventListener.Products[nPurchased].SKU))) {
									m_listItems[nPurchased].SetPurchased(true);
									OpenLeBankMenu();
								}
							}
						};
	                    BatsStoreKitEventListener.vPurchaseItem(BatsStoreKitEventListener.Products[nPurchased].SKU, purchaseCallback);
					}
					else
					{
						OpenLeBankMenu();
					}
					break;
				default:
					break;	
				}//end switch
			}
		}
		PersistentData.vSave();
	}
	
	/// <summary>
	/// Decodes the row index the same way as PurchaseItem and applies the variant to the player by
	/// enum name. It then resets that group so only the chosen row shows as equipped. Acts only in
	/// the Clothes store.
	/// </summary>
	void EquipItem ( GameObject go )
	{
		StoreListItem item = go.transform.parent.GetComponent<StoreListItem>();
		
		if ( item != null && m_storeType == eStoreType.Clothes )
		{
			//chk list index and do something
			int listIndex = item.GetListIndex();
					
			//its a hat
			if ( listIndex < (int)EHatType._Size )
			{
				//need to select this hat for the player
				//for now in the same order as the enum IS the list index
				LeVamp.poGetInstance().vSetHatVariant( ((EHatType)listIndex).ToString() );
				
				vResetEquippableHats( (EHatType)listIndex );
				
				//equipped therefore not equippable
				item.SetEquippable(false);
			}
			else //its a clothes colour
			{
				//subtract for the hats
				listIndex -= (int)EHatType._Size;
				
				//its a clothes colour
				if ( listIndex < (int)EClothesColor._Size )
				{
					//need to select this clothes colour for the player
					LeVamp.poGetInstance().vSetClothingVariant( ((EClothesColor)listIndex).ToString() );
					
					vResetEquippableClothes( (EClothesColor)listIndex );
					
					//equipped therefore not equippable
					item.SetEquippable(false);
				}
				else //its a skin colour
				{
					//subtract for the clothescolor
					listIndex -= (int)EClothesColor._Size;
				
					//its a skin colour
					if ( listIndex < (int)ESkinColor._Size )
					{	
						//need to select this skin colour for the player
						LeVamp.poGetInstance().vSetSkinVariant( ((ESkinColor)listIndex).ToString() );
						
						vResetEquippableSkins( (ESkinColor)listIndex );
						
						//equipped therefore not equippable
						item.SetEquippable(false);
					}
					else
					{
						Debug.LogError("Attempting to equip item with #"+item.GetListIndex());
						return;
					}
				}	
			}
		}
		
	}
	
	
	//pass no param if retrieving current equipped item from the number saved to the player - needed at the restart
	//pass in param if setting an item as equipped - not necessary to query the prefs if new, but can if needed
	private void vResetEquippableHats( EHatType p_eEquipped = EHatType.Nil)
	{
		// Acts only in the Clothes store, where m_listItems holds the clothing layout. Enum.Parse
		// throws on a saved name that is not a member of the enum, and the catch turns that into
		// Nil.
		if ( m_storeType == eStoreType.Clothes )
		{
			
			//if nil then query player prefs for current
			if ( p_eEquipped == EHatType.Nil )
			{
				try {
					p_eEquipped = (EHatType)Enum.Parse(typeof(EHatType), PlayerPrefs.GetString("m_HatVariant", "Normal" ));
				}
				catch {
					p_eEquipped = EHatType.Nil;
				}	
			}
			
			for ( int i = 0; i < (int)EHatType._Size; i++ )
			{
				EHatType eType = (EHatType)i;
				StoreListItem item = m_listItems[i];

				// The chosen hat is marked equipped and not equippable; every other hat is
				// equippable only if unlocked.
				if ( eType == p_eEquipped )
				{
					item.SetEquipped(true);
					item.SetEquippable(false);
				}
				else
				{
					item.SetEquipped(false);
					
					//current one and non-unlocked themes are mutually exclusive
					//therefore if this one is unlocked it should be equippable
					item.SetEquippable(ClothingManager.fIsUnlocked(eType));
				}
			}
		}
	}
	
	/// <summary>
	/// Same steps as vResetEquippableHats, applied to the clothes-colour rows that start right
	/// after the hat rows.
	/// </summary>
	private void vResetEquippableClothes( EClothesColor p_eEquipped = EClothesColor.Nil)
	{
		if ( m_storeType == eStoreType.Clothes )
		{	
			//if nil then query player prefs for current
			if ( p_eEquipped == EClothesColor.Nil )
			{
				try {
					p_eEquipped = (EClothesColor)Enum.Parse(typeof(EClothesColor), PlayerPrefs.GetString("m_ClothesVariant", "Normal" ));
				}
				catch {
					p_eEquipped = EClothesColor.Nil;
				}	
			}
			
			for ( int i = 0; i < (int)EClothesColor._Size; i++ )
			{
				EClothesColor eType = (EClothesColor)i;
				
				//clothes start at number 10 in the list (after the hats)
				StoreListItem item = m_listItems[i+(int)EHatType._Size];

				if ( eType == p_eEquipped )
				{
					item.SetEquipped(true);
					item.SetEquippable(false);
				}
				else
				{
					item.SetEquipped(false);
					
					//current one and non-unlocked themes are mutually exclusive
					//therefore if this one is unlocked it should be equippable
					item.SetEquippable(ClothingManager.fIsUnlocked(eType));
				}
			}
		}
	}
	
/// <summary>
/// Same steps for skins. Each row is found by adding both earlier group sizes to the ordinal, and
/// Black is skipped as in the list builder.
/// </summary>
private void vResetEquippableSkins( ESkinColor p_eEquipped = ESkinColor.Nil)
	{
		if ( m_storeType == eStoreType.Clothes )
		{	
			//if nil then query player prefs for current
			if ( p_eEquipped == ESkinColor.Nil )
			{
				try {
					p_eEquipped = (ESkinColor)Enum.Parse(typeof(ESkinColor), PlayerPrefs.GetString("m_SkinVariant", "Normal" ));
				}
				catch {
					p_eEquipped = ESkinColor.Nil;
				}	
			}
			
			for ( int i = 0; i < (int)ESkinColor._Size; i++ )
			{
				//skin colour black is not used so no point having on screen either
				ESkinColor eType = (ESkinColor)i;
				if ( eType == ESkinColor.Black )
					continue;
				
				//skins start at number 10 + 20 in the list (after the hats and clothes)
				StoreListItem item = m_listItems[i+(int)EHatType._Size+(int)EClothesColor._Size];

				if ( eType == p_eEquipped )
				{
					item.SetEquipped(true);
					item.SetEquippable(false);
				}
				else
				{
					item.SetEquipped(false);
					
					//current one and non-unlocked themes are mutually exclusive
					//therefore if this one is unlocked it should be equippable
					item.SetEquippable(ClothingManager.fIsUnlocked(eType));
				}
			}
		}
	}
	
	/// <summary>
	/// Fades to black, passing this object and the name of ReloadStoreAsBankMenu, the method that
	/// swaps the scene.
	/// </summary>
	private void OpenLeBankMenu()
	{
		FullscreenFade.FadeToBlack( "ReloadStoreAsBankMenu", gameObject );
	}
	
	/// <summary>
	/// Unloads whichever store scene is loaded. It then sets the static selection and fade flag
	/// before loading the clipping store scene, so the new instance's OnEnable opens the bank and
	/// vInitialize fades in.
	/// </summary>
	void ReloadStoreAsBankMenu()
	{
		if ( SceneManager.isSceneLoaded( "GeneralStoreWithClipping" ) )
			SceneManager.UnloadScene( "GeneralStoreWithClipping" );
		else if ( SceneManager.isSceneLoaded( "GeneralStore" ) )
			SceneManager.UnloadScene( "GeneralStore" );
		
		LeCryptMenuScreen.selectedStore = eStoreType.Bank;
		LeCryptMenuScreen.openStoreWithFade = true;
		
		SceneManager.LoadScene( "GeneralStoreWithClipping" );
	}
	
	/// <summary>
	/// Restores front-end music and asks the main menu to open the LeCrypt menu. It then loads
	/// Frontend, unloads whichever store scene is loaded and switches to the menu camera.
	/// </summary>
	void ExitButtonPressed()
	{
		AudioManager.vFadeInLoopingMusicCue(AudioManager.LoopingMusicCue.FrontEnd, 1.0f);
		
		MainMenuScreen.AutoOpenLeCryptMenu();
		SceneManager.LoadScene("Frontend");
		if ( SceneManager.isSceneLoaded("GeneralStoreWithClipping") )
			SceneManager.UnloadScene("GeneralStoreWithClipping");
		else if ( SceneManager.isSceneLoaded("GeneralStore") )
			SceneManager.UnloadScene("GeneralStore");
		
		CameraManager.Instance().SetActiveCamera("Menu Camera");
	}
	
	/// <summary>
	/// Clicking a new object selects it, and clicking the selected one again clears the selection;
	/// GetLastSelectedListItem returns the result.
	/// </summary>
	void OnItemClicked (GameObject go)
	{
		if ( m_lastSelectedItem != go )
		{
			m_lastSelectedItem = go;
		}
		else
		{
			m_lastSelectedItem = null;
		}
		
		UICheckbox cb = go.GetComponent<UICheckbox>();
		StoreListItem item = go.GetComponent<StoreListItem>();
		if ( cb && item )
		{
			switch ( m_storeType )
			{
				case eStoreType.Clothes:
					break;
				case eStoreType.Charms:
					break;
				case eStoreType.PowerUps:
				case eStoreType.Upgrades:
					break;
				case eStoreType.Bank:
					break;
				default:
					break;
			}
		}
	}
	
	public GameObject GetLastSelectedListItem()
	{
		return m_lastSelectedItem;
	}
	
	/// <summary>
	/// Creates a row only when i is past the end of the list, so a call with i equal to Count
	/// appends one and lower indices reuse existing rows. Each call adds at most one row, so
	/// callers pass indices in order starting from the current Count.
	/// </summary>
	private void vAddStoreListItem( int i )
	{
		if ( i+1 > m_listItems.Count )
		{
			GameObject go = NGUITools.AddChild( m_itemTable.gameObject, m_ListItemPrefab );
			if (go)
			{
				// Adding 10 names row 0 "10" and keeps names two digits long up to row 89, so
				// their string order follows the index.
				go.name = (i+10).ToString();		//first stat will be level 10
				
				StoreListItem putupItem = go.GetComponent<StoreListItem>();
				if (putupItem)
				{
					putupItem.vSetGeneralStore(this);
					m_listItems.Add( putupItem );
				}	
				
				go.SetActive(true);
			}
			
			m_itemTable.Reposition();
		}
	}
	
	/// <summary>
	/// Keeps the clicked object as the restore button if none was assigned, asks the listener to
	/// query the inventory, then reloads the scene as the bank.
	/// </summary>
	private void RestoreButtonClicked( GameObject sender)
	{
		if ( m_restorePurchasesButton == null )
		{
			m_restorePurchasesButton = sender;
		}
		BatsStoreKitEventListener.vQueryInventory();
		
		OpenLeBankMenu();
	}
	
	
	
#region UNITY CALLBACKS
	/// <summary>
	/// Unity reports the Android back button as Escape. This sends OnClick to the exit button, so
	/// back goes through the same handler as a tap.
	/// </summary>
	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
	  	{
			ExitButton.SendMessage("OnClick");
	  	}
	}
#endregion
}
