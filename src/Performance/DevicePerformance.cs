using System;
using System.Linq;
using UnityEngine;

namespace Performance
{
	/// <summary>
	/// Settles the device's performance class once the plug-in manager is ready: the first class whose list
	/// names the device (its family or its full identifier) in the remote parameter PERFORMANCE_CLASSES, or else
	/// in Resources/Performance/performanceClasses; a device no list names is Fast. Remote settings for each
	/// functionality come from the remote parameter of the functionality's name.
	/// </summary>
	public class DevicePerformance : MonoBehaviour
	{
		const string ClassesParameter = "PERFORMANCE_CLASSES";

		static DevicePerformance instance;

		public static DevicePerformance Instance
		{
			get
			{
				if (instance == null)
				{
					GameObject go = new GameObject("DevicePerformance");
					DontDestroyOnLoad(go);
					instance = go.AddComponent<DevicePerformance>();
				}
				return instance;
			}
		}

		public event Action PerformanceInitialized;
		public event Action PerformanceClassChanged;

		public bool IsInitialized { get; private set; }

		public DevicePerformanceClass PerformanceClass { get; private set; }

		void Awake()
		{
			instance = this;
			if (PluginManager.IsPluginManagerReady)
			{
				Initialize();
			}
			else
			{
				PluginManager.PluginManagerIsReadyEvent += Initialize;
			}
		}

		void OnDestroy()
		{
			PluginManager.PluginManagerIsReadyEvent -= Initialize;
		}

		void Initialize()
		{
			PluginManager.PluginManagerIsReadyEvent -= Initialize;
			TextAsset local = Resources.Load<TextAsset>("Performance/performanceClasses");
			PerformanceClassConfig config = PerformanceClassConfig.ParseFromString(PluginManager.GetRemoteParameter(ClassesParameter))
				?? PerformanceClassConfig.ParseFromString(local != null ? local.text : null);
			string model = SystemInfo.deviceModel;
			string family = GetCurrentStringIdentifier();
			PerformanceClassRecord record = config == null ? null
				: config.performanceClassDefinition.FirstOrDefault(r => r.deviceTypes.Contains(model) || r.deviceTypes.Contains(family));
			PerformanceClass = record != null ? record.performanceClass : DevicePerformanceClass.Fast;
			IsInitialized = true;
			if (PerformanceInitialized != null)
			{
				PerformanceInitialized();
			}
		}

		public void SetPerformanceClass(DevicePerformanceClass performanceClass)
		{
			PerformanceClass = performanceClass;
			if (PerformanceClassChanged != null)
			{
				PerformanceClassChanged();
			}
		}

		public bool ClassSlowerEqual(DevicePerformanceClass performanceClass)
		{
			return PerformanceClass <= performanceClass;
		}

		/// <summary>
		/// The device's family when it is a known one ("iPhone7" for "iPhone7,2"), otherwise its model as given.
		/// </summary>
		public string GetCurrentStringIdentifier()
		{
			string family = SystemInfo.deviceModel.Split(',')[0];
			return Enum.IsDefined(typeof(iOSDeviceType), family) ? family : SystemInfo.deviceModel;
		}

		public bool IsOpenGL1()
		{
			return SystemInfo.graphicsDeviceVersion.StartsWith("OpenGL ES 1");
		}

		/// <summary>
		/// The remote settings for the functionality, or null when the remote parameters define none.
		/// </summary>
		public DisabledFunctionalityParams GetRemoteSettings(PerformanceFunctionality functionality)
		{
			DisabledFunctionalityParams settings = DisabledFunctionalityParams.ParseFromString(PluginManager.GetRemoteParameter(functionality.ToString()));
			if (settings != null)
			{
				settings.functionalityType = functionality;
			}
			return settings;
		}

		public DisabledClassParam GetValueForCurrentClass(DisabledFunctionalityParams settings)
		{
			return settings == null || settings.classParams == null ? null
				: settings.classParams.FirstOrDefault(p => p.performanceClass == PerformanceClass);
		}
	}
}
