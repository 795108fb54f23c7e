/*
 * While a level is loaded, shows the current comfort points in a sprite font every frame. On each
 * vehicle load it hides itself unless the scoring mode is Comfort.
 */
using UnityEngine;
using ParkingGame.Gameplay;
using ParkingGame.Scoring;
using ParkingGame.GameConfiguration;

public class ComfortBar : MonoBehaviour {

	public exSpriteFont scores;

	// Use this for initialization
	void Awake () {
		GameManager.Instance.VehicleLoaded += LevelLoaded;
	}

	void OnDestroy()
	{
		if(GameManager.Instance!=null)
		{
			GameManager.Instance.VehicleLoaded -= LevelLoaded;
		}
	}

	// Update is called once per frame
	void Update () {
		if(GameManager.Instance.IsLevelLoaded)
		{
			scores.text = ComfortPoints.Instance.currentPoints.ToString();
		}
	}

	void LevelLoaded ()
	{
		// Deactivating the object also stops Update, so the points text stops refreshing.
		if(GameConfigDataManager.Instance.Config.ScoringMode == ScoringMode.Comfort)
		{
			gameObject.SetActive(true);
		}else{
			gameObject.SetActive(false);
		}
	}
}
