using ParkingGame.Gameplay;
using UnityEngine;

/// <summary>
/// The game's sound: sounds played on request, paused while the level is paused, and given back (the
/// listener's volume restored) when play resumes.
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
				instance = FindObjectOfType<AudioManager>();
				if (instance == null)
				{
					instance = new GameObject("AudioManager").AddComponent<AudioManager>();
				}
			}
			return instance;
		}
	}

	/// <summary>The clips of the game's sounds, in the order of Sound.</summary>
	public AudioClip[] sounds = new AudioClip[0];

	/// <summary>Plays the sound once, unless the game's sound is paused.</summary>
	public void Play(Sound sound)
	{
		AudioSource source = GetComponent<AudioSource>();
		if (source == null)
		{
			source = gameObject.AddComponent<AudioSource>();
		}
		if (!Pause && (int)sound < sounds.Length)
		{
			source.PlayOneShot(sounds[(int)sound]);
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
