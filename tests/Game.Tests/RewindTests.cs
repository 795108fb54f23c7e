/*
 * Plays levels with state recorders attached and checks that a cruel crash starts a rewind that
 * moves recorded objects back through their history. The rewind's stop button either resumes play
 * from the rewound time or cancels, ending the level. StopButton builds the camera rig, a GUI
 * camera and the two touchable buttons the stop command needs. Each level's objects are built
 * inside Scenes.RegisterGame so they exist when the level is played.
 */
using ParkingGame.Cameras;
using ParkingGame.Gameplay;
using PortCustoms;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class RewindTests : GameTest
    {
        // The rewind's stop button, with the view button whose cameras it sets.
        static GameObject StopButton(GameStateRecorder.StopRewindMethod method)
        {
            VehicleRigTests.CameraRig();
            Gui.Camera();
            GameObject view = Gui.Touchable("View", new Vector3(5f, 0f, 0f), typeof(ObserverCollider), typeof(Button), typeof(ToggleView));
            GameObject stopButton = Gui.Touchable("StopRewind", Vector3.zero, typeof(ObserverCollider), typeof(Button), typeof(StopRewindCommand));
            // Both buttons are activated only after the command's method and view toggle are set.
            stopButton.GetComponent<StopRewindCommand>().stopMethod = method;
            stopButton.GetComponent<StopRewindCommand>().toggleViewInstance = view.GetComponent<ToggleView>();
            view.SetActive(true);
            stopButton.SetActive(true);
            return stopButton;
        }

        [Fact]
        public void ACrashRewindsTheLiftToARecordedHeightAndResumingGoesOnFromThere()
        {
            InGameLift lift = null;
            GameObject stopButton = null;
            Scenes.RegisterGame(() =>
            {
                // The lift moves from floor 0 to 1, and a recorder is also added to an object with
                // no lift.
                lift = LevelObjectsTests.Lift(LevelObjectsTests.Move(0, 1));
                lift.gameObject.AddComponent<InGameLiftStateRecorder>();
                new GameObject("NoLift").AddComponent<InGameLiftStateRecorder>();
                stopButton = StopButton(GameStateRecorder.StopRewindMethod.Resume);
            });
            GameManager game = Scenes.PlayLevel();
            // A two-frame push at 0.5 along z gets the lift triggered, then the vehicle is stopped
            // while the lift rises for 2.2 seconds.
            game.Vehicle.Rigidbody.velocity = Vector3.forward * 0.5f;
            StandIn.Frames(2);
            game.Vehicle.Rigidbody.velocity = Vector3.zero;
            StandIn.RunFor(2.2f);
            float height = lift.transform.localPosition.y;
            Assert.True(lift.triggered && height > 0f);

            // Half a second into the rewind the lift is 2 to 3 units below the height it had
            // reached, and its rigidbody interpolation is off.
            game.CallCrashHandling(CrashHandling.CrashContext.CruelCrash);
            StandIn.RunFor(0.5f);
            Assert.Equal(GameStateRecorder.RecorderState.Rewinding, GameStateRecorder.Instance.State);
            Assert.InRange(lift.transform.localPosition.y, height - 3f, height - 2f);
            Assert.Equal(RigidbodyInterpolation.None, lift.GetComponent<Rigidbody>().interpolation);
            float rewoundTo = GameStateRecorder.Instance.RewindTime;
            // Resume returns to Playing at the rewind time with the back camera and interpolation
            // on again; three more seconds take the lift to floor 1 at height 4.
            Gui.Tap(stopButton);
            Assert.Equal(GameState.Playing, game.GameState);
            Assert.Equal(rewoundTo, game.ElapsedTime, 1);
            Assert.Equal(RelativeCameraPosition.Back, CameraSettingsManager.Instance.CurrentPosition);
            Assert.Equal(RigidbodyInterpolation.Interpolate, lift.GetComponent<Rigidbody>().interpolation);
            StandIn.RunFor(3f);
            Assert.Equal(4f, lift.transform.localPosition.y);
            Assert.Equal(1, lift.currentFloor);
        }

        [Fact]
        public void ARewoundGateIsReplayedAndCancellingWhileReversingEndsTheLevelWithTheFrontCamera()
        {
            PortScriptAnimations barrier = null;
            GameObject stopButton = null;
            Scenes.RegisterGame(() =>
            {
                barrier = LevelObjectsTests.Gate();
                barrier.gameObject.AddComponent<PortScriptAnimationStateRecorder>();
                stopButton = StopButton(GameStateRecorder.StopRewindMethod.Cancel);
            });
            GameManager game = Scenes.PlayLevel();
            // Driving to 9 and waiting 2.2 seconds opens the barrier fully to 90; the car then
            // reverses for one frame before the crash.
            Scenes.DriveTo(game.Vehicle, 9f);
            StandIn.RunFor(2.2f);
            Assert.Equal(90f, barrier.currentValue);
            game.Vehicle.Rigidbody.velocity = Vector3.back * 0.5f;
            StandIn.Frame();
            game.CallCrashHandling(CrashHandling.CrashContext.CruelCrash);
            StandIn.RunFor(1f);
            // After one second of rewind the barrier is partly closed, and its z rotation matches
            // currentValue.
            Assert.InRange(barrier.currentValue, 1f, 89f);
            Assert.Equal(barrier.currentValue, barrier.transform.localEulerAngles.z, 3);
            // Cancel stops the recorder at once and switches to the front camera, and the end
            // screen follows within 300 frames.
            Gui.Tap(stopButton);
            Assert.Equal(GameStateRecorder.RecorderState.Idle, GameStateRecorder.Instance.State);
            Assert.Equal(RelativeCameraPosition.Front, CameraSettingsManager.Instance.CurrentPosition);
            Assert.True(StandIn.RunUntil(() => game.GameState == GameState.EndGameScreen, 300));
        }
    }
}
