using System;
using UnityEngine;

namespace PM.Utils
{
	public static class PMStringUtils
	{
        /// <summary>
        /// Only space, newline and tab count; carriage return and other whitespace are kept.
        /// </summary>
        private static char[] whiteSpaces = new char[] { ' ', '\n', '\t' };
		
		// -----------------------------------------------------------------------------
		/// <summary>
		/// Determines whether the specified text has whitespaces.
		/// </summary>
		/// <param name="s">S.</param>
		public static bool HasWhitespaces(string s) 
		{
			// Throws on a null string.
			return s.IndexOfAny(whiteSpaces) >= 0 ? true : false;
		}
		
		// -----------------------------------------------------------------------------
		/// <summary>
		/// Removes the whitespaces.
		/// </summary>
		/// <returns>The whitespaces.</returns>
		/// <param name="text">Text.</param>
		public static string RemoveWhitespaces(string text)
		{
			string modText = string.Empty;
			// Splitting with RemoveEmptyEntries and joining the pieces drops every listed
			// whitespace character. Example: "a b\tc" becomes "abc".
			string[] strings = text.Split(whiteSpaces, System.StringSplitOptions.RemoveEmptyEntries);
			for (int i = 0; i < strings.Length; ++i)
				modText += strings[i];
			return modText;
		}
		
		// -----------------------------------------------------------------------------
		/// <summary>
		/// Trim string with specific char.
		/// </summary>
		/// <returns>The string.</returns>
		/// <param name="text">Text to trim.</param>
		/// <param name="trimCharsBeginning">Characters trimmed from the beginning of text.</param>
		/// <param name="trimCharsEnd">Characters trimmed from the end of text.</param>
		public static string TrimString(string text, string trimCharsBeginning, string trimCharsEnd)
		{
			// safety first, return null if text is null or empty
			if (string.IsNullOrEmpty(text))
			{
				// Empty input also returns null, not an empty string.
				return null;
			}
			
			// cut from beginning of string
			string temp = text.TrimStart(trimCharsBeginning.ToCharArray());
			
			// cut from end of string
			return temp.TrimEnd(trimCharsEnd.ToCharArray());
		}
		
		// -----------------------------------------------------------------------------
		/// <summary>
		/// Change the prefixes of the web link to text (but visible).
		/// </summary>
		public static string ChangeLinkPrefixes(string msg)
		{
			if (msg.Contains ("http")) 
			{
				msg = msg.Replace ("http", "htpt");
			}
			if (msg.Contains ("ftp")) 
			{
				msg = msg.Replace ("ftp", "fpt");
			}
			if (msg.Contains ("www")) 
			{
				msg = msg.Replace ("www", "wuwu");
			}

			return msg;
		}
	}
}
