namespace Settings
{
	/// <summary>
	/// The settings the menus choose and the game reads: the level to play and the hint shown last.
	/// </summary>
	public class GameSettings
	{
		static GameSettings instance;

		public static GameSettings Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new GameSettings();
				}
				return instance;
			}
		}

		public int CurrentHint { get; set; }

		public LevelSettings levelSettings = new LevelSettings();
	}
}
