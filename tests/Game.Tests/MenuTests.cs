/*
 * Exercises menu windows and the GUI commands wired to them: closing, opening with events, the
 * mission description, level loading from the end screen, game mode choice, steering layouts,
 * cancelled touches, pausing and stored preferences. Most tests build a GUI camera and touchable
 * buttons through Gui, tap them, and check MenuManager state, raised events or PlayerPrefs. Tests
 * that need a running level go through PlayWithHud, so the HUD is built inside the registered game
 * scene. Time advances through StandIn, so animation and countdown lengths are checked against
 * elapsed seconds and frames.
 */
using System.Collections.Generic;
using ParkingGame.Gameplay;
using Settings;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class MenuTests : GameTest
    {
        [Fact]
        public void CloseMenuCommandClosesAnOpenStillMenuOnly()
        {
            Gui.Camera();
            MenuWindow menu = Gui.Menu("Options", animationSeconds: 1f);
            var anim = menu.GetComponent<GameObjectAnimation>();
            var events = new List<string>();
            MenuManager.Instance.MenuClose += m => events.Add("close " + m.name);
            MenuManager.Instance.MenuClosed += m => events.Add("closed " + m.name);
            GameObject button = Gui.Touchable("Close", new Vector3(3f, 0f, 0f), typeof(ObserverCollider), typeof(Button), typeof(CloseMenuCommand));
            button.GetComponent<CloseMenuCommand>().menuName = "Options";
            button.SetActive(true);
            // While the menu's 1 s animation plays, a tap does nothing.
            anim.Play();
            Gui.Tap(button);
            Assert.Empty(events);
            StandIn.RunFor(1f);
            // Once the menu is still, the tap starts closing it and raises MenuClose.
            Gui.Tap(button);
            Assert.Equal(new[] { "close Options" }, events);
            // After the 1 s close animation the menu is in the close state and inactive, and
            // MenuClosed has fired. A tap on the closed menu adds no further event.
            StandIn.RunFor(1.1f);
            Assert.Equal(PanelState.close, menu.CurrentMenuState);
            Assert.False(menu.gameObject.activeSelf);
            Gui.Tap(button);
            Assert.Equal(new[] { "close Options", "closed Options" }, events);
        }

        [Fact]
        public void MenusOpenAndCloseWithEventsBeforeAndAfterAndCountTheOpenOnes()
        {
            MenuWindow shop = Gui.Menu("Shop", popup: true);
            // CloseMenuAtStart closes Shop within the first two frames.
            new GameObject("Closer").AddComponent<CloseMenuAtStart>().menuName = "Shop";
            StandIn.Frames(2);
            Assert.False(shop.gameObject.activeSelf);
            var events = new List<string>();
            // Each handler records WindowsInCycle. The count is 0 when MenuOpen fires, 1 by
            // MenuOpened, and back to 0 by MenuClose.
            MenuManager.Instance.MenuOpen += m => events.Add("open " + MenuManager.Instance.WindowsInCycle);
            MenuManager.Instance.MenuOpened += m => events.Add("opened " + MenuManager.Instance.WindowsInCycle);
            MenuManager.Instance.MenuClose += m => events.Add("close " + MenuManager.Instance.WindowsInCycle);
            MenuManager.Instance.OpenMenu("Shop", false);
            // The popup becomes current as soon as OpenMenu returns, and is cleared after closing.
            Assert.Same(shop, MenuManager.Instance.CurrentPopupMenu);
            StandIn.Frame();
            MenuManager.Instance.CloseMenu("Shop");
            StandIn.Frame();
            Assert.Equal(new[] { "open 0", "opened 1", "close 0" }, events);
            Assert.Null(MenuManager.Instance.CurrentPopupMenu);
            // An unknown menu name gives null.
            Assert.Null(MenuManager.Instance.GetMenu("Nowhere"));
        }

        /// <summary>
        /// Builds the GUI camera and the caller's HUD inside the registered scene, then plays the
        /// level.
        /// </summary>
        GameManager PlayWithHud(System.Action hud)
        {
            Scenes.RegisterGame(() => { Gui.Camera(); hud(); });
            return Scenes.PlayLevel();
        }

        [Fact]
        public void MissionDescriptionButtonReportsClosesAndUnpauses()
        {
            GameObject button = null;
            GameManager game = PlayWithHud(() =>
            {
                Gui.Menu("Mission");
                new GameObject("Story").AddComponent<StoryMissionDecription>();
                button = Gui.Touchable("Go", new Vector3(0f, -5f, 0f), typeof(ObserverCollider), typeof(Button), typeof(CloseMenuMissionDescription));
                button.GetComponent<CloseMenuMissionDescription>().menuName = "Mission";
                button.SetActive(true);
            });
            bool closed = false;
            StoryMissionDecription.Instance.MissionDescriptionClosed += () => closed = true;
            // Tapping the button while paused raises MissionDescriptionClosed, unpauses the game
            // and sets the menu to close.
            game.PauseLevel(true);
            Gui.Tap(button);
            Assert.True(closed);
            Assert.False(game.IsPaused);
            Assert.Equal(PanelState.close, MenuManager.Instance.GetMenu("Mission").CurrentMenuState);
        }

        [Fact]
        public void NextLevelAndNewCarButtonsLoadTheirLevelBehindTheLoadingMenu()
        {
            GameObject next = null, newCar = null;
            GameManager game = PlayWithHud(() =>
            {
                Gui.Menu("Loading");
                next = Gui.Touchable("Next", new Vector3(-5f, 0f, 0f), typeof(ObserverCollider), typeof(Button), typeof(LoadNextLevelCommand));
                newCar = Gui.Touchable("NewCar", new Vector3(5f, 0f, 0f), typeof(ObserverCollider), typeof(Button), typeof(LoadNewCarLevelCommand));
                next.SetActive(true);
                newCar.SetActive(true);
            });
            var loading = new List<string>();
            MenuManager.Instance.MenuOpen += m => loading.Add(m.name);
            // A cruel crash leads to the end screen. With no career progress stored, the
            // next-level button stays hidden.
            game.CallCrashHandling(CrashHandling.CrashContext.CruelCrash);
            StandIn.RunUntil(() => game.GameState == GameState.EndGameScreen, 300);
            Assert.False(next.activeSelf);
            // Storing progress 1 for career mode and restarting shows the button.
            PlayerPrefs.SetInt(GameManager.ProgressKey(GameMode.Career), 1);
            game.RestartLevel();
            Assert.True(next.activeSelf);
            // Tapping opens the Loading menu and selects level02. A new GameManager then loads
            // with level index 2.
            Gui.Tap(next);
            Assert.Equal(new[] { "Loading" }, loading);
            Assert.Equal("level02", GameSettings.Instance.levelSettings.LevelName);
            StandIn.RunUntil(() => GameManager.Instance != game && GameManager.Instance != null && GameManager.Instance.IsLevelLoaded, 20);
            Assert.Equal(2, GameManager.Instance.LevelIndex);

            CurrencyMenus.vehicleType = VehicleType.Car3;
            // The new scene has its own buttons, so the button is looked up again.
            GameObject button = UnityEngine.Object.FindObjectOfType<LoadNewCarLevelCommand>().gameObject;
            // The level chosen follows CurrencyMenus.vehicleType: Car3 picks level21 and
            // SORcn12Bus picks level01.
            Gui.Tap(button);
            Assert.Equal("level21", GameSettings.Instance.levelSettings.LevelName);
            CurrencyMenus.vehicleType = VehicleType.SORcn12Bus;
            StandIn.Frames(3);
            Gui.Tap(UnityEngine.Object.FindObjectOfType<LoadNewCarLevelCommand>().gameObject);
            Assert.Equal("level01", GameSettings.Instance.levelSettings.LevelName);
        }

        [Fact]
        public void GameModeButtonOpensTheLevelsWhileNoPackIsBoughtAndTheModesOnceOneIs()
        {
            Gui.Camera();
            Gui.Menu("Levels");
            Gui.Menu("GameMode");
            bool hooked = false;
            // HanHuaEvent is a static hook, so the finally block clears it and later tests do not
            // call into this one.
            Minotia_HanHua.HanHuaEvent = () => hooked = true;
            GameObject button = Gui.Touchable("Play", Vector3.zero, typeof(ObserverCollider), typeof(Button), typeof(OpenGameModeMenuOrSkipToLevelsMenu));
            button.SetActive(true);
            var opened = new List<string>();
            MenuManager.Instance.MenuOpen += m => opened.Add(m.name);
            try
            {
                // With no pack bought the tap opens Levels. After "iap_level_All" is marked as
                // purchased, it opens GameMode instead.
                Gui.Tap(button);
                BillingService.MarkPurchasedForTest("iap_level_All");
                Gui.Tap(button);
            }
            finally { Minotia_HanHua.HanHuaEvent = null; }
            Assert.Equal(new[] { "Levels", "GameMode" }, opened);
            Assert.True(hooked);
            // The taps also leave the difficulty at Normal.
            Assert.Equal(GameDifficulty.Normal, GameSettings.Instance.levelSettings.GameDifficulty);
        }

        [Fact]
        public void SteeringLayoutButtonStepsTheLayoutsRoundInBothDirections()
        {
            Gui.Camera();
            var layouts = new GameObject("Layouts");
            layouts.SetActive(false);
            var control = layouts.AddComponent<EnablingStateControll>();
            control.stateObjects = new[] { new GameObject("Wheel"), new GameObject("Buttons"), new GameObject("Tilt") };
            layouts.SetActive(true);
            GameObject up = Gui.Touchable("Up", new Vector3(-4f, 0f, 0f), typeof(ObserverCollider), typeof(Button), typeof(ChangeSteeringLayoutButtonCommand));
            up.GetComponent<ChangeSteeringLayoutButtonCommand>().steeringControll = control;
            GameObject down = Gui.Touchable("Down", new Vector3(4f, 0f, 0f), typeof(ObserverCollider), typeof(Button), typeof(ChangeSteeringLayoutButtonCommand));
            down.GetComponent<ChangeSteeringLayoutButtonCommand>().steeringControll = control;
            down.GetComponent<ChangeSteeringLayoutButtonCommand>().direction = ChangeSteeringLayoutButtonCommand.ChangeDirection.Decrease;
            up.SetActive(true);
            down.SetActive(true);
            // Up moves from state 0 to 1, activating that layout's object and deactivating the
            // previous one.
            Gui.Tap(up);
            Assert.Equal(1, control.State);
            Assert.True(control.stateObjects[1].activeSelf);
            Assert.False(control.stateObjects[0].activeSelf);
            // Two steps down from 1 go to 0 and then wrap round to the last state, 2.
            Gui.Tap(down);
            Gui.Tap(down);
            Assert.Equal(2, control.State);
        }

        [Fact]
        public void AFingerDraggedOffACancellingButtonDoesNotPressIt()
        {
            Gui.Camera();
            GameObject button = Gui.Touchable("B", Vector3.zero, typeof(ObserverCollider), typeof(Button));
            // With cancelOnExitCollider set, leaving the button's collider cancels the touch.
            button.GetComponent<ObserverCollider>().cancelOnExitCollider = true;
            button.SetActive(true);
            int presses = 0;
            var touches = new List<string>();
            button.GetComponent<Button>().Pressed += b => presses++;
            ObserverCollider observer = button.GetComponent<ObserverCollider>();
            observer.BeginMove += t => touches.Add("begin");
            observer.TouchCancel += t => touches.Add("cancel");
            Camera cam = DragObserver.Instance.Cam;
            StandIn.TouchDown(1, cam.WorldToScreenPoint(Vector3.zero));
            StandIn.Frame();
            // A move of 0.5 stays on the button and starts a move. Moving to x 6 leaves the
            // collider and raises TouchCancel, so releasing there presses nothing.
            StandIn.TouchMove(1, cam.WorldToScreenPoint(new Vector3(0.5f, 0f, 0f)));
            StandIn.Frame();
            StandIn.TouchMove(1, cam.WorldToScreenPoint(new Vector3(6f, 0f, 0f)));
            StandIn.Frame();
            StandIn.TouchUp(1);
            StandIn.Frame();
            Assert.Equal(0, presses);
            Assert.Equal(new[] { "begin", "cancel" }, touches);
        }

        [Fact]
        public void PauseMenuPausesAndItsCloseCountsDownBeforeResumingAndAnAppPauseOpensIt()
        {
            GameManager game = PlayWithHud(() =>
            {
                Gui.Menu("PauseMenu");
                new GameObject("Pause").AddComponent<PauseManager>();
                new GameObject("Closer").AddComponent<CloseMenuAtStart>().menuName = "PauseMenu";
            });
            // Five frames of motion move the game into Playing.
            game.Vehicle.Rigidbody.velocity = Vector3.forward;
            StandIn.Frames(5);
            Assert.Equal(GameState.Playing, game.GameState);
            // Opening the pause menu pauses the game at once.
            MenuManager.Instance.OpenMenu("PauseMenu", true);
            Assert.True(game.IsPaused);
            StandIn.Frames(2);
            // Closing the pause menu starts a countdown. The game is still paused 2 s later and
            // resumes by 3.1 s.
            MenuManager.Instance.CloseMenu("PauseMenu");
            Assert.True(MessageManager.Instance.CountDownRunning);
            StandIn.RunFor(2f);
            Assert.True(game.IsPaused);
            StandIn.RunFor(1.1f);
            Assert.False(game.IsPaused);
            StandIn.Frames(2);
            // An application pause pauses the game and starts opening the pause menu.
            StandIn.PauseApplication(true);
            Assert.True(game.IsPaused);
            Assert.Equal(PanelState.opening, MenuManager.Instance.GetMenu("PauseMenu").CurrentMenuState);
        }

        [Fact]
        public void PrefControlsRestoreTheirStoredValuesAndStoreChanges()
        {
            Gui.Camera();
            // The stored values are written before the controls exist, so each control restores
            // them when it starts.
            PlayerPrefs.SetFloat("MusicVolume", 0.25f);
            PlayerPrefs.SetInt("SteeringLayout", 2);
            PlayerPrefs.SetInt("Sound", 0);
            GameObject bar = Gui.Touchable("Music", Vector3.zero, typeof(ObserverCollider), typeof(ElementsBar), typeof(PrefSlider));
            bar.GetComponent<BoxCollider>().size = new Vector3(8f, 2f, 0.1f);
            bar.GetComponent<ElementsBar>().elements = new[] { new GameObject("1"), new GameObject("2"), new GameObject("3"), new GameObject("4") };
            var layouts = new GameObject("Layouts");
            layouts.SetActive(false);
            layouts.AddComponent<EnablingStateControll>().stateObjects = new[] { new GameObject("a"), new GameObject("b"), new GameObject("c") };
            layouts.AddComponent<PrefStateControlCommand>().pref = PrefNamesInt.SteeringLayout;
            GameObject sound = Gui.Touchable("Sound", new Vector3(0f, 5f, 0f), typeof(ObserverCollider), typeof(SwitchButton), typeof(PrefSwitchButtonCommand));
            sound.GetComponent<SwitchButton>().defaultState = true;
            sound.GetComponent<PrefSwitchButtonCommand>().pref = PrefNamesInt.Sound;
            bar.SetActive(true); layouts.SetActive(true); sound.SetActive(true);
            StandIn.Frame();
            Assert.Equal(0.25f, bar.GetComponent<ElementsBar>().Value);
            Assert.Equal(2, layouts.GetComponent<EnablingStateControll>().State);
            // A stored Sound of 0 switches the button off even though its default is on.
            Assert.False(sound.GetComponent<SwitchButton>().State);
            // The bar is 8 wide, from -4 to 4, so a touch at x 3 gives (3 + 4) / 8 = 0.875, which
            // is stored at once.
            StandIn.TouchDown(2, DragObserver.Instance.Cam.WorldToScreenPoint(new Vector3(3f, 0f, 0f)));
            StandIn.Frame();
            Assert.Equal(0.875f, PlayerPrefs.GetFloat("MusicVolume"), 3);
            // Increasing the layout from 2 wraps to 0, and the new state is stored.
            layouts.GetComponent<EnablingStateControll>().IncreaseState();
            Assert.Equal(0, PlayerPrefs.GetInt("SteeringLayout"));
            // Tapping the sound switch turns it on and stores 1.
            Gui.Tap(sound);
            Assert.Equal(1, PlayerPrefs.GetInt("Sound"));
        }

        [Fact]
        public void VehicleNamesShowTheirAliasOrTheirEnumName()
        {
            var label = new GameObject("Name").AddComponent<Label>();
            var mesh = new GameObject("Text").AddComponent<TextMesh>();
            mesh.transform.parent = label.transform;
            label.gameObject.AddComponent<SetCarRealName>().vehicle = VehicleType.Car4;
            var garage = new GameObject("Garage").AddComponent<Label>();
            garage.gameObject.AddComponent<SetGarageVehicleName>();
            // After one frame the label's text is also written into its child TextMesh. The garage
            // label shows the configured vehicle's name.
            StandIn.Frame();
            Assert.Equal("铲车", label.Text);
            Assert.Equal("铲车", mesh.text);
            Assert.Equal("公共载重汽车", garage.Text);
            // The garage label follows a change of the configured vehicle type at once, without a
            // frame.
            Garage.GarageConfigDataManager.Instance.Config.CurrentVehicleType = VehicleType.Car15;
            Assert.Equal("MB520", garage.Text);
        }
    }
}
