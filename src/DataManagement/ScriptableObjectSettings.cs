using UnityEngine;

namespace DataManagement
{
	/// <summary>
	/// A settings asset kept under Resources/Settings.
	/// </summary>
	public class ScriptableObjectSettings : ScriptableObject
	{
		public static T LoadSettingsResource<T>(string fileName, string subdirectory) where T : ScriptableObjectSettings
		{
			return Resources.Load<T>("Settings/" + subdirectory + fileName);
		}
	}
}
