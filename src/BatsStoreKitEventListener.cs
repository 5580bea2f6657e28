/*
 * Connects the game to Google Play in-app billing through the Prime31 GoogleIAB plugin, as a
 * single scene component. Static calls (vUpdateProductList, vPurchaseItem, vQueryInventory) send
 * requests to GoogleIAB. Results come back through the GoogleIABManager events that OnEnable
 * subscribes to. Those handlers update the static billing flags, the Products list and one
 * SDataRequest status slot per request kind, then grant coins, content packs or upgrades. Upgrade
 * SKUs are granted as soon as the purchase succeeds; other SKUs are consumed first and credited
 * when the consume succeeds. All state is static, so every instance shares it.
 */
#region Usings
using System;
using System.Collections;
using System.Collections.Generic;
using Prime31;
using UnityEngine;
using Random = UnityEngine.Random;
#endregion

public class BatsStoreKitEventListener : CBaseComponent
{	
	#region Instance
	/// <summary>
	/// Set by the first Awake and never cleared here; the static calls that re-run Initialize reach
	/// it, so they need a live listener.
	/// </summary>
	private static BatsStoreKitEventListener _Instance = null;
	public static BatsStoreKitEventListener Instance { get { return _Instance; } }
	#endregion
	
   #region Data
   /// <summary>
   /// Holds only one waiting caller. It is invoked once and then nulled by whichever result arrives
   /// first: purchase failure, consume success or failure, or purchase success for an upgrade SKU.
   /// </summary>
   private static Callback<bool> m_PurchaseCallback = null;
   
   //data request stuff
   public enum EDataRequest { Inventory, Purchase, Consume, Update, Max }
   /// <summary>
   /// One status slot per EDataRequest value; Max only sizes the array. A slot reads finished =
   /// false and successful = false until its first result arrives.
   /// </summary>
   private static SDataRequest[] m_aDataRequests = new SDataRequest[(int)EDataRequest.Max];
   #endregion

   /// <summary>
   /// A value type, so datarequest hands back a copy. Callers polling for completion must call
   /// datarequest again to see later changes.
   /// </summary>
   public struct SDataRequest
   {
      public bool m_fFinished;
      public bool m_fSuccessful;
      public string m_strError;
      
      /// <summary>
      /// Called just before a new request is sent, so a poller never sees the previous request's
      /// result as the current one.
      /// </summary>
      public void vReset()
      {
         m_fFinished = false;
         m_fSuccessful = false;
         m_strError = string.Empty;
      }
   }
   
   #region Purchases
   //ITEM PACKS
   public UISprite[] ContentPackIcons = new UISprite[0];
   
   //GOOGLE DATA
#pragma warning disable 414
   private static string m_strGooglePlayKey = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";
   /// <summary>
   /// Becomes true when either billing event arrives, supported or not; Start polls it before going
   /// on.
   /// </summary>
   private static bool m_fHasHeardBackYet = false;
   private static bool m_fBillThroughAmazon = false;
   private static bool m_fBillThroughGoogle = false;
#pragma warning restore 414

   public static bool HeardBack { get { return m_fHasHeardBackYet; } }
   /// <summary>
   /// Mirrors HeardBack. It means a reply has arrived, not that billing works; check
   /// BillingSupported for that.
   /// </summary>
   public static bool Initialized { get { return m_fHasHeardBackYet; } }
   public static bool BillingSupported { get { return (m_fBillThroughAmazon || m_fBillThroughGoogle); } }
   
   //SKUs
   private static List<string> m_lstProductSKUs = new List<string>
        { 
      "com.welnono.levamp.iap12", 
            "com.welnono.levamp.iap01", 
            "com.welnono.levamp.iap02",
            "com.welnono.levamp.iap03",
            "com.welnono.levamp.iap04",
            "com.welnono.levamp.iap05",
            "com.welnono.levamp.iap06",
      "com.welnono.levamp.iap07", 
      "com.welnono.levamp.iap08", 
      "com.welnono.levamp.iap09", 
      "com.welnono.levamp.iap10", 
      "com.welnono.levamp.iap11",
      "com.welnono.levamp.iap13",
      "com.welnono.levamp.iap14",
      "com.welnono.levamp.iap15",
        };
   
   //COIN PACKS
   private static Dictionary<string, int> m_CoinPackSizes = new Dictionary<string, int>
   {
      {"com.welnono.levamp.iap01", 5000}, //small
      {"com.welnono.levamp.iap02", 11000}, //medium
      {"com.welnono.levamp.iap03", 18000}, //large
      {"com.welnono.levamp.iap04", 34000}, //huge
      {"com.welnono.levamp.iap05", 100000},
   };
   
   //ITEM UPGRADES
   private static Dictionary<string, string> m_IAPUpgrades = new Dictionary<string, string>
   {
      {"com.welnono.levamp.iap06", "UpgradeCopperToSilver"},
      {"com.welnono.levamp.iap07", "UpgradeSilverToGold"},
   };
   
   //ITEM PACKS
   private static Dictionary<string, ContentPack> m_IAPPacks = new Dictionary<string, ContentPack>
   {
      {"com.welnono.levamp.iap08", new ContentPack("Blue")},
      {"com.welnono.levamp.iap09", new ContentPack("Red")},
      {"com.welnono.levamp.iap10", new ContentPack("AllHats")},
      {"com.welnono.levamp.iap11", new ContentPack("AllClothes")},
      {"com.welnono.levamp.iap12", new ContentPack("Starter")},
      {"com.welnono.levamp.iap13", new ContentPack("Charm")},
      {"com.welnono.levamp.iap14", new ContentPack("Curse")},      
      {"com.welnono.levamp.iap15", new ContentPack("Sampler")},
   };
   
   //STORE LIST ITEMS
   private static Dictionary<string, StoreListItem> m_IAPStoreItems = new Dictionary<string, StoreListItem>
   {
      {"com.welnono.levamp.iap06", null},
      {"com.welnono.levamp.iap07", null},
   };

   /// <summary>
   /// Null before Awake and empty until the first successful inventory query. Each query replaces
   /// it with a new list instead of appending to it.
   /// </summary>
   public static List<CStoreItem> Products { get; private set; }

   //--
   //  GetCoinPackSize
   //--
   public static int GetCoinPackSize(string productID)
   {
      // Any SKU that is not a coin pack yields 0, for example either upgrade SKU.
      return m_CoinPackSizes.ContainsKey(productID) ? m_CoinPackSizes[productID] : 0;      
   }
   
   //--
   //  GetIAPContentPack
   //--
   public static ContentPack GetIAPContentPack(string productID)
   {
      // Returns null for any SKU that is not a content pack, so callers must check before use.
      if (m_IAPPacks.ContainsKey(productID))
      {
         return m_IAPPacks[productID];
      }
      
      return null;
   }

   //--
   //  SetIAPStoreItem
   //--
   public static void SetIAPStoreItem(string productID, StoreListItem item)
   {
      // Only the SKUs already present as keys accept an item; other IDs are ignored, so the
      // dictionary keeps its fixed set of keys.
      if (m_IAPStoreItems.ContainsKey(productID))
         m_IAPStoreItems[productID] = item;
   }

   //--
   //  GetIAPUpgradeName
   //--
   public static string GetIAPUpgradeName(string productID)
   {
      // Yields an empty string for any SKU that is not an upgrade.
      return m_IAPUpgrades.ContainsKey(productID) ? m_IAPUpgrades[productID] : string.Empty;     
   }
   
   //--
   //  GetIAPStoreItem
   //--
   private static StoreListItem GetIAPStoreItem(string productID)
   {
      if (m_IAPStoreItems.ContainsKey(productID))
      {
         return m_IAPStoreItems[productID];
      }

      return null;
   }
   #endregion
   
   public static SDataRequest datarequest(EDataRequest p_eDr){return(m_aDataRequests[(int)p_eDr]);}

   //--
   //  Awake
   //--
   private void Awake() 
   {			
		// A later copy removes its own component and keeps the existing singleton and its state.
		if( _Instance ) 
      {
			Destroy( this );
			DontDestroyOnLoad( this );
		}
      else 
      {
         _Instance = this;

         //initialize product list
         Products = new List<CStoreItem>();
         
         //assign content pack icons
         var index = 0;
         // Icons are paired with packs in the dictionary's enumeration order. ContentPackIcons
         // therefore needs at least as many entries as there are packs (eight).
         foreach (var pair in m_IAPPacks)
         {
            pair.Value.Icon = ContentPackIcons[index];
            index++;
         }
      }
	}

   //--
   //  Start
   //--
   private IEnumerator Start()
   {
      // Initialize clears the flags and starts the plugin. The loop then yields one frame at a
      // time until a billing-supported or not-supported event sets m_fHasHeardBackYet.
      Initialize();
      Debug.Log("Le Vamp will try using Google Play IAB!");
      while (!m_fHasHeardBackYet) yield return null;
      if (!BillingSupported)
      {
         Debug.LogError("---------- Google Play IAB Not Available! ----------" +
                        "\n----- Le Vamp will not have access to in-app purchases!");
         yield break;
      }
      Debug.Log("----- Google Play IAB Enabled! -----");
      // Signature checking and the first product request happen only after billing is confirmed.
      GoogleIAB.setAutoVerifySignatures(true);
      vUpdateProductList ();
      yield return null;
   }
   
   //--------------GENERIC STUFF-------------------------------------------------------------------
   #region Generic
   //--
   //  Initialize
   //--
   void Initialize()
   {
      // Clearing the flags makes HeardBack read false until the plugin replies to this new init
      // call.
      m_fHasHeardBackYet = false;
      m_fBillThroughAmazon = false;
      m_fBillThroughGoogle = false;
      GoogleIAB.init (m_strGooglePlayKey);
   }
   #endregion
   //--
   //  OnEnable
   //--
   void OnEnable()
   {
      Debug.Log ("STOREKITEVENTLISTENER ENABLED");
      // Every handler is an instance method that writes static state. OnDisable removes the same
      // nine handlers, so a disabled listener reacts to no billing event.
      GoogleIABManager.billingSupportedEvent += vGoogleBillingSupported;
      GoogleIABManager.billingNotSupportedEvent += vGoogleBillingNotSupported;
      GoogleIABManager.queryInventorySucceededEvent += vGoogleQueryInventorySuccess;
      GoogleIABManager.queryInventoryFailedEvent += vGoogleQueryInventoryFailed;
      GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += vGooglePurchaseAwaitingVerification;
      GoogleIABManager.purchaseSucceededEvent += vGooglePurchaseSuccess;
      GoogleIABManager.purchaseFailedEvent += vGooglePurchaseFailed;
      GoogleIABManager.consumePurchaseSucceededEvent += vGoogleConsumeSuccess;
      GoogleIABManager.consumePurchaseFailedEvent += vGoogleConsumeFailed;
   }
   
   
   //--
   //  OnDisable
   //--
   void OnDisable()
   {
      Debug.Log ("STOREKITEVENTLISTENER DISABLED");
      GoogleIABManager.billingSupportedEvent -= vGoogleBillingSupported;
      GoogleIABManager.billingNotSupportedEvent -= vGoogleBillingNotSupported;
      GoogleIABManager.queryInventorySucceededEvent -= vGoogleQueryInventorySuccess;
      GoogleIABManager.queryInventoryFailedEvent -= vGoogleQueryInventoryFailed;
      GoogleIABManager.purchaseCompleteAwaitingVerificationEvent -= vGooglePurchaseAwaitingVerification;
      GoogleIABManager.purchaseSucceededEvent -= vGooglePurchaseSuccess;
      GoogleIABManager.purchaseFailedEvent -= vGooglePurchaseFailed;
      GoogleIABManager.consumePurchaseSucceededEvent -= vGoogleConsumeSuccess;
      GoogleIABManager.consumePurchaseFailedEvent -= vGoogleConsumeFailed;
   }
   
   //--------------INTERACTION---------------------------------------------------------------------

   //--
   //  vQueryInventory
   //--
   public static void vQueryInventory()
   {
      // When billing is not confirmed, this only restarts initialization and sends no query; the
      // caller must try again after a reply.
      if (!BillingSupported)
      {
         Instance.Initialize ();
         return;
      }
      GoogleIAB.queryInventory(m_lstProductSKUs.ToArray ());
   }
   
   //-- 
   //  vUpdateProductList
   // do at start, as soon as an internet connection is avaiable for users
   //--
   public static void vUpdateProductList()
   {
      // Runs only while the list is missing or empty; once inventory has loaded, later calls do
      // nothing.
      if(Products == null || Products.Count == 0)
      {
         m_fHasHeardBackYet = false;
         Products = new List<CStoreItem>();
         string outlist = (string.Empty);
         foreach(string p_id in m_lstProductSKUs) {
            outlist += "\t" + p_id + "\n";
         }

         Debug.Log (" ------ Sending Product Requests for "+m_lstProductSKUs.Count+" Items ------ \n"+outlist);
         // Resets the Inventory slot so pollers wait for this query's outcome.
         m_aDataRequests[(int)EDataRequest.Inventory].vReset ();
         GoogleIAB.queryInventory(m_lstProductSKUs.ToArray());
      }
   }
   
   //--
   //  vPurchaseItem
   //   p_strID - item to buy, must already exist in product assets
   //   p_Callback - function to be called when purchase is complete, passes bool [true] for success, [false] for failure
   //--
   public static void vPurchaseItem( string p_strID,  Callback<bool> p_Callback = null )
   {
      // Reports failure at once and retries initialization without contacting the store.
      if (!BillingSupported)
      {
         Instance.Initialize ();
         if(p_Callback != null)
         {
            p_Callback (false);
         }
         return;
      }
      // A null callback leaves any earlier stored callback in place, and it will receive this
      // purchase's result.
      if (p_Callback != null)
      {
         m_PurchaseCallback = p_Callback;
      }
      Debug.Log ("------ Attempting Purchase of "+p_strID+" ------");
      m_aDataRequests[(int)EDataRequest.Purchase].vReset ();
      GoogleIAB.purchaseProduct (p_strID);
   }
   
   //--
   //  vHandlePurchase
   //   p_strID - item that was just bought
   //--
   private static void vHandlePurchase( string p_strID )
   {
      //--
      //  COIN PACKS
      //--
      if (m_CoinPackSizes.ContainsKey(p_strID))
      {
         // Credits the pack size from the table and saves straight away.
         PersistentData.vAdjustCoins(m_CoinPackSizes[p_strID]);
         PersistentData.vSave();

         FlurryAgent.Instance.logEvent("PurchasedCoinPack" + m_CoinPackSizes[p_strID]);
      }
      //--
      //  ITEM PACKS
      //--
      else if (m_IAPPacks.ContainsKey(p_strID))
      {
         m_IAPPacks[p_strID].vUse();
         
         FlurryAgent.Instance.logEvent("PurchasedItemPack" + m_IAPPacks[p_strID]);
      }     
      //--
      //  UPGRADE PURCHASES
      //--
      else if(m_IAPUpgrades.ContainsKey(p_strID))
      {
         // Upgrades are found by the name mapped to the SKU. An unknown name means nothing is
         // granted or saved.
         string upgrade_str = m_IAPUpgrades[p_strID];
         Upgrade upgrade = UpgradeManager.poGetUpgrade(upgrade_str);
         if(upgrade != null)
         {
            //increment upgrade level
            UpgradeManager.vAcquireUpgrade(upgrade);

            // Indexed without a key check. This relies on every key of m_IAPUpgrades also being a
            // key of m_IAPStoreItems; both hold the same two SKUs.
            var store_item = m_IAPStoreItems[p_strID];
            //update store item
            if (store_item != null)
            {
               int cost = UpgradeManager.nGetUpgradeCost(upgrade);
               string next_upgrade = UpgradeManager.szGetNextUpgradeLevelText(upgrade);
               
               store_item.SetDescription(next_upgrade);
               // A single-level upgrade is shown as purchased. A multi-level one is shown as maxed
               // once the next level's cost is zero or less.
               if (upgrade.m_Levels.Length == 1)
               {
                  store_item.SetPurchased(true);
               }
               else
               {
                  store_item.SetMaxed(cost <= 0);
               }
            }

            FlurryAgent.Instance.logEvent("Purchased", new Dictionary<string, string>{{"Item", upgrade.m_Lookup + upgrade.nGetLevel()}});
            PersistentData.vSave();
         }
      }
   }

   #region Google Stuff
   void vGoogleBillingSupported()
   {
      Debug.Log("vGoogleBillingSupported");
      m_fHasHeardBackYet = true;
      m_fBillThroughGoogle = true;
   }
   
   void vGoogleBillingNotSupported( string p_strError )
   {
      Debug.LogError("vGoogleBillingNotSupported: "+p_strError);
      m_fHasHeardBackYet = true;
      m_fBillThroughGoogle = false;
   }
   
   /// <summary>
   /// Rebuilds Products from the returned SKU info, then walks the purchases the account already
   /// owns to restore upgrades and consume items.
   /// </summary>
   void vGoogleQueryInventorySuccess( List<GooglePurchase> p_lstPurchases, List<GoogleSkuInfo> p_lstInventory )
   {
      Debug.Log("vGoogleQueryInventorySuccess");
      Prime31.Utils.logObject( p_lstPurchases );
      Prime31.Utils.logObject( p_lstInventory );
      
      Products = new List<CStoreItem>();
      foreach(var item in p_lstInventory)
      {
         Products.Add(new CStoreItem(item));
      }

      Debug.Log("Purchase count is: " + p_lstPurchases.Count);
      Debug.Log("Inventory count is: " + p_lstInventory.Count);
      foreach(GooglePurchase purchase in p_lstPurchases)
      {
         // Purchases in any other state are only logged.
         if(purchase.purchaseState == GooglePurchase.GooglePurchaseState.Purchased)
         {  
            //handle purchase stuff
            if(m_IAPUpgrades.ContainsKey(purchase.productId))
            {
               // Owned upgrades go through the same acquire-and-refresh steps as vHandlePurchase.
               string upgrade_str = m_IAPUpgrades[purchase.productId];
               Upgrade upgrade = UpgradeManager.poGetUpgrade(upgrade_str);
               if(upgrade != null)
               {
                  //increment upgrade level
                  UpgradeManager.vAcquireUpgrade(upgrade);

                  var store_item = m_IAPStoreItems[purchase.productId];
                  //update store item
                  if (store_item != null)
                  {
                     int cost = UpgradeManager.nGetUpgradeCost(upgrade);
                     string next_upgrade = UpgradeManager.szGetNextUpgradeLevelText(upgrade);

                     store_item.SetDescription(next_upgrade);
                     if (upgrade.m_Levels.Length == 1)
                     {
                        store_item.SetPurchased(true);
                     }
                     else
                     {
                        store_item.SetMaxed(cost <= 0);
                     }
                  }
               }
            }
            Debug.Log( purchase.productId+" "+purchase.packageName+" will be consumed." );
            //Consume everything regardless of validity
            if(purchase.productId != "com.welnono.levamp.iap16" ||
               purchase.productId != "com.welnono.levamp.iap08" ||
               purchase.productId != "com.welnono.levamp.iap09" ||
               purchase.productId != "com.welnono.levamp.iap10" ||
               purchase.productId != "com.welnono.levamp.iap11" ||
               !m_IAPUpgrades.ContainsKey(purchase.productId))
            {
               // Consuming defers the credit to vGoogleConsumeSuccess, which adds coins or applies
               // the pack.
               GoogleIAB.consumeProduct( purchase.productId );
            }
            else
            {
               vHandlePurchase(purchase.productId);
            }
         }
         else
         {
            Debug.Log( purchase.productId+" "+purchase.packageName+" is not purchased." );
         }
      }
      
      // A single save covers every upgrade applied in the loop above.
      PersistentData.vSave();
      
      m_aDataRequests[(int)EDataRequest.Inventory].m_fFinished = true;
      m_aDataRequests[(int)EDataRequest.Inventory].m_fSuccessful = true;
   }
   
   /// <summary>
   /// Leaves Products as it was and stores the error text in the Inventory slot for pollers.
   /// </summary>
   void vGoogleQueryInventoryFailed( string p_strError )
   {
      Debug.LogError("vGoogleQueryInventoryFailed: "+p_strError);
      
      FlurryAgent.Instance.onError("Err", "Google IAB Could not Successfully Request Product Data.", "BatsStoreKitEventListener");
      
      m_aDataRequests[(int)EDataRequest.Inventory].m_fFinished = true;
      m_aDataRequests[(int)EDataRequest.Inventory].m_fSuccessful = false;
      m_aDataRequests[(int)EDataRequest.Inventory].m_strError = p_strError;
   }
   
   /// <summary>
   /// Only logs, because signatures are verified automatically once Start has enabled
   /// auto-verification.
   /// </summary>
   void vGooglePurchaseAwaitingVerification( string p_strPurchase, string p_strSignature )
   {
      Debug.Log ("vGooglePurchaseAwaitingVerification. p_strPurchase: "+p_strPurchase+", p_strSignature: "+p_strSignature);
   }
   
   /// <summary>
   /// Upgrades are granted and the callback fires here. Every other SKU is consumed first, so its
   /// callback fires later from a consume result.
   /// </summary>
   void vGooglePurchaseSuccess( GooglePurchase p_Purchase )
   {
      Debug.Log("vGooglePurchaseSuccess: "+p_Purchase);
      if(m_IAPUpgrades.ContainsKey(p_Purchase.productId))
      {
         vHandlePurchase(p_Purchase.productId);
         //call Callback
         if(m_PurchaseCallback != null)
         {
            m_PurchaseCallback(true);
            m_PurchaseCallback = null;
         }
      }
      else
      {
         // Resets the Consume slot before the consume request so its result lands in a clean slot.
         m_aDataRequests[(int)EDataRequest.Consume].vReset ();
         //Consume everything regardless of validity
         if(p_Purchase.productId == "com.welnono.levamp.iap16" ||
            p_Purchase.productId == "com.welnono.levamp.iap08" ||
            p_Purchase.productId == "com.welnono.levamp.iap09" ||
            p_Purchase.productId == "com.welnono.levamp.iap10" ||
            p_Purchase.productId == "com.welnono.levamp.iap11" ||
            !m_IAPUpgrades.ContainsKey(p_Purchase.productId))
         {
            GoogleIAB.consumeProduct(p_Purchase.productId);
         }
         else
         {
            vHandlePurchase(p_Purchase.productId);
         }
      }
      // The Purchase slot is marked successful in both branches, even though a consumed item is
      // not yet credited. The bank store is then reopened.
      m_aDataRequests[(int)EDataRequest.Purchase].m_fFinished = true;
      m_aDataRequests[(int)EDataRequest.Purchase].m_fSuccessful = true;
      GeneralStore.OpenStore (GeneralStore.eStoreType.Bank);
   }
   
   /// <summary>
   /// Reports false to the waiting caller, records the error and reopens the bank store.
   /// </summary>
   void vGooglePurchaseFailed( string p_strError )
   {
      Debug.LogError("vGooglePurchaseFailed: "+p_strError);
      
      FlurryAgent.Instance.onError("Err", "Google IAB Purchase Request Failed: " + p_strError, "BatsStoreKitEventListener");
      
      //call Callback
      if(m_PurchaseCallback != null)
      {
         m_PurchaseCallback(false);
         m_PurchaseCallback = null;
      }
      m_aDataRequests[(int)EDataRequest.Purchase].m_fFinished = true;
      m_aDataRequests[(int)EDataRequest.Purchase].m_fSuccessful = false;
      m_aDataRequests[(int)EDataRequest.Purchase].m_strError = p_strError;
      GeneralStore.OpenStore (GeneralStore.eStoreType.Bank);
   }
   
   /// <summary>
   /// Credits the consumed SKU (coins, or the content pack's vUse) and saves. SKUs in neither table
   /// are consumed without any credit.
   /// </summary>
   void vGoogleConsumeSuccess( GooglePurchase p_Purchase )
   {
      Debug.Log("vGoogleConsumeSuccess: "+p_Purchase);
      if(m_CoinPackSizes.ContainsKey(p_Purchase.productId))
      {
         PersistentData.vAdjustCoins(m_CoinPackSizes[p_Purchase.productId]);
         PersistentData.vSave();

         FlurryAgent.Instance.logEvent("PurchasedCoinPack" + m_CoinPackSizes[p_Purchase.productId]);
      }
      //--
      //  ITEM PACKS
      //--
      else if (m_IAPPacks.ContainsKey(p_Purchase.productId))
      {
         m_IAPPacks[p_Purchase.productId].vUse();
         PersistentData.vSave();
         
         FlurryAgent.Instance.logEvent("PurchasedItemPack" + m_IAPPacks[p_Purchase.productId]);
      }

      //call Callback
      if(m_PurchaseCallback != null)
      {
         m_PurchaseCallback(true);
         m_PurchaseCallback = null;
      }
      m_aDataRequests[(int)EDataRequest.Consume].m_fFinished = true;
      m_aDataRequests[(int)EDataRequest.Consume].m_fSuccessful = true;
   }
   
   /// <summary>
   /// Nothing is credited. The argument is stored as the Consume slot's error text.
   /// </summary>
   void vGoogleConsumeFailed( string p_strPurchase )
   {
      Debug.LogError("vGoogleConsumeFailed: "+p_strPurchase);
      
      FlurryAgent.Instance.onError("Err", "Google IAB Consume Request Failed: " + p_strPurchase, "BatsStoreKitEventListener");
      
      //call Callback
      if(m_PurchaseCallback != null)
      {
         m_PurchaseCallback(false);
         m_PurchaseCallback = null;
      }
      m_aDataRequests[(int)EDataRequest.Consume].m_fFinished = true;
      m_aDataRequests[(int)EDataRequest.Consume].m_fSuccessful = false;
      m_aDataRequests[(int)EDataRequest.Consume].m_strError = p_strPurchase;
   }

   /// <summary>
   /// Keeps the store's product ID, title, description and price, with the price held as the string
   /// the store supplies.
   /// </summary>
   public class CStoreItem
   {
       public CStoreItem (GoogleSkuInfo t_Info)
       {
		   SKU = t_Info.productId;
		   Name = t_Info.title;
		   Desc = t_Info.description;
		   Price = t_Info.price;
       }

	   public string SKU { get; private set; }
	   public string Name { get; private set; }
	   public string Desc { get; private set; }
       public string Price { get; private set; }
   }
   #endregion
}
