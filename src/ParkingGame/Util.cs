using System.Collections;
using UnityEngine;

namespace ParkingGame
{
	public static class Util
	{
		public static IEnumerator WaitForFrames(int frames)
		{
			for (int i = 0; i < frames; i++)
			{
				yield return null;
			}
		}

		public static bool IntToBool(int value)
		{
			return value != 0;
		}

		public static int BoolToInt(bool value)
		{
			return value ? 1 : 0;
		}

		/// <summary>
		/// Puts the object and everything below it on the layer.
		/// </summary>
		public static void MoveToLayer(Transform root, int layer)
		{
			root.gameObject.layer = layer;
			foreach (Transform child in root)
			{
				MoveToLayer(child, layer);
			}
		}
	}
}
