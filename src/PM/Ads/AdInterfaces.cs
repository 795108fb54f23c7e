/*
 * Declares the capabilities an ad network can offer behind the plug-in manager: a base provider
 * set up under a parent transform with its ids, then full-screen ads, banners, touch blocking,
 * cached interstitials, rewarded videos and video tracking. None of these interfaces extends
 * another, so a provider class picks the ones it supports and implements each on its own.
 */
using UnityEngine;

/// <summary>An ad network behind the plug-in manager.</summary>
public interface IProvider
{
	bool IsProviderEnable { get; set; }

	void Initialize(Transform parent, string[] ids);
}

/// <summary>A provider of full-screen ads.</summary>
public interface IAdsProvider
{
	event AdAction FalseBackFromBackgroundEvent;
	event AdAction AdFailEvent;
	event AdAction EndOfAdEvent;
	event AdAction EndOfMoreGamesEvent;

	bool IsAdShowed { get; }

	bool ShowAd(string variant);

	bool ShowMoreGames(string variant);
}

/// <summary>A provider of banners.</summary>
public interface IBannerProvider
{
	event AdAction BannerHideEvent;
	event AdAction BannerIsNotShownEvent;
	event AdActionString ClickOnBannerEvent;

	bool IsBannerShowed { get; }

	bool IsBannerEnable { get; set; }

	bool ShowBanner(BannerPosition bannerPosition);

	bool HideBanner();
}

/// <summary>A provider whose ads take the touches while they are on screen.</summary>
public interface ITouchesDisablingPossible
{
	event AdAction TouchesEnableEvent;
	event AdAction TouchesDisableEvent;
}

public interface ICachedInterstitial
{
	void CacheInterstitial(string variant);

	bool IsInterstitialCached();
}

/// <summary>A provider of rewarded videos.</summary>
public interface IVideoAds
{
	event AdActionInt VideoWatchedWithSuccessEvent;
	event AdAction FailWhileWathchingVideoEvent;
	event AdAction VideoWatchingCaneceledEvent;

	bool IsVideoEnable { get; set; }

	/// <summary>
	/// Availability says when a video can be shown; its only value, after_cache, ties
	/// IsVideoAvailable to an earlier CacheVideo call.
	/// </summary>
	PMVideoAvailability Availability { get; }

	bool IsVideoAvailable();

	void CacheVideo(string variant);

	void ShowVideoForCoin(string variant);
}

public interface IVideoTracking
{
	/// <summary>
	/// The request event carries two strings and the other tracking events carry one, as their
	/// delegate types declare.
	/// </summary>
	event AdActionDoubleString GetVideoRequestEvent;
	event AdActionString VideoCachedSuccessfulEvent;
	event AdActionString VideoCachedFailEvent;
	event AdActionString VideoClickEvent;
	event AdActionString VideoDisplayEvent;
}
