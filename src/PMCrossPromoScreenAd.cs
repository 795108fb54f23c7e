/*
 * Screen-ad creative that adds a height, an alignment and a 2D position to the base creative data;
 * the constructor fixes all three and they are exposed read-only.
 */
using UnityEngine;

public class PMCrossPromoScreenAd : PMCrossPromoCreative
{
	protected float screenAdHeight;
	protected PMCrossPromoCreativeAligment aligment;
	protected Vector2 position;

	public PMCrossPromoScreenAd(PMCrossPromoApplication app, float percentageChance, string link, PMCrossPromoCreativeType type, Vector2 position, float screenAdHeight, PMCrossPromoCreativeAligment aligment) : base(app, percentageChance, link, type) {
		this.aligment = aligment;
		this.screenAdHeight = screenAdHeight;
		this.position = position;
	}

	public float ScreenAdHeight
	{
		get
		{
			return screenAdHeight;
		}
	}

	public PMCrossPromoCreativeAligment Aligment
	{
		get
		{
			return aligment;
		}
	}

	public Vector2 Position
	{
		get
		{
			return position;
		}
	}

}
