using UnityEngine;

namespace ParkingGame.Cameras
{
	/// <summary>
	/// The outside camera: it orbits its target at distance, pitchAngle and yawAngle (degrees) and looks at it.
	/// With TargetRelative the yaw turns with the target's heading; with Free it is the world's.
	/// </summary>
	public class CarCameras : MonoBehaviour
	{
		public enum CameraMode
		{
			Free,
			TargetRelative
		}

		public Camera camera;
		public Transform target;
		public CameraMode cameraMode;
		public float distance = 10f;
		public float pitchAngle = 25f;
		public float yawAngle;

		void Awake()
		{
			if (camera == null)
			{
				camera = GetComponentInChildren<Camera>();
			}
		}

		void LateUpdate()
		{
			if (target == null)
			{
				return;
			}
			float yaw = yawAngle + (cameraMode == CameraMode.TargetRelative ? target.eulerAngles.y : 0f);
			Quaternion orbit = Quaternion.Euler(pitchAngle, yaw, 0f);
			transform.position = target.position + orbit * new Vector3(0f, 0f, -distance);
			transform.LookAt(target);
		}
	}
}
