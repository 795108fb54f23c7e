// Stand-in for the remote configuration server that PluginManager reads its remote parameters from: the
// "server's" document is a local file, Resources/PluginManager/remoteParameters.txt beside the program unless
// a test points FilePath at its own.
using System;
using System.IO;

public static class RemoteConfiguration
{
	public static string FilePath = Path.Combine(AppContext.BaseDirectory, "Resources", "PluginManager", "remoteParameters.txt");

	public static string Download()
	{
		return File.Exists(FilePath) ? File.ReadAllText(FilePath) : string.Empty;
	}
}
