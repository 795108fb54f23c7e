/*
 * Each frame, Update routes the raw touches by finger id. A touch that begins is given to the
 * first active ObserverCollider found on a hit collider or its parents. A touch that begins on
 * nothing is never tracked, and its later phases are ignored. Tracked fingers get their world
 * position and delta updated on every later phase. Moved raises OnBeginMove (when not yet moved)
 * and OnMoving, or cancels the touch when cancelOnExitCollider is set and the finger has left the
 * owner. Ended raises OnEndMove (when moved) and then OnTouchUp, and Canceled raises
 * OnTouchCancel. In each of those cases the finger is dropped.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Casts each finger through the GUI camera (Cam: the camera on this object, else the main camera) onto the
/// colliders below it and reports it, per finger, to the ObserverCollider it came down on.
/// </summary>
public class DragObserver : MonoBehaviour
{
	public static DragObserver Instance { get; private set; }

	public Camera Cam;

	readonly Dictionary<int, KeyValuePair<ObserverCollider, ObserverTouch>> fingers = new Dictionary<int, KeyValuePair<ObserverCollider, ObserverTouch>>();

	void Awake()
	{
		SetInstance();
		if (Cam == null)
		{
			Cam = GetComponent<Camera>();
		}
		if (Cam == null)
		{
			Cam = Camera.main;
		}
	}

	protected virtual void SetInstance()
	{
		// The last DragObserver to wake replaces Instance.
		Instance = this;
	}

	ObserverCollider Under(Vector2 screenPosition)
	{
		// FirstOrDefault takes the first match in the order RaycastAll returns, and that order is
		// not sorted by distance.
		return Physics.RaycastAll(Cam.ScreenPointToRay(screenPosition))
			.Select(hit => hit.collider.GetComponentInParent<ObserverCollider>())
			.FirstOrDefault(observer => observer != null && observer.isActiveAndEnabled);
	}

	Vector2 World(Vector2 screenPosition)
	{
		// The point is taken at the near clip plane, and z is dropped when it is returned as a
		// Vector2.
		return Cam.ScreenToWorldPoint(new Vector3(screenPosition.x, screenPosition.y, Cam.nearClipPlane));
	}

	void Update()
	{
		foreach (Touch touch in Input.touches)
		{
			KeyValuePair<ObserverCollider, ObserverTouch> tracked;
			if (touch.phase == TouchPhase.Began)
			{
				ObserverCollider observer = Under(touch.position);
				if (observer != null)
				{
					var observerTouch = new ObserverTouch { fingerId = touch.fingerId, screenPosition = touch.position, worldPosition = World(touch.position) };
					// A new touch with an id that is already tracked replaces the old entry
					// without telling the old owner.
					fingers[touch.fingerId] = new KeyValuePair<ObserverCollider, ObserverTouch>(observer, observerTouch);
					observer.OnTouchDown(observerTouch);
				}
				continue;
			}
			if (!fingers.TryGetValue(touch.fingerId, out tracked))
			{
				continue;
			}
			ObserverCollider owner = tracked.Key;
			ObserverTouch current = tracked.Value;
			Vector2 world = World(touch.position);
			current.deltaWorldPosition = world - current.worldPosition;
			current.worldPosition = world;
			current.screenPosition = touch.position;
			if (touch.phase == TouchPhase.Moved)
			{
				if (owner.cancelOnExitCollider && Under(touch.position) != owner)
				{
					fingers.Remove(touch.fingerId);
					owner.OnTouchCancel(current);
					continue;
				}
				if (!current.moved)
				{
					current.moved = true;
					owner.OnBeginMove(current);
				}
				owner.OnMoving(current);
			}
			else if (touch.phase == TouchPhase.Ended)
			{
				fingers.Remove(touch.fingerId);
				if (current.moved)
				{
					owner.OnEndMove(current);
				}
				owner.OnTouchUp(current);
			}
			else if (touch.phase == TouchPhase.Canceled)
			{
				fingers.Remove(touch.fingerId);
				owner.OnTouchCancel(current);
			}
		}
	}
}
