/*
 * Maps iOS device types to named Unity quality levels. InitFunctionalityParams turns the
 * inspector-filled DevicesClass array into one DisabledDeviceParam per entry, with the quality
 * name stored under the "quality" key. SetParameters reads a dictionary with that same key and
 * switches to the quality level whose name matches.
 */
using ParkingGame;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ParkingGame.HUDScaler {
public class HookBehaviour : ChangeParametersOnTargetPerformanceBaseClass
{
    [Serializable]
    public class QualityDeviceChange
    {
        public Performance.iOSDeviceType deviceType;
        public string qualitySettingName;
    }

    public HookBehaviour.QualityDeviceChange[] DevicesClass;

    /// <summary>
    /// Both methods use this key, so changing it changes what each one writes and reads.
    /// </summary>
    private readonly string qualityParamName = "quality";

    protected override bool SetParameters( Dictionary<string, string> parameters )
    {
        bool retVal = false;

        if ( parameters != null && parameters.Count > 0 )
        {
            string quality;
            // The return value is true whenever the key is present, even if no quality level then
            // matches. For example, with levels {"Low","High"}, "Medium" changes nothing but still
            // returns true.
            if ( parameters.TryGetValue( qualityParamName, out quality ) )
            {
                retVal = true;
                for ( int i = 0; i < QualitySettings.names.Length; i++ )
                {
                    // The name match is exact and case-sensitive. With levels {"Low","High"},
                    // "High" selects index 1.
                    if ( QualitySettings.names[i] == quality )
                    {
                        Debug.Log( "[ DEV ] >>> : Setting Quality to: " + quality );
                        QualitySettings.SetQualityLevel( i );
                        break;
                    }
                }
            }
        }
        return ( retVal );
    }


    protected override void InitFunctionalityParams( Performance.PerformanceFunctionality func )
    {
        localParameters = new Performance.DisabledFunctionalityParams();
        localParameters.functionalityType = Performance.PerformanceFunctionality.QUALITY_SETTINGS;
        // With an empty array, deviceParams is left as the new DisabledFunctionalityParams set it.
        if ( DevicesClass.Length > 0 )
        {
            localParameters.deviceParams = new Performance.DisabledDeviceParam[DevicesClass.Length];

            for ( int ii = 0; ii < DevicesClass.Length; ii++ )
            {
                localParameters.deviceParams[ii] = new Performance.DisabledDeviceParam();
                // The identifier is the enum member's name, so renaming an enum member changes the
                // string it is matched by.
                localParameters.deviceParams[ii].deviceIdentifier = DevicesClass[ii].deviceType.ToString();
                localParameters.deviceParams[ii].parameters = new Dictionary<string, string>();
                localParameters.deviceParams[ii].parameters[qualityParamName] = DevicesClass[ii].qualitySettingName;
            }
        }
    }
}
} // ParkingGame.HUDScaler
