/*
 * Abstract base that applies performance-dependent settings chosen either per device or per
 * performance class. Awake subscribes to DevicePerformance's initialization and class-change
 * events, and applies at once if DevicePerformance is already initialized. Each apply first
 * rebuilds the local parameters, then picks a device-level entry from the remote settings if those
 * define devices, otherwise from the local ones. If no device entry exists, or SetParameters
 * returns false, it falls back to a class-level entry chosen the same way. Subclasses must fill
 * localParameters in InitFunctionalityParams, and should return true from SetParameters only when
 * the setting counts as applied.
 */
using UnityEngine;
using System.Collections.Generic;
using Performance;

public abstract class ChangeParametersOnTargetPerformanceBaseClass : MonoBehaviour {

	public PerformanceFunctionality functionality;
	protected DisabledFunctionalityParams localParameters;
	protected abstract bool SetParameters(Dictionary<string,string> parameters);
	protected abstract void InitFunctionalityParams(PerformanceFunctionality func);

	/// <summary>
	/// This is virtual so subclasses can postpone the subscription by overriding Awake and calling
	/// base.Awake later, as ChangeQualitySettings and ChangeShadersOnTargetPerformance do.
	/// </summary>
	protected virtual void Awake()
	{

		DevicePerformance.Instance.PerformanceInitialized += HandlePerformanceInitializedEvent;
		DevicePerformance.Instance.PerformanceClassChanged += HandlePerformanceClassChanged;
		if(DevicePerformance.Instance.IsInitialized)
		{
			ChangeParameters(functionality);			
		}
	}

	protected virtual void OnDestroy()
	{
		DevicePerformance.Instance.PerformanceInitialized -= HandlePerformanceInitializedEvent;
		DevicePerformance.Instance.PerformanceClassChanged -= HandlePerformanceClassChanged;
	}

	protected virtual void HandlePerformanceClassChanged()
	{
		ChangeParameters(functionality);
	}
	
	private void HandlePerformanceInitializedEvent ()
	{
		ChangeParameters(functionality);
	}

	private void ChangeParameters(PerformanceFunctionality func)
	{
		// This must come first, because localParameters is read just below and may be null before
		// the first call.
		InitFunctionalityParams(func);
		bool settingGiven = false;
		DisabledFunctionalityParams remoteParams = DevicePerformance.Instance.GetRemoteSettings(func);
		DisabledDeviceParam deviceParam = null;
		// Remote settings replace local ones per level, not as a whole. Remote settings with
		// devices but no classes give a remote device entry but a local class entry.
		if(remoteParams!=null && remoteParams.DevicesDefined){
			deviceParam = remoteParams.GetParamsForCurrentDevice();
		}else{
			deviceParam = localParameters.GetParamsForCurrentDevice();
		}

		if(deviceParam != null){
			settingGiven = SetParameters(deviceParam.parameters);
		}
		// The class-level fallback runs only when the device-level entry is missing or was not
		// applied.
		if(!settingGiven){
			DisabledClassParam classParam = null;
			//remote parameters defined, and class params are -not null
			if(remoteParams!=null && remoteParams.ClassDefined){
				classParam = DevicePerformance.Instance.GetValueForCurrentClass(remoteParams);
			}else{
				classParam = DevicePerformance.Instance.GetValueForCurrentClass(localParameters);
			}
			
			if(classParam!=null)
			{
				// The result of this class-level call is not used, since there is no further
				// fallback.
				SetParameters(classParam.parameters);
			}
		}
	}
}
