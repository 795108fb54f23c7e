/*
 * Hides this object while the cabin camera is active and shows it for every other camera type,
 * following the camera settings manager's change event.
 */
using UnityEngine;
using ParkingGame.Cameras;
using CameraType = ParkingGame.Cameras.CameraType;

public class HideElementInCabin : MonoBehaviour
{

    void Awake()
    {
        if (CameraSettingsManager.Instance != null)
        {
            CameraSettingsManager.Instance.cameraTypeChange += SetState;
        }
    }

    void OnDestroy()
    {
        if (CameraSettingsManager.Instance != null)
        {
            CameraSettingsManager.Instance.cameraTypeChange -= SetState;
        }
    }

    private void SetState(CameraType cameraType)
    {
        // Runs only when the camera type changes, so the initial active state comes from the scene
        // until the first change.
        gameObject.SetActive(cameraType != CameraType.Cabin);
    }
}
