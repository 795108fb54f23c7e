/*
 * Waits at the end of each frame until GameManager.Instance exists, then starts a second coroutine
 * that waits the same way until IsLevelLoaded is true. Awake starts this chain.
 */
using UnityEngine;
using System.Collections;

namespace ParkingGame.Gameplay
{
	public class StaticBatchingAfterLevelLoaded : MonoBehaviour
	{
		void Awake()
		{
			// The coroutine is started by its string name, which also lets StopCoroutine stop it
			// by that same name.
			StartCoroutine("WaitForGameManager");
		}

		IEnumerator WaitForGameManager()
		{
			while (GameManager.Instance == null)
				yield return new WaitForEndOfFrame();

			HandleLevelLoaded();
			yield break;
		}

		void OnDestroy()
		{
		}

		private void HandleLevelLoaded()
		{
			if (GameManager.Instance != null) {
				StartCoroutine ("WaitForload");
			}
		}

		IEnumerator WaitForload()
		{
			while (!GameManager.Instance.IsLevelLoaded)
				yield return new WaitForEndOfFrame();
		}
	}
}
