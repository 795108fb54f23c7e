namespace ParkingGame.TrafficCommon
{
	/// <summary>The kinds of traffic car the pools hold.</summary>
	public enum TrafficVehicleType
	{
		Car0,
		Car1,
		Car2,
		Bus,
		Truck
	}
}
