using System;

namespace PluginAgents
{
	/// <summary>
	/// Tells the plug-ins that the remote configuration has changed.
	/// </summary>
	public static class PlatformPluginManager
	{
		public static event Action ConfigurationWasChangedEvent;

		public static void OnConfigurationWasChanged()
		{
			if (ConfigurationWasChangedEvent != null)
			{
				ConfigurationWasChangedEvent();
			}
		}
	}
}
