/*
 * Exposes device, app and platform queries as static methods that return fixed values. The
 * identifier getters store their value in static fields on the first call outside the editor; in
 * the editor they return the same constant without storing it. GetValtaroId derives an id by
 * hashing the bundle identifier with GetAdvertisingId, or takes GetIdForVendor for one bundle
 * identifier. GetPlistDict parses the string from _GetPlist into key/value pairs and records any
 * appId value in a public static field.
 */
using UnityEngine;
using Prime31;
using System.Collections.Generic;
using PM.Utils;
using ValvitixExtension;

namespace PM.Utils
{
	/// <summary>
	/// Of these values, GetDeviceType only ever returns Unknown.
	/// </summary>
	public enum PMDeviceType
	{
		Handset,
		Tablet,
		Unknown
	}	

	public class PMNativeUtils : AbstractManager
	{
		/// <summary>
		/// Created on first use by GetInstance; its GameObject, held in go, is kept across scene
		/// loads.
		/// </summary>
		private static PMNativeUtils instance;
		private static GameObject go;

		/// <summary>
		/// A null value means the field has not been computed yet; the editor paths of
		/// GetIdForVendor, GetAdvertisingId and GetDeviceTypeString return before filling it.
		/// </summary>
		private static string idForVendor;
		private static string valtaroId;
		private static string advertisingId;
		private static string deviceType;
		private static string deviceTypeString;
		/// <summary>
		/// Set only by GetPlistDict when it finds an "appId" key, and stays null until then.
		/// </summary>
		public static string appId;

		#region TEMPLATE
		private static string _GetMCC() {
			return string.Empty;
		}

		private static void _PMClearNotifications()
		{
		}

		private static string _GetAppVersion()
		{
			return "-1";
		}
		private static string _GetBuildVersion()
		{
			return "-1";
		}
		
		private static string _GetBundleIdentifier()
		{
			return string.Empty;
		}
		
		/// <summary>
		/// Returns an empty string, which GetPlistDict turns into an empty dictionary.
		/// </summary>
		private static string _GetPlist(string filename)
		{
			return string.Empty;
		}
		
		private static bool _CanShowAppstoreInWindow()
		{
			return false;
		}
		
		private static float _GetOSVersion()
		{
			return 1.0f;
		}
		
		private static string _GetOSVersionString()
		{
			return "1";
		}

        private static string _GetAppstoreLang()
        {
            return "US";
        }

        private static string _GetDeviceLang()
        {
            return "en";
        }
        
        private static bool _HasApp(string productName)
        {
            return false;
        }
        
        private static bool _HasAppByScheme(string schemeName)
        {
            return false;
        }
        
        private static bool _HasAppById(string appId)
        {
            return false;
        }
        
        private static string _GetDeviceType()
        {
            return string.Empty;
        }
        
        private static string _GetDeviceTypeString()
        {
            return string.Empty;
        }
        
        private static int _GetFPS()
        {
            return -1;
        }

		private static string _GetAdvertisingId()
		{
			return string.Empty;
		}

		private static string _GetIdForVendor()
		{
			return string.Empty;
		}
        
        private static bool _IsLimitedAdTracking()	
        {
            return false;
        }

        private static string _GetDocumentsPath()
        {
            return string.Empty;
        }
        
        private static void _CopyToClipboard(string clipboard)
        {
        }
        
        private static string _PasteFromClipboard()
        {
            return string.Empty;
        }
        
        private static void _FunWithViews()
        {
        }
		private static bool _IsWhatsAppAvailable()
		{
			return false;
		}
		
		private static void _SendWhatsAppMessage(string message)
		{
		}
		
		private static bool _PMIsTablet()
		{
			return true;
		}		
		
		private static string _GetReceiptPath()
		{
			return string.Empty;
		}
		
		private static string _GetReceipt()
		{
			return string.Empty;
        }

        public static string GetReceipt()
        {
            return string.Empty;
        }


        public static string GetReceiptPath()
        {
            return string.Empty;
        }

        public static string GetMCC()
        {
            if (Application.isEditor)
                return string.Empty;

            return string.Empty;
        }
        
        public static bool IsTablet()
        {
			if (Application.isEditor)
				return true;

			return true;
		}
		#endregion
        
		#region API

		public static void PMClearLocalNotifications()
		{
		}

		public static bool IsWhatsAppAvailable()
		{
			if (Application.isEditor)
				return false;

			return false;
		}
		
		public static void SendWhatsAppMessage(string message)
		{
			if (Application.isEditor)
				return;
		}

        public static void FunWithViews()
        {
			if (Application.isEditor)
				return;
        }
        
        public static string PasteFromClipboard()
        {
			if (Application.isEditor)
				return string.Empty;

            Debug.Log("PasteFromClipboard NOT SUPPORTED ON THAT PLATFORM");
			return string.Empty;            
        }

        public static int GetFPS()
        {
			if (Application.isEditor)
				return 0;

            Debug.LogWarning("GetFPS not available on android device");
            return 0;
        }

		/// <summary>
		/// In the editor, the constant is returned before the log call, so nothing is logged there.
		/// Outside the editor, the first call stores the constant and every later call goes
		/// straight to logging.
		/// </summary>
		public static string GetIdForVendor()
		{
			if (idForVendor == null) 
			{
				if (Application.isEditor)
					return "ABBA";

				idForVendor = "ABBA";
			}
			
			if (PMLogger.DEBUG)
				PMLogger.Log("ID FOR VENDOR=" + idForVendor, PMLogLevel.LOW);

			return idForVendor;
		}	

		/// <summary>
		/// The result is computed once and cached in valtaroId on every path, including the editor.
		/// </summary>
		public static string GetValtaroId()
		{
			if (valtaroId == null) 
			{
				string bundleId = Application.identifier;

				// For this one bundle identifier, the vendor id is used directly with no hashing.
				if (bundleId == "com.valtarogames.DancingBall")
				{
					valtaroId = GetIdForVendor();
				}
				else
				{
					// The first hash mixes the full bundle identifier with the advertising id, so
					// a change in either changes the final id.
					string hash = PMIOSApplicationInfo.CreateMD5(bundleId + GetAdvertisingId());
					// cut bundleId
					var sBundle = bundleId.SplitWithoutEmpty ('.');

					// For example, "x.y.z" is cut to "x.y" before the second hash; an identifier
					// with fewer than two segments is used whole.
					if (sBundle.Length >= 2)
						bundleId = sBundle [0] + "." + sBundle [1];

					// The second hash combines the shortened identifier with the first hash, and
					// the result is cached for the rest of the process.
					valtaroId = PMIOSApplicationInfo.CreateMD5(bundleId + hash);
					
				}
			}
			
			if (PMLogger.DEBUG)
				PMLogger.Log("PMNativeUtils :: GetValtaroId :: " + valtaroId);

			return valtaroId;
		}
		
		public static bool IsLimitedAdTracking()
        {
			return false;
		}

		/// <summary>
		/// Uses the same caching as GetIdForVendor: in the editor the constant is returned unstored
		/// and unlogged.
		/// </summary>
		public static string GetAdvertisingId()
		{
			if (advertisingId == null) 
			{
				if (Application.isEditor)
					return "ABBA";

				advertisingId = "ABBA";
			}
			
			if (PMLogger.DEBUG)
				PMLogger.Log("ADVERTISING_ID=" + advertisingId, PMLogLevel.LOW);

			return advertisingId;
		}

		public static string GetDeviceTypeString()
		{
			if (deviceTypeString == null)
			{
				if (Application.isEditor)
					return "Unknown";

				deviceTypeString = "Unknown";
			}

			return deviceTypeString;
		}


        /// <summary>
        /// Both paths return PMDeviceType.Unknown; outside the editor, the first call also stores
        /// "Unknown" in deviceType.
        /// </summary>
        public static PMDeviceType GetDeviceType()
        {
            if (deviceType == null)
            {
                if (Application.isEditor)
                    return PMDeviceType.Unknown;

                deviceType = "Unknown";
            }

			return PMDeviceType.Unknown;
        }

        public static bool IsOpenGL2Enabled()
        {
			if (Application.isEditor)
				return true;

			return true;
        }

		public static bool HasAppInstalledById (string appId)
		{
			return false;
		}

		public static bool HasAppInstalledByScheme (string schemeName)
		{
			return false;
		}

		public static bool HasAppInstalled (string productName)
		{
			return false;
		}

		public static string GetAppstoreLang()
		{
			return "US";
		}

		/// <summary>
		/// Returns upper-case "EN", while the private _GetDeviceLang returns "en".
		/// </summary>
		public static string GetDeviceLang()
		{
			return "EN";
		}

		public static float GetOSVersion()
		{
			return 4.6f;
		}

		public static string GetOSVersionString()
		{
			// Returns Unity's engine version string, not a value read from the operating system.
			return Application.unityVersion;
		}

        /// <summary>
        /// The first call creates a GameObject carrying a PMNativeUtils component and marks it
        /// DontDestroyOnLoad; later calls reuse that same instance.
        /// </summary>
        private static PMNativeUtils GetInstance()
        {
            if (instance == null)
            {
                go = new GameObject();
                instance = go.AddComponent<PMNativeUtils>();
                DontDestroyOnLoad(go);
            }

            return instance;
        }
		
		public static bool CanShowAppstoreInWindow()
		{
			if (Application.isEditor)
				return false;

            Debug.Log("PMNativeUtils CanShowAppstoreInWindow");
            return false;
		}

		public static string GetBundleIdentifier()
		{
            return "com.ValvitixMedia.NewPluginManager";
        }
		
		public static string GetAppVersion()
		{
            return "1.0";
        }
		
		public static string GetBuildVersion()
		{
			return "1.0";
		}
        
        public static Dictionary<string, string> GetPlistDict(string filename)
		{
			Dictionary<string, string> plistDict = new Dictionary<string, string>();
			
			string plistString = _GetPlist(filename);
			
			// Entries alternate as key, value, key, value, separated by "<;;;>";
			// StringSplitOptions.None keeps empty entries so that keys and values stay paired by
			// position.
			string[] entries = plistString.Split(new string[]{"<;;;>"}, System.StringSplitOptions.None);
			
			// Stepping by two while i + 1 < Length drops a trailing key that has no value; empty
			// input splits into one empty entry, so the loop never runs.
			for (int i = 0; i + 1 < entries.Length; i += 2)
			{
				Debug.Log(entries[i] + " === " + entries[i + 1]);
				// Keys and values are trimmed, and Dictionary.Add throws ArgumentException on a
				// repeated trimmed key. For example, "appId<;;;> 42 " yields appId → "42" and also
				// sets the appId field.
				plistDict.Add(entries[i].Trim(), entries[i + 1].Trim());

				if (entries[i].Trim() == "appId")
				{
					appId = entries[i + 1].Trim();
				}
			}
			
			return plistDict;
		}
		
		public static float GetFreeVirtualMemory()
		{
			return 0.0f;
		}
		
		public static float GetTotalUsedMemory()
		{
			return 0.0f;
		}
		
		public static float GetAppUsedMemory()
		{
			return 0.0f;
		}
		#endregion
	}
	
}
