/*
 * Tells StoryMissionDecription the description was closed, runs the base close, then unpauses the
 * level.
 */
using UnityEngine;

public class CloseMenuMissionDescription : CloseMenuCommand {

	protected override void HandlePressed (Button button)
	{
        StoryMissionDecription.Instance.OnMissionDescriptionClosed();
        base.HandlePressed (button);
		
		ParkingGame.Gameplay.GameManager.Instance.PauseLevel(false);
	}
}
