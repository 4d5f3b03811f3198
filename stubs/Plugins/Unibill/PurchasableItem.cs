// Stand-in for Unibill: PurchasableItem, a product of the store (no price is known to the stand-in).
public class PurchasableItem
{
	public string Id { get; private set; }
	public string localizedPriceString { get; private set; }
	public decimal priceInLocalCurrency { get; private set; }
	public string isoCurrencySymbol { get; private set; }

	internal PurchasableItem(string id)
	{
		Id = id;
		localizedPriceString = string.Empty;
		isoCurrencySymbol = string.Empty;
	}
}
