/*
 * After each finished game or level-data reload, asks GameManager for the next level name and game
 * mode, and shows the button only when the next level is unlocked. On press, it writes both into
 * the level settings and loads the game scene.
 */
using ParkingGame.Gameplay;
using ParkingGame.Levels;
using Settings;
using UnityEngine;

public class LoadNextLevelCommand : LoadLevelCommand {
	
	string levelToLoad;
	
	GameMode nextGameMode;
	
	protected override void Awake ()
	{
		base.Awake ();
		GameManager.Instance.GameFinished += HandleLevelFinished;
		GameManager.Instance.LevelDataReloaded += HandleLevelFinished;
		levelName = UnitySceneManager.GameSceneName;
	}
	
	void HandleLevelFinished ()
	{
		nextGameMode = GameSettings.Instance.levelSettings.GameMode;
		gameObject.SetActive(GameManager.Instance.NextUnlocked);
		// The game mode is passed by ref, so the next level's mode can differ from the current
		// one.
		levelToLoad = GameManager.Instance.GetNextLevelName(ref nextGameMode, GameManager.Instance.LevelIndex);
	}
	

	protected override void HandlePressed (Button button)
	{
		Debug.Log(levelToLoad);
		// The mode is written only when it differs from the current setting.
		if (nextGameMode != GameSettings.Instance.levelSettings.GameMode)
		{
			GameSettings.Instance.levelSettings.GameMode = nextGameMode;
		}
		GameSettings.Instance.levelSettings.LevelName = levelToLoad;
		
		base.HandlePressed(button);
	}

	
}
