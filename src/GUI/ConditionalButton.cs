using System.Linq;
using UnityEngine;

/// <summary>
/// A button that plays its animation when touched and is pressed only once every ButtonCondition on its
/// object is fulfilled. An unmet ButtonConditionAsync is asked to fulfil itself, and the press goes on when it
/// reports success.
/// </summary>
public class ConditionalButton : Button
{
	public GameObjectAnimation gameObjectAnimation;

	protected override void OnButtonDown()
	{
		if (gameObjectAnimation != null)
		{
			gameObjectAnimation.Play();
		}
		ButtonCondition unmet = GetComponents<ButtonCondition>().FirstOrDefault(condition => !condition.IsFullfiled());
		if (unmet == null)
		{
			base.OnButtonDown();
			return;
		}
		var pending = unmet as ButtonConditionAsync;
		if (pending != null)
		{
			pending.Fulfilled = OnButtonDown;
			pending.TryFulfilling();
		}
	}
}
