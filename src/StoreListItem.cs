/*
 * Drives one row of a store list. Setters record name, price, lock, purchase, equip and count
 * state into flags and raise m_bHasChanged. Update then applies all of those flags to the labels,
 * buttons and sprites in one pass. Update also marks the row again when PersistentData.nCoins
 * changes, so the buy button text and coin icon follow the player's balance. Activation requested
 * through SetActivated is deferred to that same pass, which syncs the checkbox, calls OnActivate
 * and plays the row's tween. OnActivate and toggleBuyButton read m_store without a null check, so
 * vSetGeneralStore or the inspector must set it first.
 */
using UnityEngine;

public class StoreListItem : CBaseComponent {
	public UILabel m_name;
	public UILabel m_description;
	public UILabel m_price;
	public UISprite m_icon;
	public UISlicedSprite m_backgroundUnselected;
	public UIButton m_buyButton;
	public UILabel m_buyLabel;
	public UILabel m_buyCoinLabel;
	public UISprite m_buyCoinIcon;
	public UISprite m_coinSprite;
	public UIButton m_equipButton;
	public UILabel m_equipLabel;
	public UILabel m_warningLabel;
	public UILabel m_charmLabel;
	
	public Color m_lockedTextColor = Color.red;
	public Color m_unlockedTextColor = Color.white;
	
	public GeneralStore m_store;
	private const string c_buyButtonTextLookupBuy = "StoreBuy";
	private const string c_buyButtonTextLookupGet = "StoreGet";
	private const string c_priceTextLookupLocked = "StoreLocked";
	private const string c_priceTextLookupMaxed = "StoreMaximumLevel";
	private const string c_priceTextLookupPurchased = "StorePurchased";
	private const string c_priceTextLookupEquipped = "StoreEquipped";
	private const string c_equipButtonTextLookup = "StoreEquip";
	private const string c_warningTextLookup = "StoreWarning";
	private const string c_haveTextLookup = "RejuvMenuHave";
	
	/// <summary>
	/// Stays -1 until SetListIndex assigns a position; this class only hands it back through
	/// GetListIndex.
	/// </summary>
	private int m_listIndex = -1;
	
	/// <summary>
	/// Only the int SetPrice overload stores a nonzero price. The float and string overloads reset
	/// it to 0, so Update treats the item as costing nothing when comparing coins and does not
	/// rewrite the price text.
	/// </summary>
	private int m_nPrice = 0;
	private bool m_bPurchased = false;
	private bool m_bWarning = false;
	private bool m_bCharms = false;
	private bool m_bEquipped = false;
	private bool m_bEquippable = false;
	private bool m_bMaxed = false;
	private bool m_bLocked = false;
	private bool m_bTextOnly = false;
	/// <summary>
	/// SetActivated stores the request in these two fields. Update applies it on its next refresh
	/// and then clears m_bSetActivated.
	/// </summary>
	private bool m_bSetActivated = false;
	private bool m_bNewActivatedState = false;
	
	/// <summary>
	/// Dirty flag raised by every setter except SetObjectName and SetListIndex, and by a change in
	/// the coin balance; Update consumes it once per refresh.
	/// </summary>
	private bool m_bHasChanged = false;
	private bool m_bActivated = false;
	
	private int m_nPlayerCoins = 0;
	
	private int m_nCharmCount;
	
	public bool GetActivated() {
		return m_bActivated;
	}
	
	/// <summary>
	/// Points the UIButtonMessage on the buy and equip buttons at the store's GameObject, so their
	/// clicks are sent there; both buttons must carry that component.
	/// </summary>
	public void vSetGeneralStore( GeneralStore p_Store ) {
		m_store = p_Store;
		( m_buyButton.GetComponent(typeof(UIButtonMessage)) as UIButtonMessage ).target = p_Store.gameObject;
		( m_equipButton.GetComponent(typeof(UIButtonMessage)) as UIButtonMessage ).target = p_Store.gameObject;
	}
	
	void Start()
	{
		m_nPlayerCoins = PersistentData.nCoins;
		
		UICheckbox checkbox = GetComponent<UICheckbox>();
		// Rebinds the checkbox's radio group to the store's item table, so checking one row
		// unchecks the other rows in that table.
		if (checkbox != null && m_store != null && m_store.m_itemTable.transform != null && checkbox.radioButtonRoot != m_store.m_itemTable.transform)
		{
			checkbox.radioButtonRoot = m_store.m_itemTable.transform;
		}
	}
	
	void Update()
	{
		int nPlayerCoins = PersistentData.nCoins;
		
		// The balance is compared only while no refresh is pending. If one is pending, that pass
		// uses nPlayerCoins directly, and the stale m_nPlayerCoins triggers one more refresh on
		// the following frame.
		if (!m_bHasChanged && m_nPlayerCoins != nPlayerCoins)
		{
			m_nPlayerCoins = nPlayerCoins;
			m_bHasChanged = true;
		}
		
		if (m_bHasChanged)
		{
			m_bHasChanged = false;
			
			// Applied before the button logic, so m_bActivated (set by OnActivate) is current when
			// the buy and equip checks below read it.
			if (m_bSetActivated)
			{
				UICheckbox checkbox = GetComponent<UICheckbox>();
				if (checkbox != null) {
					checkbox.isChecked = m_bNewActivatedState;
				}
				
				OnActivate(m_bNewActivatedState);
				UIButtonTween tween = GetComponent<UIButtonTween>();
				if (tween) {
					tween.Play(m_bNewActivatedState);
				}
				
				m_bSetActivated = false;
			}
				
			if(m_bWarning)
			{
				if(m_warningLabel)
				{
					m_warningLabel.text = Localization.instance.Get(c_warningTextLookup);
					m_warningLabel.gameObject.SetActive(true);
				}
			}
			else
			{
				if(m_warningLabel)
				{
					m_warningLabel.gameObject.SetActive(false);
				}
			}
			
			if(m_bCharms)
			{
				if(m_charmLabel)
				{
					m_charmLabel.text = Localization.instance.Get(c_haveTextLookup) + ' ' + m_nCharmCount;
					m_charmLabel.gameObject.SetActive(true);
				}
			}
			else
			{
				if(m_charmLabel)
				{
					m_charmLabel.gameObject.SetActive(false);
				}
			}
			
			// Shows the equip button only on the selected row, and only when the item is owned,
			// equippable and not already equipped.
			if(m_bEquippable && m_bPurchased && m_bActivated && !m_bEquipped)
			{
				if(m_equipButton)
				{
					m_equipButton.gameObject.SetActive(true);
					m_equipButton.collider.enabled = true;
				}
			}
			else
			{
				if(m_equipButton)
				{
					m_equipButton.gameObject.SetActive(false);
				}
			}
			
			// Any of these states hides the buy button. The price label then shows the first
			// status that matches, in the order maxed, equipped, purchased, locked. Text-only on
			// its own leaves the price text as it is.
			if(m_bMaxed || m_bPurchased || m_bLocked || m_bTextOnly || m_bEquipped)
			{
				if(m_buyButton)
				{
					m_buyButton.gameObject.SetActive(false);
					m_buyButton.collider.enabled = false;
				}
				
				if(m_coinSprite)
				{ m_coinSprite.enabled = false; }
				
				if(m_price)
				{
					if(m_bMaxed)
					{
						m_price.text = Localization.instance.Get(c_priceTextLookupMaxed);
					}
					else if (m_bEquipped)
					{
						m_price.text = Localization.instance.Get(c_priceTextLookupEquipped);
					}
					else if (m_bPurchased)
					{
						m_price.text = Localization.instance.Get(c_priceTextLookupPurchased);
					}
					else if (m_bLocked)
					{
						m_price.text = Localization.instance.Get(c_priceTextLookupLocked);
					}
				}
			}
			else
			{
				if(m_buyButton)
				{
					m_buyButton.gameObject.SetActive(m_bActivated);
					m_buyButton.collider.enabled = true;
					
					// Both flags are always false in this branch, so this reduces to coins >=
					// price. Example: price 50 with 30 coins gives false, which shows the coin
					// icon and selects the "Get" lookup.
					bool enoughCoins = !m_bPurchased && !m_bLocked && !(nPlayerCoins < m_nPrice);
					string buttonLookupText = c_buyButtonTextLookupBuy;
					if(nPlayerCoins < m_nPrice)
					{ 
						buttonLookupText = c_buyButtonTextLookupGet; 
					}
					
					// The icon must be set first, because SetBuyButtonLabelText picks its label
					// through GetShouldSendToBank, which reads the icon's active state.
					SetBuyButtonCoinIconActive(!enoughCoins);
					SetBuyButtonLabelText(buttonLookupText);
				}
				
				if(m_coinSprite)
				{
					bool showCoinSprite = true;
					// Hides the coin only when the price is 0 and its text is exactly "0", as
					// after SetPrice(0). A string price with different text keeps the coin
					// visible.
					if (m_nPrice == 0 && m_price != null && m_price.text == "0")
					{
						showCoinSprite = false;
					}
					
					m_coinSprite.enabled = showCoinSprite;
				}
				
				if(m_price)
				{
					m_price.gameObject.SetActive(true);
					// SetPrice sets m_bHasChanged again, so while a nonzero price is shown this
					// pass repeats on every frame.
					if(m_nPrice != 0)
					{
						SetPrice(m_nPrice);
					}
				}
			}
		}
	}
	
	
	public void SetName(string name)
	{
		if(m_name)
		{
			// Disables UILocalize so that the component cannot replace the supplied text when it
			// localizes.
			if (m_name.GetComponent<UILocalize>() != null)
				m_name.GetComponent<UILocalize>().enabled = false;
			m_name.text = name;
			m_bHasChanged = true;
		}
	}
	
	public void SetObjectName(string name)
	{
		_gameobject.name = name;
	}
	
	public void SetDescription(string desc)
	{
		if(m_description)
		{
			if (m_description.GetComponent<UILocalize>() != null)
				m_description.GetComponent<UILocalize>().enabled = false;
			m_description.text = desc;
			m_bHasChanged = true;
		}
	}
	
	private void SetLockedStateTextColor(UILabel label)
	{
		if (label)
		{
			// Picks the locked colour when m_bLocked is set, otherwise the unlocked colour.
			label.color = m_bLocked ? m_lockedTextColor : m_unlockedTextColor;
		}
	}
	
	public void SetPrice(int price)
	{
		if(m_price)
		{
			m_nPrice = price;
			m_price.text = price.ToString();
			m_bHasChanged = true;
		}
	}
	/// <summary>
	/// Displays the float as text and zeroes m_nPrice, so the affordability checks in Update treat
	/// the item as free.
	/// </summary>
	public void SetPrice(float price)
	{
		if(m_price)
		{
			m_nPrice = 0;
			m_price.text = price.ToString();
			m_bHasChanged = true;
		}
	}
	public void SetPrice(string price)
	{
		if(m_price)
		{
			m_nPrice = 0;
			m_price.text = price;
			m_bHasChanged = true;
		}
	}
	public void SetTextOnly(bool bTextOnly)
	{
		m_bTextOnly = bTextOnly;
		m_bHasChanged = true;
	}
	public void SetMaxed(bool bMaxed)
	{
		m_bMaxed = bMaxed;
		m_bHasChanged = true;
	}
	public void SetPurchased(bool bPurchased)
	{
		m_bPurchased = bPurchased;
		m_bHasChanged = true;
	}
	public void SetWarning(bool bWarning)
	{
		m_bWarning = bWarning;
		m_bHasChanged = true;
	}
	/// <summary>
	/// A negative count hides the charm label. Zero or more shows the localized "have" text, a
	/// space, then the count.
	/// </summary>
	public void SetCount(int nCount)
	{
		if(nCount >= 0)
		{
			m_bCharms = true;
			m_nCharmCount = nCount;
			m_bHasChanged = true;
		}
		else
		{
			m_bCharms = false;
			m_bHasChanged = true;
		}
	}
	public void SetEquipped(bool bEquipped)
	{
		m_bEquipped = bEquipped;
		m_bHasChanged = true;
	}
	
	public void SetEquippable(bool bEquippable)
	{
		m_bEquippable = bEquippable;
		m_bHasChanged = true;
	}
	
	/// <summary>
	/// The lock state recolours only the description, and it does so right away rather than in
	/// Update.
	/// </summary>
	public void SetLocked(bool bLocked)
	{
		m_bLocked = bLocked;
		m_bHasChanged = true;
		
		SetLockedStateTextColor(m_description);
	}
	
	/// <summary>
	/// Deferred so that the checkbox state, OnActivate and the tween all run together in Update's
	/// next refresh.
	/// </summary>
	public void SetActivated(bool bActivated)
	{
		m_bSetActivated = true;
		m_bNewActivatedState = bActivated;
		m_bHasChanged = true;
	}
	
	public void SetIcon(UISprite icon)
	{
		if(m_icon && icon)
		{
			m_icon.atlas = icon.atlas;
			m_icon.spriteName = icon.spriteName;
			m_bHasChanged = true;
		}
	}
	
	/// <summary>
	/// Uses the coin label when the buy coin icon is active and that label exists, otherwise the
	/// plain label. The chosen label's UILocalize key is set to the already localized text before
	/// Localize runs, so the label must carry UILocalize.
	/// </summary>
	private void SetBuyButtonLabelText(string lookup)
	{
		bool bShouldSendToBank = GetShouldSendToBank();
		UILabel label;
		
		if (bShouldSendToBank && m_buyCoinLabel)
		{
			label = m_buyCoinLabel;
			label.gameObject.SetActive(true);
			
			if (m_buyLabel) { m_buyLabel.gameObject.SetActive(false); }
		}
		else
		{
			label = m_buyLabel;
			label.gameObject.SetActive(true);
			
			if (m_buyCoinLabel) { m_buyCoinLabel.gameObject.SetActive(false); }
		}
		
		if(label)
		{
			label.text = Localization.instance.Get(lookup);
			label.GetComponent<UILocalize>().key = label.text;
			label.GetComponent<UILocalize>().Localize();
		}
	}
	
	private void SetBuyButtonCoinIconActive(bool active)
	{
		if (m_buyCoinIcon)
		{
			m_buyCoinIcon.gameObject.SetActive(active);
		}
	}
	public void SetListIndex(int id)
	{
		m_listIndex = id;
	}
	
	public int GetListIndex()
	{
		return m_listIndex;
	}
	
	
	/// <summary>
	/// When selected, shows the description and hides the unselected background. When this row
	/// becomes selected while a different row is the store's last selection and is not activated,
	/// that row's tween is played forward.
	/// </summary>
	public void OnActivate(bool on)
	{
		if (m_backgroundUnselected)
		{
			m_backgroundUnselected.enabled = !on;
		}
		
		if (m_description)
		{
			m_description.enabled = on;
		}
		
		GameObject lastSelectedListItem = m_store.GetLastSelectedListItem();
		
		if (lastSelectedListItem != null
			&& base.gameObject != lastSelectedListItem
			&& !m_bActivated 
			&& on
			) {
			StoreListItem item = lastSelectedListItem.GetComponent<StoreListItem>();
			if (item && !item.GetActivated()) {
				UIButtonTween tween = item.GetComponent<UIButtonTween>();
				if (tween) {
					tween.Play(true);
				}
			}
		}
		
		m_bActivated = on;
		m_bHasChanged = true;
	}
	
	public void toggleBuyButton(bool p_active)
	{
		GameObject lastSelectedListItem = m_store.GetLastSelectedListItem();
		// Enables or disables the buy button only on the store's last selected row; the row's
		// BoxCollider is toggled in every case.
		if( lastSelectedListItem == base.gameObject && m_buyButton )
		{
			m_buyButton.isEnabled = p_active;
		}
		
		BoxCollider collider = GetComponent<BoxCollider>();
		if(collider) { collider.enabled = p_active; }
	}
	
	public bool GetShouldSendToBank()
	{
		// True when the buy coin icon exists and is active, which Update arranges when the balance
		// is below the price.
		return (m_buyCoinIcon && m_buyCoinIcon.gameObject.activeSelf);
	}
}
