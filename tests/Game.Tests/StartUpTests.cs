/*
 * Checks the start-up path. Loading init must initialize the application and the plugin manager
 * and reach the menu, LoadSceneOnStart waits for ApplicationInitialization before loading, and
 * LoadMenuAdditive adds the game scene without unloading the menu. Parameters merge the local and
 * remote files. Scenes are registered with StandIn as builders of root objects, and frames run
 * until a condition holds or a frame limit runs out.
 */
using System.IO;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class StartUpTests : GameTest
    {
        [Fact]
        public void StartUpInitializesAndReachesTheMenu()
        {
            bool raised = false;
            // The handler is attached before init loads so the event cannot fire unseen.
            ApplicationInitialization.InitializedEvent += () => raised = true;
            Scenes.RegisterStartUp(UnitySceneManager.MenuSceneName);
            StandIn.RegisterScene(UnitySceneManager.MenuSceneName, () => new GameObject("Menu"));
            UnityEngine.SceneManagement.SceneManager.LoadScene("init");
            Assert.True(StandIn.RunUntil(() => UnitySceneManager.CurrentSceneEquals(UnitySceneManager.MenuSceneName), 20));
            Assert.True(ApplicationInitialization.IsInitialized);
            Assert.True(raised);
            Assert.True(PluginManager.IsPluginManagerReady);
            Assert.NotNull(GameObject.Find("Menu"));
            // Once the menu is current, no StartUp object remains.
            Assert.Null(GameObject.Find("StartUp"));
        }

        [Fact]
        public void LoadSceneOnStartWaitsForInitializationThenLoadsItsScene()
        {
            StandIn.RegisterScene("other", () => new GameObject("Other"));
            new GameObject("Loader").AddComponent<LoadSceneOnStart>().sceneName = "other";
            // Five frames without initialization load nothing; InitInstance then lets the loader
            // proceed.
            StandIn.Frames(5);
            Assert.Null(GameObject.Find("Other"));
            ApplicationInitialization.InitInstance();
            Assert.True(StandIn.RunUntil(() => GameObject.Find("Other") != null, 10));
            Assert.Equal("other", UnitySceneManager.CurrentSceneName);
        }

        [Fact]
        public void LoadSceneOnStartWithoutANameOnlyWarns()
        {
            // An empty name logs the warning and leaves the time scale as it was, here 0.5.
            Time.timeScale = 0.5f;
            new GameObject("Loader").AddComponent<LoadSceneOnStart>().sceneName = "";
            StandIn.Frames(3);
            Assert.Contains(StandIn.Logged, l => l.Key == LogType.Warning && l.Value == "Scene name is not set");
            Assert.Equal(0.5f, Time.timeScale);
        }

        [Fact]
        public void LoadMenuAdditiveAddsTheGameSceneToTheCurrentOne()
        {
            StandIn.RegisterScene(UnitySceneManager.GameSceneName, () => new GameObject("GameRoot"));
            new GameObject("Menu").AddComponent<LoadMenuAdditive>();
            StandIn.Frames(2);
            Assert.NotNull(GameObject.Find("GameRoot"));
            // Both roots exist, so the game scene was added rather than replacing the menu.
            Assert.NotNull(GameObject.Find("Menu"));
        }

        [Fact]
        public void ParametersComeFromTheLocalFileAndTheRemoteConfigurationWhichWins()
        {
            string remote = Path.Combine(Path.GetTempPath(), "remote-" + System.Guid.NewGuid() + ".txt");
            File.WriteAllText(remote, "# test\nappId = 42\nPM_SHOW_FPS=TRUE\n");
            string shipped = RemoteConfiguration.FilePath;
            RemoteConfiguration.FilePath = remote;
            try
            {
                new GameObject("PluginManager").AddComponent<PluginManager>();
                // Readiness and remote values arrive only after a frame; until then the remote
                // lookup returns an empty string.
                Assert.False(PluginManager.IsPluginManagerReady);
                Assert.Equal("", PluginManager.GetRemoteParameter("PM_SHOW_FPS"));
                StandIn.Frame();
                Assert.True(PluginManager.IsPluginManagerReady);
                // The remote file's # line is skipped and spaces around = are trimmed: appId is
                // 1000000001 locally, but GetParameter returns the remote 42, and an unset remote
                // name gives an empty string.
                Assert.Equal("1000000001", PluginManager.GetLocalParameter("appId"));
                Assert.Equal("42", PluginManager.GetParameter("appId"));
                Assert.Equal("TRUE", PluginManager.GetParameter("PM_SHOW_FPS"));
                Assert.Equal("", PluginManager.GetRemoteParameter("NOT_SET"));
            }
            finally
            {
                RemoteConfiguration.FilePath = shipped;
                File.Delete(remote);
            }
        }
    }
}
