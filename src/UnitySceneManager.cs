using System;
using UnityEngine.SceneManagement;

/// <summary>
/// The game's scenes by name, over Unity's scene manager. LoadSceneFinished carries the name of each scene once
/// it has loaded.
/// </summary>
public static class UnitySceneManager
{
	public const string MenuSceneName = "menu";
	public const string GameSceneName = "game";
	public const string LoadingSceneName = "loading";

	public static event Action<string> LoadSceneFinished;

	static UnitySceneManager()
	{
		SceneManager.sceneLoaded += (scene, mode) =>
		{
			if (LoadSceneFinished != null)
			{
				LoadSceneFinished(scene.name);
			}
		};
	}

	public static string CurrentSceneName
	{
		get { return SceneManager.GetActiveScene().name; }
	}

	public static bool CurrentSceneEquals(string sceneName)
	{
		return CurrentSceneName == sceneName;
	}

	public static void LoadUnityScene(string sceneName)
	{
		SceneManager.LoadScene(sceneName);
	}

	public static void LoadUnitySceneAdditive(string sceneName)
	{
		SceneManager.LoadScene(sceneName, LoadSceneMode.Additive);
	}
}
