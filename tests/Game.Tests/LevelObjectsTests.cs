/*
 * Builds lifts, port gates, a forklift, falling obstacles and parking letters from plain
 * GameObjects, then runs frames and checks their positions, flags and active states. Tests that
 * need a level register a builder with Scenes.RegisterGame, so the objects exist when
 * Scenes.PlayLevel starts it, then advance time with StandIn before asserting. The obstacle and
 * letter tests build their objects directly and play no level. Builders create objects inactive
 * and activate them once their fields are set, so each component's Awake and OnEnable see the
 * configured values.
 */
using ParkingGame.Cameras;
using ParkingGame.Gameplay;
using ParkingGame.Levels;
using PortCustoms;
using UnityEngine;
using Xunit;
using CameraType = ParkingGame.Cameras.CameraType;

namespace Game.Tests
{
    public class LevelObjectsTests : GameTest
    {
        // A lift under the player's car, between floors at -1 and 4, with its trigger, cameras and the level's moves.
        internal static InGameLift Lift(params LiftLevelSequence[] moves)
        {
            // The shaft is the lift's parent, so the lift's localPosition and the floorYPosition
            // values are measured from the shaft's origin.
            var shaft = new GameObject("Shaft");
            LiftFloorSwitcher floors = shaft.AddComponent<LiftFloorSwitcher>();
            // Both floors start inactive. The first test expects the switcher to turn on the floor
            // matching the lift's current floor: Floor0 at the start and Floor1 after arriving.
            floors.floors = new[] { new GameObject("Floor0"), new GameObject("Floor1") };
            floors.floors[0].SetActive(false);
            floors.floors[1].SetActive(false);
            var go = new GameObject("Lift");
            // The lift stays inactive until every field is set, so InGameLift's Awake runs only
            // when the object is activated further down.
            go.SetActive(false);
            go.transform.parent = shaft.transform;
            // A local y of -1 equals floorYPosition[0], so the lift starts resting at floor 0.
            go.transform.localPosition = new Vector3(0f, -1f, 0f);
            // Kinematic, so the lift is moved only by its script and is not pushed by the car or
            // pulled by gravity.
            go.AddComponent<Rigidbody>().isKinematic = true;
            // The solid deck the car stands on, 4 wide and 6 long.
            go.AddComponent<BoxCollider>().size = new Vector3(4f, 0.6f, 6f);
            var trigger = new GameObject("Trigger");
            trigger.transform.parent = go.transform;
            // The trigger sits 1 above the deck and is 2 tall, so it encloses a car standing on
            // the lift.
            trigger.transform.localPosition = new Vector3(0f, 1f, 0f);
            var box = trigger.AddComponent<BoxCollider>();
            box.size = new Vector3(3f, 2f, 5f);
            box.isTrigger = true;
            LiftAnimationTrigger sensor = trigger.AddComponent<LiftAnimationTrigger>();
            // The StopHere marker sits at local (0.5, 0, 0.5) under the trigger. The first test
            // expects the car to be placed at that x and z when the lift triggers, and the marker
            // to show while the lift waits for the car.
            sensor.myVisualizer = new GameObject("StopHere");
            sensor.myVisualizer.transform.parent = trigger.transform;
            sensor.myVisualizer.transform.localPosition = new Vector3(0.5f, 0f, 0.5f);
            InGameLift lift = go.AddComponent<InGameLift>();
            // Floor indices 0 and 1 map to local heights -1 and 4.
            lift.floorYPosition = new[] { -1f, 4f };
            lift.speed = 0.5f;
            // Cam1 at (9, 6, 0) is where the lift camera ends after arriving at floor 1. CamAbove
            // at height 20 is where it sits during the ride.
            lift.liftCameraPositions = new[] { new GameObject("Cam0").transform, new GameObject("Cam1").transform };
            lift.liftCameraPositions[1].position = new Vector3(9f, 6f, 0f);
            lift.aboveLiftCameraPosition = new GameObject("CamAbove").transform;
            lift.aboveLiftCameraPosition.position = new Vector3(0f, 20f, 0f);
            go.SetActive(true);
            // The lift camera and its controller, which the tests reach through
            // LiftCameraController.Instance.
            new GameObject("LiftCamera").AddComponent<Camera>().gameObject.AddComponent<LiftCameraController>();
            // The config is matched by level name and lift identifier, and sequenceOfLift holds
            // the moves in order. The second test changes the lift's identifier so that no config
            // matches.
            var config = new LiftLevelConfig { levelName = "level01", liftIdentifier = LiftIdentifier.Lift0, sequenceOfLift = moves };
            new GameObject("Lifts").AddComponent<LiftLevelManager>().configs = new[] { config };
            return lift;
        }

        /// <summary>
        /// The floor numbers index floorYPosition, so Move(0, 1) runs from local height -1 to 4.
        /// </summary>
        internal static LiftLevelSequence Move(int from, int to)
        {
            return new LiftLevelSequence { startingFloor = from, endFloor = to };
        }

        [Fact]
        public void TheLiftCarriesAStandingCarUpWithItsCameraAndGoesBackOnTheNextMove()
        {
            InGameLift lift = null;
            // The lift is captured inside the builder because the scene is built only when
            // PlayLevel runs.
            Scenes.RegisterGame(() => lift = Lift(Move(0, 1), Move(1, 0)));
            Vehicle car = Scenes.PlayLevel().Vehicle;
            Camera liftCamera = LiftCameraController.Instance.liftCamera;
            Assert.Equal(-1f, lift.transform.localPosition.y);
            Assert.True(GameObject.Find("Floor0").activeSelf);
            // After 1.2 s with the car standing on the deck, the trigger has fired. The car has
            // been moved to the marker's x and z, and the lift camera has come on at CamAbove's
            // height.
            StandIn.RunFor(1.2f);
            Assert.True(lift.triggered);
            Assert.Equal(0.5f, car.transform.position.x);
            Assert.Equal(0.5f, car.transform.position.z);
            Assert.True(liftCamera.enabled && LiftCameraController.IsActive);
            Assert.Equal(20f, liftCamera.transform.position.y);
            // 2.5 s later the lift is at floor 1 (local 4). The car rides 1 above the lift's
            // origin, at world 5. Floor1 is on, the next move index is 1, and the trigger has been
            // reset.
            StandIn.RunFor(2.5f);
            Assert.Equal(4f, lift.transform.localPosition.y);
            Assert.Equal(5f, car.transform.position.y, 3);
            Assert.Equal(1, lift.currentFloor);
            Assert.True(lift.GetComponentInParent<LiftFloorSwitcher>().floors[1].activeSelf);
            Assert.Equal(1, lift.currentSequenceNumber);
            Assert.False(lift.triggered);
            Assert.Equal(new Vector3(9f, 6f, 0f), liftCamera.transform.position);

            // Driving forward at 5 for 1.5 s takes the car off the trigger. The lift camera then
            // goes off and the marker shows again while the lift waits for the next move.
            car.Rigidbody.velocity = Vector3.forward * 5f;
            StandIn.RunFor(1.5f);
            car.Rigidbody.velocity = Vector3.zero;
            Assert.False(liftCamera.enabled || LiftCameraController.IsActive);
            Assert.True(lift.GetComponentInChildren<LiftAnimationTrigger>().myVisualizer.activeSelf);
            // The car is placed back on the deck at floor 1 (world 5 = lift height 4 + 1) instead
            // of being driven there. Within 4 s the lift carries it down to -1, with the car at 0,
            // and the move index returns to 0 after the second of the two moves.
            car.transform.position = new Vector3(0f, 5f, 0f);
            StandIn.RunFor(4f);
            Assert.Equal(-1f, lift.transform.localPosition.y);
            Assert.Equal(0f, car.transform.position.y, 3);
            Assert.Equal(0, lift.currentSequenceNumber);
        }

        [Fact]
        public void ALiftWithoutAConfigForTheLevelGoesBackToItsStartingFloorWithItsTriggerOff()
        {
            InGameLift lift = null;
            Scenes.RegisterGame(() =>
            {
                lift = Lift(Move(0, 1));
                // Lift1 matches no config, and the lift is put at floor 1 (local 4) by hand before
                // the level starts.
                lift.myLiftIdentifier = LiftIdentifier.Lift1;
                lift.currentFloor = 1;
                lift.transform.localPosition = new Vector3(0f, 4f, 0f);
            });
            Scenes.PlayLevel();
            // Within 3 s the lift is back at floor 0's height of -1. It has not triggered, and its
            // marker is hidden.
            StandIn.RunFor(3f);
            Assert.False(lift.triggered);
            Assert.False(lift.GetComponentInChildren<LiftAnimationTrigger>().myVisualizer.activeSelf);
            Assert.Equal(-1f, lift.transform.localPosition.y);
        }

        // A gate barrier turning 90 degrees about Z, under a box 4 x 2 x 2 at z = 10 polled for cars.
        internal static PortScriptAnimations Gate()
        {
            // The gate collider is centred at z 10 and is 2 deep and 4 wide, so it spans z 9 to 11
            // and x -2 to 2. PortScriptAnimationTrigger polls that box for cars.
            var gate = new GameObject("Gate");
            gate.SetActive(false);
            gate.transform.position = new Vector3(0f, 0f, 10f);
            gate.AddComponent<BoxCollider>().size = new Vector3(4f, 2f, 2f);
            gate.AddComponent<PortScriptAnimationTrigger>();
            var bar = new GameObject("Barrier");
            bar.SetActive(false);
            bar.transform.parent = gate.transform;
            var barrier = bar.AddComponent<PortScriptAnimations>();
            // For a rotation, distanceToCover is the angle reached. The test reads 90 on the
            // barrier's local z Euler angle once it is open.
            barrier.transformType = PortAnimationTransformType.Rotation;
            barrier.distanceToCover = 90f;
            barrier.animationSpeed = 1f;
            // The barrier is marked active first but can only wake once its parent does, so both
            // start together when the gate is activated.
            bar.SetActive(true);
            gate.SetActive(true);
            return barrier;
        }

        [Fact]
        public void APortGateOpensWhenACarIsInItsBoxAndClosesWhenItHasLeft()
        {
            PortScriptAnimations barrier = null;
            Scenes.RegisterGame(() => barrier = Gate());
            Vehicle car = Scenes.PlayLevel().Vehicle;
            // The car's front at 8.6 is inside a box twice the collider's, but not inside the collider's own.
            Scenes.DriveTo(car, 6.6f);
            // After 2 s with the front at 8.6 the barrier has not moved at all.
            StandIn.RunFor(2f);
            Assert.Equal(0f, barrier.currentValue);
            // With the car at 9 its front reaches 11, inside the collider's z range of 9 to 11. At
            // speed 1 the barrier turns the full 90 degrees within 2.2 s.
            Scenes.DriveTo(car, 9f);
            StandIn.RunFor(2.2f);
            Assert.Equal(90f, barrier.transform.localEulerAngles.z, 3);
            // Once the car has driven on to 20 and left the box, the barrier returns to 0 and
            // stops animating.
            Scenes.DriveTo(car, 20f);
            StandIn.RunFor(2.2f);
            Assert.Equal(0f, barrier.currentValue);
            Assert.False(barrier.isAnimating);
        }

        [Fact]
        public void ARandomGateMovesWithinItsDistanceAtRandomIntervals()
        {
            PortScriptAnimations gate = null;
            Scenes.RegisterGame(() =>
            {
                var go = new GameObject("SlidingGate");
                go.SetActive(false);
                gate = go.AddComponent<PortScriptAnimations>();
                gate.transform.position = new Vector3(3f, 0f, 5f);
                // The random gate slides along X only, covering between 1 and 2 units each time,
                // with a wait of 1 to 2 s between moves.
                gate.axisToMoveIn = PortAnimationAxis.X;
                gate.isRandomMoving = true;
                gate.distanceToCover = 2f;
                gate.minDistanceToCover = 1f;
                gate.minTimeBetweenAnimations = 1f;
                gate.maxTimeBetweenAnimations = 2f;
                gate.animationSpeed = 1f;
                go.SetActive(true);
            });
            GameManager game = Scenes.PlayLevel();
            // While the car stands still for 3 s the gate does not move. Random movement waits for
            // the car's first motion.
            StandIn.RunFor(3f);
            Assert.False(gate.isAnimating);
            Assert.Equal(3f, gate.transform.position.x);
            // A single frame of forward velocity is enough to start play.
            game.Vehicle.Rigidbody.velocity = Vector3.forward;
            StandIn.Frame();
            game.Vehicle.Rigidbody.velocity = Vector3.zero;
            // A move must start within 130 frames and end within the next 70.
            Assert.True(StandIn.RunUntil(() => gate.isAnimating, 130));
            Assert.True(StandIn.RunUntil(() => !gate.isAnimating, 70));
            // The distance covered lies between minDistanceToCover and distanceToCover, and only x
            // changes.
            float moved = Mathf.Abs(gate.transform.position.x - 3f);
            Assert.InRange(moved, 1f, 2f);
            Assert.Equal(5f, gate.transform.position.z);
            // After a start request and then a level restart, no move begins within 180 frames
            // while the car stays still.
            gate.TriggerStartGateAnimation();
            game.RestartLevel();
            Assert.False(StandIn.RunUntil(() => gate.isAnimating, 180));
        }

        [Fact]
        public void TheForkliftButtonLiftsAndLowersTheCrateWithTheWheelsBlockedMeanwhile()
        {
            ForkliftController forklift = null;
            Renderer crate = null, body = null;
            GameObject button = null;
            Scenes.RegisterGame(() =>
            {
                VehicleRigTests.CameraRig();
                var forks = new GameObject("Forks");
                // The forks are parented to PlayerCar, so ForkliftController's localPosition.y is
                // their height above the car.
                forks.SetActive(false);
                forks.transform.parent = GameObject.Find("PlayerCar").transform;
                // A Y-axis move of 1.5 at speed 1.
                PortScriptAnimations lift = forks.AddComponent<PortScriptAnimations>();
                lift.axisToMoveIn = PortAnimationAxis.Y;
                lift.distanceToCover = 1.5f;
                lift.animationSpeed = 1f;
                crate = new GameObject("Crate").AddComponent<MeshRenderer>();
                crate.transform.parent = forks.transform;
                // The crate gets a material of its own, so CrateAnimation can fade its alpha.
                crate.sharedMaterial = new Material(Shader.Find("Standard"));
                forks.AddComponent<CrateAnimation>().crateRenderers = new[] { crate };
                // The body renderer is what the cabin camera facing front hides, as checked at the
                // end.
                body = new GameObject("Body").AddComponent<MeshRenderer>();
                body.transform.parent = forks.transform;
                forklift = forks.AddComponent<ForkliftController>();
                forks.SetActive(true);
                Gui.Camera();
                // The button's StartForkliftCommand drives this forklift.
                button = Gui.Touchable("Forklift", Vector3.zero, typeof(ObserverCollider), typeof(Button), typeof(StartForkliftCommand));
                button.GetComponent<StartForkliftCommand>().forklift = forklift;
                button.SetActive(true);
            }, drivable: true);
            GameManager game = Scenes.PlayLevel();
            Drivetrain drivetrain = game.Vehicle.GetComponent<Drivetrain>();
            // The crate is hidden until lifting starts.
            Assert.False(crate.enabled);
            // The tap blocks the wheels and switches on the lift camera at once, before any frame
            // has run.
            Gui.Tap(button);
            Assert.True(drivetrain.blockWheels);
            Assert.True(LiftCameraController.IsActive);
            // After 0.5 s the crate is half faded in and the forks have not yet risen, so the fade
            // comes before the climb.
            StandIn.RunFor(0.5f);
            Assert.InRange(crate.material.color.a, 0.3f, 0.7f);
            Assert.Equal(0f, forklift.transform.localPosition.y);
            // 2 s later the forks are raised by 1.5. Wheels, lift camera and animation flag are
            // all released.
            StandIn.RunFor(2f);
            Assert.True(forklift.isLifted);
            Assert.Equal(1.5f, forklift.transform.localPosition.y, 3);
            Assert.False(drivetrain.blockWheels || LiftCameraController.IsActive || forklift.isAnimating);

            // The second tap lowers the load in the reverse order. The forks reach 0 within 1.2 s
            // with the crate still shown, then the crate fades out and is disabled, and only then
            // are the wheels freed.
            Gui.Tap(button);
            Assert.True(drivetrain.blockWheels);
            StandIn.RunFor(1.2f);
            Assert.Equal(0f, forklift.transform.localPosition.y, 3);
            Assert.True(crate.enabled);
            StandIn.RunFor(1.2f);
            Assert.False(forklift.isLifted || crate.enabled || drivetrain.blockWheels);

            // The cabin camera facing front hides the body, and moving the outside camera back
            // shows it again.
            CameraSettingsManager.Instance.SetCameraType(CameraType.Cabin);
            CameraSettingsManager.Instance.SetCameraPosition(RelativeCameraPosition.Back);
            CameraSettingsManager.Instance.SetCameraPosition(RelativeCameraPosition.Front);
            Assert.False(body.enabled);
            CameraSettingsManager.Instance.SetOutsideCameraPosition(RelativeCameraPosition.Back);
            Assert.True(body.enabled);
        }

        [Fact]
        public void AnObstacleFallsForwardOrBackwardByTheDirectionOfTheHit()
        {
            // Both obstacles have the same yaw of 90, so only the cart's direction of travel
            // differs between the two hits.
            Animation cone = Obstacle("Cone", 6f, 90f), barrel = Obstacle("Barrel", -6f, 90f);
            // No level is played here. The cart is a bare box with a rigidbody moving along +z at
            // 5, and it reaches the cone at z 6 first.
            var cart = new GameObject("Cart");
            cart.AddComponent<BoxCollider>();
            Rigidbody body = cart.AddComponent<Rigidbody>();
            body.velocity = Vector3.forward * 5f;
            Assert.True(StandIn.RunUntil(() => cone.IsPlaying("fallForward"), 100));
            // Reversed, the cart travels back past the origin to the barrel at -6. Hitting the
            // barrel while moving along -z plays fallBackward.
            body.velocity = Vector3.back * 5f;
            Assert.True(StandIn.RunUntil(() => barrel.IsPlaying("fallBackward"), 300));
        }

        static Animation Obstacle(string name, float z, float yaw)
        {
            var go = new GameObject(name);
            go.transform.position = new Vector3(0f, 0f, z);
            go.transform.rotation = Quaternion.Euler(0f, yaw, 0f);
            go.AddComponent<BoxCollider>();
            // Animation is added before AnimatedObstacle, so the clip player already exists when
            // AnimatedObstacle wakes on this active object.
            Animation animation = go.AddComponent<Animation>();
            go.AddComponent<AnimatedObstacle>();
            return animation;
        }

        [Fact]
        public void TheParkingLettersAreSizedToTheSlotColouredAndFaded()
        {
            var go = new GameObject("Letters");
            // The letters stay inactive until renderers and the colour flag are set.
            go.SetActive(false);
            // Both letters share one red material.
            var shared = new Material(Shader.Find("Standard")) { color = Color.red };
            var renderers = new Renderer[2];
            for (int i = 0; i < 2; i++)
            {
                renderers[i] = new GameObject("Letter" + i).AddComponent<MeshRenderer>();
                renderers[i].transform.parent = go.transform;
                renderers[i].transform.localPosition = new Vector3(i, 0f, 0f);
                renderers[i].sharedMaterial = shared;
            }
            var letters = go.AddComponent<ParticleWaypointVisualLetter>();
            letters.renderers = renderers;
            letters.allowColorChanges = true;
            go.SetActive(true);

            // DefaultColor is taken from the shared material's red.
            Assert.Equal(Color.red, letters.DefaultColor);
            // A size of (6, 5, 3) gives a scale of (1, 1, 3): only the size's z is carried into
            // the scale here.
            letters.Size = new Vector3(6f, 5f, 3f);
            Assert.True(go.transform.localScale == new Vector3(1f, 1f, 3f));
            // Each letter's material ends up blue with the visibility, 0.5, as its alpha.
            letters.Visibility = 0.5f;
            letters.Color = Color.blue;
            foreach (Renderer r in renderers)
            {
                Assert.Equal(new Color(0f, 0f, 1f, 0.5f), r.sharedMaterial.color);
            }
            // The shared material keeps its red, so colour and fading act on per-letter materials.
            Assert.Equal(Color.red, shared.color);
            // With colour changes switched off, setting green leaves green at 0.
            letters.allowColorChanges = false;
            letters.Color = Color.green;
            Assert.Equal(0f, renderers[0].sharedMaterial.color.g);
        }
    }
}
