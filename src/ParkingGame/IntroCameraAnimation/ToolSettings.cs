using System;
using UnityEngine;

namespace ParkingGame.IntroCameraAnimation
{
	/// <summary>A position, rotation and scale.</summary>
	public class TransformValue
	{
		public Vector3 position;
		public Quaternion rotation;
		public Vector3 scale;

		public TransformValue(Vector3 position, Quaternion rotation, Vector3 scale)
		{
			this.position = position;
			this.rotation = rotation;
			this.scale = scale;
		}
	}

	/// <summary>The base of an editor tool's saved settings.</summary>
	[Serializable]
	public class ToolSettings
	{
	}
}
