using UnityEngine;

namespace ParkingGame.Traffic_v2
{
	public static class TrafficUtils
	{
		/// <summary>
		/// Maps value from the range inMin..inMax onto outMin..outMax, clamped to the output range.
		/// </summary>
		public static float Range(float inMin, float inMax, float outMin, float outMax, float value)
		{
			return Mathf.Lerp(outMin, outMax, Mathf.InverseLerp(inMin, inMax, value));
		}
	}
}
