using UnityEngine;

/// <summary>What a waypoint's visual element shows: its size, place, visibility and colour.</summary>
public abstract class WaypointVisual : MonoBehaviour
{
	public abstract Vector3 Size { get; set; }

	public abstract Vector3 Position { get; set; }

	public abstract float Visibility { get; set; }

	public abstract Color Color { get; set; }

	public abstract Color DefaultColor { get; }

	public abstract bool Enabled { get; set; }
}
