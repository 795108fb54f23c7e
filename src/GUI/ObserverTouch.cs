using UnityEngine;

/// <summary>
/// One finger on a touch collider: where it is on the GUI plane and how far it moved since the last frame.
/// </summary>
public class ObserverTouch
{
	public int fingerId;
	public Vector2 screenPosition;
	public Vector2 worldPosition;
	public Vector2 deltaWorldPosition;
	public bool moved;
}
