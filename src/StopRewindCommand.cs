/*
 * Ends a rewind using the configured stop method, then picks the outside camera to match the
 * vehicle's driving direction.
 */
using UnityEngine.UI;
using UnityEngine;
using ParkingGame.Gameplay;

public class StopRewindCommand : ButtonCommand
{
		public GameStateRecorder.StopRewindMethod stopMethod;
        public ToggleView toggleViewInstance;
		
		protected override void HandlePressed(Button button)
		{
				base.HandlePressed(button);
		
				GameStateRecorder.Instance.StopRewind(stopMethod);

		        // Forward or stopped uses the rear view, and clearly reversing (below -0.05) uses
		        // the front; between -0.05 and 0 the camera stays as it was.
		        if (GameManager.Instance.Vehicle.DrivingDirection >= 0)
		        {
		            toggleViewInstance.ChangeCamera(ParkingGame.Cameras.CameraType.Outside, ParkingGame.Cameras.RelativeCameraPosition.Back);
		        }
		        else if (GameManager.Instance.Vehicle.DrivingDirection < -0.05)
		        {
		            toggleViewInstance.ChangeCamera(ParkingGame.Cameras.CameraType.Outside, ParkingGame.Cameras.RelativeCameraPosition.Front);
		        }
		}
}
