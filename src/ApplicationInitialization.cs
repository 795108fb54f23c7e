using System;
using UnityEngine;

/// <summary>
/// Starts, once for the whole run, the services the game needs before its menu: the plug-in manager. When they
/// are ready it sets IsInitialized and raises InitializedEvent.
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
		if (PluginManager.IsPluginManagerReady)
		{
			Initialized();
		}
		else
		{
			PluginManager.PluginManagerIsReadyEvent += Initialized;
		}
	}

	void Initialized()
	{
		PluginManager.PluginManagerIsReadyEvent -= Initialized;
		initialized = true;
		if (InitializedEvent != null)
		{
			InitializedEvent();
		}
	}
}
