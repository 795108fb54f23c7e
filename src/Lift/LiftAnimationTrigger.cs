using System;
using ParkingGame.Gameplay;
using UnityEngine;

/// <summary>
/// The lift's trigger collider. While enabled it tells when the player's car comes in, and when the car has
/// stood still in it (slower than standingSpeed) for stayTime seconds; the visualizer marks the place to stop
/// and shows while the trigger is enabled. EnableTriggerAfterWaiting enables it again once the car has left.
/// </summary>
public class LiftAnimationTrigger : MonoBehaviour
{
	public event Action CarInCollider;
	public event Action CarStayedInCollider;
	public event Action CarLeftCollider;

	public GameObject myVisualizer;
	public float stayTime = 1f;
	public float standingSpeed = 0.1f;

	bool triggerEnabled;
	bool waitingForCarToLeave;
	bool carInside;
	float standingSince;

	public void EnableTrigger()
	{
		triggerEnabled = true;
		waitingForCarToLeave = false;
		standingSince = Time.time;
		ShowVisualizer(true);
	}

	public void DisableTrigger()
	{
		triggerEnabled = false;
		waitingForCarToLeave = false;
		ShowVisualizer(false);
	}

	public void EnableTriggerAfterWaiting()
	{
		DisableTrigger();
		waitingForCarToLeave = true;
	}

	void Update()
	{
		if (waitingForCarToLeave && !carInside)
		{
			EnableTrigger();
		}
	}

	void ShowVisualizer(bool show)
	{
		if (myVisualizer != null)
		{
			myVisualizer.SetActive(show);
		}
	}

	void OnTriggerEnter(Collider other)
	{
		if (!GameManager.IsPlayerVehicle(other))
		{
			return;
		}
		carInside = true;
		standingSince = Time.time;
		if (triggerEnabled && CarInCollider != null)
		{
			CarInCollider();
		}
	}

	void OnTriggerStay(Collider other)
	{
		if (!GameManager.IsPlayerVehicle(other) || !triggerEnabled)
		{
			return;
		}
		if (GameManager.Instance.Vehicle.Velocity > standingSpeed)
		{
			standingSince = Time.time;
		}
		else if (Time.time - standingSince >= stayTime && CarStayedInCollider != null)
		{
			CarStayedInCollider();
		}
	}

	void OnTriggerExit(Collider other)
	{
		if (!GameManager.IsPlayerVehicle(other))
		{
			return;
		}
		carInside = false;
		if (CarLeftCollider != null)
		{
			CarLeftCollider();
		}
	}
}
