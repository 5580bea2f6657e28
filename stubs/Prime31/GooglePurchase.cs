// Stand-in for Prime31's GooglePurchase (Google Play in-app billing plug-in): one purchase as the
// billing service reports it. Only the stand-in's GoogleIAB makes them, and only after a test's own
// call to GoogleIAB.vTestMakeNextPurchaseSucceed().
public class GooglePurchase
{
	public enum GooglePurchaseState
	{
		Purchased,
		Canceled,
		Refunded
	}

	public string productId { get; private set; }
	public string packageName { get; private set; }
	public GooglePurchaseState purchaseState { get; private set; }

	internal GooglePurchase(string productId, string packageName, GooglePurchaseState purchaseState)
	{
		this.productId = productId;
		this.packageName = packageName;
		this.purchaseState = purchaseState;
	}

	public override string ToString()
	{
		return "<GooglePurchase> productId: " + productId + ", packageName: " + packageName + ", purchaseState: " + purchaseState;
	}
}
