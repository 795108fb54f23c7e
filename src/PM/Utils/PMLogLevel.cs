namespace PM.Utils
{
	/// <summary>
	/// Message levels for PMLogger, lowest first: the order decides what its threshold lets through.
	/// </summary>
	public enum PMLogLevel
	{
		LOW,
		NORMAL
	}
}
