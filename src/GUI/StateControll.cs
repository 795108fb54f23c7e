using System;
using UnityEngine;

/// <summary>
/// A setting with a number of states, stepped up and down; it starts in defaultState, which may be changed
/// until Start.
/// </summary>
public class StateControll : MonoBehaviour
{
	public int defaultState;
	public int statesCount = 2;

	public int State { get; private set; }

	public event Action<int, int> StateChanged;

	protected virtual void Start()
	{
		State = Mathf.Clamp(defaultState, 0, statesCount - 1);
		ShowState();
	}

	public void IncreaseState()
	{
		SetState((State + 1) % statesCount);
	}

	public void DecreaseState()
	{
		SetState((State + statesCount - 1) % statesCount);
	}

	void SetState(int state)
	{
		int last = State;
		State = state;
		ShowState();
		if (StateChanged != null)
		{
			StateChanged(state, last);
		}
	}

	protected virtual void ShowState()
	{
	}
}

/// <summary>
/// A state control whose state switches on the object of that index and off the others.
/// </summary>
public class EnablingStateControll : StateControll
{
	public GameObject[] stateObjects;

	protected override void Start()
	{
		statesCount = Mathf.Max(1, stateObjects.Length);
		base.Start();
	}

	protected override void ShowState()
	{
		for (int i = 0; i < stateObjects.Length; i++)
		{
			stateObjects[i].SetActive(i == State);
		}
	}
}

/// <summary>
/// What a state control's change does.
/// </summary>
public class StateControlCommand : MonoBehaviour
{
	public StateControll controll;

	protected virtual void Awake()
	{
		if (controll == null)
		{
			controll = GetComponent<StateControll>();
		}
		controll.StateChanged += HandleControllStateChange;
	}

	protected virtual void HandleControllStateChange(int state, int lastState)
	{
	}
}
