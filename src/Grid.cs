using UnityEngine;

/// <summary>
/// Lays objects out in cells on the ground: an area of Size centred on this object, cut into cells the size
/// of GridCellSize, filled row by row along x from the -x, -z corner.
/// </summary>
public class Grid : MonoBehaviour
{
	public Bounds GridCellSize { get; set; }

	public Vector3 Size { get; set; }

	int count;

	/// <summary>
	/// Puts the object's centre on the next free cell; false when the grid is full.
	/// </summary>
	public bool AddElement(GameObject element)
	{
		Vector3 cell = GridCellSize.size;
		int columns = Mathf.FloorToInt(Size.x / cell.x), rows = Mathf.FloorToInt(Size.z / cell.z);
		if (count >= columns * rows)
		{
			Debug.LogWarning("Grid " + name + " is full; " + element.name + " stays where it is");
			return false;
		}
		Vector3 corner = transform.position - new Vector3(Size.x, 0f, Size.z) * 0.5f;
		element.transform.position = corner + new Vector3((count % columns + 0.5f) * cell.x, element.transform.position.y - transform.position.y, (count / columns + 0.5f) * cell.z);
		count++;
		return true;
	}
}
