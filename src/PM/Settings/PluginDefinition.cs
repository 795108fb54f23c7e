/*
 * Describes one plugin as a ScriptableObject asset: an id, a name, a tag, a define string, and
 * three platform lists recording where it is supported, enabled by default and required.
 */
using UnityEngine;
using System;
using PM.Enums;
using System.Collections.Generic;
using PM.Utils;

namespace PM.Settings
{
	[Serializable]
	public class PluginDefinition : ScriptableObject
	{
		public int referenceCount = 0;
		
		public int uniqueDefinitionId;
		public string name = string.Empty;

		[Obsolete("This value is unused")]
        public string path = string.Empty;

		public string disableDefine = string.Empty;
        public int defaultInitValue = 1;
        public string tag = string.Empty;
		public bool isAndroidLibrary = true;

		public List<Platform> supportedPlatforms = new List<Platform>();
		public List<Platform> defaultPlatforms = new List<Platform>();
		public List<Platform> requiredOnPlatforms = new List<Platform>();
	}
}
