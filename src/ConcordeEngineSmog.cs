/*
 * When the game starts, plays the engine-start particles and starts the smog particle system 0.6
 * seconds later. From then on, Update sets the smog start speed to FlyScript.speedAirPlane every
 * frame. Instance is found lazily with FindObjectOfType and then cached.
 */
using UnityEngine;

public class ConcordeEngineSmog : MonoBehaviour
{
	
	private static ConcordeEngineSmog instance = null;

	// if you dont want to use singleton, only this variable is needed publicly accessible
	public ParticleSystem smog;

	public static ConcordeEngineSmog Instance {
		get{
			if (instance == null) {
				instance = FindObjectOfType (typeof(ConcordeEngineSmog)) as ConcordeEngineSmog;
			}
			return instance;
		}
	}

	private bool isShow = false;
	public ParticleSystem startEngine;

	void Start ()
	{
		ParkingGame.Gameplay.GameManager.Instance.GameStarted += HandleGameStarted;
	}

	void OnDestroy ()
	{
		if (ParkingGame.Gameplay.GameManager.Instance != null)
			ParkingGame.Gameplay.GameManager.Instance.GameStarted -= HandleGameStarted;
	}

	void HandleGameStarted ()
	{
		isShow = true;
		startEngine.Play();
		// Invoke finds StartEngine by its name string, so renaming that method would stop it from
		// being called.
		Invoke ("StartEngine",0.6f);
	}

	private void StartEngine(){
		smog.startSpeed = 1f;
		smog.startSize = 0.1f;
		smog.Play ();
	}


	void Update ()
	{
		// isShow is set before the delayed start, so Update drives the smog settings during the
		// 0.6 seconds before smog.Play runs.
		if(isShow) {
			smog.startSpeed = FlyScript.speedAirPlane;
			smog.startSize = 0.1f;
		}
	}
	
}
