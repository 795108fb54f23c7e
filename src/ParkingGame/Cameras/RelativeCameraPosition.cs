namespace ParkingGame.Cameras
{
	/// <summary>
	/// Where an outside camera sits relative to the vehicle.
	/// </summary>
	public enum RelativeCameraPosition
	{
		Back,
		Front
	}
}
