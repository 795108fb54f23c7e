/// <summary>
/// What a scene is for: the menu, the game, or any other scene, which shares the common settings.
/// </summary>
public enum SceneType
{
	menu,
	game,
	common
}
