/*
 * Stores, as a Unity ScriptableObject asset, the plugin configurations chosen for each of six
 * target platforms, together with two build flags and an integer SDK target. Each platform has its
 * own list, and each PluginConfig entry ties a PluginDefinition to its enabled state, a tag, a
 * cached name and id, and a flag that marks it for removal.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using PM.Enums;

namespace PM.Settings
{
    [Serializable]
    public class EnabledPlugins : ScriptableObject
    {
        [SerializeField]
        public bool enableMultidex;
        [SerializeField]
        public bool disableBackup;
        [SerializeField]
        public List<PluginConfig> iOSPlugins = new List<PluginConfig>();
        [SerializeField]
        public List<PluginConfig> tvOSPlugins = new List<PluginConfig>();
        [SerializeField]
        public List<PluginConfig> androidPlugins = new List<PluginConfig>();
        [SerializeField]
        public List<PluginConfig> amazonPlugins = new List<PluginConfig>();
        [SerializeField]
        public List<PluginConfig> windowsPlugins = new List<PluginConfig>();
        [SerializeField]
        public List<PluginConfig> webplayerPlugins = new List<PluginConfig>();
        [SerializeField]
        public int sdkTargetVersion = 27;	
    }
	
    [Serializable]
    public class PluginConfig
    {
        public PluginDefinition pluginDefinition;
        public bool             isEnabled;
        public string           cachedName;
        public string 			tag;
        public bool             isRequired  = false;
        /// <summary>
        /// Defaults to 3 here, which differs from the default of 1 on
        /// PluginDefinition.defaultInitValue.
        /// </summary>
        public int              defaultInitValue = 3;
        public int              cachedPluginId;
        public bool             stagedToRemove = false;
    }
}
