/*
 * Each frame converts the vehicle's velocity by unitToKm into currentSpeed, optionally eased, then
 * turns the arrow and writes the speed text.
 */
using System.Collections;using System.Collections.Generic;using ParkingGame.Gameplay;using UnityEngine;
public class SpeedMeter : MonoBehaviour {
	public Transform diskArrow;
	public exSpriteFont speedValue;
	public float currentSpeed;
	public float maxSpeedOnMeter = 120f;
	public bool smooth = true;
	public float smoothTime = 0.15f;

	/// <summary>
	/// SmoothDamp's velocity state, kept between frames by ref.
	/// </summary>
	private float _smoothValue;

	private void Update () {
		// Nothing updates while there is no vehicle.
		if (GameManager.Instance.Vehicle == null) return;

		if (diskArrow != null) {
			currentSpeed = (smooth) ? Mathf.SmoothDamp (currentSpeed, GameManager.Instance.unitToKm * GameManager.Instance.Vehicle.Velocity, ref _smoothValue, smoothTime)
				: GameManager.Instance.unitToKm * GameManager.Instance.Vehicle.Velocity;
			
			UpdateArrow();
			UpdateSpeedValue ();
		}
	}

	void UpdateArrow () {
		// Negated z angle, so positive Range results turn the arrow clockwise.
		diskArrow.localEulerAngles = new Vector3 (0, 0, -1f * ParkingGame.Traffic_v2.TrafficUtils.Range (0, maxSpeedOnMeter, 0, 180, currentSpeed));
	}

	void UpdateSpeedValue () {
		// The cast truncates, so 59.9 shows as 59.
		speedValue.text = (int)currentSpeed + "\n公里/时";
	}

}
