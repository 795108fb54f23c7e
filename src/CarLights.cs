/*
 * Animates a car's turn-signal lamps and lens flares and eases its front-light flares, reading
 * blinker and front-light state from the Car on the same object. Awake resets both blinker
 * materials to white at zero intensity and records each flare group's starting brightness as that
 * group's peak. Update runs a pulse in which _time climbs from 0 to 1 over half a second, holds
 * for 0.1 s, falls back and holds again, so one blink lasts 1.2 s.
 */
using System;
using UnityEngine;

public class CarLights : MonoBehaviour
{
	public Material materialLeft;

	public Material materialRight;

	private Car _car;

	/// <summary>
	/// Blinker flags are copied from the car only when a pulse falls back to zero, so a change of
	/// signal waits for the current blink to finish.
	/// </summary>
	private bool _leftOn;

	private bool _rightOn;

	private int colorId;

	private int intensityId;

	public LensFlare[] leftFlares;

	/// <summary>
	/// Taken from the first flare's brightness in Awake and used as the peak for every flare in the
	/// group; it stays 0 when the array is empty.
	/// </summary>
	private float _maxLeftFlareIntensity;

	public LensFlare[] rightFlares;

	private float _maxRightFlareIntensity;

	public LensFlare[] frontFlares;

	private float _maxFrontFlareIntensity;

	private float _time;

	private float _timeDir = 1f;

	/// <summary>
	/// Pause left before the pulse moves again; while it is positive Update does nothing else, so
	/// materials and flares keep their last values.
	/// </summary>
	private float _timeOffset;

	private float _targetFrontMod;

	private float _targetFrontVelo;

	private void Awake()
	{
		this._car = base.GetComponent<Car>();
		this.colorId = Shader.PropertyToID("_Color");
		this.intensityId = Shader.PropertyToID("_Intensity");
		this.materialLeft.SetColor(this.colorId, Color.white);
		this.materialLeft.SetFloat("_Intensity", 0f);
		this.materialRight.SetColor(this.colorId, Color.white);
		this.materialRight.SetFloat("_Intensity", 0f);
		if (this.leftFlares != null && this.leftFlares.Length > 0)
		{
			this._maxLeftFlareIntensity = this.leftFlares[0].brightness;
		}
		if (this.rightFlares != null && this.rightFlares.Length > 0)
		{
			this._maxRightFlareIntensity = this.rightFlares[0].brightness;
		}
		if (this.frontFlares != null && this.frontFlares.Length > 0)
		{
			this._maxFrontFlareIntensity = this.frontFlares[0].brightness;
		}
	}

	private void Update()
	{
		if (this._timeOffset > 0f)
		{
			this._timeOffset -= Time.deltaTime;
		}
		else
		{
			this._time += Time.deltaTime * 2f * this._timeDir;
			if (this._timeDir == 1f && this._time >= 1f)
			{
				this._time = 1f;
				this._timeDir = -1f;
				this._timeOffset = 0.1f;
			}
			else if (this._timeDir == -1f && this._time <= 0f)
			{
				this._time = 0f;
				this._timeDir = 1f;
				this._leftOn = this._car.LeftBlinkers;
				this._rightOn = this._car.RightBlinkers;
				this._timeOffset = 0.1f;
			}
			Color color = Color.Lerp(Color.white, Color.yellow, this._time);
			float leftBrightness = 0f;
			float rightBrightness = 0f;
			// Camera distance 5 maps to a factor of 1 and 60 to 0; at 32.5 the flares shine at half
			// strength.
			float distanceFactor = 1f - ParkingGame.Traffic_v2.TrafficUtils.Range(5f, 60f, 0f, 1f, ParkingGame.Cameras.CameraSettingsManager.Instance.CarCamera.distance);
			if (this._leftOn)
			{
				this.materialLeft.SetColor(this.colorId, color);
				this.materialLeft.SetFloat(this.intensityId, this._time);
				// At _time 0.5 with a peak of 2 and a distance factor of 1, each left flare gets
				// brightness 1.
				leftBrightness = Mathf.Lerp(0f, this._maxLeftFlareIntensity, this._time) * distanceFactor;
			}
			if (this._rightOn)
			{
				this.materialRight.SetColor(this.colorId, color);
				this.materialRight.SetFloat(this.intensityId, this._time);
				rightBrightness = Mathf.Lerp(0f, this._maxRightFlareIntensity, this._time) * distanceFactor;
			}
			for (int i = 0; i < this.leftFlares.Length; i++)
			{
				this.leftFlares[i].brightness = leftBrightness;
			}
			for (int j = 0; j < this.rightFlares.Length; j++)
			{
				this.rightFlares[j].brightness = rightBrightness;
			}
			// Eases toward half the car's FrontLights value with a 0.1 s smoothing time, so front
			// flares fade rather than snap; with FrontLights 1 the target is 0.5.
			this._targetFrontMod = Mathf.SmoothDamp(this._targetFrontMod, 0.5f * this._car.FrontLights, ref this._targetFrontVelo, 0.1f);
			for (int k = 0; k < this.frontFlares.Length; k++)
			{
				this.frontFlares[k].brightness = this._maxFrontFlareIntensity * distanceFactor * this._targetFrontMod;
			}
		}
	}
}
