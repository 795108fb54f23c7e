namespace ParkingGame.Traffic_v2
{
	/// <summary>What a lane is for: cars, pedestrians' pavements, or pedestrians' crossings between pavements.</summary>
	public enum PointType
	{
		Traffic,
		Pavement,
		PavementConnector
	}

	/// <summary>How a lane reaches a point from the one before: straight, or on a quadratic or cubic curve.</summary>
	public enum TransitionType
	{
		Linear,
		CurveBezier2,
		CurveBezier3
	}

	/// <summary>Where a car goes at a crossroad, seen from its way in.</summary>
	public enum Direction
	{
		None,
		Straight,
		Left,
		Right,
		Back
	}

	/// <summary>A crossroad's sides, counter-clockwise seen from above: +x, +z, -x, -z of the crossroad.</summary>
	public enum CrossroadSide
	{
		Right,
		Top,
		Left,
		Bottom
	}

	/// <summary>How pedestrians cross at a crossroad: nowhere, freely, or with the lights.</summary>
	public enum PavementConnectionType
	{
		None,
		Simple,
		WithLights
	}

	/// <summary>The side of the road a lane keeps to.</summary>
	public enum TrafficLine
	{
		Right,
		Left
	}

	/// <summary>A route that chooses its way at crossroads, or one that follows its listed lanes.</summary>
	public enum RouteType
	{
		Inteligent,
		Predefined
	}

	/// <summary>What a car does at its route's end: goes back to the pool, or starts the route again.</summary>
	public enum RoadEndAction
	{
		Despawn,
		Loop
	}

	/// <summary>Whether a spawn point always gets a car, or only when the player is near and there is room.</summary>
	public enum SpawnType
	{
		Certain,
		Optional
	}

	public enum PreferedVehicle
	{
		Random,
		Defined
	}
}
