namespace IAP
{
	/// <summary>
	/// Items a pack gives.
	/// </summary>
	public enum GameItemID
	{
		Coins
	}
}
