namespace AndroidTools
{
	/// <summary>
	/// Where the first-run frame-rate test stands; a device that never ran it reads NoRun.
	/// </summary>
	public enum FirstRunState
	{
		NoRun,
		FirstRun,
		FirstRunNotInGame,
		FirstRunDone
	}

	public enum ButtonQualityState
	{
		Off,
		On
	}
}
