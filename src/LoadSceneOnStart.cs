/*
 * On Start, resets the time scale to 1, waits frame by frame until ApplicationInitialization
 * reports it is initialized, then loads the configured scene, which defaults to the menu scene.
 */
using UnityEngine;
using System.Collections;

public class LoadSceneOnStart : MonoBehaviour
{
	public string sceneName = UnitySceneManager.MenuSceneName;
	
	IEnumerator Start()
	{
		// An empty name only logs a warning, and no scene is loaded.
		if (string.IsNullOrEmpty(sceneName))
		{
			Debug.LogWarning("Scene name is not set");
		}
		else
		{
            Time.timeScale = 1;
            while (!ApplicationInitialization.IsInitialized) yield return null;
            UnitySceneManager.LoadUnityScene(sceneName);
		}
        yield return null;
	}
}
