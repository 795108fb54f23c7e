/*
 * Every frame, turns the object to face the car camera's position. A frame is skipped while the
 * camera manager or its car camera is missing.
 */
using ParkingGame.Cameras;
using UnityEngine;

public class LookAtCamera : MonoBehaviour
{

    private Vector3 cameraPosition;

    // Use this for initialization
    void Start()
    {
    }
    
    // Update is called once per frame
    void Update()
    {
        if(CameraSettingsManager.Instance != null)
        {
            if(CameraSettingsManager.Instance.CarCamera != null)
            {
                cameraPosition = CameraSettingsManager.Instance.CarCamera.transform.position;
                transform.LookAt(cameraPosition);
            }

        }
    }
}
