/*
 * Exercises the plugin layer built on remote configuration. WithRemote points
 * RemoteConfiguration.FilePath at a temporary parameters file for one test body, and a new
 * PluginManager then reads those parameters before the FPS overlay and the pre-purchase popup are
 * checked. Other tests call helpers directly: MD5 id derivation, notification day parsing through
 * reflection, provider records, icon placement, installed-app lists, the persisted bulk queue and
 * the VAST parser. Frames are driven by StandIn, and its GuiDrawn list holds the boxes, labels and
 * buttons the GUI drew, which the assertions inspect.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Infinario.Storage;
using PM.Utils;
using UnityEngine;
using ValintaMusicStreaming;
using Xunit;

namespace Game.Tests
{
    public class PluginLayerTests : GameTest
    {
        /// <summary>
        /// Writes the parameters to a uniquely named temp file and swaps it in as the remote
        /// configuration; the finally block restores the previous path and deletes the file even
        /// when an assertion throws, so later code sees the earlier parameters again.
        /// </summary>
        static void WithRemote(string parameters, Action test)
        {
            string remote = Path.Combine(Path.GetTempPath(), "remote-" + Guid.NewGuid() + ".txt");
            File.WriteAllText(remote, parameters);
            string shipped = RemoteConfiguration.FilePath;
            RemoteConfiguration.FilePath = remote;
            try { test(); }
            finally { RemoteConfiguration.FilePath = shipped; File.Delete(remote); }
        }

        [Fact]
        public void FpsCounterIsShownByTheRemoteParameterAndMeasuresTheFrameRate()
        {
            // PM_SHOW_FPS=true shows the counter; over 2 seconds of frames both the current and
            // average rates must land in 55–65, and PM_FPS_POS=BottomRight puts the box's far
            // corner on the 1280×720 screen corner.
            WithRemote("PM_SHOW_FPS=true\nPM_FPS_POS=BottomRight\n", () =>
            {
                new GameObject("PluginManager").AddComponent<PluginManager>();
                StandIn.RunFor(2f);
                Assert.True(PMFPS.IsFpsShown);
                Assert.InRange(PMFPS.Instance.Fps, 55f, 65f);
                Assert.InRange(PMFPS.Instance.AverageFPS, 55f, 65f);
                var box = StandIn.GuiDrawn.Single(d => d.kind == "Box");
                Assert.StartsWith("FPS: ", box.text);
                Assert.Equal(1280f, box.rect.xMax, 3);
                Assert.Equal(720f, box.rect.yMax, 3);
            });
            // StandIn.Reset runs before a new manager is built, and with the value "no" three
            // frames draw no box at all.
            WithRemote("PM_SHOW_FPS=no\n", () =>
            {
                StandIn.Reset();
                new GameObject("PluginManager").AddComponent<PluginManager>();
                StandIn.Frames(3);
                Assert.False(PMFPS.IsFpsShown);
                Assert.DoesNotContain(StandIn.GuiDrawn, d => d.kind == "Box");
            });
        }

        [Fact]
        public void ValtaroIdHashesTheBundlePrefixWithTheHashOfBundleAndAdvertisingId()
        {
            // The expected id takes two rounds of hashing: MD5 of the application identifier with
            // ABBA appended, then MD5 of "com.example" followed by that first hex digest.
            string inner = PMIOSApplicationInfo.CreateMD5(Application.identifier + "ABBA");
            Assert.Equal(PMIOSApplicationInfo.CreateMD5("com.example" + inner), PMNativeUtils.GetValtaroId());
            // A fixed known digest pins CreateMD5 to lowercase hexadecimal output.
            Assert.Equal("098f6bcd4621d373cade4e832627b4f6", PMIOSApplicationInfo.CreateMD5("test"));
        }

        [Fact]
        public void NotificationDayPresetsAndListsBecomeWeekdays()
        {
            // SetDays is private and static, so it is reached by reflection; the lambda invokes it
            // with no instance and casts the result back to a weekday array.
            MethodInfo setDays = typeof(NotificationWithQuotes).GetMethod("SetDays", BindingFlags.NonPublic | BindingFlags.Static);
            Func<string, DayOfWeek[]> days = s => (DayOfWeek[])setDays.Invoke(null, new object[] { s });
            // Presets expand to ranges: mon-fri gives five days, sat-sun exactly Saturday then
            // Sunday, and mon-sun seven distinct days.
            Assert.Equal(5, days("mon-fri").Length);
            Assert.Equal(new[] { DayOfWeek.Saturday, DayOfWeek.Sunday }, days("sat-sun"));
            Assert.Equal(7, days("mon-sun").Distinct().Count());
            // In a semicolon list the empty entry and the unknown word xyz are dropped and order
            // is kept, so tue;;xyz;sun gives Tuesday, Sunday.
            Assert.Equal(new[] { DayOfWeek.Tuesday, DayOfWeek.Sunday }, days("tue;;xyz;sun"));
            // Scheduling creates a NotificationWithQuotes object parented under the PluginManager
            // that already exists.
            var pluginManager = new GameObject("PluginManager").AddComponent<PluginManager>();
            NotificationWithQuotes.SetLocalNotifWithDifferentText("mon-fri", 9, 30);
            Assert.Equal(pluginManager.transform, GameObject.Find("NotificationWithQuotes").transform.parent);
        }

        [Fact]
        public void PluginActivityNamesItsTypeAndTag()
        {
            // ToString joins the activity type and the tag with one space.
            Assert.Equal("Initialization ads", new PMPluginActivity(PMActivityType.Initialization, "ads").ToString());
        }

        [Fact]
        public void ProviderRecordHasAllFieldsOnlyWithTagNameClassAndArrays()
        {
            // The record built here passes, so its keys array is set without being assigned;
            // nulling keys, an empty providerName, or a record with nothing set each make
            // HaveAllFields false.
            var p = new PMProvider { tag = "CP", providerName = "Cross", className = "PMCrossPromoProvider" };
            Assert.True(p.HaveAllFields());
            p.keys = null;
            Assert.False(p.HaveAllFields());
            Assert.False(new PMProvider { tag = "CP", providerName = "", className = "X" }.HaveAllFields());
            Assert.False(new PMProvider().HaveAllFields());
        }

        [Fact]
        public void PreIAPPopupFillsItsTextsAndAClickedButtonRaisesItsEvent()
        {
            // USE_PRE_IAP_POPUP turns the popup on, and the title and text templates carry [NAME],
            // [DESCRIPTION] and [PRICE], which ShowPopup fills from its arguments.
            WithRemote("USE_PRE_IAP_POPUP=TRUE\nPRE_IAP_POPUP_TITLE=Buy [NAME]?\nPRE_IAP_POPUP_TEXT=[DESCRIPTION] for [PRICE]\n", () =>
            {
                new GameObject("PluginManager").AddComponent<PluginManager>();
                // One frame lets the manager load the parameters before the popup reads
                // ShouldBeUsed.
                StandIn.Frame();
                var popup = new GameObject("Popup").AddComponent<PreIAPPopup>();
                popup.Initialize(null);
                var events = new List<string>();
                popup.DisableAllTouchesEvent += () => events.Add("touches off");
                popup.EnableAllTouchesEvent += () => events.Add("touches on");
                popup.BuyInappEvent += i => events.Add("buy " + i);
                popup.CancelBuyInappEvent += i => events.Add("cancel " + i);
                Assert.True(popup.ShouldBeUsed);
                // Showing raises touches off; No, thanks then raises touches on and cancel with
                // the shown item id, and two frames later nothing is drawn.
                popup.ShowPopup("pack1", "Kids pack", "Ten levels", "0.99");
                StandIn.Frame();
                Assert.Contains(StandIn.GuiDrawn, d => d.kind == "Box" && d.text == "Buy Kids pack?");
                Assert.Contains(StandIn.GuiDrawn, d => d.kind == "Label" && d.text == "Ten levels for 0.99");
                Assert.True(StandIn.ClickButton("No, thanks"));
                StandIn.Frames(2);
                Assert.Empty(StandIn.GuiDrawn);
                // ShowPMPopup with its own buttons still reports the item from the earlier
                // ShowPopup, so pressing Buy ends the event list with buy pack1.
                popup.ShowPMPopup("t", "m", new[] { "Buy", "Later" });
                StandIn.Frame();
                StandIn.ClickButton("Buy");
                StandIn.Frame();
                Assert.Equal(new[] { "touches off", "touches on", "cancel pack1", "touches off", "touches on", "buy pack1" }, events);
            });
        }

        [Fact]
        public void InteractiveIconsReserveARowOfPlacesSizedByTheScreen()
        {
            // At bottom_left on the default screen seven places are filled, starting at 47 on both
            // axes with z 90 and 94 apart, so the seventh sits at x 47 + 6·94 = 611.
            var icons = new GameObject("Icons").AddComponent<InteractiveIconsProvider>();
            icons.ShowBanner(BannerPosition.bottom_left);
            Assert.Equal(7, NativeDevice.IconPlaces.Count);
            Assert.Equal(new Vector3(47f, 47f, 90f), NativeDevice.IconPlaces[0]);
            Assert.Equal(47f + 6 * 94f, NativeDevice.IconPlaces[6].x);
            // Hiding empties the shared NativeDevice.IconPlaces list.
            icons.HideBanner();
            Assert.Empty(NativeDevice.IconPlaces);
            // On a 2048×1536 screen eight places fit, and at up_right every one has y 1536 − 94 =
            // 1442 and z 180.
            StandIn.SetScreen(2048, 1536);
            icons.ShowBanner(BannerPosition.up_right);
            Assert.Equal(8, NativeDevice.IconPlaces.Count);
            Assert.All(NativeDevice.IconPlaces, p => Assert.Equal(new Vector2(1536f - 94f, 180f), new Vector2(p.y, p.z)));
        }

        [Fact]
        public void InstalledAppsAnswerLeavesTheOthersNotInstalled()
        {
            var apps = new InstalledAppsBase();
            // No id counts as installed before the device lists it and InitIDList reads the list.
            Assert.False(apps.IsAppInstalled("705114110"));
            NativeDevice.InstalledApps.Add("705114110");
            NativeDevice.InstalledApps.Add("664619960");
            // With two ids reported by the device, five ids are left in NotInstalledIDs.
            apps.InitIDList();
            Assert.Equal(5, apps.NotInstalledIDs.Length);
            Assert.True(apps.IsAppInstalled("705114110"));
            Assert.False(apps.IsAppInstalled("732814357"));
        }

        [Fact]
        public void BulkDequeuePeeksAtMostItsBulkFromThePersistedQueue()
        {
            // The queue persists under the data path, so each run uses its own directory and the
            // finally block deletes it.
            StandIn.PersistentDataPath = Path.Combine(Path.GetTempPath(), "queue-" + Guid.NewGuid());
            try
            {
                // With a bulk of 2, the first call returns the first two of three items.
                var queue = new PersistentBulkCommandQueue("events", 2);
                queue.Enqueue("a"); queue.Enqueue(7); queue.Enqueue("c");
                Assert.Equal(new object[] { "a", 7 }, queue.BulkDequeue());
                // The default call left the items stored, since a queue reopened on the same name
                // with bulk 5 still returns all three; after the call with false the next call
                // returns none.
                var reopened = new PersistentBulkCommandQueue("events", 5);
                Assert.Equal(new object[] { "a", 7, "c" }, reopened.BulkDequeue(false));
                Assert.Empty(reopened.BulkDequeue());
            }
            finally { Directory.Delete(StandIn.PersistentDataPath, true); StandIn.PersistentDataPath = null; }
        }

        [Fact]
        public void XmlParserReadsAVastDocument()
        {
            // A minimal VAST 2.0 document with one inline ad; GetVAST maps the version and ad id
            // attributes, the title, and the first media file URL of the first linear creative.
            var vast = new XmlParser("<VAST version=\"2.0\"><Ad id=\"7\"><InLine><AdSystem>promo</AdSystem><AdTitle>Song</AdTitle>" +
                "<Creatives><Creative><Linear><Duration>00:00:15</Duration><MediaFiles><MediaFile>http://m/1.mp4</MediaFile></MediaFiles>" +
                "</Linear></Creative></Creatives></InLine></Ad></VAST>").GetVAST();
            Assert.Equal("2.0", vast.Version);
            Assert.Equal("7", vast.Ads[0].Id);
            Assert.Equal("Song", vast.Ads[0].InLine.AdTitle);
            Assert.Equal("http://m/1.mp4", vast.Ads[0].InLine.Creatives[0].Linear.MediaFiles[0]);
        }
    }
}
