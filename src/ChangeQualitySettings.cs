/*
 * Selects a Unity quality level by name for the current device or performance class. Awake waits
 * until ApplicationInitialization reports it is initialized. It then fixes functionality to
 * QUALITY_SETTINGS, sets a 60 fps target frame rate and runs the base Awake. Local parameters are
 * built from the two inspector arrays under the key "quality". SetParameters switches to the level
 * in QualitySettings.names whose name matches.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Performance;

public class ChangeQualitySettings : ChangeParametersOnTargetPerformanceBaseClass {
	[Serializable]
	public class QualityClassChange
	{
		public DevicePerformanceClass devicePerformance;
		public string qualitySettingName;
	}

	[Serializable]
	public class QualityDeviceChange
	{
		public iOSDeviceType deviceType;
		public string qualitySettingName;
	}

	public QualityClassChange[] qualityClass;
	public QualityDeviceChange[] qualityDevices;

	private readonly string qualityParamName = "quality";

#region implemented abstract members of ChangeParametersOnTargetPerformanceBaseClass

	protected override void Awake ()
	{
		if(ApplicationInitialization.IsInitialized)
		{
			InitQuality();
		}else{
			// InitQuality removes itself from the event, so it runs only once even if the event
			// fires again.
			ApplicationInitialization.InitializedEvent+=InitQuality;
		}
	}

	private void InitQuality()
	{
		ApplicationInitialization.InitializedEvent-=InitQuality;
		// This replaces any inspector value, so the base class always looks up remote settings for
		// QUALITY_SETTINGS.
		functionality = PerformanceFunctionality.QUALITY_SETTINGS;
		Application.targetFrameRate = 60;
		base.Awake ();
	}

	protected override bool SetParameters(Dictionary<string, string> parameters)
	{
		bool computed = false;
		
		string qualitySetting = String.Empty;
		if(parameters!=null && parameters.Count>0 && parameters.TryGetValue(qualityParamName,out qualitySetting)){
			// This is true as soon as the key exists, even if no quality level has that name. A
			// device entry naming a level missing from QualitySettings.names changes nothing and
			// also stops the class fallback.
			computed = true;
			// Names are compared exactly, including case. The first matching index is used.
			for (int i = 0; i < QualitySettings.names.Length; i++) {
				
				if(QualitySettings.names[i]==qualitySetting){
					Debug.Log("[ MORVEN ] >>> : Setting Quality to: "+qualitySetting);
					QualitySettings.SetQualityLevel(i);
					
					break;
				}
			}
		}
		return computed;
	}
	
	protected override void InitFunctionalityParams (PerformanceFunctionality func)
	{
		localParameters = new DisabledFunctionalityParams();
		// The type is fixed here whatever func is passed.
		localParameters.functionalityType = PerformanceFunctionality.QUALITY_SETTINGS;
		if(qualityClass.Length>0)
		{
			localParameters.classParams = new DisabledClassParam[qualityClass.Length];
			for (int i = 0; i < qualityClass.Length; i++)
			{
				localParameters.classParams[i] = new DisabledClassParam();
				localParameters.classParams[i].performanceClass = qualityClass[i].devicePerformance;
				localParameters.classParams[i].parameters = new Dictionary<string, string>();
				localParameters.classParams[i].parameters[qualityParamName] = qualityClass[i].qualitySettingName;
				
			}
		}
		if(qualityDevices.Length>0)
		{
			localParameters.deviceParams = new DisabledDeviceParam[qualityDevices.Length];
			for (int i = 0; i < qualityDevices.Length; i++)
			{
				localParameters.deviceParams[i] = new DisabledDeviceParam();
				localParameters.deviceParams[i].deviceIdentifier = qualityDevices[i].deviceType.ToString();
				localParameters.deviceParams[i].parameters = new Dictionary<string, string>();
				localParameters.deviceParams[i].parameters[qualityParamName] = qualityDevices[i].qualitySettingName;
				
			}
		}
	}

#endregion

}
