/*
 * Tests buttons whose presses pass through conditions, and menu variants chosen from remote
 * parameters. CountPresses is the command at the end of each button, so its counter shows whether
 * a tap got past the condition. Experiment builds a Variants button with three variant objects,
 * and Manager builds a VariantsManager that applies its choices within one frame. Remote
 * configuration is pointed at a temp file and set back to the shipped parameters file afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IAP;
using ParkingGame.Gameplay;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class StoreTests : GameTest
    {
        public class CountPresses : ButtonCommand
        {
            public int presses;
            /// <summary>
            /// Counts only the presses that reach the command.
            /// </summary>
            protected override void HandlePressed(Button button) { presses++; }
        }

        [Fact]
        public void IAPConditionRefusesWhileUnboughtFailsThePurchaseAndLetsThePressThroughOnceBought()
        {
            Gui.Camera();
            // A tap on an unbought item fails the condition once, reaches no command and logs the
            // refusal; once the item is marked purchased the next tap gets through.
            GameObject button = Gui.Touchable("KidsPack", Vector3.zero, typeof(ObserverCollider), typeof(ConditionalButton), typeof(IAPCondition), typeof(CountPresses));
            button.GetComponent<IAPCondition>().itemID = IAPItemID.iap_level_Kids;
            button.SetActive(true);
            int failures = 0;
            button.GetComponent<IAPCondition>().ConditionFailed += () => failures++;
            Gui.Tap(button);
            Assert.Equal(1, failures);
            Assert.Equal(0, button.GetComponent<CountPresses>().presses);
            Assert.Contains(StandIn.Logged, l => l.Value.Contains("Purchase of iap_level_Kids refused"));
            BillingService.MarkPurchasedForTest("iap_level_Kids");
            Gui.Tap(button);
            Assert.Equal(1, button.GetComponent<CountPresses>().presses);
            // With Kids bought, the purchase check passes for Kids but still fails for Fun.
            Assert.True(StoreManager.Instance.ItemOrDependenciesPurchaseCheck(IAPItemID.iap_level_Kids));
            Assert.False(StoreManager.Instance.ItemOrDependenciesPurchaseCheck(IAPItemID.iap_level_Fun));
        }

        [Fact]
        public void CareerConditionOpensItsPopupUntilTheCareerIsComplete()
        {
            Gui.Camera();
            Gui.Menu("BuyPack", popup: true);
            GameObject button = Gui.Touchable("Fun", Vector3.zero, typeof(ObserverCollider), typeof(ConditionalButton), typeof(CarrerOrIAPCondition), typeof(CountPresses));
            button.GetComponent<CarrerOrIAPCondition>().menuPopupName = "BuyPack";
            button.SetActive(true);
            // Career progress 49 keeps the press back and opens the BuyPack popup instead; at 50
            // the press gets through.
            PlayerPrefs.SetInt(GameManager.ProgressKey(GameMode.Career), 49);
            Gui.Tap(button);
            Assert.Equal(0, button.GetComponent<CountPresses>().presses);
            Assert.Equal("BuyPack", MenuManager.Instance.CurrentPopupMenu.name);
            PlayerPrefs.SetInt(GameManager.ProgressKey(GameMode.Career), 50);
            Gui.Tap(button);
            Assert.Equal(1, button.GetComponent<CountPresses>().presses);
        }

        static Variants Experiment(string name)
        {
            GameObject go = Gui.Touchable(name, Vector3.zero, typeof(ObserverCollider), typeof(Variants));
            var variants = go.GetComponent<Variants>();
            // Variant objects are named name0 to name2, and VariantType PLAY becomes the prefix of
            // the click event PLAY_VARIANT_BUTTON_CLICKED.
            variants.ButtonVariants = Enumerable.Range(0, 3).Select(i => new GameObject(name + i)).ToArray();
            variants.VariantType = "PLAY";
            go.SetActive(true);
            return variants;
        }

        static void Manager(SceneType type, params Variants[] table)
        {
            var go = new GameObject("Variants");
            // The manager is configured while inactive, then activated, and one frame lets it
            // choose.
            go.SetActive(false);
            var manager = go.AddComponent<VariantsManager>();
            manager.type = type;
            manager.ExperimentsTable = table;
            go.SetActive(true);
            StandIn.Frame();
        }

        [Fact]
        public void VariantsComeFromTheRemoteArrayOnceAreSavedRestoredAndLogTheirClicks()
        {
            string remote = Path.Combine(Path.GetTempPath(), "remote-" + Guid.NewGuid() + ".txt");
            // SET_MENU_VARIANT=2,1 gives the first menu experiment variant 2 and the second
            // variant 1; the third, past the array's end, shows variant 0.
            File.WriteAllText(remote, "SET_MENU_VARIANT=2,1\n");
            RemoteConfiguration.FilePath = remote;
            try
            {
                ApplicationInitialization.InitInstance();
                StandIn.Frames(2);
                Gui.Camera();
                Variants play = Experiment("Play"), shop = Experiment("Shop"), more = Experiment("More");
                Manager(SceneType.menu, play, shop, more);
                Assert.Equal(new[] { false, false, true }, play.ButtonVariants.Select(v => v.activeSelf));
                // Choices are saved in PlayerPrefs under the button name followed by the scene
                // type, such as Playmenu.
                Assert.Equal(1, PlayerPrefs.GetInt("Shopmenu"));
                Assert.Equal(2, PlayerPrefs.GetInt("Playmenu"));
                Assert.True(more.ButtonVariants[0].activeSelf);
                Gui.Tap(play.gameObject);
                Assert.Contains(StandIn.Logged, l => l.Value == "Analytics event PLAY_VARIANT_BUTTON_CLICKED Button_Name=Play, Scene=menu, Variant_Number=2");
                // On later menu runs the saved choice wins over the remote array, so setting
                // Playmenu to 1 shows variant 1.
                PlayerPrefs.SetInt("Playmenu", 1);
                Manager(SceneType.menu, play, shop);
                Assert.True(play.ButtonVariants[1].activeSelf);
                // In the game scene the menu array does not apply and Play shows variant 0.
                Manager(SceneType.game, play);
                Assert.True(play.ButtonVariants[0].activeSelf);
                // With no network the saved value 1 is still used.
                StandIn.Reachability = NetworkReachability.NotReachable;
                Manager(SceneType.menu, play);
                Assert.True(play.ButtonVariants[1].activeSelf);
            }
            finally
            {
                // Points back at the parameters file shipped in the build output's Resources
                // folder.
                RemoteConfiguration.FilePath = Path.Combine(AppContext.BaseDirectory, "Resources", "PluginManager", "remoteParameters.txt");
                File.Delete(remote);
            }
        }

        [Fact]
        public void RemoteIntArraysParseOnlyWholeNumberLists()
        {
            string remote = Path.Combine(Path.GetTempPath(), "remote-" + Guid.NewGuid() + ".txt");
            // Spaces around items are trimmed, so " 1, 0 ,3" parses; a single non-number makes the
            // whole array null, as an unset name does.
            File.WriteAllText(remote, "SET_GAME_VARIANT= 1, 0 ,3\nSET_MENU_VARIANT=1,x\nENABLE_VARIANTS=true\n");
            RemoteConfiguration.FilePath = remote;
            try
            {
                new GameObject("PluginManager").AddComponent<PluginManager>();
                StandIn.Frame();
                Assert.Equal(new[] { 1, 0, 3 }, PluginManagerUtil.GetRemoteParamIntArray(RemoteParamName.SET_GAME_VARIANT));
                Assert.Null(PluginManagerUtil.GetRemoteParamIntArray(RemoteParamName.SET_MENU_VARIANT));
                Assert.Null(PluginManagerUtil.GetRemoteParamIntArray(RemoteParamName.SET_COMMON_VARIANT));
                Assert.True(PluginManagerUtil.GetRemoteParamBool(RemoteParamName.ENABLE_VARIANTS));
            }
            finally
            {
                RemoteConfiguration.FilePath = Path.Combine(AppContext.BaseDirectory, "Resources", "PluginManager", "remoteParameters.txt");
                File.Delete(remote);
            }
        }
    }
}
