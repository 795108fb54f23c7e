/*
 * When pressed, after the base handling, moves the EnablingStateControll one state up or down, as
 * chosen by direction.
 */
using UnityEngine;

public class ChangeSteeringLayoutButtonCommand : ButtonCommand {

	public enum ChangeDirection
	{
		Increase,
		Decrease
	}

	public EnablingStateControll steeringControll;
	public ChangeDirection direction;

	protected override void HandlePressed (Button button)
	{
		base.HandlePressed (button);
		switch(direction)
		{
		case ChangeDirection.Increase:
			steeringControll.IncreaseState();
			break;
		case ChangeDirection.Decrease:
			steeringControll.DecreaseState();
			break;
		default:
			break;
		}
	}
}
