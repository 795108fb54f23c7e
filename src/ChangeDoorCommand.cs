/*
 * Door button for bus stops: closing earns one Doors comfort point, opening scores punctuality and
 * starts the stop cutscene, and the button hides itself after each press.
 */
using ParkingGame;
using ParkingGame.Gameplay;
using ParkingGame.Scoring;

public class ChangeDoorCommand : ButtonCommand
{
	public bool DoorsOpened { get; set; }

	protected override void HandlePressed(Button button)
	{
		if (this.DoorsOpened)
		{
			this.DoorsOpened = false;
			ComfortPoints.Instance.IncreasePoints(ComfortPoints.ComfortPointsType.Doors, 1f);
		}
		else
		{
			this.DoorsOpened = true;
			float timeToStop = ComfortPoints.Instance.NextBusStopTime - GameManager.Instance.ElapsedTime;
			// Arriving 5 s late (stop time 60, elapsed 65) costs 5 Waypoint points; arriving on
			// time or early earns 1.
			if (timeToStop < 0f)
			{
				ComfortPoints.Instance.DecreasePoints(ComfortPoints.ComfortPointsType.Waypoint, timeToStop * -1f);
			}
			else
			{
				ComfortPoints.Instance.IncreasePoints(ComfortPoints.ComfortPointsType.Waypoint, 1f);
			}
			ComfortPoints.Instance.StartBussStopCutscene();
		}
		base.gameObject.SetActive(false);
	}
}
