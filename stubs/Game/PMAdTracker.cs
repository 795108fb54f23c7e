// Stand-in for the ad-tracking service and the link opener: displays, clicks and opened links are written to
// the log.
using UnityEngine;

public class PMAdTracker
{
	public static readonly PMAdTracker instance = new PMAdTracker();

	public void TrackDisplay(string provider, PMAdType type, string appId, string variant, string extra)
	{
		Debug.Log("Ad display tracked: " + provider + " " + type + " " + appId + " " + variant);
	}

	public void TrackClick(string provider, PMAdType type, string appId, string variant, string extra)
	{
		Debug.Log("Ad click tracked: " + provider + " " + type + " " + appId + " " + variant);
	}
}

public static class PMTrackerBinding
{
	public static void PMTryOpenUrl(string url)
	{
		Debug.Log("Open URL " + url);
	}
}
