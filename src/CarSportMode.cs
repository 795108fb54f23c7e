/*
 * Toggles a car between normal and sport tuning by scaling drivetrain, steering, engine sound and
 * both axles' settings on sibling components. Entering sport mode multiplies each setting by its
 * multiplier field, and leaving multiplies by the reciprocal, so a round trip returns the original
 * values, give or take float rounding. The car's own values count as the normal set, since Awake
 * forces sportMode to false.
 */
using UnityEngine;

public class CarSportMode : MonoBehaviour
{
	/// <summary>
	/// Current mode; it flips only at the end of a ChangeMode call that found every component.
	/// </summary>
	public bool sportMode;

	private CarController _controller;

	private Drivetrain _drivetrain;

	private SoundController _soundController;

	private Axles _axles;

	private CarDynamics _carDynamics;

	/// <summary>
	/// Each multiplier must be nonzero, since leaving sport mode uses its reciprocal, and must stay
	/// unchanged while sport mode is on, or leaving applies a different factor than entering and
	/// the base value drifts.
	/// </summary>
	[Space(20f)]
	[Header("Multiplers (no overrides)")]
	[Space(5f)]
	public float maxPower = 2f;

	public float maxTorque = 2f;

	public float shiftTime = 0.5f;

	public float finalDriveRatio = 0.8f;

	[Space(10f)]
	public float steerReleaseTime = 0.5f;

	public float steerTime = 0.5f;

	public float veloSteerReleaseTime = 0.5f;

	public float veloSteerTime = 0.5f;

	[Space(10f)]
	public float engineThrottlePitchFactor = 1.5f;

	[Space(10f)]
	public float forwardGripFactor = 1f;

	public float sidewaysGripFactor = 1f;

	public float brakeFrictionTorque = 1f;

	public float suspensionRate = 1f;

	public float bumpRate = 1f;

	public float reboundRate = 1f;

	private void Awake()
	{
		this.sportMode = false;
		this._controller = base.GetComponent<CarController>();
		this._drivetrain = base.GetComponent<Drivetrain>();
		this._soundController = base.GetComponent<SoundController>();
		this._axles = base.GetComponent<Axles>();
		this._carDynamics = base.GetComponent<CarDynamics>();
	}

	public void ChangeMode()
	{
		// With any component missing the method logs a warning and returns before changing
		// anything, sportMode included.
		if (this._controller == null || this._drivetrain == null || this._soundController == null || this._axles == null || this._carDynamics == null)
		{
			Debug.LogWarning("Missing some car component");
			return;
		}
		// Example: maxPower 100 with multiplier 2 becomes 200 on entering and 200 × 0.5 = 100 on
		// leaving.
		this._drivetrain.maxPower *= ((!this.sportMode) ? this.maxPower : (1f / this.maxPower));
		this._drivetrain.maxTorque *= ((!this.sportMode) ? this.maxTorque : (1f / this.maxTorque));
		this._drivetrain.shiftTime *= ((!this.sportMode) ? this.shiftTime : (1f / this.shiftTime));
		this._drivetrain.finalDriveRatio *= ((!this.sportMode) ? this.finalDriveRatio : (1f / this.finalDriveRatio));
		this._controller.steerReleaseTime *= ((!this.sportMode) ? this.steerReleaseTime : (1f / this.steerReleaseTime));
		this._controller.steerTime *= ((!this.sportMode) ? this.steerTime : (1f / this.steerTime));
		this._controller.veloSteerReleaseTime *= ((!this.sportMode) ? this.veloSteerReleaseTime : (1f / this.veloSteerReleaseTime));
		this._controller.veloSteerTime *= ((!this.sportMode) ? this.veloSteerTime : (1f / this.veloSteerTime));
		this._soundController.engineThrottlePitchFactor *= ((!this.sportMode) ? this.engineThrottlePitchFactor : (1f / this.engineThrottlePitchFactor));
		// The same grip, brake and suspension multipliers are applied to the front and rear axle
		// alike.
		this._axles.frontAxle.forwardGripFactor *= ((!this.sportMode) ? this.forwardGripFactor : (1f / this.forwardGripFactor));
		this._axles.frontAxle.sidewaysGripFactor *= ((!this.sportMode) ? this.sidewaysGripFactor : (1f / this.sidewaysGripFactor));
		this._axles.frontAxle.brakeFrictionTorque *= ((!this.sportMode) ? this.brakeFrictionTorque : (1f / this.brakeFrictionTorque));
		this._axles.frontAxle.suspensionRate *= ((!this.sportMode) ? this.suspensionRate : (1f / this.suspensionRate));
		this._axles.frontAxle.bumpRate *= ((!this.sportMode) ? this.bumpRate : (1f / this.bumpRate));
		this._axles.frontAxle.reboundRate *= ((!this.sportMode) ? this.reboundRate : (1f / this.reboundRate));
		this._axles.rearAxle.forwardGripFactor *= ((!this.sportMode) ? this.forwardGripFactor : (1f / this.forwardGripFactor));
		this._axles.rearAxle.sidewaysGripFactor *= ((!this.sportMode) ? this.sidewaysGripFactor : (1f / this.sidewaysGripFactor));
		this._axles.rearAxle.brakeFrictionTorque *= ((!this.sportMode) ? this.brakeFrictionTorque : (1f / this.brakeFrictionTorque));
		this._axles.rearAxle.suspensionRate *= ((!this.sportMode) ? this.suspensionRate : (1f / this.suspensionRate));
		this._axles.rearAxle.bumpRate *= ((!this.sportMode) ? this.bumpRate : (1f / this.bumpRate));
		this._axles.rearAxle.reboundRate *= ((!this.sportMode) ? this.reboundRate : (1f / this.reboundRate));
		// Called after every axle field is updated, so both calls see the complete new set.
		this._carDynamics.SetWheelsParams();
		this._carDynamics.SetBrakes();
		this.sportMode = !this.sportMode;
	}
}
