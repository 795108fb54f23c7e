/// <summary>
/// A single difficulty level, Normal.
/// </summary>
public enum GameDifficulty
{
	Normal
}
