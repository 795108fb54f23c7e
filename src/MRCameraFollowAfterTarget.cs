/*
 * Keeps this object above the player's vehicle on the X/Z plane. It hooks GameManager's
 * VehicleLoaded and GameRestart events once the manager exists. Loading a vehicle starts the
 * following and a restart stops it.
 */
using UnityEngine;
using ParkingGame.Gameplay;

public class MRCameraFollowAfterTarget : MonoBehaviour {
	#region Fields
	private bool canFollow;
	private Transform thisTransform;
	#endregion

	#region In-Editor Fields
	public Transform target;
	private Vector3 tmpPosition = Vector3.zero;
	#endregion

	#region Unity Built-In Methods
	void Start() {
		thisTransform = transform;
		if (GameManager.Instance == null) {
			GameManager.InstanceInit += HandleInstanceInit;
		} else {
			HandleInstanceInit();
		}
	}

	void OnDestroy() {
		GameManager.InstanceInit -= HandleInstanceInit;
		if (GameManager.Instance != null) {
			GameManager.Instance.VehicleLoaded -= HandleVehicleLoaded;
			GameManager.Instance.GameRestart -= HandleGameRestart;
		}
	}

	/// <summary>
	/// LateUpdate runs after every Update, so the vehicle has already moved this frame. Only X and
	/// Z are copied; Y stays at the height captured on load.
	/// </summary>
	void LateUpdate() {
		if (canFollow && target != null) {
			tmpPosition.x = target.position.x;
			tmpPosition.z = target.position.z;
			thisTransform.position = tmpPosition;
		}
	}
	#endregion

	#region Event Handlers
	private void HandleInstanceInit() {
		GameManager.InstanceInit -= HandleInstanceInit;
		GameManager.Instance.VehicleLoaded += HandleVehicleLoaded;
		GameManager.Instance.GameRestart += HandleGameRestart;
	}

	private void HandleGameRestart() {
		canFollow = false;
	}

	private void HandleVehicleLoaded() {
		target = GameManager.Instance.Vehicle.transform;
		if (target != null) {
			// This captures the camera's current height. Example: with the vehicle at (10, 0, -4)
			// and the camera at y 20, it moves to (10, 20, -4).
			tmpPosition = new Vector3(target.position.x, thisTransform.position.y, target.position.z);
		}
		thisTransform.position = tmpPosition;
		canFollow = true;
	}
	#endregion
}
