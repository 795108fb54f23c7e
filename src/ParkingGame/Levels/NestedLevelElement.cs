namespace ParkingGame.Levels
{
	/// <summary>
	/// A level element that sits inside another element's object; it gets its parameters the same way.
	/// </summary>
	public class NestedLevelElement : LevelElement
	{
	}
}
