/*
 * Extends PMActivity with the tag of the plugin an activity belongs to.
 */
using UnityEngine;

public class PMPluginActivity : PMActivity 
{
    protected string pluginTag;
    
    public PMPluginActivity (PMActivityType activityType, string pluginTag)
        : base(activityType)
    {
        this.pluginTag = pluginTag;
    }
    
    public string PluginTag 
    {
        get 
        {
            return pluginTag;
        }
    }
    
    /// <summary>
    /// Builds the activity type and plugin tag text once into the inherited toStringValue; later
    /// calls return that cached text.
    /// </summary>
    public override string ToString ()
    {
        if (toStringValue == null) 
        {
            toStringValue = activityType.ToString() + " " + pluginTag;
        }
        return toStringValue;
    }
    
}
