/*
 * Registers itself with the radar and map singletons in Start and unregisters in OnDestroy. Either
 * call is skipped when that singleton is absent.
 */
using UnityEngine;
using System;

[Serializable]
public class MRObjectDetectedOnRadar : MonoBehaviour {
	public Radar3DObjectType objectType;
	public bool alwaysShowOnRadar;
	/// <summary>
	/// MRRadarPointer copies this flag when it is pointed at this object.
	/// </summary>
	public bool updateRadarPosition;

	#region Unity Built-In Methods
	void Start() {
		if (MRRadar.Instance != null) {
			MRRadar.Instance.RegisterObject(this);
		}
		if (MRMap.Instance != null) {
			MRMap.Instance.RegisterObject(this);
		}
	}

	void OnDestroy() {
		if (MRRadar.Instance != null) {
			MRRadar.Instance.UnregisterObject(this);
		}
		if (MRMap.Instance != null) {
			MRMap.Instance.UnregisterObject(this);
		}
	}
	#endregion
}
