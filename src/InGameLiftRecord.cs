/// <summary>
/// Holds one rewind snapshot of an InGameLift, stamped with FrameTime: local Y, floor index,
/// sequence index and the triggered flag. The parameterless constructor starts FrameTime at -1.
/// SetRecordValue copies the lift's current values and needs the lift's myTransform to be set.
/// </summary>
public class InGameLiftRecord : IFrameRecord {
	#region fields

	public float currentY;
	public int currentFloor;
	public int currentSequenceNumber;
	public bool currentTriggered;

	#endregion

	#region Constructors

	public InGameLiftRecord() : base()
	{
		FrameTime = -1f;
	}

	public InGameLiftRecord(float frameTime, InGameLift recordedAnimation) : this()
	{
		SetRecordValue(frameTime, recordedAnimation);
	}

	#endregion

	#region IRecord implementation

	public float FrameTime { get; set; }

	#endregion

	#region Internal methods

	/// <summary>
	/// Sets the record value.
	/// </summary>
	/// <param name="frameTime">Frame time.</param>
	/// <param name="recordedAnimation">Recorded animation.</param>
	public void SetRecordValue(float frameTime, InGameLift recordedAnimation)
	{		
		FrameTime = frameTime;
		currentY = recordedAnimation.myTransform.localPosition.y;
		currentFloor = recordedAnimation.currentFloor;
        currentSequenceNumber = recordedAnimation.currentSequenceNumber;		
		currentTriggered = recordedAnimation.triggered;
	}

	#endregion
}
