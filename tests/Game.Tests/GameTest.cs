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
        }

        public void Dispose() { StandIn.Reset(); }
    }
}
