// Stand-in for Prime31's GoogleIAB (Google Play in-app billing plug-in). It answers unpaid, on a
// frame after each call, through GoogleIABManager's events, as the plug-in would:
// - init: billing is supported (billingSupportedEvent), so the game's store flow runs.
// - queryInventory: succeeds. Purchases: those owned and not yet consumed, which is none unless a
//   test made a purchase succeed. SKU details: one for each SKU asked about, with a plain title
//   and price made from the SKU id. (An empty list would also be a true answer, but then the
//   game's bank lists nothing and a purchase can't even be tried through its screens; with the
//   details, the store is listed and every purchase fails as it should.)
// - purchaseProduct: fails through purchaseFailedEvent. The one exception is a test's own call:
//   after GoogleIAB.vTestMakeNextPurchaseSucceed(), the next purchase succeeds
//   (purchaseCompleteAwaitingVerificationEvent, then purchaseSucceededEvent) and the product is
//   owned until consumeProduct consumes it (consumePurchaseSucceededEvent). Nothing else ever
//   makes a purchase succeed.
using System.Collections.Generic;
using Facebook.MiniJSON;
using UnityEngine;

public static class GoogleIAB
{
	private const string c_strNoPayment = "No payment can be made here: the billing service is a stand-in that answers unpaid.";

	private static bool s_bInitialized;
	private static bool s_bNextPurchaseSucceeds;
	private static readonly List<GooglePurchase> s_lstOwned = new List<GooglePurchase>();

	public static void init(string publicKey)
	{
		Debug.Log("GoogleIAB.init (stand-in): billing is supported; purchases are answered unpaid.");
		s_bInitialized = true;
		PluginMessages.vPost(GoogleIABManager.vRaiseBillingSupported);
	}

	public static void setAutoVerifySignatures(bool shouldVerify)
	{
		Debug.Log("GoogleIAB.setAutoVerifySignatures(" + shouldVerify + ") (stand-in)");
	}

	public static void queryInventory(string[] skus)
	{
		if (!s_bInitialized)
		{
			vPostFailure(GoogleIABManager.vRaiseQueryInventoryFailed, "queryInventory: billing is not initialized (call init first).");
			return;
		}
		List<GooglePurchase> lstPurchases = new List<GooglePurchase>(s_lstOwned);
		List<GoogleSkuInfo> lstSkus = new List<GoogleSkuInfo>();
		foreach (string sku in skus ?? new string[0])
		{
			if (string.IsNullOrEmpty(sku))
			{
				continue;
			}
			lstSkus.Add(new GoogleSkuInfo(sku, szLastPart(sku), "Product " + sku, "0.00"));
		}
		Debug.Log("GoogleIAB.queryInventory (stand-in): " + lstSkus.Count + " SKUs asked about, " + lstPurchases.Count + " owned purchases.");
		PluginMessages.vPost(() => GoogleIABManager.vRaiseQueryInventorySucceeded(lstPurchases, lstSkus));
	}

	public static void purchaseProduct(string sku)
	{
		if (!s_bInitialized)
		{
			vPostFailure(GoogleIABManager.vRaisePurchaseFailed, "purchaseProduct(" + sku + "): billing is not initialized (call init first).");
			return;
		}
		if (s_lstOwned.Exists(p => p.productId == sku))
		{
			vPostFailure(GoogleIABManager.vRaisePurchaseFailed, "purchaseProduct(" + sku + "): the item is already owned and must be consumed first.");
			return;
		}
		if (!s_bNextPurchaseSucceeds)
		{
			vPostFailure(GoogleIABManager.vRaisePurchaseFailed, "purchaseProduct(" + sku + "): " + c_strNoPayment);
			return;
		}

		// A test's own call asked for this one purchase to succeed.
		s_bNextPurchaseSucceeds = false;
		GooglePurchase purchase = new GooglePurchase(sku, szPackageName(sku), GooglePurchase.GooglePurchaseState.Purchased);
		s_lstOwned.Add(purchase);
		Debug.Log("GoogleIAB.purchaseProduct(" + sku + ") (stand-in): succeeds, as a test asked.");
		string strPurchaseData = Json.Serialize(new Dictionary<string, object>
		{
			{ "packageName", purchase.packageName },
			{ "productId", purchase.productId },
			{ "purchaseState", (int)purchase.purchaseState },
		});
		PluginMessages.vPost(() =>
		{
			// The stand-in has no signing key, so there is no signature to hand on.
			GoogleIABManager.vRaisePurchaseCompleteAwaitingVerification(strPurchaseData, string.Empty);
			GoogleIABManager.vRaisePurchaseSucceeded(purchase);
		});
	}

	public static void consumeProduct(string sku)
	{
		if (!s_bInitialized)
		{
			vPostFailure(GoogleIABManager.vRaiseConsumePurchaseFailed, "consumeProduct(" + sku + "): billing is not initialized (call init first).");
			return;
		}
		GooglePurchase purchase = s_lstOwned.Find(p => p.productId == sku);
		if (purchase == null)
		{
			vPostFailure(GoogleIABManager.vRaiseConsumePurchaseFailed, "consumeProduct(" + sku + "): the item is not owned.");
			return;
		}
		s_lstOwned.Remove(purchase);
		Debug.Log("GoogleIAB.consumeProduct(" + sku + ") (stand-in): consumed.");
		PluginMessages.vPost(() => GoogleIABManager.vRaiseConsumePurchaseSucceeded(purchase));
	}

	/// For tests only: the next purchaseProduct succeeds (once). Nothing else makes a purchase succeed.
	public static void vTestMakeNextPurchaseSucceed()
	{
		Debug.Log("GoogleIAB (stand-in): a test makes the next purchase succeed.");
		s_bNextPurchaseSucceeds = true;
	}

	/// For tests only: back to a billing service never initialized, with nothing owned and no
	/// purchase set to succeed.
	public static void vTestReset()
	{
		s_bInitialized = false;
		s_bNextPurchaseSucceeds = false;
		s_lstOwned.Clear();
	}

	private static void vPostFailure(System.Action<string> raise, string error)
	{
		Debug.Log("GoogleIAB (stand-in): " + error);
		PluginMessages.vPost(() => raise(error));
	}

	private static string szLastPart(string sku)
	{
		int n = sku.LastIndexOf('.');
		return n >= 0 && n + 1 < sku.Length ? sku.Substring(n + 1) : sku;
	}

	/// There is no app manifest here: the package is taken from a dotted SKU's prefix (the game's
	/// SKUs start with its package name).
	private static string szPackageName(string sku)
	{
		int n = sku.LastIndexOf('.');
		return n > 0 ? sku.Substring(0, n) : "unknown.package";
	}
}
