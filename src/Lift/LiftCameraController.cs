using System;
using UnityEngine;

/// <summary>
/// The lift's camera: turned on at a place, it takes over the view and raises LiftCamTriggered; IsActive is
/// true while it (or the forklift) holds the view.
/// </summary>
public class LiftCameraController : MonoBehaviour
{
	public event Action LiftCamTriggered;

	public Camera liftCamera;

	public static bool IsActive { get; set; }

	public static LiftCameraController Instance
	{
		get { return FindObjectOfType<LiftCameraController>(); }
	}

	void Awake()
	{
		if (liftCamera == null)
		{
			liftCamera = GetComponentInChildren<Camera>();
		}
		liftCamera.enabled = false;
	}

	public void TurnOn(Transform place)
	{
		liftCamera.transform.position = place.position;
		liftCamera.transform.rotation = place.rotation;
		liftCamera.enabled = true;
		IsActive = true;
		if (LiftCamTriggered != null)
		{
			LiftCamTriggered();
		}
	}

	public void TurnOff()
	{
		liftCamera.enabled = false;
		IsActive = false;
	}
}
