using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// Records its object every recordInterval seconds into a ring of records covering BufferLengthSeconds, and
/// during a rewind sets the object to the state at a time, between the records before and after it. It takes
/// part once its Awake has registered it with GameStateRecorder.
/// </summary>
public abstract class IntervalFrameRecorder<T> : MonoBehaviour, IRewindable where T : class, IFrameRecord
{
	public float recordInterval = 0.1f;

	int next;
	int count;
	float lastRecord = float.NegativeInfinity;

	public float BufferLengthSeconds { get; private set; }

	public abstract IObjectState ObjectState { get; }

	public abstract T[] Records { get; }

	protected virtual void Awake()
	{
		GameStateRecorder.Instance.Register(this);
	}

	protected virtual void OnDestroy()
	{
		if (GameStateRecorder.Instance != null)
		{
			GameStateRecorder.Instance.Unregister(this);
		}
	}

	public virtual void InitObject(float bufferLengthSeconds)
	{
		BufferLengthSeconds = bufferLengthSeconds;
		next = 0;
		count = 0;
		lastRecord = float.NegativeInfinity;
	}

	public virtual void RecordFrame(float time)
	{
		if (time - lastRecord < recordInterval - 1E-4f)
		{
			return;
		}
		T record = Records[next];
		SetRecordValue(time, ref record);
		Records[next] = record;
		next = (next + 1) % Records.Length;
		count = Math.Min(count + 1, Records.Length);
		lastRecord = time;
	}

	public virtual void StartRewind(float time)
	{
	}

	public virtual void StopRewind(float time)
	{
	}

	// The records, oldest first.
	T[] Ordered()
	{
		return Enumerable.Range(0, count).Select(i => Records[(next - count + i + Records.Length) % Records.Length]).ToArray();
	}

	public float OldestTime
	{
		get { return count > 0 ? Records[(next - count + Records.Length) % Records.Length].FrameTime : float.PositiveInfinity; }
	}

	/// <summary>Forgets the records after time, so that recording goes on from there.</summary>
	public void Truncate(float time)
	{
		while (count > 0 && Records[(next - 1 + Records.Length) % Records.Length].FrameTime > time)
		{
			next = (next - 1 + Records.Length) % Records.Length;
			count--;
		}
		lastRecord = count > 0 ? Records[(next - 1 + Records.Length) % Records.Length].FrameTime : float.NegativeInfinity;
	}

	public void RewindTo(float time)
	{
		T[] records = Ordered();
		if (records.Length == 0)
		{
			return;
		}
		int at = Math.Max(0, Array.FindLastIndex(records, r => r.FrameTime <= time));
		T after = at + 1 < records.Length ? records[at + 1] : null;
		float progress = after != null ? Mathf.Clamp01((time - records[at].FrameTime) / (after.FrameTime - records[at].FrameTime)) : 0f;
		SetObjectState(records[at], after, progress);
	}

	protected abstract void SetObjectState(T record, T recordNext, float interpolationProgress);

	protected abstract void SetRecordValue(float time, ref T record);
}
