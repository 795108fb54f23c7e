using ParkingGame.Cameras;
using CameraType = ParkingGame.Cameras.CameraType;

/// <summary>
/// The view button: each press switches between the outside camera behind the vehicle and the cab's.
/// </summary>
public class ToggleView : ButtonCommand
{
	protected override void HandlePressed(Button button)
	{
		base.HandlePressed(button);
		CameraType next = CameraSettingsManager.Instance.CurrentCamType == CameraType.Outside ? CameraType.Cabin : CameraType.Outside;
		ChangeCamera(next, RelativeCameraPosition.Back);
	}

	public void ChangeCamera(CameraType cameraType, RelativeCameraPosition position)
	{
		CameraSettingsManager.Instance.SetCameraType(cameraType);
		if (cameraType == CameraType.Outside)
		{
			CameraSettingsManager.Instance.SetCameraPosition(position);
		}
	}
}
