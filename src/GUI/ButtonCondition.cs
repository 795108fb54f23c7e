using System;
using UnityEngine;

/// <summary>
/// A condition a ConditionalButton on the same object checks before it is pressed.
/// </summary>
public abstract class ButtonCondition : MonoBehaviour
{
	public abstract bool IsFullfiled();
}

/// <summary>
/// A condition that can be fulfilled on request, later: TryFulfilling starts it, and OnConditionFullfilled or
/// OnConditionFailedEvent reports the outcome.
/// </summary>
public abstract class ButtonConditionAsync : ButtonCondition
{
	/// <summary>What runs once the condition is fulfilled; cleared when it runs or fails.</summary>
	public Action Fulfilled;

	public event Action ConditionFailed;

	public abstract void TryFulfilling();

	protected void OnConditionFullfilled()
	{
		Action fulfilled = Fulfilled;
		Fulfilled = null;
		if (fulfilled != null)
		{
			fulfilled();
		}
	}

	protected void OnConditionFailedEvent()
	{
		Fulfilled = null;
		if (ConditionFailed != null)
		{
			ConditionFailed();
		}
	}
}
