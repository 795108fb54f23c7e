using UnityEngine;
using DataManagement;

namespace ParkingGame.GameConfiguration
{
	/// <summary>How a level is scored: by parking alone, or by driving comfortably as well.</summary>
	public enum ScoringMode
	{
		Normal,
		Comfort
	}

	/// <summary>
	/// The game's configuration, read from the GameConfiguration settings file; without the file it is Normal scoring.
	/// </summary>
	public class GameConfigDataManager
	{
		private const string fileName = "GameConfig";
		private const string fileSubdirectory = "GameConfiguration/";

		static GameConfigDataManager instance;

		public static GameConfigDataManager Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new GameConfigDataManager();
				}
				return instance;
			}
		}

		public readonly GameConfig Config;

		GameConfigDataManager()
		{
			Config = ScriptableObjectSettings.LoadSettingsResource<GameConfig>(fileName, fileSubdirectory);
			if (Config == null)
			{
				Config = ScriptableObject.CreateInstance<GameConfig>();
			}
		}
	}

	/// <summary>
	/// Settings asset read from the GameConfiguration subfolder by file name.
	/// </summary>
	public class GameConfig : ScriptableObjectSettings
	{
		public ScoringMode ScoringMode;
	}
}
