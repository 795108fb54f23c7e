namespace ParkingGame.Cameras
{
	/// <summary>Which camera the player looks through: the one behind or in front of the car, or the cab's.</summary>
	public enum CameraType
	{
		Outside,
		Cabin
	}
}
