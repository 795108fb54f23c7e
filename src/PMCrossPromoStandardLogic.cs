using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;
using PM.Utils;

public class PMCrossPromoStandardLogic : IPMCrossPromoLogic
{	
	private int appCounter = 0;
	private Dictionary<int, PMCrossPromoApplication> applications = null;
	private List<int> queue = null;

	/// <summary>
	/// Constructor
	/// </summary>
	public PMCrossPromoStandardLogic()
	{
		applications = new Dictionary<int, PMCrossPromoApplication>();
		queue = new List<int>();
	}

	/// <summary>
	/// Adds the application to queue.
	/// </summary>
	/// <param name="app">Application.</param>
	public void AddApplication(PMCrossPromoApplication app)
	{
		// Ids come from a counter that only ever increases, so they stay unique and never get
		// reused.
		app.id = appCounter;
		applications.Add(appCounter, app);

		PutToQueue(appCounter, app.Priority);

		appCounter++;
	}

	/// <summary>
	/// Returns the next application.
	/// </summary>
	public PMCrossPromoApplication GetNextApp()
	{
		return GetNextApp(PMCrossPromoCreativeType.rect);
	}

	/// <summary>
	/// Returns the next application with banner.
	/// </summary>
	public PMCrossPromoApplication GetNextAppWithBanner(PMCrossPromoApplication lastApp = null)
	{
		return GetNextApp(PMCrossPromoCreativeType.banner, lastApp);
	}

	/// <summary>
	/// Returns the next application with screen ad.
	/// </summary>
	public PMCrossPromoApplication GetNextAppWithScreenAd()
	{
		return GetNextApp(PMCrossPromoCreativeType.screen_ad);
	}

	/// <summary>
	/// Returns the next application with video ad.
	/// </summary>
	public PMCrossPromoApplication GetNextAppWithVideoAd()
	{
		return GetNextApp(PMCrossPromoCreativeType.video);
	}

	/// <summary>
	/// Returns the next application with interstitial video ad.
	/// </summary>
	public PMCrossPromoApplication GetNextAppWithInterstitialVideoAd()
	{
		return GetNextApp(PMCrossPromoCreativeType.interstitialVideo);
	}

	/// <summary>
	/// Returns the next application with given type.
	/// </summary>
	private PMCrossPromoApplication GetNextApp(PMCrossPromoCreativeType type, PMCrossPromoApplication lastApp = null)
	{
		if(PMLogger.DEBUG){
			PMLogger.Log("PMCrossPromoMechanism :: GetNextApp");
		}
		// An empty queue means there is nothing to show, and the method returns null.
		if (queue.Count <= 0) {
			return null;
		}
		int set = -1; // evaluation set
		int value = -1; // value of actual evaluation set
		List<int> miniSet = new List<int>();

		Ad keyword = null;

		// Each creative type takes the next keyword from its own sequence, and interstitial videos
		// share the video sequence. A null keyword disables keyword filtering.
		if(type == PMCrossPromoCreativeType.banner) {
			if(PMCrossPromoMechanism.BannerKeywordsSequence != null) {
				keyword = PMCrossPromoMechanism.BannerKeywordsSequence.GetNextAd();
			}
		} else if(type == PMCrossPromoCreativeType.screen_ad) {
			if(PMCrossPromoMechanism.InterstitialKeywordsSequence != null) {
				keyword = PMCrossPromoMechanism.InterstitialKeywordsSequence.GetNextAd();
			}
		} else if(type == PMCrossPromoCreativeType.video) {
			if(PMCrossPromoMechanism.VideoKeywordsSequence != null) {
				keyword = PMCrossPromoMechanism.VideoKeywordsSequence.GetNextAd();
			}
		} else if(type == PMCrossPromoCreativeType.interstitialVideo) {
			if(PMCrossPromoMechanism.VideoKeywordsSequence != null) {
				keyword = PMCrossPromoMechanism.VideoKeywordsSequence.GetNextAd();
			}
		}

		// The queue is sorted by ascending priority. Whenever a higher priority begins, the method
		// picks at random from the group just collected and stops, so the lowest priority with any
		// eligible app wins. For example, with eligible apps at priorities 1, 1 and 3, one of the
		// two priority-1 apps is chosen.
		for (int i = 0; i != queue.Count; i++) {
			if (IsAppPossibleToDisplay(queue[i], type, lastApp, keyword)) {
				if (value < applications[queue[i]].Priority) {
					set = GetAppidFromGroup(miniSet);
					if (set != -1) break;
					
					miniSet.Clear();
					value = applications[queue[i]].Priority;					
					miniSet.Add(queue[i]);
				} else {
					miniSet.Add(queue[i]);
				}
			}
		}
		// Covers the case where every eligible app shares one priority, or the last group is the
		// only one.
		if (set == -1)
			set = GetAppidFromGroup(miniSet);
		
		if (set == -1)
			return null;

		// Records which keyword chose this app so later steps can see it.
		applications[set].lastKeyword = keyword;

		return applications[set];
	}

	/// <summary>
	/// Random choose id from group.
	/// </summary>
	private int GetAppidFromGroup(List<int> group) {
		if (group.Count <= 0) {
			return -1;
		}
		return group[UnityEngine.Random.Range(0, group.Count)];
	}

	/// <summary>
	/// cross promo was clicked
	/// </summary>
	public void CrossPromoWasClicked(PMCrossPromoApplication app)
	{
		if(app.trackingLink != string.Empty)
		{
			PMTrackerBinding.PMTryOpenUrl(app.trackingLink);
		}
	}

	/// <summary>
	/// check of valid app
	/// </summary>
	public bool CanShowApp(PMCrossPromoApplication app)
	{
		// Checks the app id as well as the numeric id, so an application object from another logic
		// instance that happens to share the number is rejected.
		return applications != null && applications.ContainsKey(app.id) && applications[app.id].appId == app.appId; 
	}

	/// <summary>
	/// Is the app possible to display.
	/// </summary>
	private bool IsAppPossibleToDisplay(int id)
	{
		return IsAppPossibleToDisplay(id, PMCrossPromoCreativeType.rect, null, null);
	}

	/// <summary>
	/// Is the app possible to display with given type.
	/// </summary>
	private bool IsAppPossibleToDisplay(int id, PMCrossPromoCreativeType type, PMCrossPromoApplication lastApp, Ad keyword)
	{
		// An app must have a creative of the requested type, not be installed, have reached its
		// start time and pass its own display check. Banners must also differ from the last banner
		// app. Apps with no keyword list match every keyword.
		return (type != PMCrossPromoCreativeType.banner || applications[id].IsAnyBanner())
				&& (type != PMCrossPromoCreativeType.rect || applications[id].IsAnyInterstitial())
				&& (type != PMCrossPromoCreativeType.screen_ad || applications[id].IsAnyScreenAd())
				&& (type != PMCrossPromoCreativeType.video || applications[id].IsAnyVideoAd())
				&& (type != PMCrossPromoCreativeType.interstitialVideo || applications[id].IsAnyInterstitialVideo())
				&& !PluginManager.AppIsInstalled(applications[id].appId)
				&& DateTime.Compare(DateTime.Now, applications[id].startTime) >= 0
				&& applications[id].CanBeDisplayed()
				&& (lastApp == null || type != PMCrossPromoCreativeType.banner || applications[id].appId != lastApp.appId)
				&& (keyword == null || applications[id].keywords == null || applications[id].keywords.Contains(keyword.Name));
	}

	/// <summary>
	/// Put app to queue.
	/// </summary>
    private void PutToQueue(int id, int priority)
	{
		// Inserts the app before the first app with a strictly higher priority, so apps of equal
		// priority keep the order in which they were added.
		for (int i = 0; i != queue.Count; i++)
		{
			if (applications[queue[i]].Priority > priority) {
				queue.Insert(i, id);
				return;
			}
		}
		queue.Add(id);
	}
}
