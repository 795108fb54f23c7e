/// <summary>
/// Preallocates recordsBufferSize InGameLiftRecord slots, each starting with FrameTime -1, as the
/// lift's rewind buffer.
/// </summary>
public class InGameLiftState : IObjectState {
	#region fields

	public InGameLiftRecord[] records;

	#endregion

	#region Constructors

	public InGameLiftState(int recordsBufferSize)
	{
		records = new InGameLiftRecord[recordsBufferSize];
		for (int i = 0; i < recordsBufferSize; i++) {
			records [i] = new InGameLiftRecord ();
		}
	}

	#endregion
}
