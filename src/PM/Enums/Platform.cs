namespace PM.Enums
{
	/// <summary>
	/// The platforms a plug-in can be enabled on, as EnabledPlugins lists them.
	/// </summary>
	public enum Platform
	{
		iOS,
		tvOS,
		Android,
		Amazon,
		Windows,
		WebPlayer
	}
}
