namespace IAP
{
	/// <summary>
	/// The items sold in the store: the three level packs and the bundle of all of them.
	/// </summary>
	public enum IAPItemID
	{
		iap_level_Baby,
		iap_level_Kids,
		iap_level_Fun,
		iap_level_All
	}
}
