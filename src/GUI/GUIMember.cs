using UnityEngine;

/// <summary>A part of an animated HUD element, set up by the element's controller when it starts.</summary>
public class GUIMember : MonoBehaviour
{
	public virtual void Initialize()
	{
	}
}
