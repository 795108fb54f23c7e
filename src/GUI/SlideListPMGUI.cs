using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The plug-in GUI's list: as SlideList lays out its pages, each element takes one page of the visible area,
/// the first at the list's centre and the next ones along x.
/// </summary>
public class SlideListPMGUI : MonoBehaviour
{
	public Vector2 visibleArea = new Vector2(175, 118);
	public List<ListElementPMGUI> elements = new List<ListElementPMGUI>();

	public Vector2 VisibleArea
	{
		get { return visibleArea; }
		set { visibleArea = value; }
	}

	public void AddElement(ListElementPMGUI element)
	{
		element.transform.parent = transform;
		element.transform.localPosition = new Vector3(visibleArea.x * elements.Count, 0f, 0f);
		elements.Add(element);
	}

	public void ClearList()
	{
		elements.Clear();
	}
}
