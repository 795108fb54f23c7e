/*
 * Exercises cross-promotion at two levels: PMCrossPromoStandardLogic on hand-built applications,
 * for its choice order and its installed-app and keyword filtering, and the full provider path
 * that PluginManager starts. The provider tests share StartProvider, which subscribes every
 * provider event to a string list, so each test can assert the exact order in which events fire.
 * Two pieces of static state are changed, NativeDevice.InstalledApps and
 * PMCrossPromoMechanism.BannerKeywordsSequence, and each is reset within its test so later tests
 * start clean.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class CrossPromoTests : GameTest
    {
        /// <summary>
        /// Builds an application with one creative per given type. The 100f and "x" arguments are
        /// the same for every creative, so test apps differ only in appId, Priority and creative
        /// types. With no types the app has no creatives, which the CanShowApp check at the end
        /// relies on.
        /// </summary>
        static PMCrossPromoApplication App(string id, int priority, params PMCrossPromoCreativeType[] types)
        {
            var app = new PMCrossPromoApplication { appId = id, Priority = priority };
            foreach (var t in types) app.creatives.Add(new PMCrossPromoCreative(app, 100f, "x", t));
            return app;
        }

        [Fact]
        public void LogicPicksTheLowestPriorityEligibleAppSkippingInstalledAndOffKeywordOnes()
        {
            var logic = new PMCrossPromoStandardLogic();
            // Apps are added out of priority order, so the results depend on Priority and not on
            // insertion: "first" (1) beats "late" (5) for banners, while "rect" (0) has no banner
            // creative and only GetNextApp returns it.
            logic.AddApplication(App("late", 5, PMCrossPromoCreativeType.banner));
            logic.AddApplication(App("first", 1, PMCrossPromoCreativeType.banner));
            logic.AddApplication(App("rect", 0, PMCrossPromoCreativeType.rect));
            Assert.Equal("first", logic.GetNextAppWithBanner().appId);
            Assert.Equal("rect", logic.GetNextApp().appId);
            // Once "first" is marked installed the logic falls back to "late". The list is cleared
            // straight after because it is shared static state.
            NativeDevice.InstalledApps.Add("first");
            Assert.Equal("late", logic.GetNextAppWithBanner().appId);
            NativeDevice.InstalledApps.Clear();
            // Passing a new instance whose appId is "first" also excludes "first", so the argument
            // works as an app to skip even though it is not the registered object.
            Assert.Equal("late", logic.GetNextAppWithBanner(App("first", 1)).appId);

            var tagged = App("tagged", 0, PMCrossPromoCreativeType.banner);
            tagged.keywords = new List<string> { "racing" };
            logic.AddApplication(tagged);
            // "tagged" wins the first call despite being added last. The second call returns
            // "first" instead, so the sequence has moved past "racing", an app whose keywords lack
            // the current one is skipped, and untagged apps still qualify.
            PMCrossPromoMechanism.BannerKeywordsSequence = new PMCrossPromoKeywordsSequence("racing", "puzzle");
            try
            {
                Assert.Equal("tagged", logic.GetNextAppWithBanner().appId);
                Assert.Equal("first", logic.GetNextAppWithBanner().appId);
                Assert.Equal("racing", tagged.lastKeyword.Name);
            }
            finally { PMCrossPromoMechanism.BannerKeywordsSequence = null; }
            // No app was given a video creative, so the result is null.
            Assert.Null(logic.GetNextAppWithVideoAd());
            Assert.True(logic.CanShowApp(tagged));
            // An app with the same id but no creatives can't be shown, while the registered one
            // can.
            Assert.False(logic.CanShowApp(App("tagged", 0)));
        }

        PMCrossPromoProvider StartProvider(List<string> events)
        {
            // Creating PluginManager is what puts a PMCrossPromoProvider in the scene, so the test
            // finds the provider rather than adding it.
            new GameObject("PluginManager").AddComponent<PluginManager>();
            var provider = UnityEngine.Object.FindObjectOfType<PMCrossPromoProvider>();
            provider.TouchesDisableEvent += () => events.Add("touches off");
            provider.TouchesEnableEvent += () => events.Add("touches on");
            provider.EndOfAdEvent += () => events.Add("end of ad");
            provider.AdFailEvent += () => events.Add("ad fail");
            provider.ClickOnBannerEvent += s => events.Add("banner click " + s);
            provider.BannerHideEvent += () => events.Add("banner hide");
            provider.VideoCachedSuccessfulEvent += s => events.Add("video cached " + s);
            provider.VideoDisplayEvent += s => events.Add("video display " + s);
            provider.VideoWatchedWithSuccessEvent += n => events.Add("video watched " + n);
            provider.VideoWatchingCaneceledEvent += () => events.Add("video canceled");
            // Handlers are wired before these frames run, so events raised during start-up are
            // also recorded; the frames let the interstitial become cached before any test step.
            StandIn.Frames(3);
            return provider;
        }

        [Fact]
        public void ThePluginManagerStartsTheProviderAndItsInterstitialRunsThroughTheMechanism()
        {
            var events = new List<string>();
            PMCrossPromoProvider provider = StartProvider(events);
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<InteractiveIconsProvider>());
            Assert.True(provider.IsInterstitialCached());
            Assert.True(provider.ShowAd("menu"));
            // The mechanism holds the interstitial being shown, so its appId is read there rather
            // than from the provider.
            Assert.Equal("732814357", PMCrossPromoMechanism.Instance.ShownInterstitial.appId);
            PMCrossPromoMechanism.Instance.CloseInterstitial();
            StandIn.Frame();
            // Showing turns touches off, and closing turns them on and then reports end of ad, in
            // that order; these only appear after a frame has run.
            Assert.Equal(new[] { "touches off", "touches on", "end of ad" }, events);
            Assert.False(provider.IsAdShowed);
            // After closing, an interstitial is cached again for the next show.
            Assert.True(provider.IsInterstitialCached());
        }

        [Fact]
        public void BannerClickAndHideAndAFailedInterstitialReachTheProvidersEvents()
        {
            var events = new List<string>();
            PMCrossPromoProvider provider = StartProvider(events);
            provider.ShowBanner(BannerPosition.bottom_center);
            Assert.Equal("705114110", PMCrossPromoMechanism.Instance.ShownBanner.appId);
            // The click reaches the provider with "CP" as its argument.
            PMCrossPromoMechanism.Instance.ClickBanner();
            Assert.True(provider.HideBanner());
            StandIn.Frame();
            Assert.False(provider.IsBannerShowed);
            // Showing for an unknown placement fails: the provider gets "ad fail" and the touch
            // events never fire.
            PMCrossPromoMechanism.Instance.ShowInterstitial("nowhere", false);
            StandIn.Frame();
            Assert.Equal(new[] { "banner click CP", "banner hide", "ad fail" }, events);
        }

        [Fact]
        public void AVideoIsCachedShownAndRewardedOrCanceled()
        {
            var events = new List<string>();
            PMCrossPromoProvider provider = StartProvider(events);
            provider.CacheVideo("shop");
            Assert.True(provider.IsVideoAvailable());
            provider.ShowVideoForCoin("shop");
            // Showing consumes the cached video, so the second show needs another CacheVideo call.
            Assert.False(provider.IsVideoAvailable());
            // Sixteen seconds let the first video play to the end, giving "video watched 1"
            // between touches off and on. The second run is cancelled through CrossPromoAdsManager
            // and reports "video canceled" instead.
            StandIn.RunFor(16f);
            provider.CacheVideo("shop");
            provider.ShowVideoForCoin("shop");
            UnityEngine.Object.FindObjectOfType<CrossPromoAdsManager>().Cancel();
            Assert.Equal(new[] { "video cached AA", "video display AA", "touches off", "video watched 1", "touches on",
                "video cached AA", "video display AA", "touches off", "video canceled", "touches on" }, events);
        }
    }
}
