/*
 * Splits text at one character and drops empty pieces, such as those left by doubled separators.
 */
using System;

namespace ValvitixExtension
{
	public static class StringExtensions
	{
		public static string[] SplitWithoutEmpty(this string text, char separator)
		{
			return text.Split(new[] { separator }, StringSplitOptions.RemoveEmptyEntries);
		}
	}
}
