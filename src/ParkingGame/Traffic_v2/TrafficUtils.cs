using System.Collections.Generic;
using UnityEngine;

namespace ParkingGame.Traffic_v2
{
	public static class TrafficUtils
	{
		/// <summary>
		/// The list's items in a random order, as a new list.
		/// </summary>
		public static List<T> ShuffleList<T>(List<T> list)
		{
			var shuffled = new List<T>(list);
			for (int i = shuffled.Count - 1; i > 0; i--)
			{
				int j = Random.Range(0, i + 1);
				T item = shuffled[i];
				shuffled[i] = shuffled[j];
				shuffled[j] = item;
			}
			return shuffled;
		}

		/// <summary>
		/// The point at t on the quadratic curve from start to end bent towards control.
		/// </summary>
		public static Vector3 Bezier2(Vector3 start, Vector3 end, Vector3 control, float t)
		{
			float u = 1f - t;
			return u * u * start + 2f * u * t * control + t * t * end;
		}

		/// <summary>
		/// The point at t on the cubic curve from start to end with the controls near start and near end.
		/// </summary>
		public static Vector3 Bezier3(Vector3 start, Vector3 end, Vector3 controlStart, Vector3 controlEnd, float t)
		{
			float u = 1f - t;
			return u * u * u * start + 3f * u * u * t * controlStart + 3f * u * t * t * controlEnd + t * t * t * end;
		}

		/// <summary>
		/// Maps value from the range inMin..inMax onto outMin..outMax, clamped to the output range.
		/// </summary>
		public static float Range(float inMin, float inMax, float outMin, float outMax, float value)
		{
			return Mathf.Lerp(outMin, outMax, Mathf.InverseLerp(inMin, inMax, value));
		}
	}
}
