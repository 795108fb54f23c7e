using UnityEngine;
using ParkingGame;

public class ListElement : MonoBehaviour {

	public BoundsObject boundsObject;
	
	public SlideList slideList;
	
	/// <summary>
	/// Returns zero when no bounds object exists; callers must give the list a real size.
	/// </summary>
	public Vector2 Size
	{
		get
		{
			if (boundsObject != null)
			{
				return boundsObject.Bounds.size;
			}
			else
			{
				//list has to have size, this is just to avoid null references
				return Vector3.zero;
			}
		}
	}

	void Awake()
	{
		// Falls back to a bounds object on the same game object when none was assigned.
		if (boundsObject == null)
		{
			boundsObject = GetComponent<BoundsObject>();
		}
	}
	
	
	void OnDrawGizmos()
	{
		if (boundsObject != null)
		{
			Util.DrawBounds(boundsObject.Bounds, Color.green);
		}
	}
}
