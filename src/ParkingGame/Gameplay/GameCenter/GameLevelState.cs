namespace ParkingGame.Gameplay.GameCenter
{
	/// <summary>Where the player stands with a level.</summary>
	public enum GameLevelState
	{
		Locked,
		Unlocked,
		Completed
	}
}
