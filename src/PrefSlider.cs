/*
 * Binds an ElementsBar on the same object to a float in remote prefs named after the pref enum.
 * Start loads the value with 0.5 as the default, and every value change is saved back.
 */
using UnityEngine;

public class PrefSlider : MonoBehaviour
{
    public PrefNames pref;

    ElementsBar bar;

    protected virtual string PrefName
    {
        get { return pref.ToString(); }
    }

    protected virtual void Start()
    {
        bar = GetComponent<ElementsBar>();
        bar.ValueChange += UpdatePrefValue;

        bar.Value = PluginAgents.RemotePrefsAgent.GetFloat(PrefName, 0.5f);
    }

    protected virtual void UpdatePrefValue(float val)
    {
        if (!string.IsNullOrEmpty(PrefName))
        {
            PluginAgents.RemotePrefsAgent.SetFloat(PrefName, val);
        }
    }

}
