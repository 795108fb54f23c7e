using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// An app the game promotes: its store id, priority (lower goes first), start time, keywords, tracking link and
/// creatives. It can be shown while its display limit is not reached.
/// </summary>
public class PMCrossPromoApplication
{
	public int id;
	public string appId;
	public int Priority;
	public DateTime startTime;
	public List<string> keywords;
	public Ad lastKeyword;
	public string trackingLink = string.Empty;
	public int maxDisplays = int.MaxValue;
	public int displays;
	public List<PMCrossPromoCreative> creatives = new List<PMCrossPromoCreative>();

	bool IsAny(PMCrossPromoCreativeType type)
	{
		return creatives.Any(c => c.type == type);
	}

	public bool IsAnyInterstitial()
	{
		return IsAny(PMCrossPromoCreativeType.rect);
	}

	public bool IsAnyBanner()
	{
		return IsAny(PMCrossPromoCreativeType.banner);
	}

	public bool IsAnyScreenAd()
	{
		return IsAny(PMCrossPromoCreativeType.screen_ad);
	}

	public bool IsAnyVideoAd()
	{
		return IsAny(PMCrossPromoCreativeType.video);
	}

	public bool IsAnyInterstitialVideo()
	{
		return IsAny(PMCrossPromoCreativeType.interstitialVideo);
	}

	public bool CanBeDisplayed()
	{
		return displays < maxDisplays;
	}
}

/// <summary>A keyword an ad slot asks for.</summary>
public class Ad
{
	public string Name;
}
