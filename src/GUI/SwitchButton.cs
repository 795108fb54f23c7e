using System;
using UnityEngine;

/// <summary>
/// A button that switches between on and off at each press; it starts in defaultState, which may be changed
/// until Start. Its two children, if it has them, show the off and the on state.
/// </summary>
public class SwitchButton : Button
{
	public bool defaultState;

	public bool State { get; private set; }

	public event Action<bool, SwitchButton> StateChanged;

	void Start()
	{
		SetState(defaultState);
	}

	protected override void OnButtonDown()
	{
		SetState(!State);
		if (StateChanged != null)
		{
			StateChanged(State, this);
		}
		base.OnButtonDown();
	}

	void SetState(bool state)
	{
		State = state;
		if (transform.childCount >= 2)
		{
			transform.GetChild(0).gameObject.SetActive(!state);
			transform.GetChild(1).gameObject.SetActive(state);
		}
	}
}

/// <summary>
/// What a switch button does when it is switched.
/// </summary>
public class SwitchButtonCommand : MonoBehaviour
{
	public SwitchButton button;

	protected virtual void Awake()
	{
		if (button == null)
		{
			button = GetComponent<SwitchButton>();
		}
		button.StateChanged += HandleButtonStateChange;
	}

	protected virtual void HandleButtonStateChange(bool state, SwitchButton button)
	{
	}
}
