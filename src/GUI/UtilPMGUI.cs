/*
 * Both helpers only forward to ParkingGame.Util.
 */
using UnityEngine;

/// <summary>The plug-in GUI's helpers, the game's.</summary>
public static class UtilPMGUI
{
	public static void DrawBounds(Bounds bounds, Color color)
	{
		ParkingGame.Util.DrawBounds(bounds, color);
	}

	public static Bounds CalculateObjectBounds(GameObject go)
	{
		return ParkingGame.Util.CalculateObjectBounds(go);
	}
}
