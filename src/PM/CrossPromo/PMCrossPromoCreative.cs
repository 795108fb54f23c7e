/// <summary>
/// One picture or video promoting an app: its kind, link and the chance, in percent, of being chosen.
/// </summary>
public class PMCrossPromoCreative
{
	public PMCrossPromoApplication app;
	public float percentageChance;
	public string link;
	public PMCrossPromoCreativeType type;

	public PMCrossPromoCreative(PMCrossPromoApplication app, float percentageChance, string link, PMCrossPromoCreativeType type)
	{
		this.app = app;
		this.percentageChance = percentageChance;
		this.link = link;
		this.type = type;
	}
}

public enum PMCrossPromoCreativeType
{
	rect,
	banner,
	screen_ad,
	video,
	interstitialVideo
}

public enum PMCrossPromoCreativeAligment
{
	center,
	top,
	bottom
}
