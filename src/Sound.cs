/// <summary>The game's sounds; AudioManager holds a clip for each.</summary>
public enum Sound
{
	Click,
	Horn,
	Crash,
	Reward
}
