/*
 * Records InGameLift snapshots at intervals into an InGameLiftState buffer and plays them back
 * while rewinding. Awake waits until GameStateRecorder.Instance exists, and only when recording is
 * enabled does it find the lift and run the base Awake. During a rewind, SetObjectState blends Y
 * between neighbouring records and takes the discrete values from the earlier record. StartRewind
 * and StopRewind hand the lift to PrepareForRewind and PlayAnimationAfterRewind.
 */
using UnityEngine;
using System.Collections;

public class InGameLiftStateRecorder : IntervalFrameRecorder<InGameLiftRecord> {

	#region fields

	private InGameLiftState inGameLiftState;
	private InGameLift recordedAnimation;

	public float currentY;
	public int currentFloor;
	public int currentSequenceNumber;
	public bool currentTriggered;
	public float nextCurrentY;
	public int nextCurrentFloor;
	public int nextCurrentSequenceNumber;
	public bool nextCurrentTriggered;

	#endregion

	#region ObjectState implementation

	public override IObjectState ObjectState {
		get {
			return inGameLiftState;
		}
	}

	public override InGameLiftRecord[] Records {
		get {
			return inGameLiftState.records;
		}
	}

	#endregion

	#region Unity methods

	protected override void Awake ()
	{
		// The base Awake is deferred to the coroutine, so initialisation waits for the game state
		// recorder.
		StartCoroutine ("WaitForGameManager");
	}

	IEnumerator WaitForGameManager()
	{
		while (GameStateRecorder.Instance == null) {
			yield return new WaitForEndOfFrame ();
		}
		GameManager_Instance_LevelLoaded ();
	}

	void GameManager_Instance_LevelLoaded ()
	{
		if (GameStateRecorder.Instance != null && GameStateRecorder.Instance.RecordingEnabled) {
			recordedAnimation = GetComponent<InGameLift> ();
			base.Awake ();
		}
	}

	#endregion

	#region IntervalFrameRecorer implementation

	public override void InitObject (float bufferLengthSeconds)
	{
		base.InitObject (bufferLengthSeconds);
		// Sized after base.InitObject. For example, a 10 s buffer with a 0.3 s interval gives
		// CeilToInt(33.3) = 34 records.
		inGameLiftState = new InGameLiftState (Mathf.CeilToInt (BufferLengthSeconds / recordInterval));
	}

	public override void RecordFrame (float time)
	{
		if (recordedAnimation != null)
			base.RecordFrame (time);
	}

	public override void StartRewind (float time)
	{
		base.StartRewind (time);

		if (recordedAnimation != null)
		{
			recordedAnimation.PrepareForRewind ();
		}
	}

	public override void StopRewind (float time)
	{
		if (recordedAnimation != null)
			recordedAnimation.PlayAnimationAfterRewind ();
	}

	protected override void SetObjectState (InGameLiftRecord record, InGameLiftRecord recordNext, float interpolationProgress)
	{		
		currentY = record.currentY;
		currentFloor = record.currentFloor;
		currentSequenceNumber = record.currentSequenceNumber;
		currentTriggered = record.currentTriggered;
		if (recordNext != null)
		{
			nextCurrentY = recordNext.currentY;
			nextCurrentFloor = recordNext.currentFloor;
			nextCurrentSequenceNumber = recordNext.currentSequenceNumber;
			nextCurrentTriggered = recordNext.currentTriggered;
			// Only Y is blended. For example, Y values of 2 and 4 at progress 0.25 give 2.5.
			// Floor, sequence and flag come from the earlier record.
			recordedAnimation.SetValues(Mathf.Lerp(currentY, nextCurrentY, interpolationProgress), 
				currentFloor, currentSequenceNumber, currentTriggered);
		} else 
		{
			recordedAnimation.SetValues (currentY,
				currentFloor, currentSequenceNumber, currentTriggered);
		}
	}

	protected override void SetRecordValue (float time, ref InGameLiftRecord record)
	{
		record.SetRecordValue (time, recordedAnimation);
	}

	#endregion
}
