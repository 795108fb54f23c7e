/*
 * Hides SlideList elements between drags by moving them to a separate layer. When the list on the
 * same object begins moving, every element goes to the visible layer; on focus change, either
 * every element but the focused one is hidden, or, with hideOutsideAreaOnly, only elements lying
 * wholly outside an area centred on the list. The area's size is copied once in Awake from the
 * list's visible area or its collider.
 */
using UnityEngine;
using ParkingGame;

public class SlideListElementHider : MonoBehaviour
{
	public enum HideArea
	{
		ListVisibleArea,
		ListCollider
	}

	public HideArea hideArea;

	private Vector2 hideAreaSize;

	private SlideList list;

	/// <summary>
	/// When set, focus change hides only elements fully outside the area and shows the rest,
	/// instead of hiding all but the focused one.
	/// </summary>
	public bool hideOutsideAreaOnly;

	public string guiLayerVisible = "GUI";

	public string guiLayerInvisible = "GUIInvisible";

	private int invisibleLayer;

	private int visibleLayer;

	private float maxAreaPosition;

	private float minAreaPosition;

	private void Awake()
	{
		if (list == null)
		{
			this.list = GetComponent<SlideList>();
		}
		this.list.BeginMove += this.HandleListBeginMove;
		this.list.FocusChange += this.HandleListFocusChange;
		// Layer names are resolved once; NameToLayer returns -1 for an unknown name.
		this.invisibleLayer = LayerMask.NameToLayer(this.guiLayerInvisible);
		this.visibleLayer = LayerMask.NameToLayer(this.guiLayerVisible);
		switch (this.hideArea)
		{
			case HideArea.ListVisibleArea:
			{
				this.hideAreaSize = this.list.VisibleArea;
				break;
            }
			case HideArea.ListCollider:
			{
				this.hideAreaSize = this.list.BoxCol.size;
				break;
            }
        }
    }

	private void HandleListBeginMove()
	{
		foreach (ListElement element in this.list.elements)
		{
			Util.MoveToLayer(element.transform, this.visibleLayer);
		}
	}

	private void HandleListFocusChange(ListElement item)
	{
		// The area is measured along the list's axis around its world position.
		this.minAreaPosition = this.list.transform.position[(int)this.list.alignment] - this.hideAreaSize[(int)this.list.alignment] / 2f;
		this.maxAreaPosition = this.list.transform.position[(int)this.list.alignment] + this.hideAreaSize[(int)this.list.alignment] / 2f;
		for (int i = 0; i < this.list.elements.Count; i++)
		{
			if (this.hideOutsideAreaOnly)
			{
				float elementStart = this.list.elements[i].transform.position[(int)this.list.alignment] - this.list.elements[i].Size[(int)this.list.alignment] / 2f;
				float elementEnd = this.list.elements[i].transform.position[(int)this.list.alignment] + this.list.elements[i].Size[(int)this.list.alignment] / 2f;
				if (elementEnd < this.minAreaPosition || elementStart > this.maxAreaPosition)
				{
					this.HideListElement(this.list.elements[i]);
				}
				else
				{
					Util.MoveToLayer(this.list.elements[i].transform, this.visibleLayer);
				}
			}
			else if (this.list.elements[i] != item)
			{
				this.HideListElement(this.list.elements[i]);
			}
		}
	}

	private void HideListElement(ListElement element)
	{
		Util.MoveToLayer(element.transform, this.invisibleLayer);
	}
}
