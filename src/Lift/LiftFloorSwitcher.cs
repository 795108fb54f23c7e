using UnityEngine;

/// <summary>Turns each floor's objects around the lift shaft on or off, by floor number.</summary>
public class LiftFloorSwitcher : MonoBehaviour
{
	public GameObject[] floors = new GameObject[0];

	public void SwitchFloor(int floor, bool enabled)
	{
		if (floor >= 0 && floor < floors.Length && floors[floor] != null)
		{
			floors[floor].SetActive(enabled);
		}
	}
}
