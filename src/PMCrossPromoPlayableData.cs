/// <summary>
/// One playable ad: its URL and its chance, in percent, of being picked by PMCrossPromoPlayableDataCollection.
/// </summary>
public class PMCrossPromoPlayableData
{
	public float chance;
	public string playableURL;
}
