using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace ParkingGame.Levels
{
	/// <summary>
	/// Loads the scene that plays a level, and reads the level data under Resources/Levels: "levels" gives the
	/// number of levels of each game mode ("Career 50"), and each level's file the parameters of its elements,
	/// a line each: element name, key, type (int, float, bool or string) and value.
	/// </summary>
	public static class LevelLoader
	{
		public static void LoadLevel(string sceneName)
		{
			UnitySceneManager.LoadUnityScene(sceneName);
		}

		public static Dictionary<string, Dictionary<object, object>> LoadElementParameters(string levelName)
		{
			var elements = new Dictionary<string, Dictionary<object, object>>();
			foreach (string[] fields in ReadLines("Levels/" + levelName, 4))
			{
				if (!elements.ContainsKey(fields[0]))
				{
					elements[fields[0]] = new Dictionary<object, object>();
				}
				elements[fields[0]][fields[1]] = ParseValue(fields[2], fields[3]);
			}
			return elements;
		}

		public static int LevelCount(GameMode gameMode)
		{
			foreach (string[] fields in ReadLines("Levels/levels", 2))
			{
				if (fields[0] == gameMode.ToString())
				{
					return int.Parse(fields[1], CultureInfo.InvariantCulture);
				}
			}
			return 0;
		}

		/// <summary>
		/// The level's number: "level16" is 16.
		/// </summary>
		public static int LevelIndex(string levelName)
		{
			int start = levelName.Length, index;
			while (start > 0 && char.IsDigit(levelName[start - 1]))
			{
				start--;
			}
			int.TryParse(levelName.Substring(start), NumberStyles.Integer, CultureInfo.InvariantCulture, out index);
			return index;
		}

		static IEnumerable<string[]> ReadLines(string path, int fieldCount)
		{
			TextAsset data = Resources.Load<TextAsset>(path);
			if (data == null)
			{
				Debug.LogWarning("No level data at " + path);
				yield break;
			}
			foreach (string line in data.text.Split('\n'))
			{
				string[] fields = line.Trim().Split(new[] { ' ', '\t' }, fieldCount, StringSplitOptions.RemoveEmptyEntries);
				if (fields.Length == fieldCount && !fields[0].StartsWith("#"))
				{
					yield return fields;
				}
			}
		}

		static object ParseValue(string type, string value)
		{
			switch (type)
			{
				case "int":
					return int.Parse(value, CultureInfo.InvariantCulture);
				case "float":
					return float.Parse(value, CultureInfo.InvariantCulture);
				case "bool":
					return bool.Parse(value);
				default:
					return value;
			}
		}
	}
}
