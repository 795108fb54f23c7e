/*
 * Settings asset holding the InControl and LAN controller settings. It is loaded through the
 * ScriptableObjectSettings base with the file name InputManagerSettings and the subdirectory
 * InputManager/.
 */
using UnityEngine;
using DataManagement;

namespace InputManagement
{
    public class InputManagerSettings : ScriptableObjectSettings
    {
        private const string fileName = "InputManagerSettings";
        private const string fileSubdirectory = "InputManager/";

        public InControlSettings inControlSettings;

        public LanControllerSettings lanContollerSettings;

        public static InputManagerSettings LoadSettings()
        {
            return LoadSettingsResource<InputManagerSettings>(fileName, fileSubdirectory);
        }
    }
}
