using UnityEngine;
using System;

[Serializable]
public class MRRadarPointer : MonoBehaviour {
	#region Fields
	private bool updatePosition;
	private MRObjectDetectedOnRadar _objectPointed;
	private Transform thisTransform;
	#endregion

	#region In-Editor Fields
	public Radar3DObjectType pointerType;
	public Renderer[] pointerRenderers;
	public MRObjectDetectedOnRadar ObjectPointed {
		get { return _objectPointed; }
		// Only a non-null value resets updatePosition, so a null assignment leaves the previous
		// flag in place.
		set {
			_objectPointed = value;
			if (_objectPointed != null) {
				updatePosition = _objectPointed.updateRadarPosition;
			}
		}
	}
	private Vector3 tmpPosition = Vector3.zero;
	#endregion

	#region Unity Built-In Methods
	void Start() {
		thisTransform = transform;
	}

	/// <summary>
	/// The position is copied every frame only while updatePosition is true; otherwise the marker
	/// stays where it was last placed.
	/// </summary>
	void LateUpdate() {
		if (updatePosition && _objectPointed != null) {
			tmpPosition.Set(_objectPointed.transform.position.x, thisTransform.position.y, _objectPointed.transform.position.z);
			thisTransform.position = tmpPosition;
		}
	}
	#endregion

	/// <summary>
	/// Allow to temporary update object position on radar and on map even if updateRadarPosition of ObjectPointed is set to false.
	/// </summary>
	public void AllowUpdatePosition(bool allowUpdatePosition) {
		updatePosition = allowUpdatePosition;
	}
}
