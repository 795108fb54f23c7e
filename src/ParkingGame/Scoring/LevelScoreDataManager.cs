using System.Collections.Generic;
using ParkingGame.Gameplay;
using ParkingGame.Gameplay.GameCenter;
using ParkingGame.Levels;
using UnityEngine;

namespace ParkingGame.Scoring
{
	public class LevelScoreData
	{
		public int LevelIndex;
		public GameLevelState LevelState;
	}

	/// <summary>
	/// The state of each level of a game mode from the progress the level flow records: levels up to the
	/// highest won are completed, the next one is unlocked, the rest are locked.
	/// </summary>
	public class LevelScoreDataManager
	{
		static LevelScoreDataManager instance;

		public static LevelScoreDataManager Instance
		{
			get { return instance ?? (instance = new LevelScoreDataManager()); }
		}

		public List<LevelScoreData> LoadModeScores(GameMode gameMode, GameDifficulty difficulty, VehicleType vehicleType)
		{
			int won = PlayerPrefs.GetInt(GameManager.ProgressKey(gameMode));
			var scores = new List<LevelScoreData>();
			for (int level = 1; level <= LevelLoader.LevelCount(gameMode); level++)
			{
				GameLevelState state = level <= won ? GameLevelState.Completed : level == won + 1 ? GameLevelState.Unlocked : GameLevelState.Locked;
				scores.Add(new LevelScoreData { LevelIndex = level, LevelState = state });
			}
			return scores;
		}
	}
}
