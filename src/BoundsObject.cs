using UnityEngine;

/// <summary>
/// The box an object takes up: bounds set in the object's space, placed and scaled with the object.
/// </summary>
public class BoundsObject : MonoBehaviour
{
	public Bounds bounds = new Bounds(Vector3.zero, Vector3.one);

	public Bounds Bounds
	{
		get { return new Bounds(transform.TransformPoint(bounds.center), Vector3.Scale(bounds.size, transform.lossyScale)); }
	}
}
