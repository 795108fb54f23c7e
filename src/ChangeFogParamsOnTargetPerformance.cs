/*
 * Supplies per-performance-class and per-device fog start and end distances to the shared
 * performance-settings base class and writes a chosen pair into the global RenderSettings fog.
 * InitFunctionalityParams stores each inspector entry as a string set with the keys "minDistance"
 * and "maxDistance", and SetParameters reads those keys back, applying each one it can parse.
 * Because RenderSettings is global, the values affect fog for the whole scene, not just this
 * object.
 */
using System.Collections.Generic;
using ParkingGame;
using Performance;
using System;
using UnityEngine;

public class ChangeFogParamsOnTargetPerformance : ChangeParametersOnTargetPerformanceBaseClass
{
	[Serializable]
	public class FogClassParameters
	{
		public DevicePerformanceClass devicePerformance;

		public float minDistance;

		public float maxDistance;
	}

	[Serializable]
	public class FogDeviceParameters
	{
		public iOSDeviceType deviceType;

		public float minDistance;

		public float maxDistance;
	}

	/// <summary>
	/// Each entry becomes one class parameter set holding both distances.
	/// </summary>
	public ChangeFogParamsOnTargetPerformance.FogClassParameters[] cameraClassParameters;

	public ChangeFogParamsOnTargetPerformance.FogDeviceParameters[] cameraDeviceParameters;

	private readonly string minDistanceParamName = "minDistance";

	private readonly string maxDistanceParamName = "maxDistance";

	/// <summary>
	/// functionality is set before base.Awake, so it is in place when the base runs.
	/// </summary>
	protected override void Awake()
	{
		this.functionality = PerformanceFunctionality.CAMERA_SETTINGS;
		base.Awake();
	}

	/// <summary>
	/// The two keys are handled independently: a parsable minDistance alone still sets the start
	/// distance and returns true; the result is false only when neither key applies or the input is
	/// null or empty.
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
			float startDistance;
			if (parameters.TryGetValue(this.minDistanceParamName, out s) && float.TryParse(s, out startDistance))
			{
				UnityEngine.Debug.Log("SETTING fogStartDistance " + startDistance);
				RenderSettings.fogStartDistance = startDistance;
				result = true;
			}
			float endDistance;
			if (parameters.TryGetValue(this.maxDistanceParamName, out s) && float.TryParse(s, out endDistance))
			{
				UnityEngine.Debug.Log("SETTING fogStartDistance " + endDistance);
				RenderSettings.fogEndDistance = endDistance;
				result = true;
			}
		}
		return result;
	}

	/// <summary>
	/// An empty inspector array leaves the matching class or device array unassigned, and device
	/// entries are keyed by the device enum's name.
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
				// Both values are written with two decimals, so a minDistance of 15.5 is stored as
				// "15.50".
				this.localParameters.classParams[i].parameters[this.minDistanceParamName] = this.cameraClassParameters[i].minDistance.ToString("F2");
				this.localParameters.classParams[i].parameters[this.maxDistanceParamName] = this.cameraClassParameters[i].maxDistance.ToString("F2");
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
				this.localParameters.deviceParams[j].parameters[this.minDistanceParamName] = this.cameraDeviceParameters[j].minDistance.ToString("F2");
				this.localParameters.deviceParams[j].parameters[this.maxDistanceParamName] = this.cameraDeviceParameters[j].maxDistance.ToString("F2");
			}
		}
	}
}
