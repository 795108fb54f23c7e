using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The plug-in manager's core: the local parameters shipped with the game, the remote parameters of the
/// configuration server, readiness once both are in, and analytics events. A parameter that is not set reads
/// as an empty string, never null.
/// </summary>
public class PluginManager : MonoBehaviour
{
	static PluginManager instance;
	Dictionary<string, string> localParameters = new Dictionary<string, string>();
	Dictionary<string, string> remoteParameters = new Dictionary<string, string>();
	bool ready;

	public static event Action PluginManagerIsReadyEvent;

	public static bool IsPluginManagerReady
	{
		get { return instance != null && instance.ready; }
	}

	public static event Action<string[]> CheckAppsInstalledEvent;

	void Awake()
	{
		instance = this;
		TextAsset local = Resources.Load<TextAsset>("PluginManager/localParameters");
		localParameters = ParseParameters(local != null ? local.text : "");
		StartCoroutine(FetchRemoteParameters());
		new GameObject("PMFPS").AddComponent<PMFPS>().Initialize(transform);
		StartProviders();
	}

	/// <summary>
	/// Starts the ad providers listed in Resources/PluginManager/providers, a line each: tag, provider name,
	/// class name and keys (comma separated, or -).
	/// </summary>
	void StartProviders()
	{
		TextAsset list = Resources.Load<TextAsset>("PluginManager/providers");
		foreach (string line in (list != null ? list.text : "").Split('\n'))
		{
			string[] fields = line.Trim().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
			if (fields.Length < 4 || fields[0].StartsWith("#"))
			{
				continue;
			}
			var provider = new PMProvider { tag = fields[0], providerName = fields[1], className = fields[2], keys = fields[3] == "-" ? new string[0] : fields[3].Split(',') };
			Type type = provider.HaveAllFields() ? Type.GetType(provider.className) : null;
			if (type == null || !typeof(IProvider).IsAssignableFrom(type))
			{
				Debug.LogWarning("Provider " + provider.tag + " has no class " + provider.className);
				continue;
			}
			GameObject providerObject = new GameObject(provider.providerName);
			((IProvider)providerObject.AddComponent(type)).Initialize(transform, provider.keys);
			providerObject.SendMessage("InitializeOnStart", transform, SendMessageOptions.DontRequireReceiver);
		}
	}

	IEnumerator FetchRemoteParameters()
	{
		// The configuration arrives a frame later, as a server's answer would.
		yield return null;
		remoteParameters = ParseParameters(RemoteConfiguration.Download());
		ready = true;
		if (PluginManagerIsReadyEvent != null)
		{
			PluginManagerIsReadyEvent();
		}
		PluginAgents.PlatformPluginManager.OnConfigurationWasChanged();
	}

	/// <summary>
	/// Parameters are "KEY=VALUE" lines; lines starting with # are comments.
	/// </summary>
	static Dictionary<string, string> ParseParameters(string text)
	{
		var parameters = new Dictionary<string, string>();
		foreach (string line in text.Split('\n').Select(l => l.Trim()))
		{
			int separator = line.IndexOf('=');
			if (separator > 0 && !line.StartsWith("#"))
			{
				parameters[line.Substring(0, separator).Trim()] = line.Substring(separator + 1).Trim();
			}
		}
		return parameters;
	}

	static string Lookup(Func<PluginManager, Dictionary<string, string>> parameters, string key)
	{
		string value;
		return instance != null && parameters(instance).TryGetValue(key, out value) ? value : string.Empty;
	}

	public static string GetLocalParameter(string key)
	{
		return Lookup(p => p.localParameters, key);
	}

	public static string GetRemoteParameter(string key)
	{
		return Lookup(p => p.remoteParameters, key);
	}

	/// <summary>
	/// The remote value where the server sets one, otherwise the local one.
	/// </summary>
	public static string GetParameter(string key)
	{
		string remote = GetRemoteParameter(key);
		return remote != string.Empty ? remote : GetLocalParameter(key);
	}

	public static bool AppIsInstalled(string appId)
	{
		return NativeDevice.InstalledApps.Contains(appId);
	}

	/// <summary>
	/// Answers through CheckAppsInstalledEvent with those of the apps that are installed.
	/// </summary>
	public static void CheckThatAppsAreInstalled(string[] appIds)
	{
		if (CheckAppsInstalledEvent != null)
		{
			CheckAppsInstalledEvent(appIds.Where(AppIsInstalled).ToArray());
		}
	}

	public static void DisplayAppInStore(string appId, string campaign, string ownAppId)
	{
		NativeDevice.OpenStorePage(appId, campaign, ownAppId);
	}

	/// <summary>
	/// Reserves a square screen place, centred at x and y, for an interactive icon.
	/// </summary>
	public static void RegisterInteractiveIconPlace(int x, int y, float size)
	{
		NativeDevice.IconPlaces.Add(new Vector3(x, y, size));
	}

	public static void UnregisterInteractiveIconPlace(int x, int y, float size)
	{
		NativeDevice.IconPlaces.RemoveAll(place => place.x == x && place.y == y);
	}

	/// <summary>
	/// The analytics service is not rebuilt: its events are written to the log.
	/// </summary>
	public static void LogEvent(string eventName, Dictionary<string, string> parameters)
	{
		Debug.Log("Analytics event " + eventName + " " + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value).ToArray()));
	}
}
