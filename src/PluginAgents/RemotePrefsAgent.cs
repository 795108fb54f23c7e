using UnityEngine;

namespace PluginAgents
{
	/// <summary>
	/// The player's preferences, kept in PlayerPrefs. (The copy kept on a remote service is not rebuilt.)
	/// </summary>
	public static class RemotePrefsAgent
	{
		public static float GetFloat(string key, float defaultValue)
		{
			return PlayerPrefs.GetFloat(key, defaultValue);
		}

		public static void SetFloat(string key, float value)
		{
			PlayerPrefs.SetFloat(key, value);
			PlayerPrefs.Save();
		}

		public static int GetInt(string key, int defaultValue)
		{
			return PlayerPrefs.GetInt(key, defaultValue);
		}

		public static void SetInt(string key, int value)
		{
			PlayerPrefs.SetInt(key, value);
			PlayerPrefs.Save();
		}
	}
}
