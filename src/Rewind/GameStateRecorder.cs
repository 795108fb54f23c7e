using System;
using System.Collections.Generic;
using System.Linq;
using ParkingGame.Gameplay;
using UnityEngine;

/// <summary>
/// Records every registered recorder while the game is played, and rewinds them: StartRewind (also started by a
/// crash during play) takes the level back in time at rewindSpeed, as far as the records reach, with the player's
/// vehicle held still; StopRewind ends it, and with Resume play goes on from the moment reached.
/// </summary>
public class GameStateRecorder : MonoBehaviour
{
	public enum RecorderState
	{
		Idle,
		Recording,
		Rewinding
	}

	public enum StopRewindMethod
	{
		Resume,
		Cancel
	}

	static GameStateRecorder instance;

	public bool recordingEnabled = true;
	public float bufferLengthSeconds = 10f;
	public float rewindSpeed = 2f;

	readonly List<IRewindable> recorders = new List<IRewindable>();

	public event Action<RecorderState> StateChanged;

	public static GameStateRecorder Instance
	{
		get
		{
			if (instance == null)
			{
				instance = FindObjectOfType<GameStateRecorder>();
				if (instance == null)
				{
					instance = new GameObject("GameStateRecorder").AddComponent<GameStateRecorder>();
				}
			}
			return instance;
		}
	}

	public bool RecordingEnabled
	{
		get { return recordingEnabled; }
	}

	public RecorderState State { get; private set; }

	/// <summary>The game time the rewind has reached.</summary>
	public float RewindTime { get; private set; }

	internal void Register(IRewindable recorder)
	{
		recorders.Add(recorder);
		recorder.InitObject(bufferLengthSeconds);
	}

	internal void Unregister(IRewindable recorder)
	{
		recorders.Remove(recorder);
	}

	void SetState(RecorderState state)
	{
		if (State == state)
		{
			return;
		}
		State = state;
		if (StateChanged != null)
		{
			StateChanged(state);
		}
	}

	void Update()
	{
		GameManager game = GameManager.Instance;
		// A crash during play offers the player the level rewound: it runs back until the player stops it.
		if (State == RecorderState.Recording && game != null && game.GameState == GameState.CheckingContinue && recorders.Count > 0)
		{
			StartRewind();
		}
		if (State == RecorderState.Rewinding)
		{
			float oldest = recorders.Count > 0 ? recorders.Min(r => r.OldestTime) : RewindTime;
			RewindTime = Mathf.Max(Mathf.Min(oldest, RewindTime), RewindTime - Time.unscaledDeltaTime * rewindSpeed);
			foreach (IRewindable recorder in recorders.ToList())
			{
				recorder.RewindTo(RewindTime);
			}
			return;
		}
		bool playing = recordingEnabled && game != null && game.GameState == GameState.Playing && !game.IsPaused;
		SetState(playing ? RecorderState.Recording : RecorderState.Idle);
		if (playing)
		{
			foreach (IRewindable recorder in recorders.ToList())
			{
				recorder.RecordFrame(game.ElapsedTime);
			}
		}
	}

	public void StartRewind()
	{
		GameManager game = GameManager.Instance;
		if (State == RecorderState.Rewinding || game == null)
		{
			return;
		}
		RewindTime = game.ElapsedTime;
		game.Vehicle.StopEngine();
		foreach (IRewindable recorder in recorders.ToList())
		{
			recorder.StartRewind(RewindTime);
		}
		SetState(RecorderState.Rewinding);
	}

	public void StopRewind(StopRewindMethod method)
	{
		if (State != RecorderState.Rewinding)
		{
			return;
		}
		foreach (IRewindable recorder in recorders.ToList())
		{
			recorder.Truncate(RewindTime);
			recorder.StopRewind(RewindTime);
		}
		SetState(RecorderState.Idle);
		if (method == StopRewindMethod.Resume)
		{
			GameManager.Instance.ContinueFrom(RewindTime);
		}
	}
}
