// Stand-in for the InControl input plug-in: the input devices attached (a host or a test attaches them), each
// with the name of the profile that maps its controls, and the custom profiles the game registers.
using System;
using System.Collections.Generic;

namespace InControl
{
    public class InputDevice
    {
        public string Name { get; private set; }
        public string ProfileName { get; set; }
        public InputDevice(string name) { Name = name; }
    }

    public static class InputManager
    {
        public static readonly List<InputDevice> Devices = new List<InputDevice>();
        public static readonly List<string> CustomProfiles = new List<string>();
        public static event Action<InputDevice> OnDeviceAttached;
        public static event Action<InputDevice> OnDeviceDetached;

        public static void AttachDevice(InputDevice device)
        {
            Devices.Add(device);
            OnDeviceAttached?.Invoke(device);
        }

        public static void DetachDevice(InputDevice device)
        {
            Devices.Remove(device);
            OnDeviceDetached?.Invoke(device);
        }

        public static void AttachCustomProfile(string profileClassName)
        {
            if (!CustomProfiles.Contains(profileClassName)) CustomProfiles.Add(profileClassName);
        }
    }
}
