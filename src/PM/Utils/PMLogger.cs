/*
 * Sends messages to Unity's console with fixed info or warning prefixes, but only while the static
 * DEBUG switch is on. Info messages are also filtered against the static LogLevel threshold, while
 * warnings and stack traces ignore that threshold. Overloads that take a Unity object put its
 * runtime type name in front of the message, and fall back to the plain form when the object is
 * null.
 */
using System;
using System.Security.Cryptography;
using UnityEngine;
using System.Diagnostics;
using Debug = UnityEngine.Debug;

namespace PM.Utils
{
	/// <summary>
	/// Logger
	/// </summary>
	public class PMLogger : MonoBehaviour
	{
		public static PMLogLevel LogLevel = PMLogLevel.NORMAL;
		public static bool DEBUG = false;
		
		private const string logInfoString = "LOG INFO : ";
		private const string logWarnString = "LOG WARN : ";
		private const string colonString = " : ";

		/// <summary>
		/// With no explicit level, a message prints only when the threshold itself is at or below
		/// LOW in the enum's order.
		/// </summary>
		public static void Log(string message)
		{
			if (DEBUG)
			{
				if (LogLevel <= PMLogLevel.LOW)
					Debug.Log(logInfoString + message);
			}
		}
		
		public static void Log(string message, PMLogLevel logLevel)
		{
			if (DEBUG)
			{
				// Prints when the given level is at or above the threshold, so raising LogLevel
				// silences lower-level calls.
				if (logLevel >= LogLevel)
					Debug.Log(logInfoString + message);
			}
		}
		
		public static void Log(string message, UnityEngine.Object scriptObject)
		{
			if (DEBUG)
			{
				if (LogLevel <= PMLogLevel.LOW)
				{
					if (scriptObject != null)
						Debug.Log(logInfoString + scriptObject.GetType() + colonString + message);
					else
						Debug.Log(logInfoString + message);
				}
			}
		}
		
		public static void Log(string message, PMLogLevel logLevel, UnityEngine.Object scriptObject)
		{
			if (DEBUG)
			{
				if (logLevel >= LogLevel)
				{
					if (scriptObject != null)
						Debug.Log(logInfoString + scriptObject.GetType() + colonString + message);
					else
						Debug.Log(logInfoString + message);
				}
			}
		}
		
		public static void LogWarning (string message)
		{
			if (DEBUG)
				Debug.LogWarning(logWarnString + message);
		}
		
		public static void LogWarning (string message, UnityEngine.Object scriptObject)
		{
			if (DEBUG)
			{
				if (scriptObject != null)
					Debug.LogWarning(logWarnString + scriptObject.GetType() + colonString + message);
				else
					Debug.LogWarning(logWarnString + message);
			}
		}

		public static void LogStackTrace (string message)
		{
			if (!DEBUG)
				return;

			Debug.Log ("-----------START STACK TRACE :: " + message + "--------------");
			// The trace is built inside this method, so its frames start here and run up through
			// the callers.
			StackTrace st = new StackTrace ();
			Debug.Log("stack trace to string=" + st.ToString ());
			Debug.Log ("-----------END STACK TRACE-------------------------------------------");
		}
	}
}
