/*
 * Chooses and persists the device quality class from defaults, remote parameters and saved
 * preferences. Init waits on two separate sources, DevicePerformance and PluginManager, either of
 * which may be ready already or signal later. Each handler sets its flag and calls
 * PartInitialized. Only when both flags are set does InitializeDone apply the saved class, start
 * saving later class changes and raise IsInitializedEvent. It also stores first-run and
 * low-quality-button states in PlayerPrefs.
 */
using UnityEngine;

namespace AndroidTools
{
    public class AndroidQualityChangeManager
    {
		/// <summary>
		/// PlayerPrefs keys for the first-run state, the low-quality button state and the saved
		/// quality class.
		/// </summary>
		string stringFirstRunFPSCheck = "FirstRunFPSCheck";
		string lowQualityButtonState = "LowQualityButtonState";
		string QualitySelected = "QualitySelected";

        private static AndroidQualityChangeManager instance;

        public float minFPSToMediumQuality { get; private set; }
        public float minFPSToChangeQuality { get; private set; }
		public float minFPSInMenuToSlowQuality { get; private set; }
		public float minFPSInMenuToMediumQuality { get; private set; }

        public int mediumQualityName { get; private set; }
		public int slowQualityName { get; private set; }

        public int maxPerformanceLevel { get; private set; }

        public bool doFPSMesurement { get; private set; }

		bool forceFPSMeasure;

		public int RAM_MemoryToSlowPerformance { get; private set; }
		public int RAM_MemoryToMediumPerformance { get; private set; }

		bool initializationPluginManager;
		bool initializationDevicePerformance;
		int currentQuality;

		public bool isInitialized { get; private set; }

		/// <summary>
		/// A lazily created plain object, not a MonoBehaviour, shared by every caller.
		/// </summary>
		public static AndroidQualityChangeManager Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new AndroidQualityChangeManager();
				}
				return instance;
			}
		}

		public virtual void OnInit()
		{
			if(IsInitializedEvent != null)
			{
				IsInitializedEvent();
			}
		}

		public event System.Action IsInitializedEvent;

		public void Init()
		{
			isInitialized = false;

			// Defaults are set before any reading, so remote values in UpdateParameters override
			// them, and a parameter that is absent keeps its default.
			SetupStandardValues();

			if (Performance.DevicePerformance.Instance.IsInitialized)
				DevicePerformanceInitialized();
			else
				Performance.DevicePerformance.Instance.PerformanceInitialized += DevicePerformanceInitialized;

			if (PluginManager.IsPluginManagerReady)
				UpdateParameters();
			else
				PluginManager.PluginManagerIsReadyEvent += UpdateParameters;
		}

		void SetupStandardValues()
		{
			minFPSToChangeQuality = 35;
			minFPSToMediumQuality = 45;
			mediumQualityName = (int)Performance.DevicePerformanceClass.Medium_Slow;
			slowQualityName = (int)Performance.DevicePerformanceClass.Slow;
			doFPSMesurement = false;
			minFPSInMenuToSlowQuality = 30;
			minFPSInMenuToMediumQuality = 45;
			RAM_MemoryToSlowPerformance = 1400;
			RAM_MemoryToMediumPerformance = 2200;
		}

		internal void UpdateParameters()
		{
			minFPSToChangeQuality = ReadFloatParameter("MIN_FPS_TO_CHANGE_QUALITY", minFPSToChangeQuality);
			RAM_MemoryToSlowPerformance = ReadIntParameter("RAM_MEMORY_TO_SLOW_PERFORMANCE", RAM_MemoryToSlowPerformance);
			RAM_MemoryToMediumPerformance = ReadIntParameter("RAM_MEMORY_TO_MEDIUM_PERFORMANCE", RAM_MemoryToMediumPerformance);
			// FORCE_FPS_MEASURE makes RunFPSMesurement return true on every launch, not only on
			// the first run.
			ReadBoolParameter("FORCE_FPS_MEASURE", out forceFPSMeasure);

			initializationPluginManager = true;

			PartInitialized();
		}

		void PartInitialized()
		{
			isInitialized = initializationPluginManager && initializationDevicePerformance;
			if(isInitialized)
			{
				InitializeDone();
			}
		}

		void InitializeDone()
		{
			// Applies the saved class only when it differs from the current one, then subscribes
			// so that any later change is saved, including one made by FPSQualityChanger.
			if((int)Performance.DevicePerformance.Instance.PerformanceClass != currentQuality)
			{
				Performance.DevicePerformance.Instance.SetPerformanceClass((Performance.DevicePerformanceClass)currentQuality);
			}
			Performance.DevicePerformance.Instance.PerformanceClassChanged += PerformanceClassChangedHandler;
			OnInit();
		}

		void DevicePerformanceInitialized()
		{
			Performance.DevicePerformance.Instance.PerformanceInitialized -= DevicePerformanceInitialized;

			// A stored value of -1 means no quality has been saved yet. The first choice is the
			// slow class on slow devices, otherwise the fast one, and it is saved at once.
			currentQuality = PlayerPrefs.GetInt(QualitySelected, -1);
			if(currentQuality == -1)
			{
				if(Performance.DevicePerformance.Instance.ClassSlowerEqual(Performance.DevicePerformanceClass.Slow))
					currentQuality = slowQualityName;
				else
					currentQuality = (int)Performance.DevicePerformanceClass.Fast;
				
				PlayerPrefs.SetInt(QualitySelected, currentQuality);
			}
			initializationDevicePerformance = true;

			PartInitialized();
		}

		void PerformanceClassChangedHandler()
		{
			currentQuality = (int)Performance.DevicePerformance.Instance.PerformanceClass;
			PlayerPrefs.SetInt(QualitySelected, currentQuality);
		}

        float ReadFloatParameter(string parameterName, float startValue)
        {
            float value = startValue;

            // An empty remote value keeps startValue. A non-empty one that fails to parse leaves
            // 0, because TryParse writes its out value either way.
            if (PluginManager.GetRemoteParameter(parameterName) != string.Empty)
                float.TryParse(PluginManager.GetRemoteParameter(parameterName), out value);

            return value;
        }

        int ReadIntParameter(string parameterName, int startValue)
        {
            int value = startValue;

            if (PluginManager.GetRemoteParameter(parameterName) != string.Empty)
                int.TryParse(PluginManager.GetRemoteParameter(parameterName), out value);

            return value;
        }

        void ReadBoolParameter(string parameterName, out bool valueToChange)
        {
            // Only a case-insensitive TRUE yields true; anything else, including an empty value,
            // yields false.
            valueToChange = PluginManager.GetRemoteParameter(parameterName).ToUpper() == "TRUE";
        }

        internal bool RunFPSMesurement()
        {
            // Measures when config forces it or while the stored first-run state is FirstRun.
            return doFPSMesurement || forceFPSMeasure || GetFirstRunState() == FirstRunState.FirstRun;
        }

        internal FirstRunState GetFirstRunState()
        {
			return (FirstRunState)PlayerPrefs.GetInt(stringFirstRunFPSCheck, 0);
        }

        internal void ChangeFirstRunState(FirstRunState state)
        {
			PlayerPrefs.SetInt(stringFirstRunFPSCheck, (int)state);
        }

        internal void ChangeLowQualityButtonState(ButtonQualityState state)
        {
			PlayerPrefs.SetInt(lowQualityButtonState, (int)state);
        }

        internal ButtonQualityState GetLowQualityButtonState()
        {
			// Returns -1 cast to ButtonQualityState when nothing has been stored.
			return (ButtonQualityState)PlayerPrefs.GetInt(lowQualityButtonState, -1);
        }
    }
}
