/*
 * Exercises vehicle-side components, either standing alone or inside a played level. It covers
 * sport mode scaling, a braking rig, engine smoke, vehicle trigger and collision events, camera
 * mode and pitch zones, cabin view, radar and map pointers, object sounds and a lightmap debug
 * label. Objects are usually built inactive and activated only after their fields are wired,
 * because Unity runs Awake and OnEnable on activation. CameraRig and Zone are shared builders, and
 * CameraRig is internal so other test classes in the assembly can use it.
 */
using System.Collections.Generic;
using System.Linq;
using ParkingGame.Cameras;
using ParkingGame.Gameplay;
using UnityEngine;
using Xunit;
using CameraType = ParkingGame.Cameras.CameraType;

namespace Game.Tests
{
    public class VehicleRigTests : GameTest
    {
        [Fact]
        public void SportModeMultipliesTheCarsParametersAndDividesThemBack()
        {
            var car = new GameObject("Car");
            // The components are added while the object is inactive, so none of them initialises
            // until all of them are present.
            car.SetActive(false);
            foreach (var t in new[] { typeof(Axles), typeof(Drivetrain), typeof(CarController), typeof(CarDynamics), typeof(SoundController), typeof(CarSportMode) }) car.AddComponent(t);
            car.SetActive(true);
            var sport = car.GetComponent<CarSportMode>();
            Drivetrain drive = car.GetComponent<Drivetrain>();
            Axles axles = car.GetComponent<Axles>();
            float power = drive.maxPower, brake = axles.frontAxle.brakeFrictionTorque;
            // The first ChangeMode is expected to double both maxPower and each wheel's brake
            // torque.
            sport.brakeFrictionTorque = 2f;
            sport.ChangeMode();
            Assert.True(sport.sportMode);
            Assert.Equal(power * 2f, drive.maxPower, 3);
            Assert.Equal(brake * 2f, axles.allWheels[0].maxBrakeTorque, 3);
            // A second ChangeMode divides both values back to their originals.
            sport.ChangeMode();
            Assert.Equal(power, drive.maxPower, 3);
            Assert.Equal(brake, axles.allWheels[3].maxBrakeTorque, 3);
            // After SoundController is removed, ChangeMode must refuse to switch: sportMode stays
            // false and the missing-component message is logged.
            Object.DestroyImmediate(car.GetComponent<SoundController>());
            sport.ChangeMode();
            Assert.False(sport.sportMode);
            Assert.Contains(StandIn.Logged, l => l.Value == "Missing some car component");
        }

        [Fact]
        public void BrakingRigDrivesUpToItsSpeedThenBrakesAndMeasuresTheDistance()
        {
            var go = new GameObject("Rig");
            go.SetActive(false);
            var rig = go.AddComponent<CarTest>();
            rig.body = go.AddComponent<Rigidbody>();
            rig.wheelColliders = Enumerable.Range(0, 4).Select(i => new GameObject("W" + i).AddComponent<WheelCollider>()).ToList();
            go.SetActive(true);
            StandIn.Frame();
            // On the first frame the rig drives with 400 torque and applies no brake.
            Assert.Equal(400f, rig.wheelColliders[0].motorTorque);
            Assert.Equal(0f, rig.wheelColliders[3].brakeTorque);
            // At 16 m/s along z, motor torque must drop to zero.
            rig.body.velocity = new Vector3(0f, 0f, 16f);
            StandIn.Frame();
            Assert.Equal(0f, rig.wheelColliders[1].motorTorque);
            // Setting startbreak applies 4000 brake torque. The measured stopping distance must
            // fall between 15 and 17 m.
            rig.startbreak = true;
            StandIn.RunFor(1f);
            Assert.Equal(4000f, rig.wheelColliders[2].brakeTorque);
            Assert.InRange(rig.distance, 15f, 17f);
        }

        [Fact]
        public void ConcordeSmokeStartsAfterTheGameStartsAndFollowsThePlanesSpeed()
        {
            ConcordeEngineSmog smoke = null, removed = null;
            Scenes.RegisterGame(() =>
            {
                foreach (string name in new[] { "Removed", "Smoke" })
                {
                    var go = new GameObject(name);
                    go.SetActive(false);
                    // On the second pass, removed takes the first object, so removed belongs to
                    // "Removed" and smoke belongs to "Smoke".
                    removed = smoke;
                    smoke = go.AddComponent<ConcordeEngineSmog>();
                    smoke.startEngine = new GameObject("Start").AddComponent<ParticleSystem>();
                    smoke.smog = new GameObject("Smog").AddComponent<ParticleSystem>();
                    go.SetActive(true);
                }
                var plane = new GameObject("Plane").AddComponent<FlyScript>();
                plane.gameObject.AddComponent<Rigidbody>().velocity = new Vector3(0f, 0f, 50f);
            });
            GameManager game = Scenes.PlayLevel();
            // Destroying the first instance leaves Instance pointing at the surviving one, as
            // asserted below.
            Object.Destroy(removed.gameObject);
            StandIn.Frame();
            // Smoke start waits for the game to start, which the player's push below triggers.
            Assert.False(smoke.startEngine.isPlaying);
            game.Vehicle.Rigidbody.velocity = Vector3.forward;
            StandIn.Frames(3);
            Assert.True(smoke.startEngine.isPlaying);
            Assert.False(smoke.smog.isPlaying);
            // The smog starts at least 0.7 s after the start particles. Its startSpeed takes the
            // plane's 50 m/s.
            StandIn.RunFor(0.7f);
            Assert.True(smoke.smog.isPlaying);
            Assert.Equal(50f, smoke.smog.startSpeed, 3);
            Assert.Same(smoke, ConcordeEngineSmog.Instance);
            Assert.False(removed.startEngine.isPlaying);
        }

        [Fact]
        public void VehicleReportsCheckpointsZonesAndCollisionsExceptWithIgnoredLayers()
        {
            Scenes.RegisterGame(() =>
            {
                // The build step adds a checkpoint trigger at z = 10, a cone on the ignored layer
                // at z = 15 and a wall at z = 30. The vehicle drives at 10 m/s through all of
                // them.
                var checkpoint = new GameObject("Checkpoint") { tag = "Checkpoint" };
                checkpoint.transform.position = new Vector3(0f, 0f, 10f);
                checkpoint.AddComponent<BoxCollider>().isTrigger = true;
                var cone = new GameObject("Cone") { layer = LayerMask.NameToLayer("IgnoreVehicleCollisions") };
                cone.transform.position = new Vector3(0f, 0f, 15f);
                cone.AddComponent<BoxCollider>();
                var wall = new GameObject("Wall");
                wall.transform.position = new Vector3(0f, 0f, 30f);
                wall.AddComponent<BoxCollider>();
            });
            GameManager game = Scenes.PlayLevel();
            var events = new List<string>();
            game.Vehicle.CheckpointTriggerEntered += t => events.Add("checkpoint " + t.name);
            game.Vehicle.CheckpointTriggerExited += t => events.Add("checkpoint out " + t.name);
            game.Vehicle.EndGameTriggerEntered += t => events.Add("zone in " + t.name);
            game.Vehicle.EndGameTriggerExited += t => events.Add("out " + t.name);
            game.Vehicle.VehicleCollision += c => events.Add("hit " + c.gameObject.name);
            game.Vehicle.Rigidbody.velocity = Vector3.forward * 10f;
            StandIn.RunFor(1.2f);
            Assert.True(game.Vehicle.CorrectApproachAngle);
            StandIn.RunFor(1.8f);
            // The cone never appears in the events because of its layer. The parking zone is
            // exited only after the wall is hit.
            Assert.Equal(new[] { "checkpoint Checkpoint", "checkpoint out Checkpoint", "zone in ParkingZone", "hit Wall", "out ParkingZone" }, events);
        }

        /// <summary>
        /// The rig is built inactive, so CameraSettingsManager initialises with CarCamera, its
        /// child Camera and CabCamera already set.
        /// </summary>
        internal static CarCameras CameraRig()
        {
            var rig = new GameObject("Cameras");
            rig.SetActive(false);
            var manager = rig.AddComponent<CameraSettingsManager>();
            manager.CarCamera = new GameObject("CarCamera").AddComponent<CarCameras>();
            new GameObject("View").AddComponent<Camera>().transform.parent = manager.CarCamera.transform;
            manager.CarCamera.camera = manager.CarCamera.GetComponentInChildren<Camera>();
            manager.CabCamera = new GameObject("Cab").AddComponent<Camera>();
            rig.SetActive(true);
            return manager.CarCamera;
        }

        /// <summary>
        /// The zone is a 6×2×6 trigger at the given z. It is returned inactive so the caller
        /// chooses when T starts running.
        /// </summary>
        static GameObject Zone<T>(string name, float z) where T : Component
        {
            var zone = new GameObject(name);
            zone.SetActive(false);
            zone.transform.position = new Vector3(0f, 0f, z);
            var box = zone.AddComponent<BoxCollider>();
            box.isTrigger = true;
            box.size = new Vector3(6f, 2f, 6f);
            zone.AddComponent<T>();
            return zone;
        }

        [Fact]
        public void CameraModeZonesSwitchTheModeAndTheLastExitRestoresIt()
        {
            CarCameras cam = null;
            Scenes.RegisterGame(() =>
            {
                cam = CameraRig();
                // ZoneA covers z = 5 to 11 and ZoneB covers z = 9 to 15, so the zones overlap.
                Zone<VehicleCameraModeTrigger>("ZoneA", 8f).SetActive(true);
                Zone<VehicleCameraModeTrigger>("ZoneB", 12f).SetActive(true);
            });
            GameManager game = Scenes.PlayLevel();
            Assert.Equal(CarCameras.CameraMode.Free, cam.cameraMode);
            game.Vehicle.Rigidbody.velocity = Vector3.forward * 5f;
            StandIn.RunUntil(() => game.Vehicle.transform.position.z > 10f, 300);
            Assert.Equal(CarCameras.CameraMode.TargetRelative, cam.cameraMode);
            // Past z = 15.5 the mode is still TargetRelative. Only past z = 18, clear of both
            // zones, does it return to Free, so the mode reverts only on the last exit.
            StandIn.RunUntil(() => game.Vehicle.transform.position.z > 15.5f, 300);
            Assert.Equal(CarCameras.CameraMode.TargetRelative, cam.cameraMode);
            StandIn.RunUntil(() => game.Vehicle.transform.position.z > 18f, 300);
            Assert.Equal(CarCameras.CameraMode.Free, cam.cameraMode);
            Scenes.DriveTo(game.Vehicle, 8f, -5f);
            Assert.Equal(CarCameras.CameraMode.TargetRelative, cam.cameraMode);
            // RestartLevel resets the mode to Free. Driving through both zones to z = 18
            // afterwards also ends in Free, so zone counting starts afresh.
            game.RestartLevel();
            StandIn.Frames(3);
            Assert.Equal(CarCameras.CameraMode.Free, cam.cameraMode);
            Scenes.DriveTo(game.Vehicle, 18f);
            Assert.Equal(CarCameras.CameraMode.Free, cam.cameraMode);
        }

        [Fact]
        public void CabinViewHidesCabinElementsAndOutsideCameraOrbitsTheCar()
        {
            CarCameras cam = null;
            GameObject mirror = null, sign = null, view = null;
            Scenes.RegisterGame(() =>
            {
                cam = CameraRig();
                mirror = new GameObject("Mirror");
                mirror.AddComponent<HideElementInCabin>();
                sign = new GameObject("Sign");
                sign.transform.position = new Vector3(5f, 0f, 5f);
                sign.AddComponent<LookAtCamera>();
                Gui.Camera();
                view = Gui.Touchable("View", Vector3.zero, typeof(ObserverCollider), typeof(Button), typeof(ToggleView));
                view.SetActive(true);
            });
            GameManager game = Scenes.PlayLevel();
            StandIn.Frame();
            // The default view sits 10 m from the car at a 25° pitch, behind it: about (0, 4.23,
            // −9.06).
            Assert.Equal(new Vector3(0f, 10f * Mathf.Sin(25f * Mathf.Deg2Rad), -10f * Mathf.Cos(25f * Mathf.Deg2Rad)), cam.transform.position);
            // The LookAtCamera sign's forward must point from the sign toward the camera.
            Assert.True((cam.transform.position - sign.transform.position).normalized == sign.transform.forward);
            // In cabin view, HideElementInCabin objects are hidden and the cab camera is enabled.
            // A second tap brings the mirror back.
            Gui.Tap(view);
            Assert.Equal(CameraType.Cabin, CameraSettingsManager.Instance.CurrentCamType);
            Assert.False(mirror.activeSelf);
            Assert.True(CameraSettingsManager.Instance.CabCamera.enabled);
            Gui.Tap(view);
            Assert.True(mirror.activeSelf);
            // The Front outside view sets yaw to 180, which places the camera ahead of the car on
            // +z.
            view.GetComponent<ToggleView>().ChangeCamera(CameraType.Outside, RelativeCameraPosition.Front);
            StandIn.Frame();
            Assert.Equal(180f, cam.yawAngle);
            Assert.True(cam.transform.position.z > 0f);
        }

        [Fact]
        public void LowCameraZonesLowerThePitchFromTheLevelDataAndRaiseItAgain()
        {
            CarCameras cam = null;
            Scenes.RegisterGame(() =>
            {
                cam = CameraRig();
                new GameObject("LowCameras").AddComponent<LowCameraTriggerManager>();
                Zone<LowCameraTrigger>("LowCameraTrigger", 10f).SetActive(true);
            });
            GameManager game = Scenes.PlayLevel();
            // LowPitchAngle must already be 12 once the level plays.
            Assert.Equal(12, Object.FindObjectOfType<LowCameraTrigger>().LowPitchAngle);
            game.Vehicle.Rigidbody.velocity = Vector3.forward * 2f;
            StandIn.RunUntil(() => game.Vehicle.transform.position.z > 9f, 600);
            game.Vehicle.Rigidbody.velocity = Vector3.zero;
            StandIn.RunFor(4f);
            // While the car is parked in the low-camera zone, pitch settles near 12. After the car
            // drives out, pitch returns to about 25.
            Assert.InRange(cam.pitchAngle, 11f, 12.5f);
            game.Vehicle.Rigidbody.velocity = Vector3.forward * 10f;
            StandIn.RunFor(1f);
            game.Vehicle.Rigidbody.velocity = Vector3.zero;
            StandIn.RunFor(5f);
            Assert.InRange(cam.pitchAngle, 24.9f, 25.2f);
        }

        [Fact]
        public void RadarAndMapPointersTrackTheirRegisteredObjects()
        {
            var radar = new GameObject("Radar");
            radar.SetActive(false);
            // Pointers are expected at the tracked object's x and z and at the radar's height of
            // 100. An object at (7, 0, −3) gives (7, 100, −3).
            radar.transform.position = new Vector3(0f, 100f, 0f);
            var template = new GameObject("CarPointer");
            template.SetActive(false);
            // The template is inactive and typed TrafficCar, so it matches the detected object.
            // The radar and the map both use it.
            template.AddComponent<MRRadarPointer>().pointerType = Radar3DObjectType.TrafficCar;
            radar.AddComponent<MRRadar>().pointerTemplates = new[] { template.GetComponent<MRRadarPointer>() };
            radar.SetActive(true);
            var map = new GameObject("Map");
            map.SetActive(false);
            map.AddComponent<MRMap>().pointerTemplates = new[] { template.GetComponent<MRRadarPointer>() };
            map.SetActive(true);
            var traffic = new GameObject("Traffic");
            traffic.SetActive(false);
            var detected = traffic.AddComponent<MRObjectDetectedOnRadar>();
            detected.objectType = Radar3DObjectType.TrafficCar;
            detected.updateRadarPosition = true;
            traffic.SetActive(true);
            StandIn.Frame();
            MRRadarPointer pointer = MRRadar.Instance.PointerOf(detected);
            Assert.NotNull(MRMap.Instance.PointerOf(detected));
            traffic.transform.position = new Vector3(7f, 0f, -3f);
            StandIn.Frame();
            Assert.Equal(new Vector3(7f, 100f, -3f), pointer.transform.position);
            Object.Destroy(traffic);
            StandIn.Frames(2);
            // The pointer must be destroyed within two frames of its object being destroyed. The
            // check uses Unity's == null.
            Assert.True(pointer == null);
        }

        [Fact]
        public void ObjectSoundPlaysItsSoundThroughTheAudioManagerUnlessPaused()
        {
            AudioClip horn = AudioClip.Create("horn", 22050, 1, 44100, false);
            // The assertion below requires Sound.Horn to select the clip at index 1. The clip
            // lasts 0.5 s (22050 samples at 44100 Hz), so it has stopped by 0.6 s.
            AudioManager.Instance.sounds = new[] { null, horn };
            var sound = new GameObject("Horn").AddComponent<ObjectSound>();
            sound.sound = Sound.Horn;
            sound.Play();
            AudioSource source = AudioManager.Instance.GetComponent<AudioSource>();
            Assert.Same(horn, source.clip);
            Assert.True(source.isPlaying);
            StandIn.RunFor(0.6f);
            Assert.False(source.isPlaying);
            AudioManager.Instance.PauseImmediate();
            // After PauseImmediate, Play must not start the source.
            sound.Play();
            Assert.False(source.isPlaying);
        }

        [Fact]
        public void LightmapDebugLabelShowsTheLightmapAndFacesTheCarCamera()
        {
            CarCameras cam = CameraRig();
            cam.transform.position = new Vector3(0f, 0f, -10f);
            var go = new GameObject("Rock");
            go.SetActive(false);
            go.AddComponent<MeshRenderer>().lightmapIndex = 3;
            var debug = go.AddComponent<FontLightmapDebug>();
            debug.font = new GameObject("Label").AddComponent<exSpriteFont>();
            debug.fontPivot = debug.font.transform;
            go.SetActive(true);
            StandIn.Frame();
            // The label must show the lightmap index 3 first, followed by the lines shown, in
            // multiline mode.
            Assert.Equal("3\n偏离:\nx=1\ny=1\nz=0\nw=0", debug.font.text);
            Assert.True(debug.font.useMultiline);
            // With the label at the origin and the car camera at z = −10, the pivot's forward must
            // point back toward the camera.
            Assert.Equal(Vector3.back, debug.fontPivot.forward);
        }
    }
}
