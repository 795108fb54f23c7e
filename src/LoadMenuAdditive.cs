/*
 * On Start, loads the game scene additively alongside the current scene.
 */
using UnityEngine;

public class LoadMenuAdditive : MonoBehaviour
{
	void Start()
	{

		UnitySceneManager.LoadUnitySceneAdditive(UnitySceneManager.GameSceneName);
	}
}
