namespace ParkingGame.Gameplay
{
	public enum GameState
	{
		/// <summary>The level is loaded and waits for the player to drive off.</summary>
		WaitingForPlayer,
		Playing,
		/// <summary>A fatal crash happened; the level ends unless play goes on meanwhile.</summary>
		CheckingContinue,
		EndGameAnimation,
		EndGameScreen
	}
}
