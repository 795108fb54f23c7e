/*
 * Turns each pointer-down event on this object into a call to an overridable, parameterless hook
 * that by default logs the object's name.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class InGameButton : MonoBehaviour, IPointerDownHandler 
 {
    #region Unity API

   public void OnPointerDown (PointerEventData eventData) 
    {
        OnPointerDown();
    }

    #endregion

    #region Protected
 
     protected virtual void OnPointerDown ()
     {
        Debug.Log(gameObject.name + " Was Clicked.");
     }
    #endregion
 
}
