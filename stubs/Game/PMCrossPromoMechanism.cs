// Stand-in for the cross-promotion server: the promoted apps and keyword sequences come from the local file
// Resources/PluginManager/crossPromo.txt instead of the server's configuration, and the first commit's
// PMCrossPromoStandardLogic picks among them. Shown interstitials and banners stay until the player closes or
// clicks them (CloseInterstitial, ClickInterstitial, ClickBanner); videos play on CrossPromoAdsManager.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

public class PMCrossPromoMechanism : MonoBehaviour
{
	public static PMCrossPromoMechanism Instance { get; private set; }
	public static bool ExistsInstance { get { return Instance != null; } }
	public static bool FirstInterstitialOn { get; set; }
	public static string firstVideoAppId;
	public static PMCrossPromoKeywordsSequence BannerKeywordsSequence { get; set; }
	public static PMCrossPromoKeywordsSequence InterstitialKeywordsSequence { get; set; }
	public static PMCrossPromoKeywordsSequence VideoKeywordsSequence { get; set; }

	public event Action TouchesDisableEvent;
	public event Action CrossPromoInitSuccessEvent;
	public event Action<string> InterstitialFailEvent;
	public event Action<string> InterstitialFinnishedEvent;
	public event Action<string> VideoCacheSucces;
	public event Action<string> BannerFailEvent;
	public event Action<string> BannerFinnishedEvent;
	public event Action<string> BannerClickedEvent;
	public event Action<string> BannerHideEvent;

	public readonly IPMCrossPromoLogic Logic = new PMCrossPromoStandardLogic();
	readonly Dictionary<string, PMCrossPromoApplication> cachedInterstitials = new Dictionary<string, PMCrossPromoApplication>();
	PMCrossPromoApplication shownInterstitial, shownBanner, lastBanner, cachedVideo;
	string interstitialLocation, bannerLocation;

	public PMCrossPromoApplication ShownInterstitial { get { return shownInterstitial; } }
	public PMCrossPromoApplication ShownBanner { get { return shownBanner; } }

	public static void StartCrossPromoMechanism(Transform parent)
	{
		var go = new GameObject("PMCrossPromoMechanism");
		go.transform.parent = parent;
		Instance = go.AddComponent<PMCrossPromoMechanism>();
	}

	public static void FirstVideoWatched()
	{
		FirstInterstitialOn = false;
	}

	// Lines: "app <appId> <priority> <tracking link or -> <creative types> [keywords]" and
	// "sequence <banner|interstitial|video> <keywords>", lists separated by commas.
	IEnumerator Start()
	{
		BannerKeywordsSequence = InterstitialKeywordsSequence = VideoKeywordsSequence = null;
		TextAsset config = Resources.Load<TextAsset>("PluginManager/crossPromo");
		foreach (string line in config != null ? config.text.Split('\n') : new string[0])
		{
			string[] f = line.Trim().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
			if (f.Length >= 5 && f[0] == "app")
			{
				var app = new PMCrossPromoApplication
				{
					appId = f[1],
					Priority = int.Parse(f[2], CultureInfo.InvariantCulture),
					trackingLink = f[3] == "-" ? string.Empty : f[3],
					keywords = f.Length > 5 ? f[5].Split(',').ToList() : null
				};
				foreach (string type in f[4].Split(','))
				{
					var creativeType = (PMCrossPromoCreativeType)Enum.Parse(typeof(PMCrossPromoCreativeType), type);
					app.creatives.Add(new PMCrossPromoCreative(app, 100f, "creatives/" + app.appId + "/" + type, creativeType));
				}
				Logic.AddApplication(app);
			}
			else if (f.Length == 3 && f[0] == "sequence")
			{
				var sequence = new PMCrossPromoKeywordsSequence(f[2].Split(','));
				if (f[1] == "banner") BannerKeywordsSequence = sequence;
				else if (f[1] == "interstitial") InterstitialKeywordsSequence = sequence;
				else VideoKeywordsSequence = sequence;
			}
		}
		// The server's answer arrives a frame later.
		yield return null;
		if (CrossPromoInitSuccessEvent != null)
		{
			CrossPromoInitSuccessEvent();
		}
	}

	public bool IsCachedInterstitial(string location)
	{
		return cachedInterstitials.ContainsKey(location);
	}

	public void CacheInterstitial(string location, string variant)
	{
		PMCrossPromoApplication app = Logic.GetNextAppWithScreenAd() ?? Logic.GetNextApp();
		if (app != null)
		{
			cachedInterstitials[location] = app;
		}
	}

	public void ShowInterstitial(string location, bool isFirst)
	{
		if (!cachedInterstitials.TryGetValue(location, out shownInterstitial))
		{
			Raise(InterstitialFailEvent, location);
			return;
		}
		cachedInterstitials.Remove(location);
		interstitialLocation = location;
		shownInterstitial.displays++;
		if (TouchesDisableEvent != null)
		{
			TouchesDisableEvent();
		}
	}

	public void ClickInterstitial()
	{
		Logic.CrossPromoWasClicked(shownInterstitial);
		CloseInterstitial();
	}

	public void CloseInterstitial()
	{
		shownInterstitial = null;
		Raise(InterstitialFinnishedEvent, interstitialLocation);
	}

	public void ShowBanner(string location)
	{
		shownBanner = Logic.GetNextAppWithBanner(lastBanner);
		if (shownBanner == null)
		{
			Raise(BannerFailEvent, location);
			return;
		}
		bannerLocation = location;
		lastBanner = shownBanner;
		shownBanner.displays++;
	}

	public void ClickBanner()
	{
		Logic.CrossPromoWasClicked(shownBanner);
		Raise(BannerClickedEvent, bannerLocation);
	}

	public void HideBanner()
	{
		shownBanner = null;
		Raise(BannerHideEvent, bannerLocation);
	}

	public void CacheVideo(string location, string variant)
	{
		cachedVideo = Logic.GetNextAppWithVideoAd();
		if (cachedVideo != null)
		{
			Raise(VideoCacheSucces, cachedVideo.appId);
		}
	}

	public void ShowVideoForCoin(string variant)
	{
		CrossPromoAdsManager player = FindObjectOfType<CrossPromoAdsManager>();
		PMCrossPromoCreative video = cachedVideo != null ? cachedVideo.creatives.First(c => c.type == PMCrossPromoCreativeType.video) : null;
		if (video != null)
		{
			cachedVideo.displays++;
		}
		cachedVideo = null;
		player.Play(video != null ? video.link : null, 15f);
	}

	static void Raise(Action<string> handler, string value)
	{
		if (handler != null)
		{
			handler(value);
		}
	}
}

/// <summary>The keywords an ad slot asks for in turn, over and over.</summary>
public class PMCrossPromoKeywordsSequence
{
	readonly string[] keywords;
	int next;

	public PMCrossPromoKeywordsSequence(params string[] keywords)
	{
		this.keywords = keywords;
	}

	public Ad GetNextAd()
	{
		Ad ad = new Ad { Name = keywords[next] };
		next = (next + 1) % keywords.Length;
		return ad;
	}
}
