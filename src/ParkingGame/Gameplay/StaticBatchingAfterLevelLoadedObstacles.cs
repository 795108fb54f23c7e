/*
 * Subscribes to GameManager's LevelLoaded event in Start and unsubscribes in OnDestroy, each only
 * if an instance exists at that moment.
 */
using UnityEngine;

namespace ParkingGame.Gameplay
{
	public class StaticBatchingAfterLevelLoadedObstacles : MonoBehaviour
	{
		void Start()
		{
			if (GameManager.Instance != null)
				GameManager.Instance.LevelLoaded += HandleLevelLoaded;
		}

		private void HandleLevelLoaded()
		{
		}

		void OnDestroy()
		{
			// Removing the handler keeps the manager's event from calling into this destroyed
			// component.
			if (GameManager.Instance != null)
				GameManager.Instance.LevelLoaded -= HandleLevelLoaded;
		}
	}
}
