// Stand-in for Prime31's GoogleIABManager (Google Play in-app billing plug-in): the static events
// through which the billing service's answers reach the game. Only the stand-in's GoogleIAB raises
// them, on a frame after the call that asked (see PluginMessages).
using System;
using System.Collections.Generic;

/// <summary>
/// Unlike Prime31's class, a MonoBehaviour that turns the native plug-in's messages into these
/// events, this is a static class. Its internal vRaise methods fire the events, and each does
/// nothing when no listener is added.
/// </summary>
public static class GoogleIABManager
{
	public static event Action billingSupportedEvent;
	public static event Action<string> billingNotSupportedEvent;
	public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
	public static event Action<string> queryInventoryFailedEvent;
	public static event Action<string, string> purchaseCompleteAwaitingVerificationEvent;
	public static event Action<GooglePurchase> purchaseSucceededEvent;
	public static event Action<string> purchaseFailedEvent;
	public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
	public static event Action<string> consumePurchaseFailedEvent;

	internal static void vRaiseBillingSupported() { billingSupportedEvent?.Invoke(); }
	internal static void vRaiseBillingNotSupported(string error) { billingNotSupportedEvent?.Invoke(error); }
	internal static void vRaiseQueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus) { queryInventorySucceededEvent?.Invoke(purchases, skus); }
	internal static void vRaiseQueryInventoryFailed(string error) { queryInventoryFailedEvent?.Invoke(error); }
	internal static void vRaisePurchaseCompleteAwaitingVerification(string purchaseData, string signature) { purchaseCompleteAwaitingVerificationEvent?.Invoke(purchaseData, signature); }
	internal static void vRaisePurchaseSucceeded(GooglePurchase purchase) { purchaseSucceededEvent?.Invoke(purchase); }
	internal static void vRaisePurchaseFailed(string error) { purchaseFailedEvent?.Invoke(error); }
	internal static void vRaiseConsumePurchaseSucceeded(GooglePurchase purchase) { consumePurchaseSucceededEvent?.Invoke(purchase); }
	internal static void vRaiseConsumePurchaseFailed(string error) { consumePurchaseFailedEvent?.Invoke(error); }
}
