/*
 * Covers input, hints and performance start-up: the loading screen's hint box, InControl device
 * profiles switching between menus and play, the performance class chosen from memory or from
 * measured frame rate, and touch surfaces and debug buttons. Each test builds only the objects it
 * needs and sets PlayerPrefs or device data before ApplicationInitialization runs. It then drives
 * frames or time through StandIn before checking state.
 */
using System;
using System.Linq;
using AndroidTools;
using InputManagement;
using ParkingGame.Gameplay;
using Performance;
using Settings;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Game.Tests
{
    public class InputAndHintTests : GameTest
    {
        [Fact]
        public void LoadingScreenShowsTheModesStoredHintFirstAndARandomOneAfter()
        {
            var box = new GameObject("Hints");
            // The box stays inactive until hintFont, border and displayMode are set, so its
            // start-up sees them.
            box.SetActive(false);
            var hints = box.AddComponent<HintsBox>();
            hints.hintFont = new GameObject("Font").AddComponent<exSpriteFont>();
            hints.border = new GameObject("Border").AddComponent<exSpriteBorder>();
            hints.displayMode = TextDisplayMode.UpperCase;
            box.SetActive(true);
            Gui.Menu("Loading");
            GameSettings.Instance.levelSettings.GameMode = GameMode.Kids;
            GameSettings.Instance.CurrentHint = 0;
            MenuManager.Instance.OpenMenu("Loading", false);
            StandIn.Frame();
            // With Kids mode and CurrentHint 0 stored, the first opening shows hint 0 in upper
            // case.
            Assert.Equal("DRIVE SLOWLY AND YOU WILL PARK EVERY TIME.", hints.hintFont.text);
            // Border width is 10 per character plus 300, so this 42-character hint gives 720.
            Assert.Equal(hints.hintFont.text.Length * 10f + 300f, hints.border.width);
            var data = new HintsDataManager();
            // Kids has four hints, indices 0 to 3, and index 4 returns Hint.ErrorHint. Every later
            // pick must therefore be one of these four.
            string[] kids = Enumerable.Range(0, 4).Select(i => data.GetHint(GameMode.Kids, i).text.ToUpperInvariant()).ToArray();
            Assert.Equal(Hint.ErrorHint, data.GetHint(GameMode.Kids, 4));
            // Each reopening picks a hint and stores its index in CurrentHint, which is why the
            // shown text always equals kids[CurrentHint].
            for (int i = 0; i < 5; i++)
            {
                MenuManager.Instance.OpenMenu("Loading", false);
                StandIn.Frame();
                Assert.Contains(hints.hintFont.text, kids);
                Assert.Equal(kids[GameSettings.Instance.CurrentHint], hints.hintFont.text);
            }
        }

        [Fact]
        public void ConnectedDevicesSwitchToTheMenuProfileInMenusAndBackInPlay()
        {
            var pad = new InControl.InputDevice("Gamepad");
            var remote = new InControl.InputDevice("TV Remote");
            InControl.InputManager.AttachDevice(pad);
            Scenes.RegisterStartUp(UnitySceneManager.MenuSceneName);
            StandIn.RegisterScene(UnitySceneManager.MenuSceneName, () => new GameObject("Menu"));
            // Loading "init" runs start-up, which registers GamepadMenuProfile and moves to the
            // menu scene; the wait is capped at 20.
            UnityEngine.SceneManagement.SceneManager.LoadScene("init");
            StandIn.RunUntil(() => UnitySceneManager.CurrentSceneEquals(UnitySceneManager.MenuSceneName), 20);
            Assert.Contains("GamepadMenuProfile", InControl.InputManager.CustomProfiles);
            Assert.Equal("GamepadMenuProfile", pad.ProfileName);
            // A device attached after start-up gets its profile at once: the remote gets "Menu",
            // while the gamepad has GamepadMenuProfile.
            InControl.InputManager.AttachDevice(remote);
            Assert.Equal("Menu", remote.ProfileName);
            Assert.Equal(2, InputManager.ConnectedDevices.Count);

            Scenes.RegisterGame(() => { Gui.Menu("PauseMenu"); Gui.Menu("MissionDescription"); });
            GameManager game = Scenes.PlayLevel();
            // Closing PauseMenu alone keeps the menu profile because MissionDescription is still
            // open. Only when no menu is open do the devices switch to driving profiles. Reopening
            // PauseMenu switches back with no frame run.
            MenuManager.Instance.CloseMenu("PauseMenu");
            StandIn.Frame();
            Assert.Equal("GamepadMenuProfile", pad.ProfileName);
            MenuManager.Instance.CloseMenu("MissionDescription");
            StandIn.Frame();
            Assert.Equal("GamepadDrivingProfile", pad.ProfileName);
            Assert.Equal("Gameplay", remote.ProfileName);
            MenuManager.Instance.OpenMenu("PauseMenu", false);
            Assert.Equal("GamepadMenuProfile", pad.ProfileName);
            InControl.InputManager.DetachDevice(remote);
            Assert.Single(InputManager.ConnectedDevices);
        }

        /// <summary>
        /// Device memory is set before initialization so that the performance class can be derived
        /// from it; two frames then let start-up finish.
        /// </summary>
        void StartUp(int memoryMB)
        {
            StandIn.SetDevice("Pixel 3", memoryMB, "OpenGL ES 3.0");
            ApplicationInitialization.InitInstance();
            StandIn.Frames(2);
        }

        [Fact]
        public void FirstRunPicksTheClassByMemory()
        {
            StartUp(1024);
            new GameObject("Quality").AddComponent<FPSQualityChanger>();
            StandIn.Frame();
            // 1024 MB gives Slow and stores QualitySelected 0, and the second start-up with 2000
            // MB gives Medium_Slow.
            Assert.Equal(DevicePerformanceClass.Slow, DevicePerformance.Instance.PerformanceClass);
            Assert.Equal(0, PlayerPrefs.GetInt("QualitySelected"));
            StandIn.Reset();
            StartUp(2000);
            new GameObject("Quality").AddComponent<FPSQualityChanger>();
            StandIn.Frame();
            Assert.Equal(DevicePerformanceClass.Medium_Slow, DevicePerformance.Instance.PerformanceClass);
        }

        [Fact]
        public void ASlowMenuFrameRateOnTheMeasuringRunDowngradesTheClass()
        {
            // With FirstRun stored, start-up outside a level moves the state to FirstRunNotInGame.
            // Running the menu at 20 fps for 4 s then lowers the class to Slow.
            PlayerPrefs.SetInt("FirstRunFPSCheck", (int)FirstRunState.FirstRun);
            StartUp(4096);
            UnityEngine.Object.DontDestroyOnLoad(new GameObject("Quality").AddComponent<FPSQualityChanger>());
            StandIn.Frame();
            Assert.Equal((int)FirstRunState.FirstRunNotInGame, PlayerPrefs.GetInt("FirstRunFPSCheck"));
            StandIn.RegisterScene(UnitySceneManager.MenuSceneName, () => new GameObject("Menu"));
            UnitySceneManager.LoadUnityScene(UnitySceneManager.MenuSceneName);
            StandIn.DefaultDeltaTime = 1f / 20f;
            try { StandIn.RunFor(4f); }
            finally { StandIn.DefaultDeltaTime = 1f / 60f; }
            Assert.Equal(DevicePerformanceClass.Slow, DevicePerformance.Instance.PerformanceClass);
        }

        [Fact]
        public void TheGameTestSkipsTheLoadAndAMiddlingFrameRateGivesTheMediumClass()
        {
            PlayerPrefs.SetInt("FirstRunFPSCheck", (int)FirstRunState.FirstRun);
            StartUp(4096);
            UnityEngine.Object.DontDestroyOnLoad(new GameObject("Quality").AddComponent<FPSQualityChanger>());
            Scenes.RegisterGame();
            try
            {
                // Four seconds are split into 2 s at 4 fps while the level loads and starts, then
                // 2 s at 40 fps. The class comes out Medium_Slow rather than Slow, and the state
                // ends as FirstRunDone.
                StandIn.DefaultDeltaTime = 1f / 4f;
                Scenes.PlayLevel();
                StandIn.RunFor(2f);
                StandIn.DefaultDeltaTime = 1f / 40f;
                StandIn.RunFor(2f);
            }
            finally { StandIn.DefaultDeltaTime = 1f / 60f; }
            Assert.Equal(DevicePerformanceClass.Medium_Slow, DevicePerformance.Instance.PerformanceClass);
            Assert.Equal((int)FirstRunState.FirstRunDone, PlayerPrefs.GetInt("FirstRunFPSCheck"));
        }

        /// <summary>
        /// Records the finger id of the last collider touch-down it receives.
        /// </summary>
        public class Surface : TouchSurface
        {
            public string last;
            public override void HandleColliderTouchDown(ObserverTouch touch) { last = "down " + touch.fingerId; }
        }

        [Fact]
        public void TouchSurfaceHearsItsColliderAndPointerButtonsLogTheirClick()
        {
            Gui.Camera();
            GameObject surface = Gui.Touchable("Pad", Vector3.zero, typeof(ObserverCollider), typeof(Surface));
            surface.SetActive(true);
            StandIn.Frame();
            Gui.Tap(surface);
            // The tap arrives with finger id 7.
            Assert.Equal("down 7", surface.GetComponent<Surface>().last);
            // On pointer down, InGameButton logs its object's name followed by " Was Clicked.".
            new GameObject("Ok").AddComponent<InGameButton>().OnPointerDown(new PointerEventData());
            Assert.Contains(StandIn.Logged, l => l.Value == "Ok Was Clicked.");
            StandIn.RegisterScene("garage", () => new GameObject("Garage"));
            // LoadSceneGUI shows a "LOAD <name>" button for each listed scene. Clicking it loads
            // that scene within two frames.
            new GameObject("Debug").AddComponent<LoadSceneGUI>().sceneName = new[] { "garage" };
            StandIn.Frame();
            Assert.True(StandIn.ClickButton("LOAD garage"));
            StandIn.Frames(2);
            Assert.NotNull(GameObject.Find("Garage"));
        }
    }
}
