/*
 * On Start, adds a ListElement to each child transform, sorts the elements by name, and adds them
 * all to the list. When matchListWidthToScreen is set, it also widens the list's visible area to
 * the camera's view minus margins. This happens at once if PlacementManager has a camera, or
 * otherwise after CameraLoaded fires.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class ListManager : MonoBehaviour {

	public bool matchListWidthToScreen;
	public float widthMargin;
	public SlideList list;
	
	protected List<ListElement> elements = new List<ListElement>();

	
	protected virtual void Start()
	{
		Init();
	}
	
	/// <summary>
	/// Removes the handler in case the camera never loaded while this object was alive.
	/// </summary>
	void OnDestroy()
	{
		PlacementManager.Instance.CameraLoaded -= HandleCameraLoaded;
	}
	
	
	protected virtual void Init()
	{
		//must be in start, since the placements manager will delete the objects after intilization
		//that should be improved
		if (list != null)
		{
			if (PlacementManager.Instance.Cam != null)
			{
				if (matchListWidthToScreen)
				{
					list.VisibleArea = MatchListSizeToScreen(list.VisibleArea);
				}
			}
			else
			{
				PlacementManager.Instance.CameraLoaded += HandleCameraLoaded;
			}
			// Elements are created and added whether or not the camera is ready; only the width
			// matching waits.
			CreateListElements();
			list.AddElementRange(elements);
		}
	}
	
	
	
	

	void HandleCameraLoaded ()
	{
		PlacementManager.Instance.CameraLoaded -= HandleCameraLoaded;
		if (matchListWidthToScreen)
		{
			list.VisibleArea = MatchListSizeToScreen(list.VisibleArea);
		}
	}
	
	protected virtual void CreateListElements()
	{
		foreach (Transform child in transform)
		{
			elements.Add(child.gameObject.AddComponent<ListElement>());
		}
		// Sorting uses string comparison, not numbers inside names. For example, "Item10" sorts
		// before "Item2".
		elements.Sort(delegate(ListElement a, ListElement b) {
			
			return a.name.CompareTo(b.name);
		});
	}
	
	protected virtual void ClearList()
	{
		elements.Clear();
		list.ClearList();
	}
	
	protected virtual Vector2 MatchListSizeToScreen(Vector2 listSize)
	{
		//multiply by for to fill the width
		float aspectRatio = PlacementManager.ScreenWidth / PlacementManager.ScreenHeight;
		// Full view width minus a margin on each side. For example, orthographicSize 5, a 16:9
		// screen and widthMargin 0.5 give 5 × 1.778 × 2 − 1 ≈ 16.78.
		listSize.x = PlacementManager.Instance.Cam.orthographicSize * aspectRatio * 2 - (widthMargin * 2);
		return listSize;
	}
}
