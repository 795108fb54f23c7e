/*
 * Show and hide activity-view calls; both have empty bodies.
 */
using UnityEngine;

public static class EtceteraWrapper
{
	public static void ShowActivityView ()
	{
	}

	public static void HideActivityView ()
	{
	}
}
