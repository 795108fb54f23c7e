using System;
using UnityEngine;

/// <summary>
/// Reports the fingers that DragObserver finds on this object's collider: down, the first move, every move,
/// the end of a move, up, and a cancel (the touch was cancelled, or left the collider with cancelOnExitCollider).
/// </summary>
public class ObserverCollider : MonoBehaviour
{
	public bool cancelOnExitCollider;

	public event Action<ObserverTouch> TouchDown;
	public event Action<ObserverTouch> TouchUp;
	public event Action<ObserverTouch> TouchCancel;
	public event Action<ObserverTouch> BeginMove;
	public event Action<ObserverTouch> Moving;
	public event Action<ObserverTouch> EndMove;

	static void Raise(Action<ObserverTouch> handler, ObserverTouch touch)
	{
		if (handler != null)
		{
			handler(touch);
		}
	}

	public void OnTouchDown(ObserverTouch touch) { Raise(TouchDown, touch); }
	public void OnTouchUp(ObserverTouch touch) { Raise(TouchUp, touch); }
	public void OnTouchCancel(ObserverTouch touch) { Raise(TouchCancel, touch); }
	public void OnBeginMove(ObserverTouch touch) { Raise(BeginMove, touch); }
	public void OnMoving(ObserverTouch touch) { Raise(Moving, touch); }
	public void OnEndMove(ObserverTouch touch) { Raise(EndMove, touch); }
}
