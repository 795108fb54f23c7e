/*
 * Serializable settings that list, for a device name, which profile name it uses for each
 * ProfileState.
 */
using UnityEngine;
using System;

namespace InputManagement
{
    [Serializable]
    public class AlternativeDeviceProfiles
    {
        public string deviceName;

        public AlternativeProfileConfiguration[] deviceProfilesConfiguration;
    }

    [Serializable]
    public class AlternativeProfileConfiguration
    {
        public ProfileState profileState;

        public string profileName;
    }
}
