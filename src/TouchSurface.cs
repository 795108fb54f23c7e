/*
 * Lets subclasses react to touches reported by an ObserverCollider on this object or a child.
 * Awake finds that collider, then Start subscribes the six virtual handlers to its events, and
 * subclasses override only the ones they need.
 */
using UnityEngine;
using UnityEngine.EventSystems;

[RequireComponent(typeof(ObserverCollider))]
public abstract class TouchSurface : MonoBehaviour, IPointerDownHandler
{
    public ObserverCollider observerCollider;


    protected TouchSurface ()
    {
    }

    protected virtual void Awake ()
    {
        // An inspector-assigned collider is kept; the lookup runs only when the field is empty.
        if (observerCollider == null) {
            observerCollider = this.GetComponentCustom<ObserverCollider> ();
        }
    }

    protected virtual void Start ()
    {
        // Subscribing happens in Start because it relies on Awake having already filled the field.
        observerCollider.TouchUp += HandleColliderTouchUp;
        observerCollider.TouchDown += HandleColliderTouchDown;
        observerCollider.TouchCancel += HandleColliderTouchCancel;
        observerCollider.BeginMove += HandleColliderBeginMove;
        observerCollider.Moving += HandleColliderMoving;
        observerCollider.EndMove += HandleColliderEndMove;
    }

    T GetComponentCustom<T>() where T :Component
    {
        // Looks on this object first and searches children only when nothing is found here.
        T comp = GetComponent<T> ();
        if (comp == null) {
            comp = GetComponentInChildren<T> ();
        }
        return comp;
    }

    #region ObserverColliderTouchEventHandler

    public virtual void HandleColliderTouchDown (ObserverTouch touch)
    {

    }

    public virtual void HandleColliderTouchUp (ObserverTouch touch)
    {

    }


    public virtual void HandleColliderBeginMove (ObserverTouch touch)
    {
    }

    public virtual void HandleColliderMoving (ObserverTouch touch)
    {
    }

    public virtual void HandleColliderEndMove (ObserverTouch touch)
    {
    }



    public virtual void HandleColliderTouchCancel (ObserverTouch touch)
    {
    }

    #endregion


    public void OnPointerDown (PointerEventData eventData)
    {
        // Logs a fixed message followed by this object's name.
        print ("上咔咔咔" + gameObject.name);
    }
}
