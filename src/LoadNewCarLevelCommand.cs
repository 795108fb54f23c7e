/*
 * A button that loads the game scene with the first level for the currently chosen vehicle type.
 * Its finish handling also shows or hides the button depending on whether the next level is
 * unlocked.
 */
using ParkingGame.Gameplay;
using ParkingGame.Levels;
using System.Collections.Generic;
using Settings;
using UnityEngine;

public class LoadNewCarLevelCommand : LoadLevelCommand {

	/// <summary>
	/// Maps the vehicle type's integer value to a position in level order; keys 0 to 9 each appear
	/// once.
	/// </summary>
	public static readonly Dictionary<int, int> enumToActualOrder = new Dictionary<int, int>()
	{
		{0, 3},
		{1, 7},
		{2, 5},
		{3, 4},
		{4, 6},
		{5, 2},
		{6, 1},
		{7, 0},
		{8, 8},
		{9, 9}
	};

	string levelToLoad;
	GameMode nextGameMode;
	
	protected override void Awake ()
	{
		base.Awake ();
		GameManager.Instance.GameFinished += HandleLevelFinished;
		GameManager.Instance.LevelDataReloaded += HandleLevelFinished;
		// The base command loads this scene, and the chosen level is passed through GameSettings.
		levelName = UnitySceneManager.GameSceneName;
	}

	void HandleLevelFinished ()
	{
		nextGameMode = GameSettings.Instance.levelSettings.GameMode;
		gameObject.SetActive(GameManager.Instance.NextUnlocked);
		levelToLoad = GameManager.Instance.GetNextLevelName(ref nextGameMode, GameManager.Instance.LevelIndex);
	}
	

	protected override void HandlePressed (Button button)
	{
		Debug.LogError("CurrencyMenus.vehicleType " + CurrencyMenus.vehicleType);
		int actOrderNumber = 0;
		if (enumToActualOrder.TryGetValue((int)CurrencyMenus.vehicleType, out actOrderNumber))
		{
			// Each position covers five levels, so position p starts at level p × 5 + 1. For
			// example, type 1 maps to 7, giving 36; type 7 maps to 0, giving 1. Types without an
			// entry fall back to level 1.
			actOrderNumber = actOrderNumber * 5 + 1;
		}
		else
		{
			actOrderNumber = 1;
		}
		string str = "level";
		// Pads to two digits: 1 becomes "level01" and 36 becomes "level36".
		if (actOrderNumber < 10)
		{
			str += "0" + actOrderNumber;
		}
		else
		{
			str += actOrderNumber;
		}
		
		Debug.LogError("trying to load " + str);
		
		GameSettings.Instance.levelSettings.LevelName = str;
		
		base.HandlePressed(button);
	}
}
