namespace Settings
{
	/// <summary>
	/// The level the game scene loads: its pack, name, difficulty and the vehicle driven.
	/// </summary>
	public class LevelSettings
	{
		public GameMode GameMode { get; set; }

		public string LevelName { get; set; } = "level01";

		public GameDifficulty GameDifficulty { get; set; }

		public VehicleType VehicleType { get; set; }
	}
}
