/*
 * Static facade over a lazily created singleton that wraps InControl devices as PluginInputDevice
 * objects, keeps the list of connected devices, and pushes the current ProfileState to each one.
 * The first access to any public property runs Initialize. Initialize loads the settings,
 * schedules the attachment of custom profiles, wraps the devices already present, subscribes to
 * attach and detach, raises ActiveDeviceChanged, and binds menu and scene events through
 * InputManagerBinding.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

namespace InputManagement
{
    public class InputManager
    {
        private static InputManager instance;

        /// <summary>
        /// Devices are added on attach and removed on detach.
        /// </summary>
        private List<IInputDevice> connectedDevices;

        private IInputDevice activeDevice;

        private InputManagerSettings settings;

        private InputMode inputMode;

        /// <summary>
        /// Starts at the enum's default value. Each newly connected device is given whatever value
        /// is stored here.
        /// </summary>
        private ProfileState profileState;

        private InputManager()
        {
            connectedDevices = new List<IInputDevice>();
            inputMode = InputManagement.InputMode.Everything;
        }

        private static InputManager Instance
        {
            get
            {
                // Initialize runs once, on the first property access.
                if (instance == null)
                {
                    instance = new InputManager();
                    instance.Initialize();
                }
                return instance;
            }
        }

        public static IInputDevice ActiveDevice
        {
            get { return Instance.activeDevice; }
        }

        public static List<IInputDevice> ConnectedDevices
        {
            get { return Instance.connectedDevices; }
        }

        public static InputMode InputMode
        {
            get { return Instance.inputMode; }
        }

        private void Initialize()
        {
            settings = InputManagerSettings.LoadSettings();
            AddCustomProfiles();
            foreach (InControl.InputDevice device in InControl.InputManager.Devices) OnDeviceConnected(new PluginInputDevice(device, settings));
            InControl.InputManager.OnDeviceAttached += device => OnDeviceConnected(new PluginInputDevice(device, settings));
            // Finds the wrapper by comparing the wrapped InControl device. The cast expects every
            // entry in the list to be a PluginInputDevice.
            InControl.InputManager.OnDeviceDetached += device => OnDeviceDisconnected(connectedDevices.Find(d => ((PluginInputDevice)d).Device == device));
            SetActiveDevice();
            InputManagerBinding.Bind();
        }

        private void SetActiveDevice()
        {
            OnActiveDeviceChanged(activeDevice);
        }

        private void AddCustomProfiles()
        {
            // InputManager is not a MonoBehaviour, so the coroutine runs on CoroutineHost.
            CoroutineHost.HostCoroutine(AddCustomProfilesCoroutine());
        }

        private IEnumerator AddCustomProfilesCoroutine()
        {
            yield return new WaitForEndOfFrame();

            foreach (CustomInControlProfile profile in settings.inControlSettings.customInControlProfiles)
            {
                if (profile.enabled)
                {
                    // A profile is attached only if it is enabled and either the game runs in the
                    // editor or the profile is not editor-only.
                    if (Application.isEditor || !profile.editorOnly)
                    {
                        AddCustomProfile(profile.profileClassName);
                    }
                }
            }
        }

        private void AddCustomProfile(string profileClassName)
        {
            InControl.InputManager.AttachCustomProfile(profileClassName);
        }

        public static void SetProfileState(ProfileState profileState)
        {
            // Reads the instance field directly, so the singleton must already exist. Passing the
            // same state again does nothing.
            if (instance.profileState != profileState)
            {
                if (ConnectedDevices != null)
                {
                    for (int i = 0; i < ConnectedDevices.Count; i++)
                    {
                        ConnectedDevices[i].SetProfileState(profileState);
                    }
                }
                instance.profileState = profileState;
            }
        }

        public static event Action<IInputDevice> DeviceConnected;

        private void OnDeviceConnected(IInputDevice inputDevice)
        {
            connectedDevices.Add(inputDevice);
            // The new device gets the current state, so it matches the devices connected earlier.
            inputDevice.SetProfileState(profileState);
            if (DeviceConnected != null)
                DeviceConnected(inputDevice);
        }

        public static event Action<IInputDevice> DeviceDisconnected;

        private void OnDeviceDisconnected(IInputDevice inputDevice)
        {
            connectedDevices.Remove(inputDevice);
            if (DeviceDisconnected != null)
                DeviceDisconnected(inputDevice);
        }

        public static event Action<IInputDevice> ActiveDeviceChanged;

        private void OnActiveDeviceChanged(IInputDevice inputDevice)
        {
            if (ActiveDeviceChanged != null)
                ActiveDeviceChanged(inputDevice);
        }
    }
}
