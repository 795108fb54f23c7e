using System;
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
        }

        public virtual void Dispose() { StandIn.Reset(); }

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
