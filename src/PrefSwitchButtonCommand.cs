/*
 * Keeps a SwitchButtonCommand's on/off state in an integer remote pref, converting with Util's
 * bool/int helpers. Awake takes the stored value as the button's default, and each state change is
 * saved. Changes and level loads pass the state to the SetValue hook, which subclasses override.
 */
using ParkingGame.Gameplay;
using PluginAgents;
using UnityEngine;

public class PrefSwitchButtonCommand : SwitchButtonCommand
{
    public PrefNamesInt pref;

    protected override void Awake()
    {
        base.Awake();
        button.defaultState = ParkingGame.Util.IntToBool(RemotePrefsAgent.GetInt(pref.ToString(), ParkingGame.Util.BoolToInt(button.defaultState)));
    }

    private void Start()
    {
        if (GameManager.Instance != null)
            GameManager.Instance.LevelLoaded += HandleLevelLoaded;
    }

    private void OnDestroy()
    {
        if (GameManager.Instance != null)
            GameManager.Instance.LevelLoaded -= HandleLevelLoaded;
    }

    private void HandleLevelLoaded()
    {
        SetValue(button.State);
    }

    protected virtual void SetValue(bool val)
    {
    }

    protected override void HandleButtonStateChange(bool state, SwitchButton button)
    {
        base.HandleButtonStateChange(state, button);
        RemotePrefsAgent.SetInt(pref.ToString(), ParkingGame.Util.BoolToInt(state));
        SetValue(state);
    }
}
