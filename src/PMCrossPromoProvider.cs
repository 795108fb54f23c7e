/*
 * Adapts the shared cross-promo mechanism singleton to the plugin's provider interfaces for
 * interstitials, banners and rewarded video. InitializeOnStart must run first: it creates a
 * CrossPromoAdsManager object, obtains or starts the mechanism, and subscribes the handlers below
 * to both. Requests go out with the fixed location "DEFAULT". Results come back through those
 * handlers, which update flags such as isAdShow, isBannerShowed and isVideoOnScreen and re-raise
 * this provider's own events, often one frame later via coroutines. A counter shared by the
 * interstitial and video paths decides when touches are re-enabled.
 */
using System;
using PM.Utils;
using UnityEngine;
using System.Collections;

/// <summary>
/// Cross promotion ad
/// </summary>
public class PMCrossPromoProvider : MonoBehaviour, IProvider, IAdsProvider, ITouchesDisablingPossible, ICachedInterstitial, IBannerProvider, IVideoAds, IVideoTracking
{
	#region Fields

	//Provider state
	private bool isProviderEnable = true;
	private bool isBannerEnable = true;
	private bool isVideoEnable = true;
	private bool isAdShow;
	private String screenURL;
	private String videoURL;
	private int videoDuration;
	private int videoExitTime;
	private string lastVideoVariant;

	//Cross promo mechanism
	protected PMCrossPromoMechanism crossPromoMechanism;
	/// <summary>
	/// Count of outstanding touch disables: each OnTouchesDisable raises it and each
	/// OnTouchesEnable lowers it, and TouchesEnableEvent fires only on the drop to zero.
	/// </summary>
	private int touchesSemafor;

	//Banner ad
	private bool isBannerShowed;

	//for video
	private Boolean isVideoAvailable;
	private Boolean isVideoOnScreen;

	private String videoAdAppId;

	#endregion Fields


	#region UnityMethods

	private void OnFalseBackFromBackground() {
		if(FalseBackFromBackgroundEvent != null) {
			FalseBackFromBackgroundEvent();
		}
	}

	#endregion UnityMethods

	#region events
	/// <summary>
	/// Touches enable handler
	/// </summary>
	public event AdAction TouchesEnableEvent;
	/// <summary>
	/// Touches disable handler
	/// </summary>
	public event AdAction TouchesDisableEvent;

	/// <summary>
	/// Enables touches when no ad keeps them disabled
	/// </summary>
	private void OnTouchesEnable()
	{
		// An enable with no pending disable is ignored, so the count never goes negative. Example:
		// two disables give 2; the first enable leaves 1 with no event, and the second reaches 0
		// and raises TouchesEnableEvent.
		if (touchesSemafor > 0)
		{
			--touchesSemafor;
			if (touchesSemafor == 0 && TouchesEnableEvent != null)
			{
				TouchesEnableEvent();
			}
		}
	}

	/// <summary>
	/// Disables touches
	/// </summary>
	private void OnTouchesDisable()
	{
		// Every disable raises TouchesDisableEvent, even when touches are already disabled.
		++touchesSemafor;
		if (TouchesDisableEvent != null)
		{
			TouchesDisableEvent();
		}
	}
	#endregion events

	#region privatemethods


	private void OnInterstitialFinnished(string location) {
		isAdShow = false;
		// The touch release and EndOfAdEvent are delayed to the end of the current frame instead
		// of running inside the mechanism's callback.
		StartCoroutine(WaitBeforeEndOfAd());

		// Requests the next DEFAULT interstitial at once so one is normally ready before the next
		// ShowAd; the same refill runs after a failure and after init.
		if(!crossPromoMechanism.IsCachedInterstitial("DEFAULT")) {
			crossPromoMechanism.CacheInterstitial("DEFAULT", "auto");
		}
	}

	private void OnInterstitialFail(string location) {
		isAdShow = false;
		StartCoroutine(WaitBeforeFail());

		if(!crossPromoMechanism.IsCachedInterstitial("DEFAULT")) {
			crossPromoMechanism.CacheInterstitial("DEFAULT", "auto");
		}
	}

	//Video
	private void OnVideoCacheSucces(String appId) {
		videoAdAppId = appId;
		VideoCachedSuccessfulHandler();
	}

	private void OnCrossPromoInitSuccess() {
		// Unsubscribes itself, so this initial cache request happens only once even if the init
		// event fires again.
		crossPromoMechanism.CrossPromoInitSuccessEvent -= OnCrossPromoInitSuccess;
		if(!crossPromoMechanism.IsCachedInterstitial("DEFAULT")) {
			crossPromoMechanism.CacheInterstitial("DEFAULT", "auto");
		}
	}

	private void OnInterstitialCacheFinnished(string location) {

	}

	private void OnInterstitialCacheFail(string location) {
	}


	#endregion privatemethods

	#region FalseBackFromBackgroundEvent

	/// <summary>
	/// Event in window.onFocus() if visibilyState == 'visible' or in OnApplicationPause(false)
	/// </summary>
	public event AdAction FalseBackFromBackgroundEvent;

	#endregion FalseBackFromBackgroundEvent

	#region iprovierinit

	public void InitializeOnStart(Transform parent)	{
		if(PMLogger.DEBUG) {
			PM.Utils.PMLogger.Log("Start PM Cross Promo Provider Initialization");
		}

		if(parent != null) {
			transform.parent = parent;
		}

		// Each call makes a new CrossPromoAdsManager object; its video events are wired to this
		// provider further down.
		GameObject crossPromoAdManager = new GameObject("CrossPromoAdsManager");
		CrossPromoAdsManager tmp = crossPromoAdManager.AddComponent<CrossPromoAdsManager>();
		// Parented to the given parent, or left at scene root when parent is null, while this
		// provider then keeps its current parent.
		crossPromoAdManager.transform.parent = parent;

		// The mechanism is a singleton: it is started under this provider's transform only when no
		// instance exists, and otherwise the existing one is reused.
		if(!PMCrossPromoMechanism.ExistsInstance) {
			PMCrossPromoMechanism.StartCrossPromoMechanism(transform);
		}
		crossPromoMechanism = PMCrossPromoMechanism.Instance;

		crossPromoMechanism.TouchesDisableEvent += OnTouchesDisable;
		crossPromoMechanism.InterstitialFailEvent += OnInterstitialFail;
		crossPromoMechanism.InterstitialFinnishedEvent += OnInterstitialFinnished;
		crossPromoMechanism.VideoCacheSucces +=  OnVideoCacheSucces;
		// A banner failure and a finished banner both go to the same handler, so either one raises
		// BannerIsNotShownEvent.
		crossPromoMechanism.BannerFailEvent += OnBannerIsNotShown;
		crossPromoMechanism.BannerFinnishedEvent += OnBannerIsNotShown;
		crossPromoMechanism.BannerClickedEvent += OnClickBanner;
		crossPromoMechanism.BannerHideEvent += OnBannerHide;

		crossPromoMechanism.CrossPromoInitSuccessEvent += OnCrossPromoInitSuccess;

		tmp.CrossPromoAdsManagerVideoClickEvent += VideoClickHandler;
		tmp.CrossPromoAdsManagerVideoCanceledEvent += StreamingCanceled;
		tmp.CrossPromoAdsManagerVideoCloseEvent += VideoClose;
		tmp.CrossPromoAdsManagerVideoSuccessEvent+= VideoWatchedSuccesHandler;
		tmp.CrossPromoAdsManagerVideoFailEvent += StreamingFailed;
		
		if(PM.Utils.PMLogger.DEBUG) {
			PM.Utils.PMLogger.Log("End PM Cross Promo Provider Initialization");
		}
	}
	#endregion iprovierinit

	/// <summary>
	/// Does no setup; the wiring happens in InitializeOnStart.
	/// </summary>
	public void Initialize(Transform parent, string[] ids)
	{
		if (PMLogger.DEBUG)
			PMLogger.Log("There is NO PM Cross Promo Provider Initialization in this method");
	}

	#region IProvider

	public bool IsProviderEnable
	{
		get
		{
			return isProviderEnable;
		}
		set
		{
			isProviderEnable = value;
		}
	}

	#endregion IProvider

	#region IAdsProvider

	/// <summary>
	/// Handle if ads ends
	/// </summary>
	private void OnEndOfAd()
	{
		if (EndOfAdEvent != null)
		{
			EndOfAdEvent();
		}
	}

	/// <summary>
	/// Handle if ads fail
	/// </summary>
	private void OnAdFail()
	{
		if (AdFailEvent != null)
		{
			AdFailEvent();
		}
	}

	/// <summary>
	/// Handle if more games end
	/// </summary>
	private void OnEndOfMoreGames()
	{
		if (EndOfMoreGamesEvent != null)
		{
			EndOfMoreGamesEvent();
		}
	}

	/// <summary>
	/// Ad fail
	/// </summary>
	public event AdAction AdFailEvent;
	/// <summary>
	/// End of ad
	/// </summary>
	public event AdAction EndOfAdEvent;
	/// <summary>
	/// on more games click
	/// </summary>
	public event AdAction EndOfMoreGamesEvent;

	/// <summary>
	/// Shows the ad.
	/// </summary>
	/// <returns><c>true</c>, if ad is shown, <c>false</c> otherwise.</returns>
	public bool ShowAd(string variant)
	{
		// Always reports success. isAdShow stays true until the mechanism raises a finish or fail
		// event for the interstitial.
		isAdShow = true;
		crossPromoMechanism.ShowInterstitial("DEFAULT", false);
		return true;
	}

	/// <summary>
	/// Shows the more games.
	/// </summary>
	/// <returns><c>true</c>, if more games is shown, <c>false</c> otherwise.</returns>
	public bool ShowMoreGames(string variant)
	{
		return false;
	}

	/// <summary>
	/// Always false here; the mechanism's real cache state is read through IsInterstitialCached.
	/// </summary>
	public bool IsCached{
		get {
			return false;
		}
	}

	public bool IsAdShowed
	{
		get
		{
			return isAdShow;
		}
	}
	#endregion IAdsProvider

	#region ICachedInterstitialAd

	public void CacheInterstitial (string variant)
	{
		// When an interstitial is already cached, the request is skipped and the given variant
		// goes unused.
		if(!crossPromoMechanism.IsCachedInterstitial("DEFAULT")) {
			crossPromoMechanism.CacheInterstitial("DEFAULT", variant);
		}
	}

	public bool IsInterstitialCached()
	{
		return crossPromoMechanism.IsCachedInterstitial("DEFAULT");
	}

	private IEnumerator WaitBeforeFail()
	{
		// Waits until the end of the frame, then lowers the touch count before raising
		// AdFailEvent.
		yield return new WaitForEndOfFrame();
		OnTouchesEnable();
		OnAdFail();
	}

	private IEnumerator WaitBeforeEndOfAd()
	{
		yield return new WaitForEndOfFrame();
		OnTouchesEnable();
		OnEndOfAd();
	}
	#endregion ICachedInterstitialAd

	#region BannerAd

	/// <summary>
	/// On click banner event.
	/// </summary>
	public event AdActionString ClickOnBannerEvent;

	/// <summary>
	/// On banner's hide event.
	/// </summary>
	public event AdAction BannerHideEvent;

	/// <summary>
	/// On banner's fail event.
	/// </summary>
	public event AdAction BannerIsNotShownEvent;


	/// <summary>
	/// Handle banner click
	/// </summary>
	private void OnClickBanner(string location)
	{
		if (ClickOnBannerEvent != null)
		{
			// The mechanism's location is dropped; listeners always receive "CP".
			ClickOnBannerEvent("CP");
		}
	}

	/// <summary>
	/// Handle banner's hide.
	/// </summary>
	private void OnBannerHide(string location) {
		// The flag is cleared at once, but BannerHideEvent is delayed to the end of the frame, and
		// the coroutine starts only if a listener exists at this moment.
		isBannerShowed = false;
		if (BannerHideEvent != null) {
			StartCoroutine(WaitBeforeBannerHide());
		}
	}

	/// <summary>
	/// Handle banner's fail.
	/// </summary>
	private void OnBannerIsNotShown(string location)
	{
		isBannerShowed = false;
		if (BannerIsNotShownEvent != null)
		{
			StartCoroutine(WaitBeforeBannerFail());
		}
	}

	/// <summary>
	/// Show banner.
	/// </summary>
	public bool ShowBanner(BannerPosition bannerPosition)
	{
		isBannerShowed = true;
		crossPromoMechanism.ShowBanner("DEFAULT");
		return true;
	}

	/// <summary>
	/// Hide banner.
	/// </summary>
	public bool HideBanner()
	{
		// Hiding is forwarded only while a banner is believed shown; the result is true either
		// way.
		if (isBannerShowed)
			crossPromoMechanism.HideBanner();
		return true;
	}

	/// <summary>
	/// Is the banner's showed.
	/// </summary>
	public bool IsBannerShowed
	{
		get
		{
			return isBannerShowed;
		}
	}

	public bool IsBannerEnable
	{
		get
		{
			return isBannerEnable;
		}
	
		set
		{
			isBannerEnable = value;
		}
	}

	#endregion BannerAd

	#region Video

	public event AdActionInt VideoWatchedWithSuccessEvent; // user Watched Video
	public event AdAction FailWhileWathchingVideoEvent; // failed
	public event AdAction VideoWatchingCaneceledEvent; // canceled

		/// <summary>
		/// Video is enable
		/// </summary>
	public bool IsVideoEnable
	{
		get
		{
			return isVideoEnable;
		}
		
		set
		{
			isVideoEnable = value;
		}
	}

	/// <summary>
	/// Gets the type of the video availability.
	/// </summary>
	/// <value>The type of the video availability.</value>
	public PMVideoAvailability Availability
	{
		get
		{
			// Video must be cached before it can be shown; see CacheVideo and IsVideoAvailable.
			return PMVideoAvailability.after_cache;
		}
	}

	/// <summary>
	/// Whether video is available.
	/// </summary>
	public bool IsVideoAvailable()
	{
		return isVideoAvailable;
	}

	/// <summary>
	/// Caches video
	/// </summary>
	public void CacheVideo(string variant)
	{
		// A remote parameter set to FALSE (in any case) turns videos off: the cache-fail event is
		// raised at once and no request reaches the mechanism.
		if(PluginManager.GetParameter("PM_CROSS_PROMO_VIDEOS").ToUpper() == "FALSE"){
			VideoCachedFailHandler();
			return;
		}
		crossPromoMechanism.CacheVideo("DEFAULT", variant);
	}

	/// <summary>
	/// Shows the video.
	/// </summary>
	public void ShowVideoForCoin(string variant)
	{
		if(PMLogger.DEBUG) {
			PM.Utils.PMLogger.Log("PMCrossPromoProvider : show video");
		}

		// Raised before the on-screen check, so it fires even when no video is then shown.
		if(FalseBackFromBackgroundEvent != null) {
			FalseBackFromBackgroundEvent();
		}

		// Only one video may be on screen; a request made while one plays is reported as a cache
		// failure instead.
		if(!isVideoOnScreen)
		{
			isVideoOnScreen = true;
			// Showing consumes availability. It becomes true again only when the mechanism reports
			// a newly cached video through OnVideoCacheSucces.
			isVideoAvailable = false;

			// Kept so that a later click is tracked with the same variant.
			lastVideoVariant = variant;
			PMAdTracker.instance.TrackDisplay("AA", PMAdType.video, videoAdAppId, variant, String.Empty);

			VideoDisplayHandler();
			// Takes one touch-disable count, which is given back by the first of the watched,
			// canceled or failed handlers to see isVideoOnScreen set.
			OnTouchesDisable();
			crossPromoMechanism.ShowVideoForCoin(variant);
		}
		else
		{
			VideoCachedFailHandler();
		}
	}
	public event AdActionDoubleString GetVideoRequestEvent;
	public event AdActionString VideoCachedSuccessfulEvent;
	public event AdActionString VideoCachedFailEvent;
	public event AdActionString VideoClickEvent;
	public event AdActionString VideoDisplayEvent;
	
	
	private void VideoCachedSuccessfulHandler()
	{
		PMLogger.Log("PM Cross Promo video load succes");
		
		isVideoAvailable = true;
		
		
		if (VideoCachedSuccessfulEvent != null)
			VideoCachedSuccessfulEvent("AA");
	}
	
	private void VideoCachedFailHandler()
	{
		PMLogger.Log("PM Cross Promo video load fail");
		
		if (VideoCachedFailEvent != null)
			VideoCachedFailEvent("AA");
	}
	
	private void VideoDisplayHandler()
	{
		PMLogger.Log("PM Cross Promo video display");
		
		if (VideoDisplayEvent != null)
			VideoDisplayEvent("AA");
	}
	
	private void VideoWatchedSuccesHandler()
	{
		// The isVideoOnScreen guard makes close, click and success reports for the same video
		// settle it only once.
		if(isVideoOnScreen) {
			isVideoOnScreen = false;

			// In the first-interstitial phase the reward event is withheld and the mechanism is
			// only told that the first video was watched; otherwise listeners get a reward of 1.
			if(!PMCrossPromoMechanism.FirstInterstitialOn) {
				if (VideoWatchedWithSuccessEvent != null)
					VideoWatchedWithSuccessEvent(1);
			} else {
				PMCrossPromoMechanism.FirstVideoWatched();
			}
			// Only the video this provider put on screen gives back its touch count.
			OnTouchesEnable();
		}
	}
	
	private void VideoClickHandler()
	{
		if(PMLogger.DEBUG) {
			PM.Utils.PMLogger.Log("PMCrossPromoProvider :: VideoClickHandler");
		}

		// Fallbacks for a click that arrives before any video was cached or shown: the mechanism's
		// first video app id and the variant "START".
		if(videoAdAppId == null) {
			videoAdAppId = PMCrossPromoMechanism.firstVideoAppId;
		}
		if(lastVideoVariant == null) {
			lastVideoVariant = "START";
		}

		PMAdTracker.instance.TrackClick("AA", PMAdType.video, videoAdAppId, lastVideoVariant, String.Empty);

		// Opens the promoted app's store page and passes this app's own id from the local
		// parameters.
		PluginManager.DisplayAppInStore(videoAdAppId, "crosspromo_video", PluginManager.GetLocalParameter("appId"));
		
		if (VideoClickEvent != null)
			VideoClickEvent("AA");

		// A click ends the video as watched, so the reward path and touch release run here too.
		VideoWatchedSuccesHandler();
	}
	
	private void VideoClose()
	{
		if(PMLogger.DEBUG){
			PM.Utils.PMLogger.Log("PMCrossPromoProvider :: VideoClose");
		}
		// Closing is handled the same as a successful watch.
		VideoWatchedSuccesHandler();
	}
	
	private void StreamingCanceled()
	{
		if(PMLogger.DEBUG){
			PM.Utils.PMLogger.Log("PMCrossPromoProvider :: StreamingCanceled");
		}
		if(isVideoOnScreen) {
			isVideoOnScreen = false;
			// Mirrors the success path: in the first-interstitial phase the cancel event is
			// replaced by the FirstVideoWatched call.
			if(!PMCrossPromoMechanism.FirstInterstitialOn) {
				if (VideoWatchingCaneceledEvent != null)
					VideoWatchingCaneceledEvent();
			} else {
				PMCrossPromoMechanism.FirstVideoWatched();
			}
			OnTouchesEnable();
		}
	}

	private void StreamingFailed()
	{
		if(PMLogger.DEBUG){
			PM.Utils.PMLogger.Log("PMCrossPromoProvider :: StreamingFailed");
		}

		if(isVideoOnScreen) {
			isVideoOnScreen = false;
			// The fail event is raised whether or not the first-interstitial phase is on.
			if (FailWhileWathchingVideoEvent != null)
				FailWhileWathchingVideoEvent();
			OnTouchesEnable();
		}
	}
	#endregion Video

	//Time methods

	private IEnumerator WaitBeforeBannerFail()
	{
		// Delays BannerIsNotShownEvent to the end of the frame and checks for listeners again,
		// since they may have gone in the meantime.
		yield return new WaitForEndOfFrame();
		
		if (BannerIsNotShownEvent != null)
			BannerIsNotShownEvent();
	}

	private IEnumerator WaitBeforeBannerHide()
	{
		yield return new WaitForEndOfFrame();
		
		if (BannerHideEvent != null)
			BannerHideEvent();
	}

	/// <summary>
	/// Only stores the given values in the matching fields.
	/// </summary>
	public void SetData (string screenURL, string videoURL, int videoDuration, int videoExitTime) {
		this.screenURL = screenURL;
		this.videoURL = videoURL;
		this.videoDuration = videoDuration;
		this.videoExitTime = videoExitTime;
	}
}
