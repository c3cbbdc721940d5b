/// <summary>
/// Holds in-app product data: id, localized title, description, price as a decimal and as text,
/// currency code, and whether it can be bought.
/// </summary>
public struct ZInAppProduct
{
	public string Id;
	public string LocalizedTitle;
	public string LocalizedDescription;

	public string IsoCurrencyCode;
	public decimal LocalizedPrice;
	public string LocalizedPriceString;

	public bool AvailableToPurchase;
};
