// Stand-in for Prime31's GoogleSkuInfo (Google Play in-app billing plug-in): the store's details of
// one product, as an inventory query reports them.
public class GoogleSkuInfo
{
	public string productId { get; private set; }
	public string title { get; private set; }
	public string description { get; private set; }
	public string price { get; private set; }

	internal GoogleSkuInfo(string productId, string title, string description, string price)
	{
		this.productId = productId;
		this.title = title;
		this.description = description;
		this.price = price;
	}

	public override string ToString()
	{
		return "<GoogleSkuInfo> productId: " + productId + ", title: " + title + ", description: " + description + ", price: " + price;
	}
}
