/*
 * Supplies per-performance-class and per-device far clip distances to the shared
 * performance-settings base class and applies a chosen value to this object's Camera.
 * InitFunctionalityParams turns the inspector arrays into string-keyed parameter sets under the
 * key "distance", and SetParameters reads that key back and sets farClipPlane.
 */
using System.Collections.Generic;
using ParkingGame;
using Performance;
using System;
using UnityEngine;

public class ChangeCameraParamsOnTargetPerformance : ChangeParametersOnTargetPerformanceBaseClass
{
	[Serializable]
	public class CameraClassParameters
	{
		public DevicePerformanceClass devicePerformance;

		public float distance;
	}

	[Serializable]
	public class CameraDeviceParameters
	{
		public iOSDeviceType deviceType;

		public float distance;
	}

	public ChangeCameraParamsOnTargetPerformance.CameraClassParameters[] cameraClassParameters;

	public ChangeCameraParamsOnTargetPerformance.CameraDeviceParameters[] cameraDeviceParameters;

	private readonly string distanceParamName = "distance";

	/// <summary>
	/// functionality is assigned first, so it is already in place when base.Awake runs.
	/// </summary>
	protected override void Awake()
	{
		this.functionality = PerformanceFunctionality.CAMERA_SETTINGS;
		base.Awake();
	}

	/// <summary>
	/// Returns true only when a "distance" entry exists and parses as a float; null, empty or
	/// unparsable input changes nothing and returns false.
	/// </summary>
	protected override bool SetParameters(Dictionary<string, string> parameters)
	{
		bool result = false;
		UnityEngine.Debug.Log("params is null " + (parameters == null));
		if (parameters != null)
		{
			UnityEngine.Debug.Log("parameters.Count " + parameters.Count);
		}
		if (parameters != null && parameters.Count > 0)
		{
			string s;
			float distance;
			if (parameters.TryGetValue(this.distanceParamName, out s) && float.TryParse(s, out distance))
			{
				UnityEngine.Debug.Log("SETTING DISTANCE " + distance);
				base.GetComponent<Camera>().farClipPlane = distance;
				result = true;
			}
		}
		return result;
	}

	/// <summary>
	/// Builds the local defaults: one class entry per cameraClassParameters item and one device
	/// entry per cameraDeviceParameters item, keyed by the device enum's name; an empty inspector
	/// array leaves the matching array unassigned.
	/// </summary>
	protected override void InitFunctionalityParams(PerformanceFunctionality func)
	{
		this.localParameters = new DisabledFunctionalityParams();
		this.localParameters.functionalityType = func;
		if (this.cameraClassParameters.Length > 0)
		{
			this.localParameters.classParams = new DisabledClassParam[this.cameraClassParameters.Length];
			for (int i = 0; i < this.cameraClassParameters.Length; i++)
			{
				this.localParameters.classParams[i] = new DisabledClassParam();
				this.localParameters.classParams[i].performanceClass = this.cameraClassParameters[i].devicePerformance;
				this.localParameters.classParams[i].parameters = new System.Collections.Generic.Dictionary<string, string>();
				// Distances are stored with two decimals, so 350.456 becomes "350.46", and
				// SetParameters parses them back.
				this.localParameters.classParams[i].parameters[this.distanceParamName] = this.cameraClassParameters[i].distance.ToString("F2");
			}
		}
		if (this.cameraDeviceParameters.Length > 0)
		{
			this.localParameters.deviceParams = new DisabledDeviceParam[this.cameraDeviceParameters.Length];
			for (int j = 0; j < this.cameraDeviceParameters.Length; j++)
			{
				this.localParameters.deviceParams[j] = new DisabledDeviceParam();
				this.localParameters.deviceParams[j].deviceIdentifier = this.cameraDeviceParameters[j].deviceType.ToString();
				this.localParameters.deviceParams[j].parameters = new System.Collections.Generic.Dictionary<string, string>();
				this.localParameters.deviceParams[j].parameters[this.distanceParamName] = this.cameraDeviceParameters[j].distance.ToString("F2");
			}
		}
	}
}
