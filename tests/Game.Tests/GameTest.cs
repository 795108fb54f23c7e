using System;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    // The engine stand-in is static: every test starts from a reset engine and runs alone.
    public abstract class GameTest : IDisposable
    {
        protected GameTest()
        {
            StandIn.Reset();
            StandIn.LogToConsole = false;
            NativeDevice.InstalledApps.Clear();
            NativeDevice.IconPlaces.Clear();
            BillingService.ClearForTest();
            InControl.InputManager.Devices.Clear();
            LiftCameraController.IsActive = false;
            // The game's plain singletons live as long as the program; every test starts a new program.
            foreach (Type t in new[] { typeof(InputManagement.InputManager), typeof(AndroidTools.AndroidQualityChangeManager), typeof(IAP.StoreManager),
                typeof(Settings.GameSettings), typeof(ParkingGame.Scoring.LevelScoreDataManager), typeof(Garage.GarageConfigDataManager),
                typeof(ParkingGame.GameConfiguration.GameConfigDataManager) })
                t.GetField("instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
            typeof(UnitySceneManager).GetField("LoadSceneFinished", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
        }

        // A script's exception is logged, as Unity does; a test fails on one all the same.
        public virtual void Dispose()
        {
            var exceptions = StandIn.Logged.Where(l => l.Key == LogType.Exception).Select(l => l.Value).ToList();
            StandIn.Reset();
            Assert.Empty(exceptions);
        }

        // Runs frames while real time passes, for what waits on the network.
        protected static bool WaitFor(Func<bool> condition, int milliseconds = 5000)
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            while (!condition() && clock.ElapsedMilliseconds < milliseconds)
            {
                StandIn.Frame();
                System.Threading.Thread.Sleep(5);
            }
            return condition();
        }
    }
}
