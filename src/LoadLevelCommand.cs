/*
 * On press, runs the base button handling, opens the Loading menu, then loads the scene named by
 * levelName.
 */
using UnityEngine;

public class LoadLevelCommand : ButtonCommand {

	public string levelName;
	
	protected override void HandlePressed (Button button)
	{
		base.HandlePressed (button);
		MenuManager.Instance.OpenMenu("Loading", false);
		ParkingGame.Levels.LevelLoader.LoadLevel(levelName);
	}
}
