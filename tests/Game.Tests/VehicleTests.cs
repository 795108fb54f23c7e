/*
 * Drives the vehicle's touch controls, HUD and effects with scripted touches and frames, then
 * checks input values, car motion and component state. Most tests build their scene objects in a
 * callback passed to Scenes.RegisterGame, start the level with Scenes.PlayLevel, and then advance
 * time with StandIn.Frame, Frames or RunFor. Pedal, Screen and MakeCollision are helpers that the
 * tests share. Components whose fields must be wired first are added to inactive GameObjects and
 * activated afterwards, so Unity runs their Awake and OnEnable with those fields already set.
 */
using System.Collections.Generic;
using System.Linq;
using ParkingGame.Cameras;
using ParkingGame.Gameplay;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class VehicleTests : GameTest
    {
        /// <summary>
        /// Builds a touchable pedal with an exSprite child, whose scale the pedal test reads to see
        /// the press feedback.
        /// </summary>
        static GameObject Pedal(string name, Vector3 at)
        {
            GameObject pedal = Gui.Touchable(name, at, typeof(ObserverCollider), typeof(Pedal));
            new GameObject("Sprite").AddComponent<exSprite>().transform.parent = pedal.transform;
            return pedal;
        }

        /// <summary>
        /// Converts a world point to screen pixels through the camera that DragObserver.Instance
        /// uses, so simulated touches land on the colliders of objects at that point.
        /// </summary>
        static Vector3 Screen(Vector3 world) { return DragObserver.Instance.Cam.WorldToScreenPoint(world); }

        [Fact]
        public void ThePedalsDriveTheCarThroughPlayerInput()
        {
            GameObject gas = null, brake = null;
            Scenes.RegisterGame(() =>
            {
                Gui.Camera();
                // The gas pedal sits at x=6 and the brake at x=-6, on opposite sides of the
                // screen.
                gas = Pedal("Throttle", new Vector3(6f, -5f, 0f));
                brake = Pedal("Brakes", new Vector3(-6f, -5f, 0f));
                gas.SetActive(true);
                brake.SetActive(true);
            }, drivable: true);
            GameManager game = Scenes.PlayLevel();
            var car = (Car)game.Vehicle;
            // Touch 1 presses the gas, and one frame is enough for Throttle to read 1 and for the
            // pedal sprite to shrink in y.
            StandIn.TouchDown(1, Screen(gas.transform.position));
            StandIn.Frame();
            Assert.Equal(1f, PlayerInput.Instance.Throttle);
            Assert.True(gas.GetComponentInChildren<exSprite>().scale.y < 1f);
            // Three seconds of throttle must move the car between 3 and 40 units along z and leave
            // its velocity between 3 and 30. The engine must also be above its minimum rpm and the
            // game still Playing.
            StandIn.RunFor(3f);
            Assert.InRange(car.transform.position.z, 3f, 40f);
            Assert.InRange(car.Velocity, 3f, 30f);
            Assert.Equal(GameState.Playing, game.GameState);
            Assert.True(car.Drivetrain.rpm > car.Drivetrain.minRPM);
            // The gas finger is lifted before the brake finger goes down, so after one frame
            // Throttle is 0, Brakes is 1 and the gas sprite scale is exactly one again.
            StandIn.TouchUp(1);
            StandIn.TouchDown(2, Screen(brake.transform.position));
            StandIn.Frame();
            Assert.Equal(0f, PlayerInput.Instance.Throttle);
            Assert.Equal(1f, PlayerInput.Instance.Brakes);
            Assert.Equal(Vector2.one, gas.GetComponentInChildren<exSprite>().scale);
            // Three seconds of full braking must bring the car's velocity below 0.1.
            StandIn.RunFor(3f);
            Assert.True(car.Velocity < 0.1f);
            Assert.True((gas.GetComponentInChildren<exSprite>().scale - Vector2.one).sqrMagnitude < 1E-3f);
        }

        [Fact]
        public void TheSteeringWheelAndTheAnalogueBarTurnTouchesIntoValues()
        {
            GameObject wheel = null, bar = null;
            AnalogBarController steerBar = null;
            Scenes.RegisterGame(() =>
            {
                Gui.Camera();
                // The wheel gets an 8 by 8 collider centred at x=-8, so a touch at (-8, 3) grabs
                // it near its top edge.
                wheel = Gui.Touchable("Steer", new Vector3(-8f, 0f, 0f), typeof(ObserverCollider), typeof(SteeringWheelGUI));
                wheel.GetComponent<BoxCollider>().size = new Vector3(8f, 8f, 0.1f);
                var sprite = new GameObject("Wheel").AddComponent<exSprite>();
                sprite.transform.parent = wheel.transform;
                sprite.transform.localPosition = Vector3.zero;
                // The throttle bar's lever rests at y=0, with its maximum at y=3.
                bar = Gui.Touchable("Bar", new Vector3(6f, 0f, 0f), typeof(ObserverCollider));
                bar.GetComponent<BoxCollider>().size = new Vector3(2f, 8f, 0.1f);
                var analog = bar.AddComponent<AnalogBarController>();
                analog.leverTrans = new GameObject("Lever").transform;
                analog.leverTrans.position = new Vector3(6f, 0f, 0f);
                analog.leverTrans_MAX = new GameObject("LeverMax").transform;
                analog.leverTrans_MAX.position = new Vector3(6f, 3f, 0f);
                analog.barRedParent = new GameObject("Red").transform;
                analog.barGreenParent = new GameObject("Green").transform;
                wheel.SetActive(true);
                bar.SetActive(true);
                // This second, horizontal bar is never touched. The test only reads its green bar,
                // whose x scale must show the Steer value.
                var steerGo = Gui.Touchable("SteerBar", new Vector3(0f, 6f, 0f), typeof(ObserverCollider));
                steerBar = steerGo.AddComponent<AnalogBarController>();
                steerBar.type = AnalogBarController.AnalogBarControllerType.horizontal;
                steerBar.showRigidVelocityOnBars = true;
                steerBar.leverTrans = new GameObject("SteerLever").transform;
                steerBar.leverTrans_MAX = new GameObject("SteerLeverMax").transform;
                steerBar.barRedParent = new GameObject("SteerRed").transform;
                steerBar.barGreenParent = new GameObject("SteerGreen").transform;
                steerGo.SetActive(true);
            }, drivable: true);
            Scenes.PlayLevel();
            // Dragging from the wheel's top (-8, 3) toward (-2, 0) and holding for 30 frames is
            // expected to give a Steer between 0.1 and 0.2.
            StandIn.TouchDown(1, Screen(new Vector3(-8f, 3f, 0f)));
            StandIn.Frame();
            StandIn.TouchMove(1, Screen(new Vector3(-2f, 0f, 0f)));
            StandIn.Frames(30);
            Assert.InRange(PlayerInput.Instance.Steer, 0.1f, 0.2f);
            Assert.Equal(PlayerInput.Instance.Steer, steerBar.barGreenParent.localScale.x, 3);
            Assert.Equal(1f, steerBar.barGreenParent.localScale.y);
            // After the finger lifts, one second is enough for Steer to return to exactly 0.
            StandIn.TouchUp(1);
            StandIn.RunFor(1f);
            Assert.Equal(0f, PlayerInput.Instance.Steer);

            StandIn.TouchDown(2, Screen(new Vector3(6f, 0f, 0f)));
            StandIn.Frame();
            // Dragging the lever up to its maximum at y=3 must push Throttle and the green bar's y
            // scale to at least 0.95.
            StandIn.TouchMove(2, Screen(new Vector3(6f, 3f, 0f)));
            StandIn.RunFor(2f);
            Assert.InRange(PlayerInput.Instance.Throttle, 0.95f, 1f);
            Assert.InRange(bar.GetComponent<AnalogBarController>().barGreenParent.localScale.y, 0.95f, 1f);
            // Moving the same finger below the rest position switches from throttle to brakes:
            // Throttle reads 0 and Brakes rises to at least 0.95.
            StandIn.TouchMove(2, Screen(new Vector3(6f, -3f, 0f)));
            StandIn.RunFor(2f);
            Assert.Equal(0f, PlayerInput.Instance.Throttle);
            Assert.InRange(PlayerInput.Instance.Brakes, 0.95f, 1f);
        }

        [Fact]
        public void TheDpadAppearsUnderTheFingerAtItsOwnDepthAndItsKnobFollowsWithinItsRadius()
        {
            // No level is played here. The pad must stay hidden after a frame with no touch.
            Camera cam = Gui.Camera();
            var go = new GameObject("Dpad");
            go.SetActive(false);
            var dpad = go.AddComponent<DynamicDpad>();
            dpad.cam = cam;
            var render = go.AddComponent<ExampleDpadRendering>();
            render.dynamicDpad = dpad;
            render.dpad = new GameObject("Pad");
            render.dpadKnob = new GameObject("Knob");
            go.SetActive(true);
            StandIn.Frame();
            Assert.False(render.dpad.activeSelf);
            // The touch starts at (200, 200) and drags 300 pixels right to (500, 200). The pad is
            // placed under the first point, while the knob stops at (300, 200), only 100 pixels
            // from the centre.
            StandIn.TouchDown(1, new Vector2(200f, 200f));
            StandIn.Frame();
            StandIn.TouchMove(1, new Vector2(500f, 200f));
            StandIn.Frame();
            Assert.True(render.dpad.activeSelf);
            Assert.Equal(cam.ScreenToWorldPoint(new Vector3(200f, 200f, 0f)).x, render.dpad.transform.position.x, 3);
            Assert.Equal(cam.ScreenToWorldPoint(new Vector3(300f, 200f, 0f)).x, render.dpadKnob.transform.position.x, 3);
            // After a few more frames both the pad and the knob must sit at z=0.
            StandIn.Frames(3);
            Assert.Equal(0f, render.dpad.transform.position.z);
            Assert.Equal(0f, render.dpadKnob.transform.position.z);
            // Two frames after the finger lifts, the knob is hidden.
            StandIn.TouchUp(1);
            StandIn.Frames(2);
            Assert.False(render.dpadKnob.activeSelf);
        }

        [Fact]
        public void SpeedometerGearButtonAndExhaustFollowTheCar()
        {
            SpeedMeter meter = null;
            GameObject gear = null;
            ExhaustParticleController exhaust = null;
            Scenes.RegisterGame(() =>
            {
                Gui.Camera();
                var go = new GameObject("Speed");
                go.SetActive(false);
                meter = go.AddComponent<SpeedMeter>();
                // Smoothing is turned off before activation, and the assertions expect exact
                // readings after only two frames.
                meter.smooth = false;
                meter.diskArrow = new GameObject("Arrow").transform;
                meter.speedValue = new GameObject("Text").AddComponent<exSpriteFont>();
                go.SetActive(true);
                gear = Gui.Touchable("GearUp", Vector3.zero, typeof(ObserverCollider), typeof(Button), typeof(ChangeGearCommand));
                gear.SetActive(true);
                exhaust = new GameObject("Exhaust").AddComponent<ExhaustParticleController>();
                exhaust.particle = exhaust.gameObject.AddComponent<ParticleSystem>();
            }, drivable: true);
            GameManager game = Scenes.PlayLevel();
            var car = (Car)game.Vehicle;
            // The exhaust's drivetrain can only be assigned after PlayLevel has created the car.
            exhaust.drivetrain = car.Drivetrain;
            // Dividing 60 by 3.6 turns 60 km/h into about 16.67 m/s along the car's forward axis.
            // The meter must then turn its arrow to -90 degrees and print 59 above the unit line.
            car.Rigidbody.velocity = car.transform.forward * (60f / 3.6f);
            StandIn.Frames(2);
            Assert.Equal(-90f, Mathf.DeltaAngle(0f, meter.diskArrow.localEulerAngles.z), 0);
            Assert.Equal("59\n公里/时", meter.speedValue.text);
            int before = car.Drivetrain.gear;
            // One tap on the gear button must raise Drivetrain.gear by exactly one.
            Gui.Tap(gear);
            Assert.Equal(before + 1, car.Drivetrain.gear);
            // Exhaust alpha is rpm over maxPowerRPM times 1.2, clamped to 0.1..1. For example, rpm
            // at half of maxPowerRPM gives alpha 0.6 and an emission rate of 14 * 0.6 = 8.4.
            float expected = Mathf.Clamp(car.Drivetrain.rpm / car.Drivetrain.maxPowerRPM * 1.2f, 0.1f, 1f);
            Assert.Equal(expected, exhaust.particle.startColor.a, 1);
            Assert.Equal(14f * exhaust.particle.startColor.a, exhaust.particle.emissionRate, 3);
        }

        [Fact]
        public void TurnSignalsBlinkAndFlaresFadeWithCameraDistance()
        {
            CarLights lights = null;
            Scenes.RegisterGame(() =>
            {
                // The rig gives CameraSettingsManager a CarCameras with a Camera child, whose
                // distance the test later changes to fade the flares.
                var rig = new GameObject("Cameras");
                rig.AddComponent<CameraSettingsManager>().CarCamera = new GameObject("CarCamera").AddComponent<CarCameras>();
                new GameObject("View").AddComponent<Camera>().transform.parent = rig.GetComponent<CameraSettingsManager>().CarCamera.transform;
            }, drivable: true);
            GameManager game = Scenes.PlayLevel();
            GameObject car = game.Vehicle.gameObject;
            // The car is inactive while CarLights is added and wired, so its startup sees
            // materials and flare arrays already set. The right and front flare arrays are empty
            // rather than null.
            car.SetActive(false);
            lights = car.AddComponent<CarLights>();
            lights.materialLeft = new Material(Shader.Find("Standard"));
            lights.materialRight = new Material(Shader.Find("Standard"));
            lights.leftFlares = new[] { car.AddComponent<LensFlare>() };
            lights.rightFlares = new LensFlare[0];
            lights.frontFlares = new LensFlare[0];
            car.SetActive(true);
            CameraSettingsManager.Instance.CarCamera.distance = 5f;
            ((Car)game.Vehicle).LeftBlinkers = true;
            var intensities = new List<float>();
            // Sampling _Intensity over 150 frames must catch a blink: a peak above 0.9 and, after
            // the first 60 frames, a low below 0.1. The right material must stay at 0.
            for (int i = 0; i < 150; i++) { StandIn.Frame(); intensities.Add(lights.materialLeft.GetFloat("_Intensity")); }
            Assert.True(intensities.Max() > 0.9f);
            Assert.True(intensities.Skip(60).Min() < 0.1f);
            Assert.Equal(0f, lights.materialRight.GetFloat("_Intensity"));
            Assert.True(lights.leftFlares[0].brightness > 0f);
            // At camera distance 5 the left flare shines, and at 60 it must fade fully to 0 within
            // 60 frames.
            CameraSettingsManager.Instance.CarCamera.distance = 60f;
            StandIn.Frames(60);
            Assert.Equal(0f, lights.leftFlares[0].brightness);
        }

        [Fact]
        public void CollisionSparksComeFromThePoolSkippingCloseRepeats()
        {
            Scenes.RegisterGame();
            GameManager game = Scenes.PlayLevel();
            var effects = new GameObject("Effects");
            // The effects object is kept inactive while the vehicle and the two-entry effect pool
            // are assigned.
            effects.SetActive(false);
            var manager = effects.AddComponent<VehicleEffectsManager>();
            manager.vehicle = game.Vehicle;
            manager.collisionEffect = new[] { new GameObject("A").AddComponent<ParticleSystem>(), new GameObject("B").AddComponent<ParticleSystem>() };
            effects.SetActive(true);
            var wall = new GameObject("Wall").AddComponent<BoxCollider>();
            Collision at(Vector3 p) => MakeCollision(wall, p);
            // Hits at x=10 and x=10.1 are close, so the second is skipped. Only pool entry 0
            // plays, placed one unit above the contact at (10, 1, 2).
            game.Vehicle.OnVehicleCollision(at(new Vector3(10f, 0f, 2f)));
            game.Vehicle.OnVehicleCollision(at(new Vector3(10.1f, 0f, 2f)));
            StandIn.Frames(2);
            Assert.True(manager.collisionEffect[0].isPlaying);
            Assert.False(manager.collisionEffect[1].isPlaying);
            Assert.Equal(new Vector3(10f, 1f, 2f), manager.collisionEffect[0].transform.position);
            // A hit 3 units away must take the next pool entry, 1.
            game.Vehicle.OnVehicleCollision(at(new Vector3(13f, 0f, 2f)));
            StandIn.Frames(2);
            Assert.True(manager.collisionEffect[1].isPlaying);
            // StopAllEffects must stop the pool at once, without waiting for a frame.
            manager.StopAllEffects();
            Assert.False(manager.collisionEffect[0].isPlaying);
        }

        /// <summary>
        /// Gets a real Collision by letting physics report one. A tiny rigidbody probe and the
        /// given collider are moved to the same point, and one frame runs so OnCollisionEnter fires
        /// on the probe. The probe is then destroyed. The result is null if no contact was reported
        /// in that frame, and each call leaves the other collider at the new point.
        /// </summary>
        static Collision MakeCollision(Collider other, Vector3 point)
        {
            var touching = new GameObject("Probe");
            touching.transform.position = point;
            var box = touching.AddComponent<BoxCollider>();
            box.size = Vector3.one * 0.01f;
            touching.AddComponent<Rigidbody>();
            Collision result = null;
            // The delegate is set before the frame runs, because OnCollisionEnter calls it without
            // a null check.
            touching.AddComponent<CollisionCatcher>().caught = c => result = c;
            other.transform.position = point;
            StandIn.Frame();
            // DestroyImmediate removes the probe at once, so it cannot collide again in later
            // frames.
            Object.DestroyImmediate(touching);
            return result;
        }

        /// <summary>
        /// Forwards OnCollisionEnter to caught so MakeCollision can capture the Collision.
        /// </summary>
        public class CollisionCatcher : MonoBehaviour
        {
            public System.Action<Collision> caught;
            void OnCollisionEnter(Collision c) { caught(c); }
        }
    }
}
