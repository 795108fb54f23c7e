using System.Linq;

/// <summary>The remote parameters the game reads by name.</summary>
public enum RemoteParamName
{
	ENABLE_VARIANTS,
	SET_MENU_VARIANT,
	SET_GAME_VARIANT,
	SET_COMMON_VARIANT
}

public static class PluginManagerUtil
{
	public static bool GetRemoteParamBool(RemoteParamName name)
	{
		return PluginManager.GetRemoteParameter(name.ToString()).ToUpper() == "TRUE";
	}

	/// <summary>
	/// A comma-separated list of whole numbers, or null when the parameter is not set or not such a list.
	/// </summary>
	public static int[] GetRemoteParamIntArray(RemoteParamName name)
	{
		string[] items = PluginManager.GetRemoteParameter(name.ToString()).Split(',');
		int value;
		return items.All(item => int.TryParse(item.Trim(), out value)) ? items.Select(item => int.Parse(item.Trim())).ToArray() : null;
	}
}
