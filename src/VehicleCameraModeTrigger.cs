using ParkingGame.Cameras;
using UnityEngine;

public class VehicleCameraModeTrigger : VehicleActionTrigger
{
    #region Fields

    public CarCameras.CameraMode cameraModeInside = CarCameras.CameraMode.TargetRelative;
    /// <summary>
    /// -1 means no default has been captured yet. It is static so all triggers share the one mode
    /// to return to.
    /// </summary>
    private static CarCameras.CameraMode cameraModeDefault = (CarCameras.CameraMode)(-1);

    /// <summary>
    /// The amount of triggers currently active (in which the vehicle is).
    /// This is important when there are multiple triggers in the scene which overlap.
    /// </summary>
    private static int activeTriggersCount;
    /// <summary>
    /// The vehicle colliders this trigger has counted into activeTriggersCount.
    /// </summary>
    private int collidersInside;
    private bool isActive { get { return collidersInside > 0; } }

    #endregion Fields

    #region Methods

    protected override void VehicleEnteredTrigger(Collider collider)
    {
        if (CameraSettingsManager.Instance != null && CameraSettingsManager.Instance.CarCamera != null)
        {
            // The camera mode from before the first entry is stored once and then kept.
            if (cameraModeDefault == (CarCameras.CameraMode)(-1) && activeTriggersCount == 0)
            {
                cameraModeDefault = CameraSettingsManager.Instance.CarCamera.cameraMode;
            }

            CameraSettingsManager.Instance.CarCamera.cameraMode = cameraModeInside;
            activeTriggersCount++;
            collidersInside++;
        }
    }

    protected override void VehicleExitedTrigger(Collider collider)
    {
        if (CameraSettingsManager.Instance != null && CameraSettingsManager.Instance.CarCamera != null)
        {
            // Only leaving the last overlapping trigger restores the default, so moving between
            // overlapping triggers keeps the inside mode. A collider no longer counted, as after a
            // restart, takes nothing away.
            if (isActive)
            {
                collidersInside--;
                activeTriggersCount--;
            }

            if (activeTriggersCount == 0)
            {
                CameraSettingsManager.Instance.CarCamera.cameraMode = cameraModeDefault;
            }
        }
    }
    
    protected override void ResetTriggerState()
    {
        // Each trigger the vehicle was inside takes back only its own count, so once all have
        // reset the shared count is zero.
        if(isActive)
        {
            activeTriggersCount -= collidersInside;
        }
        
        collidersInside = 0;
    }
    
    #endregion Methods
}
