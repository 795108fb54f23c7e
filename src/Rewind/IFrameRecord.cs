/// <summary>One recorded moment of an object, taken at FrameTime (game seconds).</summary>
public interface IFrameRecord
{
	float FrameTime { get; set; }
}

/// <summary>The recorded states of an object.</summary>
public interface IObjectState
{
}

/// <summary>What GameStateRecorder drives in each recorder.</summary>
internal interface IRewindable
{
	void InitObject(float bufferLengthSeconds);

	void RecordFrame(float time);

	void StartRewind(float time);

	void StopRewind(float time);

	void Truncate(float time);

	void RewindTo(float time);

	float OldestTime { get; }
}
