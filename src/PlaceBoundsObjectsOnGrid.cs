using UnityEngine;

/// <summary>
/// Places the bounds objects onto a grid with the same size as the bounds passed in, used as optimization for the shadows in the garages beta
/// </summary>
[RequireComponent(typeof(Grid))]
public class PlaceBoundsObjectsOnGrid : MonoBehaviour 
{
	/// <summary>
	/// The bounds of the object
	/// </summary>
	public Bounds bounds;
	/// <summary>
	/// All objects referenced by the script
	/// </summary>
	public BoundsObject[] boundsObjects;
	
	private Grid grid;
	
	private void Start ()
	{
		grid = GetComponent<Grid>();
		
		// The first object's bounds set the cell size for all, so objects are assumed to share one
		// size; an empty array or null first entry skips placement.
		if(boundsObjects.Length > 0 && boundsObjects[0] != null)
		{
			grid.GridCellSize = boundsObjects[0].Bounds;
			grid.Size = bounds.size;
			
			foreach(BoundsObject bObject in boundsObjects)
			{
				// Only active objects are placed; inactive ones stay off the grid even if enabled
				// later.
				if(bObject.gameObject.activeInHierarchy) grid.AddElement(bObject.gameObject);
			}
		}
	}
	
    private void OnDrawGizmosSelected()
    {
		ParkingGame.Util.DrawBounds(bounds, Color.blue);
    }
}
