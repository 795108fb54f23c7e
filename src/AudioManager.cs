using ParkingGame.Gameplay;
using UnityEngine;

/// <summary>
/// The game's sound: paused while the level is paused, and given back (the listener's volume restored) when
/// play resumes.
/// </summary>
public class AudioManager : MonoBehaviour
{
	static AudioManager instance;

	public static AudioManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = FindObjectOfType<AudioManager>() ?? new GameObject("AudioManager").AddComponent<AudioManager>();
			}
			return instance;
		}
	}

	/// <summary>Whether the game's sound is paused.</summary>
	public bool Pause { get; private set; }

	public void PauseImmediate()
	{
		Pause = true;
		AudioListener.pause = true;
	}

	void Update()
	{
		bool paused = GameManager.Instance != null && GameManager.Instance.IsPaused;
		if (paused && !Pause)
		{
			PauseImmediate();
		}
		else if (!paused && Pause)
		{
			Pause = false;
			AudioListener.pause = false;
			AudioListener.volume = 1f;
		}
	}
}
