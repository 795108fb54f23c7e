/*
 * Tests the static PMNewResourceManager, which registers resources by tag from Unity assets,
 * in-memory objects or URLs, loads them over frames and reports each through ResourceLoadedEvent
 * or FailToLoadResourceEvent. The constructor gives every test its own persistent data directory
 * and subscribes handlers that record tag:type or the failing tag. Dispose unsubscribes them
 * before deleting the directory, so the static events hold no handler of a finished test. Loads
 * are awaited by running frames or waiting until the recorded lists grow.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using PM.Utils;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class ResourceManagerTests : GameTest
    {
        readonly string data = Path.Combine(Path.GetTempPath(), "pmres-" + Guid.NewGuid());
        readonly List<string> loaded = new List<string>(), failed = new List<string>();

        public ResourceManagerTests()
        {
            StandIn.PersistentDataPath = data;
            PMNewResourceManager.ResourceLoadedEvent += OnLoaded;
            PMNewResourceManager.FailToLoadResourceEvent += OnFailed;
        }

        /// <summary>
        /// Records the tag with the loaded object's runtime type name, so the order and kind of
        /// each load can be compared.
        /// </summary>
        void OnLoaded(UnityEngine.Object obj, string tag) { loaded.Add(tag + ":" + obj.GetType().Name); }
        void OnFailed(string tag) { failed.Add(tag); }

        public override void Dispose()
        {
            base.Dispose();
            PMNewResourceManager.ResourceLoadedEvent -= OnLoaded;
            PMNewResourceManager.FailToLoadResourceEvent -= OnFailed;
            StandIn.PersistentDataPath = null;
            Directory.Delete(data, true);
        }

        /// <summary>
        /// A 4×2 texture of one color; the loading test reads pixel (3,1), the last one, back after
        /// the round trip through the file.
        /// </summary>
        static Texture2D Picture(Color color)
        {
            var t = new Texture2D(4, 2);
            for (int x = 0; x < 4; x++) for (int y = 0; y < 2; y++) t.SetPixel(x, y, color);
            return t;
        }

        [Fact]
        public void UnityResourceAndLocalFileLoadReleaseDeleteAndTheIndexSurvivesARestart()
        {
            // Registering an object writes its file under PMResources/<tag> straight away, before
            // any load.
            PMNewResourceManager.AddResourceFromUnity(PMNResourceType.texture, "levels", "Levels/levels");
            PMNewResourceManager.AddResourceAsObject(PMNResourceType.texture, "red", Picture(Color.red));
            Assert.True(File.Exists(Path.Combine(data, "PMResources", "red")));

            PMNewResourceManager.LoadResource("levels");
            PMNewResourceManager.LoadResource("red");
            // Loads complete over frames, up to 200 of them, and the events must arrive in request
            // order.
            Assert.True(StandIn.RunUntil(() => loaded.Count == 2, 200));
            Assert.Equal(new[] { "levels:TextAsset", "red:Texture2D" }, loaded);
            UnityEngine.Object tex;
            Assert.True(PMNewResourceManager.TryGetLoadedResource("red", out tex));
            Assert.Equal(Color.red, ((Texture2D)tex).GetPixel(3, 1));

            // Deleting while loaded leaves the tag registered; red then gets two releases and
            // levels one before each reports not loaded.
            PMNewResourceManager.DeleteResource("red");
            Assert.True(PMNewResourceManager.IsReourceExist("red"));
            PMNewResourceManager.ReleaseResource("red");
            PMNewResourceManager.ReleaseResource("red");
            Assert.False(PMNewResourceManager.IsResourceLoaded("red"));
            PMNewResourceManager.ReleaseResource("levels");
            Assert.False(PMNewResourceManager.IsResourceLoaded("levels"));

            // After StandIn.Reset with the same path the index still knows levels, and deleting
            // red again, now unloaded, removes both its entry and its file.
            StandIn.Reset();
            StandIn.PersistentDataPath = data;
            Assert.True(PMNewResourceManager.IsReourceExist("levels"));
            Assert.True(PMNewResourceManager.ChacheOnlyOnDemand);
            PMNewResourceManager.DeleteResource("red");
            Assert.False(PMNewResourceManager.IsReourceExist("red"));
            Assert.False(File.Exists(Path.Combine(data, "PMResources", "red")));
        }

        [Fact]
        public void AMissingTagOrAMissingUnityResourceFails()
        {
            // An unregistered tag and a Unity path with no asset both fail without any frame being
            // run, in call order, and nothing loads.
            PMNewResourceManager.LoadResource("nothing");
            PMNewResourceManager.AddResourceFromUnity(PMNResourceType.texture, "gone", "No/Such/Asset");
            PMNewResourceManager.LoadResource("gone");
            Assert.Equal(new[] { "nothing", "gone" }, failed);
            Assert.Empty(loaded);
        }

        [Fact]
        public void AUrlTextureIsDownloadedOnDemandAfterAnotherTypeCachedAsAFileAndFreedByOneRelease()
        {
            // The server returns these PNG bytes for .png paths and the single byte 42 for any
            // other path, which the other-typed notes resource fails to load.
            byte[] png = Picture(Color.blue).EncodeToPNG();
            var listener = new HttpListener();
            int port = 0;
            // Tries ports 38100–38199 until a listener starts, so a busy port does not fail the
            // test; port stays 0 if none starts.
            for (int p = 38100; p < 38200 && port == 0; p++)
            {
                try { listener = new HttpListener(); listener.Prefixes.Add("http://127.0.0.1:" + p + "/"); listener.Start(); port = p; }
                catch (HttpListenerException) { }
            }
            // The server thread answers exactly two requests, one per registered URL, and ends
            // quietly if the listener is stopped first.
            var served = new Thread(() =>
            {
                try
                {
                    for (int i = 0; i < 2; i++)
                    {
                        HttpListenerContext context = listener.GetContext();
                        byte[] body = context.Request.Url.AbsolutePath.EndsWith(".png") ? png : new byte[] { 42 };
                        context.Response.OutputStream.Write(body, 0, body.Length);
                        context.Response.Close();
                    }
                }
                catch (HttpListenerException) { }
            });
            served.Start();
            try
            {
                PMNewResourceManager.AddResourceFromInternet(PMNResourceType.other, "notes", "http://127.0.0.1:" + port + "/notes.txt", false);
                PMNewResourceManager.LoadResource("notes");
                PMNewResourceManager.AddResourceFromInternet(PMNResourceType.texture, "blue", "http://127.0.0.1:" + port + "/blue.png", false);
                PMNewResourceManager.LoadResource("blue");
                Assert.True(WaitFor(() => loaded.Count > 0));
                Assert.Equal(new[] { "notes" }, failed);
                Assert.Equal(new[] { "blue:Texture2D" }, loaded);
                // The downloaded texture is cached as a file under its tag, and a single release
                // unloads it.
                Assert.True(File.Exists(Path.Combine(data, "PMResources", "blue")));
                PMNewResourceManager.ReleaseResource("blue");
                Assert.False(PMNewResourceManager.IsResourceLoaded("blue"));
            }
            finally
            {
                // Waits up to five seconds for the server thread before stopping the listener.
                served.Join(5000);
                listener.Stop();
            }
        }
    }
}
