namespace ParkingGame.GameConfiguration
{
	/// <summary>How a level is scored: by parking alone, or by driving comfortably as well.</summary>
	public enum ScoringMode
	{
		Normal,
		Comfort
	}

	/// <summary>
	/// The game's configuration.
	/// </summary>
	public class GameConfigDataManager
	{
		static GameConfigDataManager instance;

		public static GameConfigDataManager Instance
		{
			get { return instance ?? (instance = new GameConfigDataManager()); }
		}

		public readonly GameConfig Config = new GameConfig();
	}

	public class GameConfig
	{
		public ScoringMode ScoringMode { get; set; }
	}
}
