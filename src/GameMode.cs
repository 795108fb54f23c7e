/// <summary>
/// The game's level packs: the career and the three packs sold in the store. Their names name the hint files.
/// </summary>
public enum GameMode
{
	Career,
	Baby,
	Kids,
	Fun
}
