/*
 * Computes its game object's bounds once, on Awake or on the first Init call, exposes their width
 * and height as Size, and draws them as a green gizmo.
 */
using UnityEngine;

public class ListElementPMGUI : MonoBehaviour {

	protected Bounds bounds;
	public Vector2 Size
	{
		get
		{
			return (Vector2)bounds.size;
		}
	}

	private bool isInitialized = false;
	void Awake()
	{
		Init();
	}

	void OnDrawGizmos()
	{
		// Bounds still at their default value are treated as not yet computed and are not drawn.
		if (bounds != default(Bounds))
		{
			UtilPMGUI.DrawBounds(bounds, Color.green);
		}
	}

	public void Init()
	{
		if (!isInitialized)
		{
			CalculateBounds();
			isInitialized = true;	
		}
		
	}

	protected virtual void CalculateBounds()
	{
		bounds = UtilPMGUI.CalculateObjectBounds(gameObject);
	}
}
