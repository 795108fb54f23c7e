using UnityEngine;
using System.Collections.Generic;

public class ListManagerPMGUI : MonoBehaviour {

	public bool matchListWidthToScreen;
	public float widthMargin;
	public SlideListPMGUI list;
	
	protected List<ListElementPMGUI> elements = new List<ListElementPMGUI>();
	
	protected virtual void Start()
	{
		Init();
	}

	protected virtual void Init()
	{
		//must be in start, since the placements manager will delete the objects after intilization
		//that should be improved
		if (list != null)
		{
			// Assumes the drag observer camera already exists at Start; it is not waited for.
			if (matchListWidthToScreen)
			{
				list.VisibleArea = MatchListSizeToScreen(list.VisibleArea);
			}
			CreateListElements();
			// Elements are added in hierarchy order, unsorted.
			foreach (ListElementPMGUI element in elements)
			{
				list.AddElement(element);
			}
		}
	}
	
	protected virtual void CreateListElements()
	{
		foreach (Transform child in transform)
		{
			elements.Add(child.gameObject.AddComponent<ListElementPMGUI>());
		}

	}
	
	protected virtual void ClearList()
	{
		elements.Clear();
		list.ClearList();
	}
	
	protected virtual Vector2 MatchListSizeToScreen(Vector2 listSize)
	{
		//multiply by for to fill the width
		float aspectRatio = (float) Screen.width / (float) Screen.height;
		// Width spans the camera's full horizontal view less a margin on each side.
		listSize.x = DragObserverPMGUI.Instance.Cam.orthographicSize * aspectRatio * 2f - (widthMargin * 2f);
		return listSize;
	}
}
