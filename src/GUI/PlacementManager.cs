using System;
using UnityEngine;

/// <summary>
/// Places GUI elements on the screen: Cam is the GUI camera, the drag observer's, found when it is asked for;
/// CameraLoaded tells the elements that waited for it.
/// </summary>
public class PlacementManager : MonoBehaviour
{
	static PlacementManager instance;

	public event Action CameraLoaded;

	Camera cam;

	public Camera Cam
	{
		get
		{
			if (cam == null)
			{
				FindCamera();
			}
			return cam;
		}
	}

	public static float ScreenWidth
	{
		get { return Screen.width; }
	}

	public static float ScreenHeight
	{
		get { return Screen.height; }
	}

	public static PlacementManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = FindObjectOfType<PlacementManager>();
				if (instance == null)
				{
					instance = new GameObject("PlacementManager").AddComponent<PlacementManager>();
				}
			}
			return instance;
		}
	}

	void Awake()
	{
		FindCamera();
	}

	void Update()
	{
		if (cam == null)
		{
			FindCamera();
		}
	}

	void FindCamera()
	{
		if (DragObserver.Instance != null && DragObserver.Instance.Cam != null)
		{
			cam = DragObserver.Instance.Cam;
			if (CameraLoaded != null)
			{
				CameraLoaded();
			}
		}
	}
}
