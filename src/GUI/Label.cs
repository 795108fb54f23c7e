using UnityEngine;

/// <summary>
/// A text shown by the TextMesh of the label's first child.
/// </summary>
public class Label : MonoBehaviour
{
	string text = string.Empty;

	public string Text
	{
		get { return text; }
		set
		{
			text = value;
			TextMesh mesh = transform.childCount > 0 ? transform.GetChild(0).GetComponent<TextMesh>() : null;
			if (mesh != null)
			{
				mesh.text = value;
			}
		}
	}
}
