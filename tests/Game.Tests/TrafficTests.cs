/*
 * Runs traffic scenarios end to end. Each test builds lanes, routes and spawn points inside a
 * registered level, plays the level, steps frames and then checks the cars that the TrafficManager
 * has activated. PlayWithTraffic is the shared entry point. It runs the build step and creates the
 * manager in the same registration callback, so the manager field is set before any test reads it.
 * Straight supplies the evenly spaced lane points most tests use. Scenarios cover pooling,
 * obstacle braking, lights, exit choice, despawn versus loop, triggered routes, optional spawns
 * near the player, crash removal and honking.
 */
using System.Collections.Generic;
using System.Linq;
using ParkingGame.Gameplay;
using ParkingGame.Traffic_v2;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class TrafficTests : GameTest
    {
        /// <summary>
        /// This field is assigned only inside the registration callback in PlayWithTraffic, so it
        /// holds a value only after that method has returned.
        /// </summary>
        TrafficManager manager;

        // The player's level with traffic: the lanes and routes the build step adds, and the traffic manager.
        GameManager PlayWithTraffic(System.Action build, int pool = 2, float green = 10f)
        {
            // The build step runs before Roads.Manager, so the manager is created after the lanes
            // and routes already exist. The pool and green arguments are passed straight through;
            // the optional-spawn test raises the pool to 3.
            Scenes.RegisterGame(() => { build(); manager = Roads.Manager(pool, green); });
            GameManager game = Scenes.PlayLevel();
            // The player is nudged forward for two frames and then stopped. The assertion below
            // requires that this leaves the game started, with the player's car standing still.
            game.Vehicle.Rigidbody.velocity = Vector3.forward * 0.2f;
            StandIn.Frames(2);
            game.Vehicle.Rigidbody.velocity = Vector3.zero;
            Assert.True(game.IsGameStarted);
            return game;
        }

        /// <summary>
        /// Points run along x from fromZ to toZ inclusive, one every step metres. The 0.01 margin
        /// keeps the last point despite float accumulation. For example, Straight(30, 0, 40) gives
        /// z = 0, 20, 40, and Straight(30, 45, 55, 10) gives z = 45, 55.
        /// </summary>
        static Vector3[] Straight(float x, float fromZ, float toZ, float step = 20f)
        {
            var points = new List<Vector3>();
            for (float z = fromZ; z <= toZ + 0.01f; z += step) points.Add(new Vector3(x, 0f, z));
            return points.ToArray();
        }

        [Fact]
        public void ACarIsTakenFromThePoolAndDrivesItsLaneOnItsWheels()
        {
            PlayWithTraffic(() =>
            {
                // This is a 200 m lane at x = 30 with one route that despawns its car at the road
                // end.
                TrafficLineGroup road = Roads.Lane("Road", PointType.Traffic, Straight(30f, 0f, 200f));
                Roads.Routes(Roads.Route(RouteType.Inteligent, RoadEndAction.Despawn, new[] { road }, Roads.Spawn(0)));
            });
            // The pool holds two cars but there is only one spawn, so exactly one car is active.
            TrafficCarBehaviour car = manager.activeTrafficCars.Single();
            // The car appears on the lane's first point, (30, 0, 0).
            Assert.True((car.transform.position - new Vector3(30f, 0f, 0f)).magnitude < 0.1f);
            // The second pooled car stays as an inactive child of the manager.
            Assert.Equal(1, manager.GetComponentsInChildren<TrafficCarBehaviour>(true).Count(c => !c.gameObject.activeSelf));
            var torques = new List<float>();
            // Torque is sampled every frame because it changes as the car pulls away. The value
            // 600 only has to appear once in the samples.
            for (int i = 0; i < 180; i++) { StandIn.Frame(); torques.Add(car.wheelColliders[0].motorTorque); }
            Assert.Contains(600f, torques);
            // The z window shows that the car moved along the lane. The x window shows that it
            // stayed within half a metre of the lane line.
            Assert.InRange(car.transform.position.z, 5f, 40f);
            Assert.InRange(car.transform.position.x, 29.5f, 30.5f);
            Assert.InRange(car.CurrentVelocity, 4f, 8.5f);
        }

        [Fact]
        public void ACarBrakesForAnObstacleAheadAndGoesOnWhenItIsGone()
        {
            GameObject crate = null;
            PlayWithTraffic(() =>
            {
                TrafficLineGroup road = Roads.Lane("Road", PointType.Traffic, Straight(30f, 0f, 200f));
                Roads.Routes(Roads.Route(RouteType.Inteligent, RoadEndAction.Despawn, new[] { road }, Roads.Spawn(0)));
                crate = new GameObject("Crate");
                // The crate is a 2 m box centred at z = 40, so its near face is at z = 39, in the
                // car's path.
                crate.transform.position = new Vector3(30f, 1f, 40f);
                crate.AddComponent<BoxCollider>().size = new Vector3(2f, 2f, 2f);
            });
            TrafficCarBehaviour car = manager.activeTrafficCars.Single();
            StandIn.RunFor(12f);
            Assert.True(car.ObstacleDetected);
            // The car must have stopped between z = 30 and z = 38.5, which is at least half a
            // metre short of the crate face.
            Assert.InRange(car.transform.position.z, 30f, 38.5f);
            Assert.True(car.CurrentVelocity < 0.5f);
            // Removing the obstacle must release the brake. Five seconds later the car must be
            // past the crate's old position at z = 40.
            Object.Destroy(crate);
            StandIn.RunFor(5f);
            Assert.True(car.transform.position.z > 45f);
        }

        [Fact]
        public void ACarStopsAtARedLightAndGoesOnGreen()
        {
            TrafficCrossing crossing = null;
            PlayWithTraffic(() =>
            {
                crossing = new GameObject("Crossroad").AddComponent<TrafficCrossing>();
                // The crossing is at z = 50. The approach lane ends at z = 40, the crossing lane
                // spans z = 45 to 55 and the exit starts at z = 60.
                crossing.transform.position = new Vector3(30f, 0f, 50f);
                TrafficLineGroup approach = Roads.Lane("Approach", PointType.Traffic, Straight(30f, 0f, 40f));
                // Both the approach lane and the crossing lane enter from Bottom, so the car's
                // wait depends on the Bottom light, which the assertions read.
                approach.incomingSide = CrossroadSide.Bottom;
                TrafficLineGroup across = Roads.Lane("Across", PointType.Traffic, Straight(30f, 45f, 55f, 10f));
                across.crossing = crossing;
                across.incomingSide = CrossroadSide.Bottom;
                across.outgoingSide = CrossroadSide.Top;
                TrafficLineGroup exit = Roads.Lane("Exit", PointType.Traffic, Straight(30f, 60f, 200f));
                Roads.Link(approach, across);
                Roads.Link(across, exit);
                Roads.Routes(Roads.Route(RouteType.Inteligent, RoadEndAction.Despawn, new[] { approach }, Roads.Spawn(0)));
            });
            TrafficCarBehaviour car = manager.activeTrafficCars.Single();
            // After 9 s the Bottom light must be red and the car held near the end of the approach
            // lane, between z = 25 and z = 41.
            StandIn.RunFor(9f);
            Assert.Equal(TrafficCrossing.LightState.Red, crossing.lightsStates[(int)CrossroadSide.Bottom]);
            Assert.True(car.WaitingOnCrossroad);
            Assert.InRange(car.transform.position.z, 25f, 41f);
            // The test waits up to 2000 frames for the Bottom light to turn green, then gives the
            // car 6 s to clear. A CarsOnCrossing count of zero shows the crossing released the
            // car.
            StandIn.RunUntil(() => crossing.lightsStates[(int)CrossroadSide.Bottom] == TrafficCrossing.LightState.Green, 2000);
            StandIn.RunFor(6f);
            Assert.False(car.WaitingOnCrossroad);
            Assert.True(car.transform.position.z > 55f);
            Assert.Equal(0, crossing.CarsOnCrossing);
        }

        [Fact]
        public void ACarChoosesAnExitAtACrossroadAndTurnsIntoIt()
        {
            PlayWithTraffic(() =>
            {
                TrafficLineGroup approach = Roads.Lane("Approach", PointType.Traffic, Straight(30f, 0f, 40f));
                approach.incomingSide = CrossroadSide.Bottom;
                // The left and right exits start 2 m either side of the approach line at z = 50.
                // They run toward negative and positive x respectively.
                TrafficLineGroup left = Roads.Lane("Left", PointType.Traffic, new Vector3(28f, 0f, 50f), new Vector3(10f, 0f, 50f), new Vector3(-60f, 0f, 50f));
                left.outgoingSide = CrossroadSide.Left;
                TrafficLineGroup right = Roads.Lane("Right", PointType.Traffic, new Vector3(32f, 0f, 50f), new Vector3(50f, 0f, 50f), new Vector3(120f, 0f, 50f));
                right.outgoingSide = CrossroadSide.Right;
                // The approach lane is linked to both exits, so the car may pick either. The test
                // accepts both and only checks that the car's position matches its choice.
                Roads.Link(approach, left, right);
                Roads.Routes(Roads.Route(RouteType.Inteligent, RoadEndAction.Despawn, new[] { approach }, Roads.Spawn(0)));
            });
            TrafficCarBehaviour car = manager.activeTrafficCars.Single();
            StandIn.RunFor(14f);
            TrafficLineGroup exit = ((RouteWrapperTraffic_v2)car.RouteWrapper).GetCurrentGroup();
            Assert.Contains(exit.name, new[] { "Left", "Right" });
            // The sign of x − 30 must match the exit: −1 for Left and +1 for Right. For example, a
            // car at x = 15 on Left gives −1.
            Assert.True(Mathf.Sign(car.transform.position.x - 30f) == (exit.name == "Left" ? -1f : 1f));
            Assert.True(Mathf.Abs(car.transform.position.x - 30f) > 10f);
            // The car must be more than 10 m along its exit and still within 6 m of the z = 50
            // road.
            Assert.InRange(car.transform.position.z, 44f, 56f);
        }

        [Fact]
        public void AtTheRoadEndACarGoesBackToThePoolOrLoopsOnceListed()
        {
            PlayWithTraffic(() =>
            {
                // The two 40 m lanes lie at x = 30 and x = −30, so the sign of x tells the cars
                // apart.
                TrafficLineGroup shortRoad = Roads.Lane("Short", PointType.Traffic, Straight(30f, 0f, 40f));
                TrafficLineGroup loopRoad = Roads.Lane("Loop", PointType.Traffic, Straight(-30f, 0f, 40f));
                Roads.Routes(Roads.Route(RouteType.Inteligent, RoadEndAction.Despawn, new[] { shortRoad }, Roads.Spawn(0)),
                    Roads.Route(RouteType.Predefined, RoadEndAction.Loop, new[] { loopRoad }, Roads.Spawn(0)));
            });
            // The pool of two gives one car to each route.
            Assert.Equal(2, manager.activeTrafficCars.Count);
            TrafficCarBehaviour despawning = manager.activeTrafficCars.First(c => c.transform.position.x > 0f);
            TrafficCarBehaviour looping = manager.activeTrafficCars.First(c => c.transform.position.x < 0f);
            var loops = 0;
            ((RouteWrapperTraffic_v2)looping.RouteWrapper).onPathEnd += (car, route, spawn) => loops++;
            // After two loops, the despawning car on an equally long lane must be back in the
            // pool: inactive and no longer in activeTrafficCars.
            StandIn.RunUntil(() => loops >= 2, 6000);
            Assert.False(despawning.gameObject.activeSelf);
            Assert.Equal(new[] { looping }, manager.activeTrafficCars);
            // An ObjectsOnGroup count of 1 shows that the looping car is counted on its group
            // once, not once per loop.
            Assert.Equal(1, ((RouteWrapperTraffic_v2)looping.RouteWrapper).GetCurrentGroup().ObjectsOnGroup);
        }

        [Fact]
        public void ATriggeredCarWaitsForItsTriggerEachTimeItStartsItsLoop()
        {
            PlayWithTraffic(() =>
            {
                TrafficLineGroup loopRoad = Roads.Lane("Loop", PointType.Traffic, Straight(30f, 0f, 40f));
                TrafficRoute route = Roads.Route(RouteType.Predefined, RoadEndAction.Loop, new[] { loopRoad }, Roads.Spawn(0));
                // A triggered route keeps its car at the start until the manager receives
                // GroupTriggered for that group.
                route.Triggered = true;
                Roads.Routes(route);
            });
            TrafficCarBehaviour car = manager.activeTrafficCars.Single();
            var loops = 0;
            ((RouteWrapperTraffic_v2)car.RouteWrapper).onPathEnd += (c, route, spawn) => loops++;
            StandIn.RunFor(2f);
            // Without a trigger, the car must stay within 0.5 m of the start for 2 s.
            Assert.True(car.transform.position.z < 0.5f);
            // The group id is read from the first point of the car's current group, so the trigger
            // targets exactly the group the car is waiting on.
            manager.GroupTriggered(((RouteWrapperTraffic_v2)car.RouteWrapper).GetCurrentGroup().points[0].groupId);
            // RunUntil reports whether the condition was met within 3000 frames, and one completed
            // loop is required.
            Assert.True(StandIn.RunUntil(() => loops == 1, 3000));
            StandIn.RunFor(2f);
            // A trigger is used up by one loop. Afterwards Triggered is false and the car waits at
            // the start again.
            Assert.False(car.Triggered);
            Assert.True(car.transform.position.z < 0.5f);
        }

        [Fact]
        public void OptionalPointsNearThePlayerButNotBesideATrailerGetCarsThatArePooledOnceThePlayerIsFarAway()
        {
            PlayWithTraffic(() =>
            {
                // The lane has 21 points, from z = −100 to z = 100 every 10 m. All three spawns
                // are optional.
                TrafficLineGroup road = Roads.Lane("Road", PointType.Traffic, Straight(40f, -100f, 100f, 10f));
                Roads.Routes(Roads.Route(RouteType.Inteligent, RoadEndAction.Despawn, new[] { road },
                    Roads.Spawn(2, SpawnType.Optional), Roads.Spawn(10, SpawnType.Optional), Roads.Spawn(18, SpawnType.Optional)));
                // The Trailer-tagged vehicle stands on the lane at z = 0, beside the spawn the
                // test expects to be skipped.
                var trailer = new GameObject("Trailer") { tag = "Trailer" };
                trailer.transform.position = new Vector3(40f, 0f, 0f);
                trailer.AddComponent<Rigidbody>();
                trailer.AddComponent<Vehicle>();
            }, pool: 3);
            Assert.Equal(2, manager.activeTrafficCars.Count);
            // There are three optional spawns and a pool of three, but only two cars appear, and
            // none within 1 m of z = 0 where the trailer stands.
            Assert.DoesNotContain(manager.activeTrafficCars, c => Mathf.Abs(c.transform.position.z) < 1f);
            // Once the player is moved 600 m away, every optional car must be back in the pool
            // within 3 s.
            GameManager.Instance.Vehicle.transform.position = new Vector3(0f, 0f, 600f);
            StandIn.RunFor(3f);
            Assert.Empty(manager.activeTrafficCars);
        }

        [Fact]
        public void ACrashedCarIsRemovedOnceOutOfView()
        {
            Camera view = null;
            PlayWithTraffic(() =>
            {
                TrafficLineGroup road = Roads.Lane("Road", PointType.Traffic, Straight(30f, 0f, 200f));
                Roads.Routes(Roads.Route(RouteType.Inteligent, RoadEndAction.Despawn, new[] { road }, Roads.Spawn(0)));
                // A camera tagged MainCamera sits above and behind the lane start, looking toward
                // z = 10, so the new car is in view.
                view = new GameObject("View") { tag = "MainCamera" }.AddComponent<Camera>();
                view.transform.position = new Vector3(30f, 10f, -30f);
                view.transform.LookAt(new Vector3(30f, 0f, 10f));
            });
            TrafficCarBehaviour car = manager.activeTrafficCars.Single();
            StandIn.Frames(10);
            Assert.True(car.CarBody.visible);
            var wall = new GameObject("Wall");
            // The wall is placed 2.5 m ahead along the car's heading, close enough that the car is
            // flagged Crashed within three frames.
            wall.transform.position = car.transform.position + car.transform.forward * 2.5f;
            wall.AddComponent<BoxCollider>().size = new Vector3(4f, 3f, 1f);
            StandIn.Frames(3);
            Assert.True(car.Crashed);
            // Turning the camera backward takes the car out of view. The car is still active after
            // 2 s but gone by 3.5 s, so removal waits for a delay between those times.
            view.transform.rotation = Quaternion.LookRotation(Vector3.back);
            StandIn.RunFor(2f);
            Assert.True(car.gameObject.activeSelf);
            StandIn.RunFor(1.5f);
            Assert.False(car.gameObject.activeSelf);
            Assert.Empty(manager.activeTrafficCars);
        }

        [Fact]
        public void ACarHonksOrFlashesAtThePlayerBlockingItHeadOn()
        {
            PlayWithTraffic(() =>
            {
                // The lane runs along x = 0 from z = 30 in the +z direction, toward the player.
                TrafficLineGroup road = Roads.Lane("Road", PointType.Traffic, Straight(0f, 30f, 200f));
                Roads.Routes(Roads.Route(RouteType.Inteligent, RoadEndAction.Despawn, new[] { road }, Roads.Spawn(0)));
                // breakingSpeed is raised in the build step, before the level plays.
                GameManager.Instance.GetComponent<CrashHandling>().breakingSpeed = 100f;
            });
            // The horn clip lasts one second: 44100 samples at 44100 Hz.
            manager.carHorn = new[] { AudioClip.Create("horn", 44100, 1, 44100, false) };
            TrafficCarBehaviour car = manager.activeTrafficCars.Single();
            Vehicle player = GameManager.Instance.Vehicle;
            // The player is placed 18 m ahead of the car's start and faces back along −z, head-on
            // to the car.
            player.transform.position = new Vector3(0f, 0f, 48f);
            player.transform.rotation = Quaternion.LookRotation(Vector3.back);
            car.HornAudioSource.clip = manager.GetRandomCarHornAudio();
            bool honked = false;
            // The loop polls for up to 1500 frames and stops at the first frame where the horn is
            // playing or the blink flag is set.
            for (int i = 0; i < 1500 && !honked; i++)
            {
                StandIn.Frame();
                honked = car.HornAudioSource.isPlaying || car.CarBlink;
            }
            Assert.True(honked);
            // The car must have picked the player's rigidbody as its obstacle and stopped before z
            // = 44, at least 4 m short of the player.
            Assert.True(car.ObstacleRigidbody == player.Rigidbody);
            Assert.True(car.transform.position.z < 44f);
        }
    }
}
