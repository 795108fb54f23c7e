using UnityEngine;

/// <summary>
/// The player's car: it hands the player's throttle, brakes and steering to the car physics each frame while it
/// may drive, and holds the state of its lights and seatbelts.
/// </summary>
public class Car : Vehicle
{
	public bool LeftBlinkers { get; set; }

	public bool RightBlinkers { get; set; }

	public bool Seatbelts { get; set; }

	/// <summary>Headlights: 0 off, 1 dipped, 2 full beam.</summary>
	public int FrontLights { get; set; }

	public Drivetrain Drivetrain
	{
		get { return GetComponent<Drivetrain>(); }
	}

	void Update()
	{
		CarController controller = GetComponent<CarController>();
		if (controller == null)
		{
			return;
		}
		bool drive = CanDrive;
		controller.throttleInput = drive ? PlayerInput.Instance.Throttle : 0f;
		controller.brakeInput = drive ? PlayerInput.Instance.Brakes : 1f;
		controller.steerInput = drive ? PlayerInput.Instance.Steer * SteeringSensitivityFactor : 0f;
	}

	float SteeringSensitivityFactor
	{
		get { return SteeringSensitivity > 0f ? SteeringSensitivity : 1f; }
	}
}
