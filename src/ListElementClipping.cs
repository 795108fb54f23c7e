/*
 * Clips a SlideList's elements with an exClipping component sized to the list. On Awake it
 * subscribes to ElementAdded and runs Init at once if PlacementManager already has a camera, or
 * otherwise when CameraLoaded fires. Init adds the clipping component, sizes it from the list's
 * visible area or its box collider, and hands it any planes collected earlier. Each added element
 * contributes all its exPlane children, including inactive ones, either straight to the clipping
 * or to a buffer until Init runs.
 */
using UnityEngine;
using System.Collections.Generic;

public class ListElementClipping : MonoBehaviour {

	private exClipping clipping;
	
	public SlideList list;
	
	public ClipArea hideArea = ClipArea.ListVisibleArea;
	
	List<exPlane> planeBuffer = new List<exPlane>();
	
	void Awake()
	{
		if (list == null)
		{
			list = GetComponent<SlideList>();
		}
		// Subscribed before Init so that elements added while the camera is still loading get
		// their planes buffered rather than lost.
		list.ElementAdded += HandleListElementAdded;
		if (PlacementManager.Instance.Cam != null)
		{
			Init();
		}
		else
		{
			PlacementManager.Instance.CameraLoaded += HandleCameraLoaded;
			if (list)
			{
				list.ListVisibleAreaChanged -= HandleListListVisibleAreaChanged;
			}
		}
	}
	
	void OnDestroy()
	{
		PlacementManager.Instance.CameraLoaded -= HandleCameraLoaded;
	}
	
	void HandleCameraLoaded ()
	{
		PlacementManager.Instance.CameraLoaded -= HandleCameraLoaded;
		Init();
	}

	void Init()
	{
		clipping = gameObject.AddComponent<exClipping>();
		switch(hideArea)
		{
		case ClipArea.ListVisibleArea:
			//changes in size but it will not change the postion
			list.ListVisibleAreaChanged += HandleListListVisibleAreaChanged;
			clipping.offset = Vector2.zero;
			clipping.width = list.VisibleArea.x;
			clipping.height = list.VisibleArea.y;
			
			break;
		case ClipArea.ListCollider:
			// The collider centre's x is negated before it is used as the clip offset, and y is
			// kept. For example, a centre of (2, 1) gives an offset of (-2, 1).
			Vector2 listOffset = list.BoxCol.center;
			listOffset.x = -listOffset.x;
			clipping.offset = listOffset;
			clipping.width = list.BoxCol.size.x;
			clipping.height = list.BoxCol.size.y;
			break;
		}
		
		
		// Planes from elements added before the camera existed are passed on here. The buffer is
		// then emptied so no plane is added a second time.
		foreach (exPlane plane in planeBuffer)
		{
			clipping.AddPlane(plane);
		}
		planeBuffer.Clear();
	}
	

	
	void HandleListElementAdded (ListElement element)
	{
		//get planes from list element
		exPlane[] planes = element.GetComponentsInChildren<exPlane>(true);
		if (PlacementManager.Instance.Cam != null)
		{
			if (planes != null)
			{
				for (int i = 0; i < planes.Length; i++)
				{
					//add those planes to clipping
					clipping.AddPlane(planes[i]);
				}
			}
		}
		else
		{
			// Held until Init creates the clipping component, which then adds them.
			planeBuffer.AddRange(planes);
		}
	}
	
	/// <summary>
	/// Only size is updated. The ListVisibleArea case keeps a zero offset.
	/// </summary>
	void HandleListListVisibleAreaChanged (Vector2 visibleArea)
	{
		clipping.width = visibleArea.x;
		clipping.height = visibleArea.y;
	}
	
	public enum ClipArea
	{
		ListVisibleArea,
		ListCollider
	}
}
