/// <summary>How a text is shown.</summary>
public enum TextDisplayMode
{
	Normal,
	UpperCase,
	LowerCase
}

public static class TextUtils
{
	/// <summary>
	/// The invariant culture keeps the result independent of the device's language. Normal, or any
	/// other value, returns the text unchanged.
	/// </summary>
	public static string ApplyDisplayMode(string text, TextDisplayMode displayMode)
	{
		switch (displayMode)
		{
			case TextDisplayMode.UpperCase:
				return text.ToUpperInvariant();
			case TextDisplayMode.LowerCase:
				return text.ToLowerInvariant();
			default:
				return text;
		}
	}
}
