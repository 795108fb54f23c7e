using System;
using UnityEngine;

/// <summary>
/// Starts, once for the whole run, the services the game needs before its menu: the plug-in manager, the
/// device's performance class and the input devices. When they are ready it sets IsInitialized and raises
/// InitializedEvent.
/// </summary>
public class ApplicationInitialization : MonoBehaviour
{
	static ApplicationInitialization instance;
	bool initialized;

	public static event Action InitializedEvent;

	public static bool IsInitialized
	{
		get { return instance != null && instance.initialized; }
	}

	public static void InitInstance()
	{
		if (instance != null)
		{
			return;
		}
		GameObject go = new GameObject("ApplicationInitialization");
		DontDestroyOnLoad(go);
		go.AddComponent<ApplicationInitialization>();
	}

	void Awake()
	{
		instance = this;
		if (FindObjectOfType<PluginManager>() == null)
		{
			GameObject pluginManager = new GameObject("PluginManager");
			DontDestroyOnLoad(pluginManager);
			pluginManager.AddComponent<PluginManager>();
		}
		Debug.Log(InputManagement.InputManager.ConnectedDevices.Count + " input devices connected");
		// The device's performance class is settled once the plug-in manager is ready.
		Performance.DevicePerformance performance = Performance.DevicePerformance.Instance;
		if (performance.IsInitialized)
		{
			Initialized();
		}
		else
		{
			performance.PerformanceInitialized += Initialized;
		}
	}

	void Initialized()
	{
		Performance.DevicePerformance.Instance.PerformanceInitialized -= Initialized;
		initialized = true;
		if (InitializedEvent != null)
		{
			InitializedEvent();
		}
	}
}
