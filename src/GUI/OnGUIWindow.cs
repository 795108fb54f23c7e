using UnityEngine;

/// <summary>
/// A window drawn with the immediate-mode GUI: a box with its title.
/// </summary>
public class OnGUIWindow : MonoBehaviour
{
	public string title = string.Empty;
	public Rect windowRect = new Rect(0f, 0f, 300f, 200f);

	void OnGUI()
	{
		GUI.Box(windowRect, title);
	}
}
