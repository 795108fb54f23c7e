/*
 * Button that shifts the current vehicle's drivetrain one gear up or down, doing nothing without a
 * vehicle.
 */
using ParkingGame.Gameplay;

public class ChangeGearCommand : ButtonCommand
{
	public bool increase = true;

	protected override void HandlePressed(Button button)
	{
		if (GameManager.Instance.Vehicle != null)
		{
			Drivetrain drivetrain = ((Car)GameManager.Instance.Vehicle).Drivetrain;
			drivetrain.Shift((!this.increase) ? (drivetrain.gear - 1) : (drivetrain.gear + 1));
		}
	}
}
