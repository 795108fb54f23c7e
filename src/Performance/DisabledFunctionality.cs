/*
 * Parses configuration strings that state, per device performance class or per device identifier,
 * which named parameters apply to a disabled functionality, plus a second format that maps
 * performance classes to device identifiers. Both parsers strip all whitespace, split sections on
 * '|' and titles on '=', and return null rather than an empty result. A disabled-functionality
 * string looks like "classes=X@a:1;Y|devices=clear", where X and Y are DevicePerformanceClass
 * names: ';' separates elements, '@' separates parameters and ':' separates key from value.
 * GetParamsForCurrentDevice matches the parsed device entries against the current device's
 * identifier string.
 */
using Performance;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

namespace Performance
{
	// holds the info, for which performance classes or for which device
	// which functionality type should be disabled on device startup
	[Serializable]
	public class DisabledDeviceParam
	{
		public string deviceIdentifier; // can have simple classif. (iPhone2, iPad1) or extensive one (iPhone3,1)
		public Dictionary<string, string> parameters;

		public DisabledDeviceParam()
		{
		}

		public DisabledDeviceParam(iOSDeviceType deviceType, Dictionary<string, string> parameters)
			:this(deviceType.ToString(), parameters)
		{
		}

		public DisabledDeviceParam(string deviceIdentifier, Dictionary<string, string> parameters)
		{
			this.deviceIdentifier = deviceIdentifier;
			this.parameters = parameters;
		}

		public string GetParam(string parameterName)
		{
			string param = null;
			// Returns null for a missing name, and when no parameters followed the name, which
			// the parsers leave as a null dictionary.
			if (this.parameters != null)
				this.parameters.TryGetValue(parameterName, out param);
			return param;
		}
	}

	[Serializable]
	public class DisabledClassParam
	{
		public DevicePerformanceClass performanceClass;
		public Dictionary<string, string> parameters;

		public DisabledClassParam()
		{
		}


		public DisabledClassParam(DevicePerformanceClass performanceClass, Dictionary<string, string> parameters)
		{
			this.performanceClass = performanceClass;
			this.parameters = parameters;
		}
	}

	[Serializable]
	public class DisabledFunctionalityParams
	{
		/// <summary>
		/// Set by a section whose body is the clear keyword, so that section counts as defined
		/// while carrying no params.
		/// </summary>
		private bool clearDeviceSettings;
		private bool clearClassSettings;

		public DisabledDeviceParam[] deviceParams;
		public DisabledClassParam[] classParams;

		public PerformanceFunctionality functionalityType; // perf functionality can be different for iPods and iPads or other classes;

		static char separatorMain = '|';
		static char separatorTitle = '=';
		static char separatorElements = ';';
		static char separatorParams = '@';
		static char separatorKeyVal = ':';
		static string titleClasses = "classes";
		static string titleDevices = "devices";
		static string clearKeyword = "clear";

		/// <summary>
		/// Matches the identifier string exactly and case-sensitively; the first matching entry
		/// wins, and null comes back when nothing matches or no devices were parsed.
		/// </summary>
		public DisabledDeviceParam GetParamsForCurrentDevice()
		{
			string deviceID = DevicePerformance.Instance.GetCurrentStringIdentifier();
			if (this.deviceParams != null)
			{
				return System.Array.Find<DisabledDeviceParam>(this.deviceParams,
				                                             delegate(DisabledDeviceParam x)
				                                             {
					return x.deviceIdentifier == deviceID;
				}
				);
			}

			return null;
		}

		public bool DevicesDefined
		{
			get {
				return this.clearDeviceSettings || (this.deviceParams != null && this.deviceParams.Length > 0);
			}
		}

		public bool ClassDefined
		{
			get {
				return this.clearClassSettings || (this.classParams != null && this.classParams.Length > 0);
			}
		}

		public static DisabledFunctionalityParams ParseFromString(string toParse)
		{
			if (toParse == null)
			{
				return null;
			}

			// Removing every whitespace character means "X @ a : 1" parses the same as "X@a:1",
			// and also that keys and values can never contain spaces.
			toParse = System.Text.RegularExpressions.Regex.Replace(toParse, @"\s+", string.Empty);

			DisabledFunctionalityParams res = null;
			// RemoveEmptyEntries drops empty pieces, so leading, doubled or trailing '|'
			// separators are harmless.
			string[] splitSections = toParse.Split(new char[] { separatorMain }, StringSplitOptions.RemoveEmptyEntries);
			if (splitSections.Length > 0)
			{
				res = new DisabledFunctionalityParams();
				for (int i = 0; i < splitSections.Length; i++)
				{
					if (!string.IsNullOrEmpty(splitSections[i]))
					{
						string[] splitTitles = splitSections[i].Split(new char[] { separatorTitle }, StringSplitOptions.RemoveEmptyEntries);
						// A section must split into exactly two pieces: "classes=" (one piece) or
						// "a=b=c" (three pieces) is ignored without error.
						if (splitTitles.Length == 2)
						{
							// Titles match case-sensitively, while the clear keyword is compared
							// ignoring case.
							if (splitTitles[0] == titleClasses)
							{
								// If the same title appears twice, a later element list overwrites
								// the earlier one, and a clear flag, once set, stays set.
								if (IsClearing(splitTitles[1]))
								{
									res.clearClassSettings = true;
									continue;
								}
								else
								{
									res.classParams = ParseClasses(splitTitles[1]);
								}
							}
							else
							     if (splitTitles[0] == titleDevices)
							{
								if (IsClearing(splitTitles[1]))
								{
									res.clearDeviceSettings = true;
									continue;
								}
								else
								{
									res.deviceParams = ParseDevices(splitTitles[1]);
								}
							}
						}
					}
				}

				// if both Devices and Class were without any settings, delete parsing result and return null
				if (!res.ClassDefined && !res.DevicesDefined)
				{
					// This also happens when sections parsed but every element was rejected, since
					// the helpers return null for an empty list.
					res = null;
				}
			}

			return res;
		}

		private static bool IsClearing(string elements)
		{
			return string.Equals(elements, clearKeyword, StringComparison.OrdinalIgnoreCase);
		}

		private static DisabledClassParam[] ParseClasses(string toParse)
		{
			string[] splitElements = toParse.Split(new char[] { separatorElements }, StringSplitOptions.RemoveEmptyEntries);
			List<DisabledClassParam> classes = new List<DisabledClassParam>();

			for (int i = 0; i < splitElements.Length; i++)
			{
				string[] splitParams = splitElements[i].Split(new char[] { separatorParams }, StringSplitOptions.RemoveEmptyEntries);
				if (splitParams.Length > 0)
				{
					DisabledClassParam item = new DisabledClassParam();
					// Enum.IsDefined matches names exactly, so an element with an unknown or
					// differently cased class name is dropped silently.
					if (Enum.IsDefined(typeof(DevicePerformanceClass), splitParams[0]))
					{
						item.performanceClass = (DevicePerformanceClass)Enum.Parse(typeof(DevicePerformanceClass), splitParams[0], true);

						// Each '@' piece after the name should be key:value. Pieces that do not
						// split into exactly two parts are skipped, and a repeated key keeps its
						// last value.
						if (splitParams.Length > 1)
						{
							item.parameters = new Dictionary<string, string>();
							string[] splitKeyValues;
							for (int k = 1; k < splitParams.Length; k++)
							{
								splitKeyValues = splitParams[k].Split(new char[] { separatorKeyVal }, StringSplitOptions.RemoveEmptyEntries);
								if (splitKeyValues.Length == 2)
								{
									item.parameters[splitKeyValues[0]] = splitKeyValues[1];
								}
							}
						}
						else
						{
							item.parameters = null;
						}

						classes.Add(item);
					}
				}
			}

			// Returning null rather than an empty array keeps ClassDefined and DevicesDefined
			// false for a list with no valid entries.
			if (classes.Count > 0)
			{
				return classes.ToArray();
			}

			return null;
		}

		private static DisabledDeviceParam[] ParseDevices(string toParse)
		{
			string[] splitElements = toParse.Split(new char[] { separatorElements }, StringSplitOptions.RemoveEmptyEntries);
			List<DisabledDeviceParam> devices = new List<DisabledDeviceParam>();

			for (int i = 0; i < splitElements.Length; i++)
			{
				string[] splitParams = splitElements[i].Split(new char[] { separatorParams }, StringSplitOptions.RemoveEmptyEntries);
				if (splitParams.Length > 0)
				{
					DisabledDeviceParam item = new DisabledDeviceParam();

					// A name is accepted if it is an iOSDeviceType name or contains a comma; any
					// other element is dropped.
					if (Enum.IsDefined(typeof(Performance.iOSDeviceType), splitParams[0])
					    ||
					    // also accept param titles in "simple" format (iPad3,1)
					    (splitParams[0].Contains(","))
					    )
					{
						item.deviceIdentifier = splitParams[0];

						if (splitParams.Length > 1)
						{
							item.parameters = new Dictionary<string, string>();
							string[] splitKeyValues;
							for (int k = 1; k < splitParams.Length; k++)
							{
								splitKeyValues = splitParams[k].Split(new char[] { separatorKeyVal }, StringSplitOptions.RemoveEmptyEntries);
								if (splitKeyValues.Length == 2)
								{
									item.parameters[splitKeyValues[0]] = splitKeyValues[1];
								}
							}
						}
						else
						{
							item.parameters = null;
						}

						devices.Add(item);
					}
				}
			}

			if (devices.Count > 0)
			{
				return devices.ToArray();
			}

			return null;
		}
	}
	
	/// <summary>
	/// Parses "X=dev;dev|Y=dev" strings into one record per recognised performance class, each
	/// listing its accepted device identifiers.
	/// </summary>
	public class PerformanceClassConfig
	{
		public PerformanceClassRecord[] performanceClassDefinition;
		
		static char separatorMain = '|';
		static char separatorTitle = '=';
		static char separatorElements = ';';
		
		public static PerformanceClassConfig ParseFromString(string toParse)
		{
			if (toParse == null)
			{
				return null;
			}

			toParse = System.Text.RegularExpressions.Regex.Replace(toParse, @"\s+", string.Empty);

			string[] splitClasses = toParse.Split(
				new char[] { separatorMain }, StringSplitOptions.RemoveEmptyEntries);
			if (splitClasses.Length > 0)
			{
				List<PerformanceClassRecord> list = new List<PerformanceClassRecord>();
				for (int i = 0; i < splitClasses.Length; i++)
				{
					string[] splitDevices = splitClasses[i].Split(
						new char[] { separatorTitle }, StringSplitOptions.RemoveEmptyEntries);
					// More than one piece is required, so "X=a=b" is accepted with its third piece
					// ignored, while a class with no device list is skipped.
					if (splitDevices.Length > 1)
					{
						PerformanceClassRecord item = new PerformanceClassRecord();
						// This Parse call does not ignore case; IsDefined has already required an
						// exact name match.
						if (System.Enum.IsDefined(typeof(DevicePerformanceClass), splitDevices[0]))
						{
							item.performanceClass = (DevicePerformanceClass)System.Enum.Parse(typeof(DevicePerformanceClass), splitDevices[0]);
							
							string[] splitTypes = splitDevices[1].Split(
								new char[] { separatorElements }, StringSplitOptions.RemoveEmptyEntries);
							if (splitTypes.Length > 0)
							{
								List<string> types = new List<string>();
								for (int k = 0; k < splitTypes.Length; k++)
								{
									if (System.Enum.IsDefined(typeof(iOSDeviceType), splitTypes[k])
										||
									    // also accept param titles in "simple" format (iPad3,1)
									    (splitTypes[k].Contains(","))
									    )
									{
										types.Add(splitTypes[k]);
									}
								}
								// A record is still added when none of its devices passed the
								// name-or-comma check, leaving deviceTypes empty.
								item.deviceTypes = types.ToArray();
								list.Add(item);
							}
						}
					}
				}
				
				// Returns null when no section produced a record.
				if (list.Count > 0)
				{
					return new PerformanceClassConfig {
						performanceClassDefinition = list.ToArray()
					};
                }
			}
			
			return null;
		}
	}
	
	public class PerformanceClassRecord
	{
		public DevicePerformanceClass performanceClass;
		public string[] deviceTypes;
	}
}
