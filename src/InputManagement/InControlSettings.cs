/*
 * Serializable settings that list custom InControl profile classes, with enabled and editor-only
 * flags, plus the alternative profiles for each device.
 */
using UnityEngine;
using System;

namespace InputManagement
{
    [Serializable]
    public class CustomInControlProfile
    {
        public string profileClassName;

        public bool editorOnly;

        public bool enabled = true;
    }

    [Serializable]
    public class InControlSettings
    {
        public CustomInControlProfile[] customInControlProfiles;

        public AlternativeDeviceProfiles[] alternativeDeviceProfiles;
    }
}
