/*
 * Runs the car camera's low-angle effect. When a collider on the vehicle layer enters a trigger, a
 * coroutine eases the yaw toward 0 and the pitch down to that trigger's angle. On exit, another
 * coroutine eases the pitch back up to a default pitch, which is recaptured and clamped to 20 to
 * 25 each time a vehicle loads. A restart or a broken-vehicle crash result instead clears the
 * flags and snaps the camera to its back position. The triggered, animRun, wasFinish and
 * camUpAnimRunning flags keep the two coroutines from overlapping.
 */
using ParkingGame.Cameras;
using ParkingGame.Gameplay;
using System.Collections;
using UnityEngine;

public class LowCameraTriggerManager : MonoBehaviour 
{
	/// <summary>
	/// Cached after the first successful FindObjectOfType, and searched again while it is null.
	/// </summary>
	static LowCameraTriggerManager instance;
	public static LowCameraTriggerManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = FindObjectOfType(typeof(LowCameraTriggerManager)) as LowCameraTriggerManager;	
			}
			return instance;
		}
	}

    CarCameras cam;

	bool triggered;

	bool animRun;

	bool wasFinish;

    bool camUpAnimRunning;

    /// <summary>
    /// Only colliders on this layer start or end the effect.
    /// </summary>
    int vehicleLayer = 15;

	int lowPitchAngle = 20;
    float defPitch = 25;

	void OnDestroy()
	{
		if (GameManager.Instance != null)
		{
			GameManager.Instance.GameRestart -= GameManager_Instance_GameRestart;
			GameManager.Instance.VehicleLoaded -= GameManager_Instance_VehicleLoaded;

		}
		if (CrashHandling.Instance != null)
		{
			CrashHandling.Instance.ShouldGameEnd -= CrashHandling_Instance_ShouldGameEnd;
		}
	}

    void Start()
    {
        cam = CameraSettingsManager.Instance.CarCamera;
		GameManager.Instance.GameRestart += GameManager_Instance_GameRestart;
		GameManager.Instance.VehicleLoaded += GameManager_Instance_VehicleLoaded;
		CrashHandling.Instance.ShouldGameEnd += CrashHandling_Instance_ShouldGameEnd;

    }
    void GameManager_Instance_VehicleLoaded ()
    {
       // For example, a pitch of 30 becomes 25, and a pitch of 10 becomes 20.
       defPitch = Mathf.Clamp(cam.pitchAngle,20,25);
    }
	void CrashHandling_Instance_ShouldGameEnd (CrashHandling.CrashHandlingResult result)
	{
		if (result == CrashHandling.CrashHandlingResult.BrokenVehicle)
		{
			FinishAction(true);
		}
	}


	void GameManager_Instance_GameRestart ()
	{
		FinishAction(true);
	}
	
	
	public void OnTriggerEnterr(Collider collider, int lowPitchAnglee) 
	{
		// The angle is stored even while the animation runs, so a running CamLowAnim aims at the
		// new target on its next frame.
		lowPitchAngle = lowPitchAnglee;
        if (!animRun)
        {
            StartAnim(collider);
        }
	}
    public void OnTriggerExit(Collider collider)
    {
        // wasFinish keeps a single pass from triggering the upward animation twice. CamLowAnim
        // resets it when a new pass starts.
        if (collider.gameObject.layer == vehicleLayer && !wasFinish)
        {
            wasFinish = true;
            FinishAction(false);
        }
    }
    IEnumerator CamLowAnim()
    {
		wasFinish = false;
		animRun = true;
        while (animRun)
        {
			// Lerp with a frame-time fraction gives an easing that never quite reaches the target.
			// At 60 fps, pitch closes about 1.7% of the remaining gap per frame.
			cam.yawAngle = Mathf.Lerp(cam.yawAngle,0, (Time.deltaTime * 2));
            cam.pitchAngle = Mathf.Lerp(cam.pitchAngle, lowPitchAngle, (Time.deltaTime));
            // Rounding ends the loop near the target. For example, with a target of 20, a pitch of
            // 20.4 rounds to 20 and stops the loop.
            if (Mathf.RoundToInt(cam.pitchAngle) <= lowPitchAngle)
            {
                animRun = false;
            }
            yield return new WaitForEndOfFrame();
        }
    }
    void StartAnim(Collider collider)
    {
        if (collider.gameObject.layer == vehicleLayer && !triggered)
        {
            // Stops a running CamUpAnim so the two coroutines do not pull the pitch in opposite
            // directions.
            camUpAnimRunning = false;
            triggered = true;
            if (!animRun)
            {
                StartCoroutine("CamLowAnim");
            }
        }
    }
    void FinishAction(bool fast)
    {
        triggered = false;
        // Clearing animRun ends the CamLowAnim loop on its next iteration.
        animRun = false;
        if (fast)
        {
            CameraSettingsManager.Instance.SetOutsideCameraPosition(RelativeCameraPosition.Back);
        }
        else
        {
            StartCoroutine("CamUpAnim");    
        }
    }
    IEnumerator CamUpAnim()
    {
        camUpAnimRunning = true;
		yield return new WaitForEndOfFrame();
        while (camUpAnimRunning)
        {
			cam.yawAngle = Mathf.Lerp(cam.yawAngle,0, (Time.deltaTime * 1.5f));
            // Aims 0.1 above the default so that the eased value actually crosses defPitch and the
            // loop ends. For example, a default of 25 gives a target of 25.1.
            float pitchModifer = defPitch + 0.1f;
            cam.pitchAngle = Mathf.Lerp(cam.pitchAngle, pitchModifer,(Time.deltaTime* 1.5f));
            // If the pitch is already at or above the default, the loop ends after one step.
            if (cam.pitchAngle >= defPitch)
            {
                camUpAnimRunning = false;

            }
            yield return new WaitForEndOfFrame();
        }
    }
}
