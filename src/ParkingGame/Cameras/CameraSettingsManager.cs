using System;
using ParkingGame.Gameplay;
using UnityEngine;

namespace ParkingGame.Cameras
{
	/// <summary>
	/// The level's cameras: the outside camera (CarCamera), placed behind or in front of the vehicle, and the
	/// cab's camera. It follows the vehicle GameManager loads.
	/// </summary>
	public class CameraSettingsManager : MonoBehaviour
	{
		static CameraSettingsManager instance;

		public CarCameras CarCamera;
		public Camera CabCamera;

		public event Action<CameraType> cameraTypeChange;
		public event Action<RelativeCameraPosition, CameraType> CameraPositionChanged;

		public static CameraSettingsManager Instance
		{
			get
			{
				if (instance == null)
				{
					instance = FindObjectOfType<CameraSettingsManager>();
				}
				return instance;
			}
		}

		public CameraType CurrentCamType { get; private set; }

		public RelativeCameraPosition CurrentPosition { get; private set; }

		void Start()
		{
			if (GameManager.Instance == null)
			{
				return;
			}
			GameManager.Instance.VehicleLoaded += () =>
			{
				CarCamera.target = GameManager.Instance.Vehicle.transform;
				SetOutsideCameraPosition(RelativeCameraPosition.Back);
			};
		}

		public void SetCameraType(CameraType cameraType)
		{
			CurrentCamType = cameraType;
			CarCamera.camera.enabled = cameraType == CameraType.Outside;
			if (CabCamera != null)
			{
				CabCamera.enabled = cameraType == CameraType.Cabin;
			}
			if (cameraTypeChange != null)
			{
				cameraTypeChange(cameraType);
			}
		}

		/// <summary>
		/// Puts the outside camera behind the vehicle or in front of it.
		/// </summary>
		public void SetCameraPosition(RelativeCameraPosition position)
		{
			CurrentPosition = position;
			CarCamera.yawAngle = position == RelativeCameraPosition.Back ? 0f : 180f;
			if (CameraPositionChanged != null)
			{
				CameraPositionChanged(position, CurrentCamType);
			}
		}

		public void SetOutsideCameraPosition(RelativeCameraPosition position)
		{
			if (CurrentCamType != CameraType.Outside)
			{
				SetCameraType(CameraType.Outside);
			}
			SetCameraPosition(position);
		}
	}
}
