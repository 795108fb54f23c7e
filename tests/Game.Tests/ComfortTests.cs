/*
 * Runs the comfort scoring through whole levels. Each test registers a scene builder, starts the
 * level, and then sets up the player's car directly: position, velocity, lights, belts and
 * blinkers. It steps frames or seconds and checks the running total kept by the shared
 * ComfortPoints instance. Totals carry over within a test, so each assertion counts every scoring
 * step made before it.
 */
using System.Linq;
using ParkingGame.GameConfiguration;
using ParkingGame.Gameplay;
using ParkingGame.Scoring;
using ParkingGame.Traffic_v2;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class ComfortTests : GameTest
    {
        /// <summary>
        /// Every test reads and tunes this one instance, so settings written here, such as the
        /// brake curve or the bus stop interval, act on the running level.
        /// </summary>
        static ComfortPoints Points() { return ComfortPoints.Instance; }

        // The player's drivable car with GPS scoring, a traffic manager holding the level's lanes and the GPS.
        static GameManager Play(System.Action build)
        {
            // The GPS destination is found by name before the test's own build step runs, so the
            // registered game scene must already hold a ParkingZone object.
            Scenes.RegisterGame(() =>
            {
                new GameObject("Traffic").AddComponent<TrafficManager>();
                new GameObject("GPS").AddComponent<TrafficGPS>().destination = GameObject.Find("ParkingZone").transform;
                build();
                GameObject car = GameObject.Find("PlayerCar");
                // The car is inactive while GPSPlayerCar is added, so the new component
                // initialises only when the car is reactivated, after the roads have been built.
                car.SetActive(false);
                car.AddComponent<GPSPlayerCar>();
                car.SetActive(true);
            }, drivable: true);
            return Scenes.PlayLevel();
        }

        [Fact]
        public void TheGpsRibbonFollowsTheWayToTheParkingPlace()
        {
            GPSPath ribbon = null, map = null;
            Play(() =>
            {
                // The lane has points at z 0, 10, 20 and 40. The GPS path is expected to hold only
                // the first three of them.
                Roads.Lane("Road", PointType.Traffic, new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 10f), new Vector3(0f, 0f, 20f), new Vector3(0f, 0f, 40f));
                Roads.Routes();
                var world = new GameObject("Ribbon");
                // The ribbon objects are built inactive so that chunkCount and isMap are set
                // before GPSPath initialises on activation.
                world.SetActive(false);
                world.AddComponent<MeshFilter>();
                ribbon = world.AddComponent<GPSPath>();
                ribbon.chunkCount = 4;
                world.SetActive(true);
                var mini = new GameObject("MapRibbon");
                mini.SetActive(false);
                mini.AddComponent<CanvasRenderer>();
                map = mini.AddComponent<GPSPath>();
                map.chunkCount = 4;
                map.isMap = true;
                mini.SetActive(true);
            });
            StandIn.Frames(2);
            // This waits two frames so the GPS can work out its path and both ribbons can build
            // their meshes before the checks.
            Assert.Equal(new[] { 0f, 10f, 20f }, TrafficGPS.Instance.pathPointsPositions.Select(p => p.z));
            Vector3[] v = ribbon.GetComponent<MeshFilter>().mesh.vertices;
            // The world ribbon is expected to span x from -3 to 3 around the path. Vertex 5 sits
            // on the right edge at z 20, and vertex 7 repeats it there.
            Assert.Equal(new Vector3(-3f, 0f, 0f), v[0]);
            Assert.Equal(new Vector3(3f, 0f, 20f), v[5]);
            Assert.Equal(v[5], v[7]);
            // The map ribbon has no MeshFilter, so its mesh is expected on the CanvasRenderer
            // instead.
            Assert.NotNull(map.GetComponent<CanvasRenderer>().Mesh);
            // The car starts at the origin, so the closest GPS point is the first one, at z 0.
            Assert.Equal(0f, TrafficGPS.Instance.ClosestPoint.cachedGlobalPosition.z);
        }

        [Fact]
        public void DrivingWithoutSeatbeltLightsOrWithinTheLimitAndOnDoubleLinesCostsPoints()
        {
            GameManager game = Play(() =>
            {
                TrafficLineGroup road = Roads.Lane("Road", PointType.Traffic, new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 400f));
                road.maxAllowedSpeed = 30f;
                Roads.Routes();
                // The layer name picks the rule: the thin box just below the road at z 60 is
                // scored as a line that must not be crossed.
                var line = new GameObject("DoubleLine") { layer = LayerMask.NameToLayer("LinesPassingNotAllowed") };
                line.transform.position = new Vector3(0f, -0.2f, 60f);
                line.AddComponent<BoxCollider>().size = new Vector3(4f, 0.1f, 4f);
            });
            var car = (Car)game.Vehicle;
            car.Seatbelts = true;
            car.FrontLights = 1;
            // Dividing by 3.6 turns km/h into m/s: 25 km/h is about 6.94 m/s, under the lane's
            // limit of 30. With belts and lights on, one second earns the first point.
            car.Rigidbody.velocity = Vector3.forward * (25f / 3.6f);
            StandIn.RunFor(1f);
            Assert.Equal(1f, Points().currentPoints);
            // Each fault is checked on its own from the running total: unbuckling takes it from 1
            // to 0, and lights off then take it to -1.
            car.Seatbelts = false;
            StandIn.Frames(2);
            Assert.Equal(0f, Points().currentPoints);
            car.Seatbelts = true;
            car.FrontLights = 0;
            StandIn.Frames(2);
            Assert.Equal(-1f, Points().currentPoints);
            car.FrontLights = 1;
            // At 45 km/h the car is above the 30 limit, and 2.5 seconds of this cost one more
            // point, giving -2.
            car.Rigidbody.velocity = Vector3.forward * (45f / 3.6f);
            StandIn.RunFor(2.5f);
            Assert.Equal(-2f, Points().currentPoints);
            // The car is placed on the double line and stopped there. Three frames later the total
            // is -3.
            car.transform.position = new Vector3(0f, 0f, 60f);
            car.Rigidbody.velocity = Vector3.zero;
            StandIn.Frames(3);
            Assert.Equal(-3f, Points().currentPoints);
        }

        [Fact]
        public void HardBrakingTooLongCostsAPoint()
        {
            GameManager game = Play(() => Roads.Routes());
            // The allowed brake time is a constant 0.5 s over speeds 0 to 200.
            Points().brakeTimeAllowed = AnimationCurve.Constant(0f, 200f, 0.5f);
            var car = (Car)game.Vehicle;
            car.Seatbelts = true;
            car.FrontLights = 1;
            // The brakes are released while the car is given 20 m/s for three frames.
            car.GetComponent<CarController>().brakeInput = 0f;
            car.Rigidbody.velocity = Vector3.forward * 20f;
            StandIn.Frames(3);
            // With Car disabled, the brake torque and brake input set here are applied through
            // CarDynamics.
            car.enabled = false;
            car.GetComponent<Axles>().frontAxle.brakeFrictionTorque = 1f;
            car.GetComponent<CarDynamics>().SetBrakes();
            car.GetComponent<CarController>().brakeInput = 0.2f;
            StandIn.RunFor(0.3f);
            // After 0.3 s of braking the measured value is only bounded, to allow for frame
            // timing.
            Assert.InRange(Points().CurrentBrakingValue, 0.3f, 0.9f);
            StandIn.RunFor(0.4f);
            // The braking has now lasted 0.7 s in all, longer than the 0.5 s allowed, and it costs
            // one point.
            Assert.Equal(-1f, Points().currentPoints);
        }

        [Fact]
        public void SignalledTurnsAtACrossroadWinPointsAndEnteringOnRedLosesThem()
        {
            TrafficCrossing crossing = null;
            GameManager game = Play(() =>
            {
                var box = new GameObject("Crossroad") { layer = LayerMask.NameToLayer("Crossroad") };
                box.transform.position = new Vector3(0f, 0f, 50f);
                box.AddComponent<BoxCollider>().size = new Vector3(10f, 4f, 10f);
                box.GetComponent<BoxCollider>().isTrigger = true;
                crossing = box.AddComponent<TrafficCrossing>();
                TrafficLineGroup across = Roads.Lane("Across", PointType.Traffic, new Vector3(0f, 0f, 45f), new Vector3(0f, 0f, 55f));
                across.crossing = crossing;
                across.incomingSide = CrossroadSide.Bottom;
                Roads.Routes();
            });
            var car = (Car)game.Vehicle;
            car.Seatbelts = true;
            car.FrontLights = 1;
            car.enabled = false;
            // The crossing's Bottom side, which is the lane's incoming side, starts on red.
            Assert.Equal(TrafficCrossing.LightState.Red, crossing.lightsStates[(int)CrossroadSide.Bottom]);
            car.RightBlinkers = true;
            // The crossroad trigger spans z 45 to 55. The car is placed before it, then inside it,
            // then turned to face +x and placed outside it to the right. There are two frames
            // after each move.
            car.transform.position = new Vector3(0f, 0f, 42f);
            StandIn.Frames(2);
            car.transform.position = new Vector3(0f, 0f, 47f);
            StandIn.Frames(2);
            car.transform.rotation = Quaternion.LookRotation(Vector3.right);
            car.transform.position = new Vector3(12f, 0f, 50f);
            StandIn.Frames(2);
            // The signalled right turn leaves the total at 2, and the blinker has been switched
            // off.
            Assert.Equal(2f, Points().currentPoints);
            Assert.False(car.RightBlinkers);
            car.transform.rotation = Quaternion.identity;
            car.transform.position = new Vector3(0f, 0f, 42f);
            StandIn.Frames(2);
            car.transform.position = new Vector3(0f, 0f, 47f);
            StandIn.Frames(2);
            // Driving straight through the crossroad from the Bottom side brings the total down by
            // one, to 1.
            car.transform.position = new Vector3(0f, 0f, 60f);
            StandIn.Frames(2);
            Assert.Equal(1f, Points().currentPoints);
        }

        [Fact]
        public void DrivingThroughANoEntrySignCostsAPoint()
        {
            GameManager game = Play(() =>
            {
                var zone = new GameObject("NoEntry");
                zone.SetActive(false);
                zone.transform.position = new Vector3(0f, 0f, 10f);
                // The trigger is centred on z 10 and is 10 deep, so it covers z 5 to 15. The end
                // line at z 12 lies inside it.
                zone.AddComponent<BoxCollider>().size = new Vector3(6f, 3f, 10f);
                zone.GetComponent<BoxCollider>().isTrigger = true;
                var sign = zone.AddComponent<NoEntrySign>();
                sign.endLine = new GameObject("EndLine").transform;
                sign.endLine.position = new Vector3(0f, 0f, 12f);
                zone.SetActive(true);
                Roads.Routes();
            });
            Vehicle car = game.Vehicle;
            ((Car)car).enabled = false;
            car.transform.position = new Vector3(0f, 0f, 8f);
            StandIn.Frames(2);
            // At z 8 the car is inside the zone but not past the end line.
            Assert.Equal(SignState.PlayerInZone, Object.FindObjectOfType<NoEntrySign>().state);
            car.transform.position = new Vector3(0f, 0f, 13f);
            StandIn.Frames(2);
            // Moving to z 13 takes the car past the end line, and that costs one point.
            Assert.Equal(-1f, Points().currentPoints);
        }

        [Fact]
        public void TheComfortBarShowsThePointsOnlyInComfortLevels()
        {
            ComfortBar bar = null;
            Scenes.RegisterGame(() =>
            {
                var go = new GameObject("ComfortBar");
                go.SetActive(false);
                bar = go.AddComponent<ComfortBar>();
                bar.scores = go.AddComponent<exSpriteFont>();
                go.SetActive(true);
            });
            GameManager game = Scenes.PlayLevel();
            // Three Doors points must show on the bar as the text "3" after one frame.
            Points().IncreasePoints(ComfortPoints.ComfortPointsType.Doors, 3f);
            StandIn.Frame();
            Assert.Equal("3", bar.scores.text);
            GameConfigDataManager.Instance.Config.ScoringMode = ScoringMode.Normal;
            // After switching to Normal scoring, a restart must hide the bar.
            game.RestartLevel();
            Assert.False(bar.gameObject.activeSelf);
        }

        [Fact]
        public void TheBusDoorButtonScoresOnTimeAndLateStopsAndClosing()
        {
            GameObject door = null;
            Scenes.RegisterGame(() =>
            {
                Gui.Camera();
                door = Gui.Touchable("Doors", Vector3.zero, typeof(ObserverCollider), typeof(Button), typeof(ChangeDoorCommand));
                door.SetActive(true);
            });
            GameManager game = Scenes.PlayLevel();
            Points().busStopInterval = 5f;
            // The bus crawls for three frames and then stops before the door button is tapped.
            game.Vehicle.Rigidbody.velocity = Vector3.forward * 0.2f;
            StandIn.Frames(3);
            game.Vehicle.Rigidbody.velocity = Vector3.zero;
            Gui.Tap(door);
            // Tapping while stopped scores a point, hides the button and starts the bus stop
            // scene. The button is shown again by hand so that it can be tapped a second time.
            Assert.Equal(1f, Points().currentPoints);
            Assert.False(door.activeSelf);
            Assert.True(Points().InBusStopScene);
            door.SetActive(true);
            Gui.Tap(door);
            Assert.Equal(2f, Points().currentPoints);
            // Seven seconds is longer than the 5 s bus stop interval, so the scene ends.
            StandIn.RunFor(7f);
            Assert.False(Points().InBusStopScene);
            door.SetActive(true);
            Gui.Tap(door);
            // A tap after the stop has ended takes the total from 2 to about 0. The range allows
            // for small differences in how much is scored.
            Assert.InRange(Points().currentPoints, -0.5f, 0.5f);
        }
    }
}
