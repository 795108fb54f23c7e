/*
 * Plays a small level with one pedestrian route and checks how PedestrianBehaviour walks it: how
 * it is counted on lane groups, waits at a lit crossing, stops for an obstacle and crashes when
 * the player's car hits it. Template builds the prefab that PedestrianManager spawns from. Walker
 * registers the game scene with the lanes, crossing, manager and any extra objects, then starts
 * the level and returns the first pedestrian it finds. The route runs north along x = 20 through
 * Walk, Kerb, Zebra and Walk2, linked in that order.
 */
using System.Linq;
using ParkingGame.Gameplay;
using ParkingGame.Traffic_v2;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class PedestrianTests : GameTest
    {
        /// <summary>
        /// The prefab is built inactive, so none of its components start before the layers and
        /// masks are set. The pedestrian sits on its own layer and detects obstacles on Default. It
        /// has separate masks for crashes with traffic cars and with the player's vehicle, and its
        /// body is a trigger sphere with a child mesh.
        /// </summary>
        static PedestrianBehaviour Template()
        {
            var go = new GameObject("Pedestrian") { layer = LayerMask.NameToLayer("Pedestrian") };
            go.SetActive(false);
            go.AddComponent<Animator>().Play("Base.Idle");
            go.AddComponent<Rigidbody>();
            var body = go.AddComponent<SphereCollider>();
            body.isTrigger = true;
            new GameObject("Mesh").AddComponent<MeshRenderer>().transform.parent = go.transform;
            var pedestrian = go.AddComponent<PedestrianBehaviour>();
            pedestrian.detectionLayers = LayerMask.GetMask("Default");
            pedestrian.otherCrashLayer = LayerMask.GetMask("TrafficCar");
            pedestrian.playerCrashLayer = LayerMask.GetMask("Vehicle");
            StandIn.Prefab(go);
            return pedestrian;
        }

        /// <summary>
        /// extra runs inside the scene builder after the manager is set up, so a test can add
        /// objects to the level. pedestrians becomes the manager's maxPedestrians.
        /// </summary>
        PedestrianBehaviour Walker(System.Action extra = null, int pedestrians = 1)
        {
            // This is assigned inside the scene callback, which runs only when PlayLevel loads the
            // level.
            TrafficCrossing crossing = null;
            Scenes.RegisterGame(() =>
            {
                new GameObject("Traffic").AddComponent<TrafficManager>();
                crossing = new GameObject("Crossroad").AddComponent<TrafficCrossing>();
                crossing.pavementConnectionType = PavementConnectionType.WithLights;
                crossing.cycleOffset = 21f;
                // The lanes span these z ranges: Walk 0 to 10, Kerb 12 to 14, Zebra 16 to 24 and
                // Walk2 26 to 40. Kerb and Zebra are connectors that share the lit crossing, and
                // Kerb is entered from the right side.
                TrafficLineGroup walk = Roads.Lane("Walk", PointType.Pavement, new Vector3(20f, 0f, 0f), new Vector3(20f, 0f, 5f), new Vector3(20f, 0f, 10f));
                TrafficLineGroup kerb = Roads.Lane("Kerb", PointType.PavementConnector, new Vector3(20f, 0f, 12f), new Vector3(20f, 0f, 14f));
                TrafficLineGroup zebra = Roads.Lane("Zebra", PointType.PavementConnector, new Vector3(20f, 0f, 16f), new Vector3(20f, 0f, 24f));
                TrafficLineGroup walk2 = Roads.Lane("Walk2", PointType.Pavement, new Vector3(20f, 0f, 26f), new Vector3(20f, 0f, 40f));
                kerb.crossing = zebra.crossing = crossing;
                kerb.incomingSide = CrossroadSide.Right;
                // Walk2 is flagged Disabled, yet the first test still expects the walker to reach
                // it.
                walk2.Disabled = true;
                Roads.Link(walk, kerb);
                Roads.Link(kerb, zebra);
                Roads.Link(zebra, walk2);
                // Routes runs only after every link is in place.
                Roads.Routes();
                var manager = new GameObject("Pedestrians").AddComponent<PedestrianManager>();
                manager.pedestrianTemplate = Template();
                manager.maxPedestrians = pedestrians;
                extra?.Invoke();
            });
            GameManager game = Scenes.PlayLevel();
            game.Vehicle.Rigidbody.velocity = Vector3.forward * 0.2f;
            StandIn.Frames(2);
            game.Vehicle.Rigidbody.velocity = Vector3.zero;
            return Object.FindObjectsOfType<PedestrianBehaviour>().First();
        }

        [Fact]
        public void APedestrianWalksThePavementWaitsForGreenAndCrosses()
        {
            // The walker starts on Walk as the only pedestrian counted on that group.
            PedestrianBehaviour walker = Walker();
            Assert.Equal("Walk", walker.CurrentGroup.name);
            Assert.Equal(1, walker.CurrentGroup.ObjectsOnGroup);
            // After 4 seconds the walker is at full speed: the z distance it covers over the next
            // second matches maxMoveSpeed to one decimal place.
            StandIn.RunFor(4f);
            float z = walker.transform.position.z;
            StandIn.RunFor(1f);
            Assert.Equal(walker.maxMoveSpeed, walker.transform.position.z - z, 1);
            // By now it has reached Kerb and is waiting for the light, with no velocity and the
            // animator's Move flag off.
            StandIn.RunFor(4f);
            Assert.Equal("Kerb", walker.CurrentGroup.name);
            Assert.Equal(0f, walker.Velocity);
            Assert.False(walker.Controller.GetBool("Move"));
            // Ten more seconds let the walker cross Zebra onto Walk2, past z = 26. Walk's count
            // has dropped back to 0, so leaving a group decrements its count.
            StandIn.RunFor(10f);
            Assert.Equal("Walk2", walker.CurrentGroup.name);
            Assert.True(walker.transform.position.z > 26f);
            Assert.Equal(0, Object.FindObjectsOfType<TrafficLineGroup>().First(g => g.name == "Walk").ObjectsOnGroup);
        }

        [Fact]
        public void APedestrianSpawnedOnALanesLastPointIsCountedOnTheLaneItWalksOnto()
        {
            // With three pedestrians, the one spawned on Walk's last point is counted on Kerb, the
            // lane it heads onto, which leaves two on Walk.
            Walker(pedestrians: 3);
            TrafficLineGroup[] groups = Object.FindObjectsOfType<TrafficLineGroup>();
            Assert.Equal(2, groups.First(g => g.name == "Walk").ObjectsOnGroup);
            Assert.Equal(1, groups.First(g => g.name == "Kerb").ObjectsOnGroup);
        }

        [Fact]
        public void APedestrianStopsForAnObstacleAndFallsWhenThePlayerHitsIt()
        {
            GameObject crate = null;
            PedestrianBehaviour walker = Walker(() =>
            {
                crate = new GameObject("Crate");
                // At z = 11 the crate fills the gap between Walk's end at 10 and Kerb's start at
                // 12, and it is on the Default layer the walker detects.
                crate.transform.position = new Vector3(20f, 0f, 11f);
                crate.AddComponent<BoxCollider>();
            });
            // After 8 seconds the walker has stopped short of the crate, below z = 10.5, with the
            // crate as its detected obstacle.
            StandIn.RunFor(8f);
            Assert.Same(crate, walker.DetectedObstacle);
            Assert.Equal(0f, walker.Velocity);
            Assert.True(walker.transform.position.z < 10.5f);
            Vehicle car = GameManager.Instance.Vehicle;
            // The player's car is placed 4 units behind the walker and driven at it at 3 units per
            // second, and the test expects contact within the following second.
            car.transform.position = walker.transform.position + Vector3.back * 4f;
            car.Rigidbody.velocity = Vector3.forward * 3f;
            StandIn.RunFor(1f);
            // A crash disables the walker's animator and moves the game into CheckingContinue.
            Assert.True(walker.Crashed);
            Assert.False(walker.Controller.enabled);
            Assert.Equal(GameState.CheckingContinue, GameManager.Instance.GameState);
        }
    }
}
