// Stand-in for the device's native side that PluginManager calls: the installed apps (none, unless a test
// installs some), the store page, and the screen places that interactive icons reserve.
using System.Collections.Generic;
using UnityEngine;

public static class NativeDevice
{
	public static readonly HashSet<string> InstalledApps = new HashSet<string>();
	public static readonly List<Vector3> IconPlaces = new List<Vector3>();

	public static void OpenStorePage(string appId, string campaign, string referrerAppId)
	{
		Debug.Log("Store page of " + appId + " opened (campaign " + campaign + ", from " + referrerAppId + ")");
	}
}
