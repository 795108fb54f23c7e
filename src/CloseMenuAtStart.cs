using UnityEngine;

public class CloseMenuAtStart : MonoBehaviour {

	public string menuName;

	// Use this for initialization
	void Start () {
		// Runs once, so reopening the menu later is unaffected.
		MenuManager.Instance.CloseMenu(menuName);
	}
}
