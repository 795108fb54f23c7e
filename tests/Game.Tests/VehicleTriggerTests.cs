/*
 * Checks vehicle-related trigger and follower components inside a played level. The tests cover
 * which trigger callbacks fire, where a follower sits before and after RestartLevel, and whether a
 * velocity mirror copies its Rigidbody. CountingTrigger logs each VehicleActionTrigger callback as
 * a string, so the order of enter, exit and reset can be checked in one comparison.
 */
using System.Collections.Generic;
using ParkingGame.Gameplay;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class VehicleTriggerTests : GameTest
    {
        public class CountingTrigger : VehicleActionTrigger
        {
            /// <summary>
            /// Keeps every callback in the order it arrived, with collider names included.
            /// </summary>
            public readonly List<string> calls = new List<string>();
            protected override void VehicleEnteredTrigger(Collider collider) { calls.Add("enter " + collider.name); }
            protected override void VehicleExitedTrigger(Collider collider) { calls.Add("exit " + collider.name); }
            protected override void ResetTriggerState() { calls.Add("reset"); }
        }

        [Fact]
        public void VehicleActionTriggerReactsToVehiclesOnlyAndResetsOnRestart()
        {
            CountingTrigger trigger = null;
            Scenes.RegisterGame(() =>
            {
                var zone = new GameObject("Zone");
                zone.transform.position = new Vector3(0f, 0f, 6f);
                zone.AddComponent<BoxCollider>().isTrigger = true;
                trigger = zone.AddComponent<CountingTrigger>();
                // A crate with its own Rigidbody sits inside the trigger zone at z=6 and must
                // never appear in the log.
                var crate = new GameObject("Crate");
                crate.transform.position = new Vector3(0f, 0f, 6f);
                crate.AddComponent<Rigidbody>();
                crate.AddComponent<BoxCollider>();
            });
            GameManager game = Scenes.PlayLevel();
            // Driving to z=12 passes through the zone, giving one enter and one exit, and
            // RestartLevel then adds reset.
            Scenes.DriveTo(game.Vehicle, 12f);
            game.RestartLevel();
            Assert.Equal(new[] { "enter PlayerCar", "exit PlayerCar", "reset" }, trigger.calls);
        }

        [Fact]
        public void RadarCameraFollowsTheVehicleOnTheGroundPlaneAndAgainAfterARestart()
        {
            MRCameraFollowAfterTarget radar = null;
            Scenes.RegisterGame(() =>
            {
                radar = new GameObject("Radar").AddComponent<MRCameraFollowAfterTarget>();
                // The radar starts at (3, 40, 3). After PlayLevel it must be at (0, 40, 0),
                // keeping its own height of 40.
                radar.transform.position = new Vector3(3f, 40f, 3f);
            });
            GameManager game = Scenes.PlayLevel();
            Assert.Equal(new Vector3(0f, 40f, 0f), radar.transform.position);
            // The vehicle at (5, 2, 7) moves the radar to (5, 40, 7), so the vehicle's y of 2 is
            // ignored.
            game.Vehicle.transform.position = new Vector3(5f, 2f, 7f);
            StandIn.Frame();
            Assert.Equal(new Vector3(5f, 40f, 7f), radar.transform.position);
            // RestartLevel must bring the radar back to (0, 40, 0).
            game.RestartLevel();
            Assert.Equal(new Vector3(0f, 40f, 0f), radar.transform.position);
        }

        [Fact]
        public void ExposeRigidbodyVelocityMirrorsTheBodysVelocity()
        {
            var go = new GameObject("Body");
            go.AddComponent<Rigidbody>().velocity = new Vector3(1f, 2f, 3f);
            var expose = go.AddComponent<ExposeRigidbodyVelocity>();
            // One frame is enough for velo to match the velocity set on the Rigidbody.
            StandIn.Frame();
            Assert.Equal(new Vector3(1f, 2f, 3f), expose.velo);
        }
    }
}
