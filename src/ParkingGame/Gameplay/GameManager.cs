using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ParkingGame.Levels;
using Settings;
using UnityEngine;

namespace ParkingGame.Gameplay
{
	/// <summary>
	/// Runs the level chosen in GameSettings: hands its elements their data, finds the vehicle, starts the game
	/// when the player drives off, counts the elapsed time, and ends the level when the vehicle stands in the
	/// parking zone at a correct angle (won) or after a fatal crash (lost). Vehicles tagged "Trailer" are the
	/// player's trailers.
	/// </summary>
	public class GameManager : MonoBehaviour
	{
		const string TrailerTag = "Trailer";

		public static GameManager Instance { get; private set; }

		public static event Action InstanceInit;

		public event Action LevelPreload;
		public event Action LevelLoaded;
		public event Action LevelDataReloaded;
		public event Action VehicleLoaded;
		public event Action GameStarted;
		public event Action GameRestart;
		public event Action EndGameAnimationStarted;
		public event Action GameFinished;
		public event Action<GameState> GameStateChanged;

		/// <summary>Turns the physics' metres a second into kilometres an hour.</summary>
		public float unitToKm = 3.6f;
		/// <summary>Below this speed, in metres a second, the vehicle stands.</summary>
		public float standingSpeed = 0.1f;
		/// <summary>Seconds the vehicle must stand parked before the level is won.</summary>
		public float parkedTime = 1f;
		/// <summary>Seconds after a fatal crash before the level ends, unless a rewind lets play go on.</summary>
		public float continueTime = 1f;
		/// <summary>Seconds of the end-game animation before the end screen.</summary>
		public float endGameAnimationTime = 1f;

		GameState gameState;
		bool inParkingZone;
		float parkedFor;
		Vector3 startPosition;
		Quaternion startRotation;

		public Vehicle Vehicle { get; private set; }

		public Vehicle[] Trailers { get; private set; }

		public float ElapsedTime { get; private set; }

		public bool IsGameStarted { get; private set; }

		public bool IsLevelLoaded { get; private set; }

		public bool IsPaused { get; private set; }

		public int LevelIndex { get; private set; }

		/// <summary>The next level is open once this one has been won.</summary>
		public bool NextUnlocked
		{
			get { return PlayerPrefs.GetInt(ProgressKey(GameSettings.Instance.levelSettings.GameMode)) >= LevelIndex; }
		}

		public GameState GameState
		{
			get { return gameState; }
			private set
			{
				if (gameState == value)
				{
					return;
				}
				gameState = value;
				if (GameStateChanged != null)
				{
					GameStateChanged(value);
				}
			}
		}

		/// <summary>
		/// The player's progress: the highest level won in the game mode.
		/// </summary>
		public static string ProgressKey(GameMode gameMode)
		{
			return "LevelsWon_" + gameMode;
		}

		/// <summary>Whether the collider belongs to the player's vehicle of the running level.</summary>
		public static bool IsPlayerVehicle(Collider collider)
		{
			return Instance != null && Instance.Vehicle != null && collider.attachedRigidbody == Instance.Vehicle.Rigidbody;
		}

		void Awake()
		{
			Instance = this;
			if (GetComponent<CrashHandling>() == null)
			{
				gameObject.AddComponent<CrashHandling>();
			}
			if (InstanceInit != null)
			{
				InstanceInit();
			}
		}

		IEnumerator Start()
		{
			CrashHandling.Instance.ShouldGameEnd += HandleShouldGameEnd;
			// The level loads once every object of the scene has started and subscribed.
			yield return null;
			LoadLevel();
		}

		void LoadLevel()
		{
			if (LevelPreload != null)
			{
				LevelPreload();
			}
			LevelIndex = LevelLoader.LevelIndex(GameSettings.Instance.levelSettings.LevelName);
			LoadLevelData();
			IsLevelLoaded = true;
			if (LevelLoaded != null)
			{
				LevelLoaded();
			}
			Vehicle[] vehicles = FindObjectsOfType<Vehicle>();
			Vehicle = vehicles.First(v => !v.CompareTag(TrailerTag));
			Trailers = vehicles.Where(v => v.CompareTag(TrailerTag)).ToArray();
			Vehicle.EndGameTriggerEntered += zone => inParkingZone = true;
			Vehicle.EndGameTriggerExited += zone => inParkingZone = false;
			Vehicle.VehicleCollision += collision => CrashHandling.Instance.HandleCollision(collision);
			startPosition = Vehicle.transform.position;
			startRotation = Vehicle.transform.rotation;
			if (VehicleLoaded != null)
			{
				VehicleLoaded();
			}
			GameState = GameState.WaitingForPlayer;
		}

		void LoadLevelData()
		{
			Dictionary<string, Dictionary<object, object>> data = LevelLoader.LoadElementParameters(GameSettings.Instance.levelSettings.LevelName);
			Dictionary<object, object> parameters;
			foreach (LevelElement element in FindObjectsOfType<LevelElement>())
			{
				if (data.TryGetValue(element.name, out parameters))
				{
					element.LoadParameters(parameters);
				}
			}
		}

		void Update()
		{
			if (IsPaused || Vehicle == null)
			{
				return;
			}
			if (GameState == GameState.WaitingForPlayer && Vehicle.Velocity > standingSpeed)
			{
				IsGameStarted = true;
				GameState = GameState.Playing;
				if (GameStarted != null)
				{
					GameStarted();
				}
			}
			if (GameState != GameState.Playing)
			{
				return;
			}
			ElapsedTime += Time.deltaTime;
			bool parked = inParkingZone && Vehicle.CorrectApproachAngle && Vehicle.Velocity <= standingSpeed;
			parkedFor = parked ? parkedFor + Time.deltaTime : 0f;
			if (parkedFor >= parkedTime)
			{
				EndGame(true);
			}
		}

		void HandleShouldGameEnd(CrashHandling.CrashHandlingResult result)
		{
			if (GameState == GameState.Playing || GameState == GameState.WaitingForPlayer)
			{
				GameState = GameState.CheckingContinue;
				StartCoroutine(EndUnlessContinued());
			}
		}

		IEnumerator EndUnlessContinued()
		{
			yield return new WaitForSeconds(continueTime);
			while (GameStateRecorder.Instance.State == GameStateRecorder.RecorderState.Rewinding)
			{
				yield return null;
			}
			if (GameState == GameState.CheckingContinue)
			{
				EndGame(false);
			}
		}

		void EndGame(bool won)
		{
			IsGameStarted = false;
			if (won)
			{
				string key = ProgressKey(GameSettings.Instance.levelSettings.GameMode);
				PlayerPrefs.SetInt(key, Mathf.Max(PlayerPrefs.GetInt(key), LevelIndex));
				PlayerPrefs.Save();
			}
			GameState = GameState.EndGameAnimation;
			Vehicle.StopEngine();
			if (EndGameAnimationStarted != null)
			{
				EndGameAnimationStarted();
			}
			StartCoroutine(ShowEndGameScreen());
		}

		IEnumerator ShowEndGameScreen()
		{
			yield return new WaitForSeconds(endGameAnimationTime);
			GameState = GameState.EndGameScreen;
			if (GameFinished != null)
			{
				GameFinished();
			}
		}

		/// <summary>
		/// Plays the level again from its start: the vehicle back at its place, the elements reset, and the
		/// vehicle handed out again.
		/// </summary>
		public void RestartLevel()
		{
			StopAllCoroutines();
			PauseLevel(false);
			ElapsedTime = 0f;
			parkedFor = 0f;
			IsGameStarted = false;
			Vehicle.transform.position = startPosition;
			Vehicle.transform.rotation = startRotation;
			Vehicle.Rigidbody.velocity = Vector3.zero;
			Vehicle.StartEngine();
			LoadLevelData();
			if (LevelDataReloaded != null)
			{
				LevelDataReloaded();
			}
			foreach (LevelElement element in FindObjectsOfType<LevelElement>())
			{
				element.ResetObjectState();
			}
			GameState = GameState.WaitingForPlayer;
			if (GameRestart != null)
			{
				GameRestart();
			}
			if (VehicleLoaded != null)
			{
				VehicleLoaded();
			}
		}

		/// <summary>
		/// Goes on playing from a moment a rewind has taken the level back to.
		/// </summary>
		public void ContinueFrom(float elapsedTime)
		{
			ElapsedTime = elapsedTime;
			IsGameStarted = true;
			GameState = GameState.Playing;
			Vehicle.StartEngine();
		}

		public void PauseLevel(bool pause)
		{
			IsPaused = pause;
			Time.timeScale = pause ? 0f : 1f;
		}

		public void PauseLevelImmediate()
		{
			PauseLevel(true);
		}

		public void CallCrashHandling(CrashHandling.CrashContext context)
		{
			CrashHandling.Instance.HandleCrash(context);
		}

		/// <summary>
		/// The level after levelIndex; past the last level of the game mode, the first level of the next mode,
		/// which gameMode then names. The last level of the last mode has no successor and is returned itself.
		/// </summary>
		public string GetNextLevelName(ref GameMode gameMode, int levelIndex)
		{
			if (levelIndex >= LevelLoader.LevelCount(gameMode))
			{
				GameMode[] modes = (GameMode[])Enum.GetValues(typeof(GameMode));
				int next = Array.IndexOf(modes, gameMode) + 1;
				if (next < modes.Length)
				{
					gameMode = modes[next];
					levelIndex = 0;
				}
				else
				{
					levelIndex = LevelLoader.LevelCount(gameMode) - 1;
				}
			}
			return "level" + (levelIndex + 1).ToString("00");
		}
	}
}
