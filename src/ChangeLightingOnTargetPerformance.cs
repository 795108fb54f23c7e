/*
 * Reads a lighting type name from a parameter dictionary and turns on only the scene objects
 * tagged with that type, turning the rest off. LightingType.None turns every listed object off.
 * InitFunctionalityParams turns the per-class and per-device inspector lists into a
 * DisabledFunctionalityParams, and the base class picks the entry for the current device from it.
 * Both methods use the same key, functionality.ToString().ToLower(), so every value written here
 * is one SetParameters can read.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using Performance;

public class ChangeLightingOnTargetPerformance : ChangeParametersOnTargetPerformanceBaseClass {

	[Serializable]
	public class LightingHelperClass
	{
		public LightingType lightingType;
		public GameObject lightingObject;
		
	}
	public List<PerClassLighting> perClassParams = new List<PerClassLighting>();
	public List<PerDeviceLighting> perDeviceParams = new List<PerDeviceLighting>();

	public List<LightingHelperClass> lightingObjects = new List<LightingHelperClass>();

	protected override bool SetParameters(Dictionary<string, string> parameters)
	{
		bool result = false;
		if(parameters!=null && parameters.Count>0)
		{
			Debug.Log("LightingParameters.Count : "+parameters.Count);
			string lighting = string.Empty;
			// Enum.IsDefined with a string needs an exact, case-sensitive member name. A missing
			// key or an unknown name leaves every object as it is and returns false, so the base
			// class then tries the class-level entry.
			if(parameters.TryGetValue(functionality.ToString().ToLower(),out lighting) && Enum.IsDefined(typeof(LightingType),lighting))
			{
				LightingType lightingType = (LightingType)Enum.Parse(typeof(LightingType),lighting);
				if(lightingType == LightingType.None)
				{
					for (int i = 0; i < lightingObjects.Count; i++) 
					{
						if(lightingObjects[i].lightingObject!=null)
						{
							lightingObjects[i].lightingObject.SetActive(false);
						}
					}
				}
				else{
					// Every entry whose type matches is switched on, so several objects can share
					// one lighting type. Entries with a null object are skipped in both branches.
					for (int i = 0; i < lightingObjects.Count; i++) {
						if(lightingObjects[i].lightingType != lightingType)
						{
							if(lightingObjects[i].lightingObject!=null)
							{
								lightingObjects[i].lightingObject.SetActive(false);
							}
						}
						else{
							if(lightingObjects[i].lightingObject!=null)
							{
								lightingObjects[i].lightingObject.SetActive(true);
							}
						}
					}
				}
				// This is true once the name is valid, even if no listed object had that type.
				result = true;

			}
		}
		return result;
	}
	
	/// <summary>
	/// This runs again on every ChangeParameters call, so inspector edits are picked up. When a
	/// list is empty, its array keeps whatever the DisabledFunctionalityParams constructor left
	/// there.
	/// </summary>
	protected override void InitFunctionalityParams(PerformanceFunctionality func)
	{
		localParameters = new DisabledFunctionalityParams();
		localParameters.functionalityType = func;
		if(perClassParams.Count>0)
		{
			localParameters.classParams = new DisabledClassParam[perClassParams.Count];
			for (int i = 0; i < perClassParams.Count; i++)
			{
				localParameters.classParams[i] = new DisabledClassParam();
				localParameters.classParams[i].performanceClass = perClassParams[i].devicePerformanceClass;
				localParameters.classParams[i].parameters = new Dictionary<string, string>();
				localParameters.classParams[i].parameters[func.ToString().ToLower()] = perClassParams[i].lightingType.ToString();
				
			}
		}
		if(perDeviceParams.Count>0)
		{
			localParameters.deviceParams = new DisabledDeviceParam[perDeviceParams.Count];
			for (int i = 0; i < perDeviceParams.Count; i++)
			{
				localParameters.deviceParams[i] = new DisabledDeviceParam();
				// The device identifier is the enum member name of deviceType, stored as a string.
				localParameters.deviceParams[i].deviceIdentifier = perDeviceParams[i].deviceType.ToString();
				localParameters.deviceParams[i].parameters = new Dictionary<string, string>();
				localParameters.deviceParams[i].parameters[func.ToString().ToLower()] = perDeviceParams[i].lightingType.ToString();
				
			}
		}
	}
	
}
