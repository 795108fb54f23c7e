/*
 * Keeps a StateControlCommand's state in an integer remote pref. Awake takes the stored value as
 * the control's default, and every state change is saved. Both changes and level loads pass the
 * state to SetValue, which subclasses override to apply it.
 */
using ParkingGame.Gameplay;
using PluginAgents;
using UnityEngine;

public class PrefStateControlCommand : StateControlCommand
{
    public PrefNamesInt pref;

    protected override void Awake()
    {
        base.Awake();
        controll.defaultState = RemotePrefsAgent.GetInt(pref.ToString(), controll.defaultState);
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
        SetValue(controll.State);
    }

    protected virtual void SetValue(int val)
    {
    }

    protected override void HandleControllStateChange(int state, int lastState)
    {
        base.HandleControllStateChange(state, lastState);
        RemotePrefsAgent.SetInt(pref.ToString(), state);
        SetValue(state);
    }
}
